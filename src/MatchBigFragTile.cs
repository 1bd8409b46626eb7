/*
 * Explodes a fragmentation tile. Each in-grid neighbour from MatchPiece.allDirs gets an explosion
 * piece unless an error window covers it or a piece there is non-flammable. Then one explosion is
 * placed on the tile's own spot, the sound plays once, and the tile dies.
 */
using UnityEngine;

public class MatchBigFragTile : MatchFragTile {
	public override void doExplosion(){
		foreach (MatchPiece.Dir dir in MatchPiece.allDirs){
			Vector2 gridCoord = MatchPiece.pointFromDir(_gridPos, dir);

			if (!MatchManager.instance.inGrid(gridCoord)){
				continue;
			}

			// The error-window count is checked first, so the physics query runs only while such
			// windows exist.
			if (ErrorWindow.numErrorWindows != 0 && Physics2D.OverlapPoint(MatchManager.instance.toWorldCoord(gridCoord), LayerMask.GetMask("Error"))){
	            continue;
	        }

			bool stillClear = true;
			foreach (MatchPiece p in MatchManager.instance.currentGridInhabitants(gridCoord)){
				if (p.hasType(NON_FLAMMABLE_TYPE)) stillClear = false;
			}
			if (!stillClear) continue;


			Vector2 actualCoord = MatchManager.instance.toActualCoord(gridCoord);
			GameObject obj = Instantiate(explosionPrefab) as GameObject;
			obj.transform.parent = MatchManager.instance.transform;
			obj.transform.localScale = Vector3.one;
			MatchPiece p2 = obj.GetComponent<MatchPiece>();
       		p2.x = actualCoord.x;
        	p2.y = actualCoord.y;
        	p2.init();
        	MatchManager.instance.addToCurrentGrid(p2);
		}

		MatchManager.instance.playExplosionSound();

		// The centre explosion uses the tile's own x and y rather than a converted grid
		// coordinate, and it is added to the grid before die() runs.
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
