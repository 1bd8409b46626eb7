/*
 * Moves hand-placed pieces from under objectsParent onto the dungeon grid, then puts the player at
 * its spawn cell, creating it from the mission's prefab if none exists. Nodes are skipped because
 * the network generator places them. objectsParent is destroyed last, after every piece has left
 * it.
 */
using UnityEngine;

public class DesignedObjectGenerator : CustomObjectGenerator {
	public Transform objectsParent;
	public Vector2 playerSpawnPos;
	
	public override void generateObjects(ComputerNode[,] _nodeMap, Mission ourMission) {
		_mission = ourMission;
		// The true argument includes inactive children.
		GridPiece[] children = objectsParent.GetComponentsInChildren<GridPiece>(true);
		foreach(GridPiece child in children) {
			if((child as ComputerNode) != null)
				continue;
			
			// Read before reparenting, since changing the parent keeps the world position and so
			// changes localPosition.
			Vector3 localPos = child.transform.localPosition;
			child.transform.parent = DungeonGridManager.dungInstance.transform;
			child.transform.localScale = Vector3.one;
			
			child.x = localPos.x;
			child.y = localPos.y;
			child.z = localPos.z;
			
			Vector2 gridPos = GridManager.instance.toGridCoord(child.x, child.y);
			child.gridPos = gridPos;
			
			child.initType();
			
			if(child.hasType(GridPiece.EXIT_TYPE)) {
				DungeonGridManager.dungInstance.exit = child as DungeonExit;
			}
			
			GridManager.instance.addToCurrentGrid(child);
		}
		
		Vector2 playerSpawnGrid = playerSpawnPos;
		// A dungeon-level start point overrides this generator's own playerSpawnPos.
		if(DungeonGridManager.dungInstance.startPlayerAtSpecificPoint) {
			playerSpawnGrid = DungeonGridManager.dungInstance.playerStartPoint;
		}
		Vector2 playerSpawnPoint = GridManager.instance.toActualCoord(playerSpawnGrid);
		
		Player newPlayer;
		if(GridManager.instance.player == null) {
			GameObject player = Instantiate(_mission.playerPrefab) as GameObject;
			player.transform.parent = GridManager.instance.transform;
			player.transform.localScale = Vector3.one;
			GridPiece playerPiece = player.GetComponent(typeof(GridPiece)) as GridPiece;
			newPlayer = playerPiece as Player;
			playerPiece.x = playerSpawnPoint.x;
			playerPiece.y = playerSpawnPoint.y;
		}
		else {
			newPlayer = GridManager.instance.player;
			newPlayer.x = playerSpawnPoint.x;
			newPlayer.y = playerSpawnPoint.y;
			newPlayer.gridPos = playerSpawnGrid;
			newPlayer.resetLastGridPos();
			newPlayer.nextPoint = newPlayer.gridPos;
			GridManager.instance.addPiece(newPlayer);
			
			newPlayer.gameObject.SetActive(true);
		}
		
		// Flags the node under the player to delay its activation by one frame.
		if(GridManager.instance.currentNode(newPlayer.gridPos) != null) {
			(GridManager.instance.currentNode(newPlayer.gridPos) as DungeonComputerNode).waitOneFrameToActivate = true;
		}
		Destroy(objectsParent.gameObject);
	}
}
