/*
 * Counts dug-up buns toward three on a pulsing label and unlocks the exit when the count reaches
 * three. It shows the same intro chat on level load and on game state, and help in RUN_STATE opens
 * the symbol help chat.
 */
using UnityEngine;

public class FlowerTutorial2 : Tutorial
{
	public PulseText bunNumText;
	protected int _numBuns = 0;
	
	public override void bunDugUp() {
		_numBuns++;
		bunNumText.setText(string.Format("Bun Buns: {0}/3", _numBuns));
		bunNumText.startPulse();
		
		// The test is >=, so every bun after the third calls unlockExit again.
		if(_numBuns >= 3) {
			DungeonGridManager.dungInstance.unlockExit();
		}
	}

	public override void onNewLevelLoad() {
		chat("flower/flower2intro", "SELF.CHAT");
	}

	public override void onGameState() {
		chat("flower/flower2intro", "SELF.CHAT");
	}

	public override void playLastMessage()
	{
		if(DungeonGridManager.dungInstance.currentState != GridManager.GameState.RUN_STATE)
			return;
		GridManager.instance.playClickSound();
		DungeonGridManager.dungInstance.dungChatWindow.activateFile("flower/flowersymbolhelp", "HELP.CHAT");
	}
}
