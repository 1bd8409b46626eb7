/*
 * One-shot placer that creates a grid piece from a prefab on a random grid cell and then destroys
 * itself. Start scans every cell and skips forbiddenLocations. It prefers cells whose enemy count
 * does not exceed maxEnemiesForSpawn, falls back to any allowed cell, and uses the spawner's own
 * position if no cell is allowed.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyGridPieceSpawner : GridPiece {
	
	public int maxEnemiesForSpawn = 3;
	public GameObject gridPieceToSpawn;
	public Vector2[] forbiddenLocations;
	
	private void Start () {
		GameObject piece = Instantiate(gridPieceToSpawn) as GameObject;
		piece.transform.parent = DungeonGridManager.dungInstance.transform;
		piece.transform.localScale = Vector3.one;
		GridPiece gridPiece = piece.GetComponent<GridPiece>();
		
		Vector2 newGP = _gridPos;
		
		// A capacity of width×height fits every cell, so neither list has to grow.
		List<Vector2>gp = new List<Vector2>(GridManager.instance.gridWidth * GridManager.instance.gridHeight);
		List<Vector2>gpPrefUnoccupied = new List<Vector2>(GridManager.instance.gridWidth * GridManager.instance.gridHeight);
		
		for (int i=0; i < GridManager.instance.gridWidth; i++) {
			for (int j=0; j < GridManager.instance.gridHeight; j++) {
				
				bool isForbidden = false;
				Vector2 candidate = new Vector2(i, j);
				
				// Exact Vector2 equality, so forbidden entries must be whole grid coordinates.
				foreach (Vector2 forbidden in forbiddenLocations) {
					if (candidate == forbidden) {
						isForbidden = true;
						break;
					}
				}
				
				if (isForbidden) {
					continue;
				}
				
				gp.Add(candidate);
				
				int num = 0;
				foreach (GridPiece piece1 in GridManager.instance.currentGridInhabitants(candidate)) {
					if (piece1.hasType(GridPiece.ENEMY_TYPE)) {
						num++;	
					}
				}
				// Cells with up to maxEnemiesForSpawn enemies are preferred: with the default 3, a
				// cell holding 3 enemies qualifies and one holding 4 does not.
				if (num <= maxEnemiesForSpawn) {
					gpPrefUnoccupied.Add(candidate);
				}
				
			}
		}
		if (gpPrefUnoccupied.Count > 0) {
			newGP = GlobalFuncs.getRandom(gpPrefUnoccupied);
		} else if (gp.Count > 0) {
			newGP = GlobalFuncs.getRandom(gp);
		}
		
		// Both world and grid coordinates are set, with nextPoint equal to gridPos, before the
		// piece is registered with the grid.
		Vector2 actualPos = GridManager.instance.toActualCoord(newGP);
		gridPiece.x = actualPos.x;
		gridPiece.y = actualPos.y;
		gridPiece.gridPos = newGP;
		gridPiece.nextPoint = newGP;
		gridPiece.initType();
		GridManager.instance.addToCurrentGrid(gridPiece);
		
		// The spawner removes itself after its single placement.
		Destroy (gameObject);
	}
}
