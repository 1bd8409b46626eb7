/*
 * Shows the flower intro chat when the game state begins. A help request made in RUN_STATE plays a
 * click and opens the movement help chat.
 */
using UnityEngine;

public class FlowerTutorial1 : Tutorial
{
	// Use this for initialization
	void Start () {
	}

	public override void onGameState() {
		_lastMessage = "tutorial/tutorial1intro";
		chat("flower/flowerintro", "SELF.CHAT");
	}

	public override void playLastMessage()
	{
		if(DungeonGridManager.dungInstance.currentState != GridManager.GameState.RUN_STATE)
			return;
		GridManager.instance.playClickSound();
		DungeonGridManager.dungInstance.dungChatWindow.activateFile("flower/flowermovehelp", "HELP.CHAT");
	}
}
