/*
 * Exit that sends the player to level nextLevelIndex. When startPlayerAtSpecificPoint is set, it
 * first writes playerStartPoint into the dungeon manager so the next level can place the player
 * there.
 */
using UnityEngine;
 
public class DungeonSpecificExit : DungeonExit {

	public int nextLevelIndex;
	
	public Vector2 playerStartPoint;
	
	public bool startPlayerAtSpecificPoint = true;
	
	public bool accountForWeirdDelays = true;
	
	public override void Start () {
		base.Start();
		
		// When set, the exit is forced fully visible with its node idle, whatever the base Start's
		// alpha check found.
		if (accountForWeirdDelays) {
			alpha = 1.0f;
			(GridManager.instance.currentNode(_gridPos) as DungeonComputerNode).playAnim("NodeIdle");
			(GridManager.instance.currentNode(_gridPos) as DungeonComputerNode).waitOneFrameToActivate = true;
		}
	}
	
	public override void finishDig () {
		if (DungeonGridManager.dungInstance != null) {
			if (startPlayerAtSpecificPoint) {
				DungeonGridManager.dungInstance.startPlayerAtSpecificPoint = true;
				DungeonGridManager.dungInstance.playerStartPoint = playerStartPoint;
			}
			DungeonGridManager.dungInstance.exitLevel(nextLevelIndex);
		}
	}
}
