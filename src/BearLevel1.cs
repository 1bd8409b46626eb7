/*
 * On entering game state, opens the bearnet intro file in the dungeon text window.
 */
using UnityEngine;

public class BearLevel1 : ReactiveTutorial {
	public BearLevel1() {
	
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	public override void onGameState() {
		DungeonGridManager.dungInstance.dungTextWindow.activateFile("bearnet/bearnetintro", "Fwd:FRIGGIN BEARS");
	}
}
