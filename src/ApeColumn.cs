/*
 * A boss that dodges death within its own column. die() only raises a flag. The next Update picks
 * a random cell in the current column with no type-8 piece, moves the boss there, and taunts. Only
 * an all-blocked column leads to actuallyDie and the base death.
 */
using System.Collections.Generic;
using UnityEngine;

public class ApeColumn : MatchEnemy {

	protected bool _dodgeNextUpdate = false;
	
	public string[] enemyDodgePhrases;
	
	public override void die() {
		_dodgeNextUpdate = true;
	}
	
	public void actuallyDie() {
		base.die();
	}
	
	public override void Update() {
		base.Update();
		
		if (_dodgeNextUpdate) {
			_dodgeNextUpdate = false;
			
			// Relocate to a random, open space location in our column
			
			List<Vector2> localPoints = new List<Vector2>();
			
			// Only cells in column _gridPos.x are candidates, including the boss's current cell,
			// so a dodge can leave it where it was.
			for (int y = 0; y < MatchManager.instance.gridHeight; y++) {
				Vector2 testPoint = new Vector2(_gridPos.x,y);
				
				bool occupied = false;
				foreach (MatchPiece piece in MatchManager.instance.currentGridInhabitants(testPoint)) {
					if (piece.hasType(8)) { // Wall
						occupied = true;
					}
				}
				if (!occupied) {
					localPoints.Add(testPoint);
				}
			}
			
			if (localPoints.Count == 0) {
				actuallyDie(); // Oblit outta here I guess
				return;
			}
			
			Vector2 newPoint = GlobalFuncs.getRandom(localPoints);
			
			// Swoop to that point
			audio.PlayOneShot(spawnSound);
			
			Instantiate(explosionPrefab,transform.position - Vector3.forward * 2.0f,Quaternion.identity);
			
			// World position and grid position are updated together, so the two stay in step.
			Vector2 actualPoint = MatchManager.instance.toActualCoord(newPoint);
			x = actualPoint.x;
			y = actualPoint.y;
			_gridPos = newPoint;
			_nextPoint = newPoint;
			
			MatchManager.instance.activateEnemyTauntWindow(_name,GlobalFuncs.getRandom(enemyDodgePhrases));
		}
	}
	
}
