/*
 * On Start, creates the configured piece under the dungeon grid and places it on this spawner's
 * cell or on a random cell outside forbiddenLocations. It then registers the piece with the grid
 * and destroys the spawner.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridPieceSpawner : GridPiece {
	public GameObject gridPieceToSpawn;
	public bool spawnInRandomLocation;
	public Vector2[] forbiddenLocations;

	void Start () {
		GameObject pieceToSpawn = Instantiate(gridPieceToSpawn) as GameObject;
		pieceToSpawn.transform.parent = DungeonGridManager.dungInstance.transform;
		pieceToSpawn.transform.localScale = Vector3.one;
		GridPiece piece = pieceToSpawn.GetComponent<GridPiece>();

		Vector2 newLocation = _gridPos;
		if (spawnInRandomLocation) {
			// Every cell of the width by height grid is a candidate unless it equals a forbidden
			// entry, e.g. a 3 by 2 grid with (0,0) forbidden leaves 5 candidates.
			List<Vector2> possiblePositions = new List<Vector2>(GridManager.instance.gridWidth * GridManager.instance.gridHeight);
			for (int i = 0; i < GridManager.instance.gridWidth; i++) {
				for (int j = 0; j < GridManager.instance.gridHeight; j++) {
					bool isForbidden = false;
					Vector2 testPos = new Vector2(i, j);
					foreach (Vector2 forbiddenPos in forbiddenLocations) {
						if (testPos == forbiddenPos) {
							isForbidden = true;
							break;
						}
					}
					if (isForbidden) {
						continue;
					}
					possiblePositions.Add(testPos);
				}
			}

			// If every cell is forbidden, the piece falls back to the spawner's own cell.
			if (possiblePositions.Count > 0) {
				newLocation = GlobalFuncs.getRandom(possiblePositions);
			}
		}

		Vector2 startCoords = GridManager.instance.toActualCoord(newLocation);
		piece.x = startCoords.x;
		piece.y = startCoords.y;
		piece.gridPos = newLocation;
		piece.nextPoint = newLocation;
		piece.initType();
		GridManager.instance.addToCurrentGrid(piece);

		// The spawner exists only to place the piece, so it removes itself after this single
		// Start.
		Destroy(this.gameObject);
	}
}
