/*
 * When the game state begins, opens the squidnet intro file in the dungeon text window.
 */
using UnityEngine;

public class DungeonLevel1 : ReactiveTutorial {
	public override void onGameState() {
		DungeonGridManager.dungInstance.dungTextWindow.activateFile("squidnet/squidnetintro", "Fwd:@CTRLZ");
	}
}
