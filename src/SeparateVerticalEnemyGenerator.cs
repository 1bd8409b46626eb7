/*
 * Places the mission's enemies one at a time, each on a random non-player cell whose row has no
 * enemy yet, so enemies spread over separate rows while rows remain. Must-spawn prefabs are used
 * first, in order, and random picks from maybeSpawnEnemies fill the rest. Once every row holds an
 * enemy, any non-player cell is a candidate.
 */
using UnityEngine;
using System.Collections.Generic;

public class SeparateVerticalEnemyGenerator : CustomObjectGenerator {

    public override void generateEnemies(ComputerNode[,] _nodeMap, Mission ourMission) {
        // The capacity is only a sizing hint; the list is cleared and refilled for each enemy.
        List<Vector2> edgeNodes = new List<Vector2>(GridManager.instance.gridWidth * (GridManager.instance.gridHeight - 1));

        DungeonMission dungMission = ourMission as DungeonMission;
        for(int i = 0; i < dungMission.numEnemies; i++) {
            edgeNodes.Clear();
            //find a node other than the player's whose row holds no enemy yet
            for(int j = 0; j < GridManager.instance.gridWidth; j++) {
                for(int k = 0; k < GridManager.instance.gridHeight; k++) {
                    Vector2 pos = new Vector2(j, k);
                    if(pos != ourMission.PlayerGridPos) {
                        // Each enemy is added to the grid before the next pass, so earlier
                        // placements already mark their rows here.
                        if(!axisContainsEnemy(k)) {
                            edgeNodes.Add(pos);
                        }
                    }
                }
            }
            // Fallback for when every row has an enemy: every cell except the player's is allowed,
            // even ones already holding an enemy.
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
            // Index i walks mustSpawnEnemies first. For example, with numEnemies 4 and two
            // must-spawn prefabs, enemies 0 and 1 use them and enemies 2 and 3 are random.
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
    /// Checks a single row, y = yAxis; both generators look for the enemy flag.
    /// </summary>
    protected bool axisContainsEnemy(int yAxis) {
        // Walks x across the whole width at the fixed y, and any inhabitant flagged ENEMY_TYPE
        // makes the row count as taken.
        for(int i = 0; i < GridManager.instance.gridWidth; i++) {
            Vector2 checkPos = new Vector2(i, yAxis);
            foreach(GridPiece piece in GridManager.instance.currentGridInhabitants(checkPos)) {
                if(piece.hasType(GridPiece.ENEMY_TYPE)) {
                    return true;
                }
            }
        }
        return false;
    }
}
