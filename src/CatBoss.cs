/*
 * A boss that walks toward the nearest tile of tileTypeToChase and reacts to the tile under it on
 * each full turn. On a Frag it swaps in a big bomb, and on a BigFrag a biggest bomb, with a zap
 * and a sound, then takes its normal turn. On a BiggestFrag it takes only the normal turn. On any
 * other tile, or on no tile, it drops a tileExplosionPrefab piece on its own position and shields
 * itself from one die() call. It also sets up a retreat and an attack for when the grid settles.
 * Spawning is refused on Computer pieces with a visible clue and on type-128 pieces.
 */
using UnityEngine;

public class CatBoss : MatchEnemy {
	
	public MatchTile.MatchType tileTypeToChase;
	
	public GameObject tileExplosionPrefab;
	public GameObject bigBombTilePrefab;
	public GameObject biggestBombTilePrefab;
	public GameObject tileZapPrefab;
	public AudioClip trashSound;
	
	/// <summary>
	/// Set only by the self-explosion branch and cleared by the next die() call, so it absorbs
	/// exactly one death.
	/// </summary>
	protected bool _invulnerableForOneTurn = false;
	
	public bool invulnerableForOneTurn {
		get { return _invulnerableForOneTurn; }
		set { _invulnerableForOneTurn = value; }
	}
	
	/// <summary>
	/// While the flag is set, die() only clears the flag and returns, so the second call kills the
	/// boss.
	/// </summary>
	public override void die() {
		if (_invulnerableForOneTurn) {
			_invulnerableForOneTurn = false; // Reset it
			return;
		}
		
		base.die();
	}
	
	/// <summary>
	/// The base check is never consulted, so any cell passes unless it holds one of the two
	/// blockers below.
	/// </summary>
	public override bool canSpawnOnPoint(Vector2 point) {
		foreach (MatchPiece piece in MatchManager.instance.currentGridInhabitants(point)) {
			if (piece.hasType(4)) { // Computer
				if ((piece as MatchComputerNode).clueIsVisible())
					return false;
			}
			if (piece.hasType(128)) { // Enny
				return false;
			}
		}
		
		return true;
	}
	
	protected override void performFullTurn() {
		
		// The tile under the boss's own cell decides which branch runs.
		MatchTile curTile = MatchManager.instance.getTile(_gridPos);
		
		// The Frag and BigFrag branches differ only in which prefab replaces the dead tile, and
		// both copy the old tile's x and y.
		if (curTile != null && curTile.matchType == MatchTile.MatchType.Frag) {
			curTile.die();
			
			GameObject newTile = Instantiate(bigBombTilePrefab) as GameObject;
			newTile.transform.parent = MatchManager.instance.transform;
			newTile.transform.localScale = Vector3.one;
			MatchPiece newTilePiece = newTile.GetComponent<MatchPiece>();
			newTilePiece.x = curTile.x;
			newTilePiece.y = curTile.y;
			newTilePiece.init();
			MatchManager.instance.addToCurrentGrid(newTilePiece);
			
			GameObject zap = Instantiate(tileZapPrefab,newTilePiece.transform.position - Vector3.forward,Quaternion.identity) as GameObject;
			zap.transform.parent = MatchManager.instance.transform;
			
			audio.PlayOneShot(trashSound);
			
			// Just do its regular pursuit...
			base.performFullTurn();
		} else if (curTile != null && curTile.matchType == MatchTile.MatchType.BigFrag) {
			curTile.die();
			
			GameObject newTile = Instantiate(biggestBombTilePrefab) as GameObject;
			newTile.transform.parent = MatchManager.instance.transform;
			newTile.transform.localScale = Vector3.one;
			MatchPiece newTilePiece = newTile.GetComponent<MatchPiece>();
			newTilePiece.x = curTile.x;
			newTilePiece.y = curTile.y;
			newTilePiece.init();
			MatchManager.instance.addToCurrentGrid(newTilePiece);
			
			GameObject zap = Instantiate(tileZapPrefab,newTilePiece.transform.position - Vector3.forward,Quaternion.identity) as GameObject;
			zap.transform.parent = MatchManager.instance.transform;
			
			audio.PlayOneShot(trashSound);
			
			// Just do its regular pursuit...
			base.performFullTurn();
		} else if (curTile != null && curTile.matchType == MatchTile.MatchType.BiggestFrag) {
			
			// Just turn into a paused-pursuit turn
			base.performFullTurn();
			
		} else {
			
			// Explode in place, don't move this turn...
			
			_invulnerableForOneTurn = true;
			
			GlobalAudio.instance.audio.PlayOneShot(explodeSound);
			
			GameObject g = Instantiate(tileExplosionPrefab) as GameObject;
			g.transform.parent = MatchManager.instance.transform;
			g.transform.localScale = Vector3.one;
			MatchPiece piece = g.GetComponent<MatchPiece>();
			// The explosion piece takes the boss's own x and y, so it lands on the boss's cell.
			piece.x = x;
			piece.y = y;
			piece.init();

			_startRetreatOnSettle = true;
			_attackOnSettle = true;
			
			_gridSettled = false;

		}
		
	}
	
	/// <summary>
	/// Each step moves at most one cell along the shortest path found to a target tile.
	/// </summary>
	protected override void takeStep() {
		
		// If we're already on a target tile, just end our turn
		MatchTile curTile = MatchManager.instance.getTile(_gridPos);
		
		// Standing on a target-type tile ends the turn without moving.
		if (curTile != null && curTile.matchType == tileTypeToChase) {
			endTurn();
			return;
		}
		
		// Find all the tiles of the target type in the current grid, find the one with the closest path, and go to it if we can!
		MatchTile targetTile = null;
		float minPath = -1;
		Vector2[] bestPath = null;
		
		for (int x = 0; x < MatchManager.instance.gridWidth; x++) {
			for (int y = 0; y < MatchManager.instance.gridHeight; y++) {
				MatchTile tile = MatchManager.instance.getTile(new Vector2(x,y));
				if (tile != null && tile.matchType == tileTypeToChase) {
					// canEnterPoint limits the path; an unreachable tile returns null and is
					// skipped.
					Vector2[] path = MatchManager.instance.pathToPoint(_gridPos,tile.gridPos,canEnterPoint);
					if (path == null)
						continue;
					float pathLength = path.Length;
					// Only a strictly shorter path replaces the current pick, so ties keep the
					// first tile in column-major order. Example: paths of length 4 to (1,2) and
					// (3,0) keep (1,2).
					if (targetTile == null || pathLength < minPath) {
						targetTile = tile;
						minPath = pathLength;
						bestPath = path;
					}
				}
			}
		}
		
		// If no target tile can be reached, the turn ends with no move.
		if (targetTile == null) {
			endTurn();
			return;
		}
		
		// Entry 1 is taken as the next cell. A one-entry path leaves _nextPoint unchanged.
		if (bestPath.Length > 1) {
			_nextPoint = bestPath[1];
			
			// Sound and shake play only when the next cell differs from the current one.
			if (_gridPos != _nextPoint) {
				audio.PlayOneShot(walkSound);
				_statusBarSprite.shake();
			}
		}
	}
	
}
