/*
 * Shows a fixed intro chat on game state only when showIntro is set. When an enemy comes close
 * before the error window has appeared in this battle, it shows an intro chat whose closing spawns
 * an error window at (6, 0) with the configured text. Leaving battle clears the flag so the next
 * battle repeats this.
 */
using UnityEngine;

public class GlitchnetLevel1 : LevelIntro
{
	public GameObject errorWindowPrefab;
	protected bool revealedWindowYet;

	public bool showIntro = false;
	public string errorWindowText = "Something went wrong!";
	
	public override void onGameState() {
		if(showIntro)
			DungeonGridManager.dungInstance.dungChatWindow.activateFile("Levels/Glitchnet/glitchnet_intro","@SYS.CHAT");
	}
	
	public override void onEnemyApproachClose() {
		if(!revealedWindowYet) {
			chat("Levels/Glitchnet/enemyintro1","@SYS1.CHAT");
			MatchManager.instance.chatWindowCloseEvent = new MatchManager.BasicEvent(startError);
		}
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
