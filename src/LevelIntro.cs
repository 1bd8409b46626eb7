/*
 * Opens the text window with the configured file and title when the game state begins.
 */
using UnityEngine;

public class LevelIntro : ReactiveTutorial
{
	public string filename;
	public string title;
	
	public override void onGameState() {
		DungeonGridManager.dungInstance.dungTextWindow.activateFile(filename,title);
	}
}
