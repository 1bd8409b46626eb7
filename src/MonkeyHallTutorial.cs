/*
 * Shows the configured start chat on level load and on game state. The first time an enemy
 * approaches during this object's life, it shows the copy-tile intro in the battle chat window.
 */
using UnityEngine;

public class MonkeyHallTutorial : Tutorial
{
	public string startTextFile = "Levels/Apenet/monkey_challenge";
	public string startTextTitle = "@MLC.CHAT";
	public string copyTextFile = "Levels/Apenet/copy_tile_intro";
	
	protected bool _hasSeenCopyTiles;
	
	public override void onNewLevelLoad()
	{
		showStartText();
	}

	public override void onGameState() {
		showStartText();
	}

	public void showStartText() {
		DungeonGridManager.dungInstance.dungChatWindow.activateFile(startTextFile,startTextTitle);
	}
	
	public override void onEnemyApproachClose() {
		if(!_hasSeenCopyTiles) {
			MatchManager.instance.activateChatWindow(copyTextFile, "SELF.CHAT");
			_hasSeenCopyTiles = true;
		}
	}
}
