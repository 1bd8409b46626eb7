/*
 * Enemy that steps to a random wall-free neighbour of its node each turn, or stays put when every
 * neighbour holds a wall, then ends its turn at the next sync.
 */
using UnityEngine;
using System.Collections.Generic;

public class DungeonRandomEnemy : DungeonEnemy {
	
	protected override void walk () {
		ComputerNode node = GridManager.instance.currentNode(_gridPos);
		List<Vector2>availableNeighbors = new List<Vector2>();
		foreach (Vector2 neighbor in node.allNeighbors()) {
			if (containsWall(neighbor)) {
				continue;
			}
			availableNeighbors.Add(neighbor);
		}
		
		if (availableNeighbors.Count > 0) {
			walkTo (GlobalFuncs.getRandom(availableNeighbors));	
		}
		
		_endTurnNextSync = true;
	}
}
