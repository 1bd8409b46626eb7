/*
 * Stages a battle in which an error window pops up after the first enemy-approach chat closes.
 */
using UnityEngine;

public class WitchnetBattle1 : LevelIntro 
{
	public GameObject errorWindowPrefab;

	public string errorWindowText = "Something went wrong!";

	protected bool revealedWindowYet;

	public bool showIntro;

	public override void onGameState()
	{
		// The inherited intro plays only if showIntro is set.
		if (showIntro)
			base.onGameState();
	}

	public override void onEnemyApproachClose()
	{
		if (!revealedWindowYet)
		{
			chat("Levels/Glitchnet/enemyintro3", "@SYS3.CHAT");
			
			// Registers startError to run when this chat window closes.
			MatchManager.instance.chatWindowCloseEvent = new MatchManager.BasicEvent(startError);
		}
	}

	public override void leavingBattleScene()
	{
		// Clearing the flag lets the next battle play the sequence again.
		revealedWindowYet = false;
	}

	/// <summary>
	/// The first call shows the error window at x 6, y 0, keeping the prefab's depth. Later calls
	/// in the same battle fall back to the base approach handling.
	/// </summary>
	public void startError()
	{
		if (!revealedWindowYet)
		{
			revealedWindowYet = true;
			GameObject ourWindow = Instantiate(errorWindowPrefab) as GameObject;
			ourWindow.transform.position = new Vector3(6f, 0, ourWindow.transform.position.z);
			ourWindow.GetComponent<ErrorWindow>().errorText.text = errorWindowText;
			ourWindow.GetComponent<ErrorWindow>().errorText.Commit();
		}
		else
		{
			base.onEnemyApproachClose();
		}
	}
}
