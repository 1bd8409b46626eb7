/*
 * A boss that does not die when die() is called. The call only raises a flag, and the next Update
 * moves the boss to a random grid cell holding no type-8 piece, plays a sound and an explosion
 * effect, and posts a dodge taunt. Only when no such cell exists does actuallyDie run the base
 * death. After a dodge, the next performOurTurn plays the dodgeChat script once, provided the
 * manager still reports actions left.
 */
using System.Collections.Generic;
using UnityEngine;

public class ApeBoss : MatchEnemy {

	protected bool _dodgeNextUpdate = false;

	public string[] enemyDodgePhrases;
	public string dodgeChat = "Levels/Apenet/apebossdodge";

	protected bool _chatOnSettle = false;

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

			// Relocate to a random, open space location

			List<Vector2> localPoints = new List<Vector2>();

			for (int x = 0; x < MatchManager.instance.gridWidth; x++) {
				for (int y = 0; y < MatchManager.instance.gridHeight; y++) {
					Vector2 testPoint = new Vector2(x,y);

					bool occupied = false;
					// Only inhabitants of type 8 block a cell; other pieces on it do not.
					foreach (MatchPiece piece in MatchManager.instance.currentGridInhabitants(testPoint)) {
						if (piece.hasType(8)) { // Wall
							occupied = true;
						}
					}
					if (!occupied) {
						localPoints.Add(testPoint);
					}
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
			
			// The world position (x, y) and the grid position are both moved, and _nextPoint is
			// set to the same cell.
			Vector2 actualPoint = MatchManager.instance.toActualCoord(newPoint);
			x = actualPoint.x;
			y = actualPoint.y;
			_gridPos = newPoint;
			_nextPoint = newPoint;

			MatchManager.instance.activateEnemyTauntWindow(_name,GlobalFuncs.getRandom(enemyDodgePhrases));

			// Consumed in performOurTurn, which plays the chat once.
			_chatOnSettle = true;
		}
	}

	public override void performOurTurn() {
		if (_chatOnSettle) {
			_chatOnSettle = false;
			
			// Play attack chat related to ape knockout
			if (MatchManager.instance.actions > 0) {
				DungeonEnemy.currentEnemySprite = _startSprite;
				DungeonEnemy.currentEnemyName = _name;
				chat(dodgeChat,_name.ToUpper() + ".CHAT");
			}
		}

		base.performOurTurn();
	}

}
