/*
 * Places enemies one at a time, each on a random non-player cell whose up-right diagonal has no
 * enemy yet, so they spread over separate diagonals. A diagonal is identified by tracing a cell
 * down-left to where it meets the bottom or left edge. The two single-cell corner diagonals are
 * never chosen while other candidates exist, and any non-player cell is allowed once no candidate
 * remains. Prefab choice and placement follow the same must-spawn-first rule as the row-based
 * generator.
 */
using UnityEngine;
using System.Collections.Generic;

public class SeperateUpRightEnemyGenerator : CustomObjectGenerator {

    public override void generateEnemies(ComputerNode[,] _nodeMap, Mission ourMission) {
        List<Vector2> edgeNodes = new List<Vector2>(GridManager.instance.gridWidth * (GridManager.instance.gridHeight - 1));

        DungeonMission dungMission = ourMission as DungeonMission;
        for(int i = 0; i < dungMission.numEnemies; i++) {
            edgeNodes.Clear();
            //find a node other than the player's whose up-right diagonal holds no enemy yet
            for(int j = 0; j < GridManager.instance.gridWidth; j++) {
                for(int k = 0; k < GridManager.instance.gridHeight; k++) {
                    Vector2 pos = new Vector2(j, k);
                    if(pos != ourMission.PlayerGridPos) {
                        // Cells on the same up-right diagonal share a reference point, so one
                        // enemy check covers the whole line.
                        Vector2 axisReferencePos = findAxisReferencePoint(pos);
                        //first and last nodes on the up-right diagonal aren't good enough
                        if((axisReferencePos.x == 0 && axisReferencePos.y == GridManager.instance.gridHeight - 1) ||
                           (axisReferencePos.x == GridManager.instance.gridWidth - 1 && axisReferencePos.y == 0)) {
                            continue;
                        }

                        // Enemies placed earlier in this loop are already on the grid, so their
                        // diagonals are rejected here.
                        if(!axisContainsEnemy(axisReferencePos)) {
                            edgeNodes.Add(pos);
                        }
                    }
                }
            }

            // Fallback for when no diagonal is free: every cell except the player's is allowed,
            // including the skipped corners.
            if(edgeNodes.Count == 0) {
                for(int j = 0; j < GridManager.instance.gridWidth; j++) {
                    for(int k = 0; k < GridManager.instance.gridHeight; k++) {
                        Vector2 pos = new Vector2(j, k);
                        if(pos != ourMission.PlayerGridPos) {
                            edgeNodes.Add(pos);
                        }
                    }
                }
            }

            GameObject prefabToUse = null;
            // Must-spawn prefabs go first by index, and random maybeSpawnEnemies picks fill the
            // remaining slots.
            if(i < dungMission.mustSpawnEnemies.Length) {
                prefabToUse = dungMission.mustSpawnEnemies[i];
            } else {
                prefabToUse = (GameObject)GlobalFuncs.getRandom(dungMission.maybeSpawnEnemies);
            }

            GameObject enemyObj = (GameObject)GameObject.Instantiate(prefabToUse);
            enemyObj.transform.parent = GridManager.instance.transform;
            enemyObj.transform.localScale = Vector3.one;

            Enemy enemy = enemyObj.GetComponent<Enemy>();

            Vector2 randomGridPos = GlobalFuncs.getRandom(edgeNodes);
            Vector2 randomPos = GridManager.instance.toActualCoord(randomGridPos);
            enemy.x = randomPos.x;
            enemy.y = randomPos.y;
            enemy.initType();

            GridManager.instance.addToCurrentGrid(enemy);
        }
    }

    /// <summary>
    /// Iterates down from the point in question to the bottom left, returning the reference point of the Up-Right axis
    /// </summary>
    protected Vector2 findAxisReferencePoint(Vector2 point) {
        // Steps down-left while both coordinates are positive, so the result always has x or y
        // equal to 0. For example, (3,1) goes to (2,0) and (1,3) goes to (0,2).
        int x = (int)point.x;
        int y = (int)point.y;
        for(; x > 0 && y > 0; x--, y--) {
        }
        return new Vector2(x, y);
    }

    protected bool axisContainsEnemy(Vector2 bottomLeftPoint) {
        // Walks up-right from the reference point until either coordinate leaves the grid, which
        // covers the whole diagonal through the original cell.
        for(int i = (int)bottomLeftPoint.x, j = (int)bottomLeftPoint.y; i < GridManager.instance.gridWidth && j < GridManager.instance.gridHeight; i++, j++) {
            Vector2 checkPos = new Vector2(i, j);
            foreach(GridPiece piece in GridManager.instance.currentGridInhabitants(checkPos)) {
                if(piece.hasType(GridPiece.ENEMY_TYPE)) {
                    return true;
                }
            }
        }
        return false;
    }
}
