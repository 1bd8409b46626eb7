/*
 * Enemy that never walks on its own; it hurts the player on contact and then retreats. Its death
 * and scan reactions wait for its SquidNode's reveal animation. die only marks it to die and shows
 * it half-transparent; performTurn later runs the real death once the node stops revealing. A scan
 * likewise queues a hurt-and-retreat for that moment. When the last enemy is destroyed, it kills
 * any piece buried on its tile and spawns an exit there.
 */
using UnityEngine;

public class DungeonSquidEnemy : DungeonEnemy {
	
	public GameObject exitPrefab;
	
	protected bool _dieAfterReveal;
	protected bool _retreatAfterScan;
	
	public override void initType () {
		// Replaces all type flags rather than adding to them, and does not call the base initType.
		_type = SQUID_TYPE | ENEMY_TYPE;
	}
	
	public override void die () {
		if (_alive) {
			_dieAfterReveal = true;
			_spriteRender.color = Color.white;
			alpha = 0.5f;
		}
	}
	
	public override bool isTurnReady() {
		// While a death or scan retreat is pending, the turn is not ready until the node finishes
		// revealing.
		return base.isTurnReady() && ((!_dieAfterReveal && !_retreatAfterScan) || !(GridManager.instance.currentNode(_gridPos) as SquidNode).isRevealing());
	}
	
	public override bool readyForCollide () {
		return !(GridManager.instance.currentNode(_gridPos) as SquidNode).isRevealing();
	}
	
	public override void onScan () {
		_retreatAfterScan = true;
	}
	
	public override bool scanRetreat () {
		return true;
	}
	
	public override void onCollide (Player player) {
		if (!readyForCollide()) {
			return;
		}
		if (_stunned) {
			return;
		}
		// Contact costs the dungeon one health and starts a retreat of numRetreatsFromPlayer steps
		// instead of a battle.
		player.followingPath = false;
		_retreating = true;
		_turnCounter = 0.1f;
		_waitNextTurn = true;
		_retreatCounter = numRetreatsFromPlayer;

		GridManager.instance.sleep(0.5f);
		
		audio.PlayOneShot(hurtSound);
		Camera.main.GetComponent<ScreenShake>().bigShake();
		DungeonGridManager.dungInstance.flash(0.2f);
		DungeonGridManager.dungInstance.health--;
	}
	
	public override void onPieceDestroy () {
		base.onPieceDestroy();
		
		// Only the last enemy leaves an exit, and any piece buried on the tile is killed first so
		// the exit takes its place.
		if (GridManager.instance.enemies.Count == 0) {
			BuriedPiece toDestroy = GridManager.instance.getBuried(_gridPos);
			if (toDestroy != null) {
				toDestroy.die();
			}
						
			GameObject exitPiece = Instantiate(exitPrefab) as GameObject;
			exitPiece.transform.parent = GridManager.instance.transform;
			exitPiece.transform.localScale = Vector3.one;
			GridPiece gridPiece = exitPiece.GetComponent<GridPiece>();
			gridPiece.x = x;
			gridPiece.y = y;
			DungeonGridManager.dungInstance.exit = gridPiece as DungeonExit;
			// Grid and next positions copy the squid's, so the exit is on the same tile from the
			// start and is fully visible.
			gridPiece.gridPos = _gridPos;
			gridPiece.nextPoint = gridPiece.gridPos;
			gridPiece.alpha = 1.0f;
		}
	}
	
	public override void performTurn () {
		
		// The death deferred by die runs here once the reveal has ended.
		if (_dieAfterReveal && !(GridManager.instance.currentNode(_gridPos) as SquidNode).isRevealing()) {
			base.die ();
		}
		
		if (_retreatAfterScan) {
			// While the node is still revealing, the method returns before base performTurn, so
			// the scan retreat waits for a later turn.
			if (readyForCollide ()) {
				_retreatCounter = numRetreatsFromPlayer;
				_turnCounter = 0.5f;
				_waitNextTurn = true;

				GridManager.instance.sleep(0.5f);
				
				audio.PlayOneShot(hurtSound);
				Camera.main.GetComponent<ScreenShake>().bigShake();
				
				_retreating = true;
				_retreatAfterScan = false;
				alpha = 1.0f;
			} else {
				return;
			}
		}
		
		base.performTurn ();
	}
	
	public override void performOurTurn () {
		if (GridManager.instance.currentState == GridManager.GameState.TRANSITION_STATE) {
			return;
		}
		
		// A player already standing on the squid's tile triggers the collision at the start of the
		// squid's turn.
		if (!_retreating && _alive) {
			foreach (GridPiece piece in GridManager.instance.currentGridInhabitants(_gridPos)) {
				if (piece.hasType(GridPiece.PLAYER_TYPE)) {
					onCollide(piece as Player);
					return;
				}
			}
		}
		// Retreat steps run one per turn until the counter is spent, and then the turn ends.
		if (_retreating) {
			if (_retreatCounter > 0) {
				tryRetreatOneStep();
			} else {
				_retreating = false;
				endTurn();
			}
		} else if (_endTurnNextSync) {
			endTurn();
		} else if (!_dying) {
			walk ();
		}
	}
	
	protected override void walk () {
		// Stops the player's path whenever the squid would walk, and ends the turn without moving.
		GridManager.instance.player.followingPath = false;
		endTurn();
	}
	
	
	protected override bool shouldAppear() {
		bool detected = false;
		Vector2 gridPos = GridManager.instance.toGridCoord(x, y);
		foreach (GridPiece piece in GridManager.instance.currentGridInhabitants(gridPos)) {
			if (piece.hasType(GridPiece.DETECTED_TYPE)) {
				detected = true;
			}
		}
		// Visible when a detected-type piece shares its tile, or once it is marked to die.
		return detected || _dieAfterReveal;
	}
	
	

}
