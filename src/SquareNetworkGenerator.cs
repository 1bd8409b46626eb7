/*
 * Builds a fully connected square network in three steps. First spawnNodes fills the node map,
 * then every node gets an exit toward each orthogonal neighbour that exists. Finally numDiagonal
 * diagonal edges are added one at a time, each on a node whose four diagonal directions are all
 * still free and on-grid. Each diagonal is written on both end nodes with opposite directions, so
 * the edge can be used from either side.
 */
using UnityEngine;
using System.Collections.Generic;

public class SquareNetworkGenerator : CustomNetworkGenerator {

    public int numDiagonal;

    public override void generateNodes(ComputerNode[,] _nodeMap, Mission ourMission) {
        _mission = ourMission;

        spawnNodes(_nodeMap);

        for(int i = 0; i < GridManager.instance.gridWidth; i++) {
            for(int j = 0; j < GridManager.instance.gridHeight; j++) {
                ComputerNode node = _nodeMap[i, j];
                // Border nodes get no exit pointing off the grid. For example, on a 3x3 grid the
                // corner (0,0) gets only up and right, and the centre (1,1) gets all four.
                if(j < GridManager.instance.gridHeight - 1) {
                    node.upExit = true;
                }
                if(i < GridManager.instance.gridWidth - 1) {
                    node.rightExit = true;
                }
                if(j > 0) {
                    node.downExit = true;
                }
                if(i > 0) {
                    node.leftExit = true;
                }
            }
        }

        spawnDiagonalEdges(numDiagonal, _nodeMap);
    }

    protected void spawnDiagonalEdges(int numDiagonal, ComputerNode[,] _nodeMap) {
        List<ComputerNode> validNodes = new List<ComputerNode>();

        for(int i = 0; i < numDiagonal; i++) {
            validNodes.Clear();

            //we want to find any nodes without any diagonal edges, and use that one
            for(int j = 0; j < GridManager.instance.gridWidth; j++) {
                for(int k = 0; k < GridManager.instance.gridHeight; k++) {
                    ComputerNode node = _nodeMap[j, k];
                    // A direction counts as blocked if the node already has that diagonal or the
                    // diagonal neighbour would be off the grid.
                    bool upBlocked = node.upRightExit || j == GridManager.instance.gridWidth - 1 || k == GridManager.instance.gridHeight - 1;
                    bool downBlocked = node.downRightExit || j == GridManager.instance.gridWidth - 1 || k == 0;
                    bool downLeftBlocked = node.downLeftExit || j == 0 || k == 0;
                    bool upLeftBlocked = node.upLeftExit || j == 0 || k == GridManager.instance.gridHeight - 1;
                    // Only interior nodes with no diagonal edge qualify. On a 4x4 grid that means
                    // cells with x and y in 1..2, and each new edge removes both of its endpoints
                    // from later picks.
                    if(!upBlocked && !downBlocked && !downLeftBlocked && !upLeftBlocked) {
                        validNodes.Add(node);
                    }
                }
            }

            ComputerNode diagonalNode = GlobalFuncs.getRandom(validNodes);
            int diagX = (int)diagonalNode.gridPos.x;
            int diagY = (int)diagonalNode.gridPos.y;
            // These flags are recomputed for the chosen node with the same border and
            // existing-edge tests used for filtering.
            bool edgeOnUp = diagonalNode.upRightExit || diagX == GridManager.instance.gridWidth - 1 || diagY == GridManager.instance.gridHeight - 1;
            bool edgeOnDown = diagonalNode.downRightExit || diagX == GridManager.instance.gridWidth - 1 || diagY == 0;
            bool edgeOnDownLeft = diagonalNode.downLeftExit || diagX == 0 || diagY == 0;
            bool edgeOnUpLeft = diagonalNode.upLeftExit || diagX == 0 || diagY == GridManager.instance.gridHeight - 1;

            // When exactly one direction is free, that direction is taken. Each branch also sets
            // the opposite exit on the neighbour, which is in range because the direction was not
            // blocked by a border.
            if(!edgeOnUp && edgeOnDown && edgeOnDownLeft && edgeOnUpLeft) {
                diagonalNode.upRightExit = true;
                _nodeMap[diagX + 1, diagY + 1].downLeftExit = true;
                continue;
            }
            if(edgeOnUp && !edgeOnDown && edgeOnDownLeft && edgeOnUpLeft) {
                diagonalNode.downRightExit = true;
                _nodeMap[diagX + 1, diagY - 1].upLeftExit = true;
                continue;
            }
            if(edgeOnUp && edgeOnDown && !edgeOnDownLeft && edgeOnUpLeft) {
                diagonalNode.downLeftExit = true;
                _nodeMap[diagX - 1, diagY - 1].upRightExit = true;
                continue;
            }
            if(edgeOnUp && edgeOnDown && edgeOnDownLeft && !edgeOnUpLeft) {
                diagonalNode.upLeftExit = true;
                _nodeMap[diagX - 1, diagY + 1].downRightExit = true;
                continue;
            }
            else {
                // Random.value lies in [0,1], so the four directions are split into quarters:
                // up-right up to 0.25, down-right up to 0.5, down-left up to 0.75, and up-left
                // above that.
                float randVal = Random.value;
                if(randVal <= 0.25f) {
                    diagonalNode.upRightExit = true;
                    _nodeMap[diagX + 1, diagY + 1].downLeftExit = true;
                } else if(randVal <= 0.5f) {
                    diagonalNode.downRightExit = true;
                    _nodeMap[diagX + 1, diagY - 1].upLeftExit = true;
                } else if(randVal <= 0.75f) {
                    diagonalNode.downLeftExit = true;
                    _nodeMap[diagX - 1, diagY - 1].upRightExit = true;
                } else {
                    diagonalNode.upLeftExit = true;
                    _nodeMap[diagX - 1, diagY + 1].downRightExit = true;
                }
            }
        }
    }
}
