/*
 * When an enemy comes close, shows an intro chat and hooks startError to the chat window's close.
 * The first close spawns an error window at (6, 0) with the configured text. A later close falls
 * back to the base enemy-approach behaviour. Leaving battle resets the flag, and the level intro
 * plays only when showIntro is set.
 */
using UnityEngine;

public class GlitchnetBattle2 : LevelIntro
{
	public GameObject errorWindowPrefab;
	protected bool revealedWindowYet;
	
	public bool showIntro = false;
	public string errorWindowText = "Something went wrong!";
	
	public override void onGameState() {
		if(showIntro)
			base.onGameState();
	}
	
	public override void onEnemyApproachClose() {
		chat("Levels/Glitchnet/enemyintro2","@SYS2.CHAT");
		MatchManager.instance.chatWindowCloseEvent = new MatchManager.BasicEvent(startError);
	}

	public override void leavingBattleScene() {
		revealedWindowYet = false;
	}

	public void startError() {
		if(!revealedWindowYet) {
			revealedWindowYet = true;

			GameObject errorWindowObj = Instantiate(errorWindowPrefab) as GameObject;
			errorWindowObj.transform.position = new Vector3(6f,0f,errorWindowObj.transform.position.z);
			errorWindowObj.GetComponent<ErrorWindow>().errorText.text = errorWindowText;
			errorWindowObj.GetComponent<ErrorWindow>().errorText.Commit();
		} else {
			base.onEnemyApproachClose();
		}
	}
}
