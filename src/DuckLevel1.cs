/*
 * On entering game state, opens the ducknet intro file in the dungeon text window.
 */
using UnityEngine;

public class DuckLevel1 : ReactiveTutorial {
	public DuckLevel1() {
		
	}
	
	public override void onGameState() {
		DungeonGridManager.dungInstance.dungTextWindow.activateFile("ducknet/ducknetintro", "Fwd:CLEANUP");
	}
}
