/*
 * Takes hand-placed nodes from under nodesParent instead of spawning them, moving each into the
 * dungeon and recording it in the node map at its grid cell; that is why spawnNodes is empty.
 */
using UnityEngine;

public class DesignedNetworkGenerator : CustomNetworkGenerator {
	public Transform nodesParent;
	
	public override void spawnNodes(ComputerNode[,] _nodeMap) {
	}
	
	public override void generateNodes(ComputerNode[,] _nodeMap, Mission ourMission) {
		_mission = ourMission;
		
		DungeonComputerNode[] children = nodesParent.GetComponentsInChildren<DungeonComputerNode>();
		foreach(DungeonComputerNode child in children) {
			// Captured before reparenting, because Unity keeps the world position when the parent
			// changes, which alters localPosition.
			Vector3 localPos = child.transform.localPosition;
			child.transform.parent = DungeonGridManager.dungInstance.transform;
			child.transform.localScale = Vector3.one;
			
			child.x = localPos.x;
			child.y = localPos.y;
			child.z = localPos.z;
			
			Vector2 gridPos = GridManager.instance.toGridCoord(child.x, child.y);
			child.gridPos = gridPos;
			_nodeMap[(int)gridPos.x, (int)gridPos.y] = child;
		}
	}
}
