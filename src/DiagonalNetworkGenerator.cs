/*
 * Builds a grid where every node links to each in-bounds diagonal neighbour, then adds
 * numHorizontal random horizontal links and numVertical random vertical links. The inherited
 * spawnNodes creates the nodes through the mission, so _mission must be assigned before it runs.
 * Each added link sets the exit on both nodes, which removes both from later rounds' candidates.
 */
using UnityEngine;
using System.Collections.Generic;

public class DiagonalNetworkGenerator : CustomNetworkGenerator {
	public int numHorizontal;
	public int numVertical;
	
	public override void generateNodes(ComputerNode[,] _nodeMap, Mission ourMission) {
		_mission = ourMission;
		spawnNodes(_nodeMap);
		
		for(int i = 0; i < GridManager.instance.gridWidth; i++) {
			for(int j = 0; j < GridManager.instance.gridHeight; j++) {
				ComputerNode currNode = _nodeMap[i, j];

				// Each exit is set only when that diagonal neighbour exists. In a 3x3 grid, node
				// (0,0) gets just upRightExit, while the centre (1,1) gets all four.
				if(i < GridManager.instance.gridWidth - 1 && j < GridManager.instance.gridHeight - 1)
					currNode.upRightExit = true;
				if(i < GridManager.instance.gridWidth - 1 && j > 0)
					currNode.downRightExit = true;
				if(i > 0 && j > 0)
					currNode.downLeftExit = true;
				if(i > 0 && j < GridManager.instance.gridHeight - 1)
					currNode.upLeftExit = true;
			}
		}
		
		spawnHorizontalEdges(numHorizontal, _nodeMap);
		spawnVerticalEdges(numVertical, _nodeMap);
	}
	
	protected void spawnHorizontalEdges(int numHorizontal, ComputerNode[,] _nodeMap) {
		List<ComputerNode> openNodes = new List<ComputerNode>();
		for(int j = 0; j < numHorizontal; j++) {
			// The candidate list is rebuilt each round because the previous round's link changes
			// which nodes qualify.
			openNodes.Clear();
			// we want to find all nodes that don't already have a trail mix connection,
			// and add them to openNodes.
			for(int i = 0; i < GridManager.instance.gridWidth; i++) {
				for(int k = 0; k < GridManager.instance.gridHeight; k++) {
					ComputerNode currNode = _nodeMap[i, k];
					// Border columns count as already having an exit, so they are never
					// candidates. With gridWidth 5, only columns 1 to 3 qualify, which keeps the
					// x+1 and x-1 lookups below in range.
					bool hasLeftExit = currNode.leftExit || i == 0;
					bool hasRightExit = currNode.rightExit || i == GridManager.instance.gridWidth - 1;
					
					if(!hasLeftExit && !hasRightExit)
						openNodes.Add(currNode);
				}
			}
			
			// once we've got all our stuff, we'll randomly choose one.
			ComputerNode currNode2 = GlobalFuncs.getRandom<ComputerNode>(openNodes);
			// and then establish a random trail mix link from there.			
			bool hasLeftExit2 = currNode2.leftExit || currNode2.gridPos.x == 0;
			// A node already exiting one way links the other way. A node with neither side set
			// picks a side at random.
			bool hasRightExit2 = currNode2.rightExit || currNode2.gridPos.x == GridManager.instance.gridWidth - 1;
			if(hasLeftExit2 && !hasRightExit2) {
				currNode2.rightExit = true;
				_nodeMap[(int)(currNode2.gridPos.x + 1), (int)(currNode2.gridPos.y)].leftExit = true;
			}
			else if(!hasLeftExit2 && hasRightExit2) {
				currNode2.leftExit = true;
				_nodeMap[(int)(currNode2.gridPos.x - 1), (int)(currNode2.gridPos.y)].rightExit = true;
			}
			else {
				// Random.value lies in [0, 1], so each side is picked about half the time.
				if(Random.value <= .5f) {
					currNode2.rightExit = true;
					_nodeMap[(int)(currNode2.gridPos.x + 1), (int)(currNode2.gridPos.y)].leftExit = true;
				}
				else {
					currNode2.leftExit = true;
					_nodeMap[(int)(currNode2.gridPos.x - 1), (int)(currNode2.gridPos.y)].rightExit = true;
				}
			}
		}
	}
	
	protected void spawnVerticalEdges(int numVertical, ComputerNode[,] _nodeMap) {
		List<ComputerNode> openNodes = new List<ComputerNode>();
		for(int j = 0; j < numVertical; j++) {
			openNodes.Clear();
			// we want to find all nodes that don't already have a trail mix connection,
			// and add them to openNodes.
			for(int i = 0; i < GridManager.instance.gridWidth; i++) {
				for(int k = 0; k < GridManager.instance.gridHeight; k++) {
					ComputerNode currNode = _nodeMap[i, k];
					// As with horizontal links, the top and bottom rows count as already linked.
					// With gridHeight 4, only rows 1 and 2 are candidates, so y+1 and y-1 stay in
					// range.
					bool hasUpExit = currNode.upExit || k == GridManager.instance.gridHeight - 1;
					bool hasDownExit = currNode.downExit || k == 0;
					
					if(!hasUpExit && !hasDownExit)
						openNodes.Add(currNode);
				}
			}
			
			// once we've got all our stuff, we'll randomly choose one.
			ComputerNode currNode2 = GlobalFuncs.getRandom<ComputerNode>(openNodes);
			// and then establish a random trail mix link from there.
			bool hasUpExit2 = currNode2.upExit || currNode2.gridPos.y == GridManager.instance.gridHeight - 1;
			bool hasDownExit2 = currNode2.downExit || currNode2.gridPos.y == 0;
			if(hasDownExit2 && !hasUpExit2) {
				currNode2.upExit = true;
				_nodeMap[(int)(currNode2.gridPos.x), (int)(currNode2.gridPos.y + 1)].downExit = true;
			}
			else if(!hasDownExit2 && hasUpExit2) {
				currNode2.downExit = true;
				_nodeMap[(int)(currNode2.gridPos.x), (int)(currNode2.gridPos.y - 1)].upExit = true;
			}
			else {
				if(Random.value <= .5f) {
					currNode2.upExit = true;
					_nodeMap[(int)(currNode2.gridPos.x), (int)(currNode2.gridPos.y + 1)].downExit = true;
				}
				else{
					currNode2.downExit = true;
					_nodeMap[(int)(currNode2.gridPos.x), (int)(currNode2.gridPos.y - 1)].upExit = true;
				}
			}
		}
	}
}
