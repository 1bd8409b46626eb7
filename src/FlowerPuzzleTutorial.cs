/*
 * Counts dug-up buns toward three, updates a pulsing counter and unlocks the exit once the count
 * reaches three. It also picks a chat to show each time the level is rebuilt.
 */
using UnityEngine;

public class FlowerPuzzleTutorial : Tutorial
{
	public PulseText bunNumText;
	protected int _numBuns = 0;

	public static int rebuildNum = 0;
	
	public override void onNewLevelLoad() {
		rebuildNum = 0;
	}
	
	public override void bunDugUp() {
		_numBuns++;
		bunNumText.setText(string.Format("Bun Buns: {0}/3", _numBuns));
		bunNumText.startPulse();
		
		if(_numBuns >= 3) {
			DungeonGridManager.dungInstance.unlockExit();
		}
	}

	/// <summary>
	/// Rebuilds 0 and 1 get their own files. After that, odd numbers use scramble4 and even ones
	/// scramble3, so 2→3, 3→4 and 4→3. rebuildNum is static, which is why level load resets it.
	/// </summary>
	public override void onRebuildLevel() {
		string toUse = "flower/flower4scramble3";
		if(rebuildNum % 2 == 1) {
			toUse = "flower/flower4scramble4";
		}
		if(rebuildNum == 0) {
			toUse = "flower/flower4scramble1";
		} else if(rebuildNum == 1) {
			toUse = "flower/flower4scramble2";
		}
		
		rebuildNum++;
		DungeonGridManager.dungInstance.dungChatWindow.activateFile(toUse, "SELF.CHAT");
	}

	public override void playLastMessage()
	{
		if(DungeonGridManager.dungInstance.currentState != GridManager.GameState.RUN_STATE)
			return;
		GridManager.instance.playClickSound();
		DungeonGridManager.dungInstance.dungChatWindow.activateFile("flower/floweregghelp", "HELP.CHAT");
	}
}
