/*
 * A boss that detonates bombs (Frag, BigFrag, BiggestFrag) in the lowest heightThreshold rows. Its
 * first sneak-attack turn replaces one live low bomb per performOurTurn call with a
 * bombExplodePrefab piece. Once no low bomb is left and the grid has settled, it ends the turn and
 * chats. On normal turns it calls doExplosion on one low bomb per call and runs the base turn only
 * when none remain and the grid is settled. It may spawn only on row 0, and never on a Frag tile.
 */
using UnityEngine;

public class BombBottomBoss : MatchEnemy {

	public int heightThreshold = 3;
	
	public GameObject bombExplodePrefab;
	
	protected bool _performingSneakAttack = false;
	
	public override bool canSpawnOnPoint(Vector2 point) {
		if (point.y > 0)
			return false;
		
		foreach (MatchPiece piece in MatchManager.instance.currentGridInhabitants(point)) {
			// Only plain Frag blocks spawning; BigFrag and BiggestFrag cells still go on to the
			// base check.
			if (piece.hasType(1)) { // Tile
				if ((piece as MatchTile).matchType == MatchTile.MatchType.Frag)
					return false;
			}
		}
		
		return base.canSpawnOnPoint(point);
	}
	
	public override void beginSneakAttackTurn() {
		
		if (!_doneSneakAttack) {
			beginTurn();
			
			_performingSneakAttack = true;
			_doneSneakAttack = true;
			// Starting unsettled means the sneak attack cannot finish on its first pass; it needs
			// a settled grid with no low bomb.
			_gridSettled = false;
		} else {
			base.beginSneakAttackTurn();
		}
		
	}
	
	public override void performOurTurn() {
		if (_performingSneakAttack) {
			
			// Find the bottom-most bomb and explode it
			bool explodedNothing = true;
			// The explodedNothing test in the outer loop, together with the inner break, stops the
			// scan after one explosion. Example: with heightThreshold 3 and bombs at (0,4) and
			// (2,1), only (2,1) explodes.
			for (int x = 0; x < MatchManager.instance.gridWidth && explodedNothing; x++) {
				for (int y = 0; y < heightThreshold; y++) {
					MatchTile tile = MatchManager.instance.getTile(new Vector2(x,y));
					if (tile != null && tile.alive && tileIsBomb(tile)) {
						
						// Explode it!
						audio.PlayOneShot(explodeSound);
						
						GameObject g = Instantiate(bombExplodePrefab) as GameObject;
						g.transform.parent = MatchManager.instance.transform;
						g.transform.localScale = Vector3.one;
						MatchPiece piece = g.GetComponent<MatchPiece>();
						piece.x = tile.x;
						piece.y = tile.y;
						piece.init();

						tile.die();

						explodedNothing = false;
						_gridSettled = false;
						break;
					}
				}
			}
			
			if (explodedNothing && _gridSettled) {
				_performingSneakAttack = false;
				endTurn();
				chat("enemy/bombbottom",_name.ToUpper() + ".CHAT");
			}
			
		} else { // In normal take step mode
			// A dead boss does nothing on normal turns.
			if (!_alive)
				return;

			// While we're still in the bottom "n" layers, explode!
			for (int x = 0; x < MatchManager.instance.gridWidth; x++) {
				for (int y = 0; y < heightThreshold; y++) {
					MatchTile tile = MatchManager.instance.getTile(new Vector2(x,y));
					if (tile != null && tileIsBomb(tile)) {
						
						_gridSettled = false;
						
						(tile as MatchFragTile).doExplosion();
						
						// Exit both nested loops too...
						
						return;
					}
				}
			}

			// Any low bomb returns early above, so the base turn waits until the band is clear and
			// the grid has settled.
			if (_gridSettled)
				base.performOurTurn();
		}
	}

	protected bool tileIsBomb(MatchTile tile) {
		return (tile.matchType == MatchTile.MatchType.Frag || tile.matchType == MatchTile.MatchType.BigFrag || tile.matchType == MatchTile.MatchType.BiggestFrag);
	}

}
