/*
 * Same explosion as the other fragmentation tile, but the neighbours come from a three-by-three
 * box around the tile's cell. That gives up to eight cells, and each is skipped if it is outside
 * the grid, under an error window, or holding a non-flammable piece.
 */
using UnityEngine;

public class MatchBiggestFragTile : MatchFragTile {
	public override void doExplosion(){
		for (int i = (int)_gridPos.x - 1; i <= (int)_gridPos.x + 1; i++){
			for (int j = (int)_gridPos.y - 1; j <= (int)_gridPos.y + 1; j++){
				// Skips the centre cell, which gets its own explosion after the loop at the tile's
				// x and y.
				if (i == _gridPos.x && j == _gridPos.y){
					continue;
				}

				Vector2 iterationGridCoord = new Vector2(i,j);
				if (!MatchManager.instance.inGrid(iterationGridCoord)){
					continue;
				}

				// Queried only while error windows exist; a hit on the Error layer blocks this
				// cell.
				if (ErrorWindow.numErrorWindows != 0 && Physics2D.OverlapPoint(MatchManager.instance.toWorldCoord(iterationGridCoord), LayerMask.GetMask("Error"))){
					continue;
				}

				bool stillClear = true;
				foreach (MatchPiece p in MatchManager.instance.currentGridInhabitants(iterationGridCoord)){
					if (p.hasType(NON_FLAMMABLE_TYPE)) stillClear = false;
				}
				if (!stillClear) continue;
				
				Vector2 actualCoord = MatchManager.instance.toActualCoord(iterationGridCoord);
				GameObject obj = Instantiate(explosionPrefab) as GameObject;
				obj.transform.parent = MatchManager.instance.transform;
				obj.transform.localScale = Vector3.one;
				MatchPiece p2 = obj.GetComponent<MatchPiece>();
				p2.x = actualCoord.x;
				p2.y = actualCoord.y;
				p2.init();
				MatchManager.instance.addToCurrentGrid(p2);
			}
		}

		MatchManager.instance.playExplosionSound();

		GameObject obj2 = Instantiate(explosionPrefab) as GameObject;
		obj2.transform.parent = MatchManager.instance.transform;
		obj2.transform.localScale = Vector3.one;
		MatchPiece p3 = obj2.GetComponent<MatchPiece>();
		p3.x = x;
		p3.y = y;
		p3.init();
		MatchManager.instance.addToCurrentGrid(p3);
		
		die();
	}
}
