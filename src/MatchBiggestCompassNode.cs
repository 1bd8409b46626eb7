/*
 * A compass node whose arrow points straight at the enemy's world position instead of snapping to
 * eight angles, and which can light up the cells along that arrow. updateClueText sets both the
 * grid direction and the arrow rotation. activateFlash and startPersistentFlash then walk from
 * this node's cell toward the grid edge in that direction, using lineOverlapsTile on diagonals to
 * keep only the cells the arrow's line crosses. activateTile and checkHeldDownTutorial call
 * tutotrialSeen with two tutorial keys, one on a click and one after a persistent flash has lasted
 * long enough.
 */
using UnityEngine;

public class MatchBiggestCompassNode : MatchCompassNode {
	/// <summary>
	/// The prompt shows only while haveSeenTutorial reports the held-down key as unseen and the
	/// first-battle tutorial is not active.
	/// </summary>
	protected override bool shouldShowClickMe(){
		return (!PersistentHubManager.instance.haveSeenTutorial("bigCompassSecondClicked") && !FlowerFirstBattleTutorial.firstBattleActive);
	}

	public override void updateClueText(){
		if (MatchManager.instance.enemy != null){
			MatchPiece enemy = MatchManager.instance.enemy;

			(arrowSprite.renderer as SpriteRenderer).color = Color.white;
			// The eight checks are mutually exclusive on the signs of the grid differences, so at
			// most one assignment runs. When the enemy sits on this node's own cell, none runs and
			// the previous direction stays.
			if (enemy.gridPos.y > _gridPos.y){
				if (enemy.gridPos.x == _gridPos.x){
					_currentArrowDir = MatchPiece.Dir.UP;
				}
			}

			if (enemy.gridPos.y > _gridPos.y){
				if (enemy.gridPos.x > _gridPos.x){
					_currentArrowDir = MatchPiece.Dir.UPRIGHT;
				}
			}

			if (enemy.gridPos.y == _gridPos.y){
				if (enemy.gridPos.x > _gridPos.x){
					_currentArrowDir = MatchPiece.Dir.RIGHT;
				}
			}

			if (enemy.gridPos.y < _gridPos.y){
				if (enemy.gridPos.x > _gridPos.x){
					_currentArrowDir = MatchPiece.Dir.DOWNRIGHT;
				}
			}

			if (enemy.gridPos.y < _gridPos.y){
				if (enemy.gridPos.x == _gridPos.x){
					_currentArrowDir = MatchPiece.Dir.DOWN;
				}
			}

			if (enemy.gridPos.y < _gridPos.y){
				if (enemy.gridPos.x < _gridPos.x){
					_currentArrowDir = MatchPiece.Dir.DOWNLEFT;
				}
			}

			if (enemy.gridPos.y == _gridPos.y){
				if (enemy.gridPos.x < _gridPos.x){
					_currentArrowDir = MatchPiece.Dir.LEFT;
				}
			}

			if (enemy.gridPos.y > _gridPos.y){
				if (enemy.gridPos.x < _gridPos.x){
					_currentArrowDir = MatchPiece.Dir.UPLEFT;
				}
			}
			// The rotation comes from world positions via Atan2, so it can lie between the eight
			// directions; a world offset of (3,1) gives about 18.4 degrees. lineOverlapsTile later
			// reads this rotation back.
			_targetAngle = (Mathf.Atan2(enemy.transform.position.y - transform.position.y,enemy.transform.position.x - transform.position.x))*Mathf.Rad2Deg;

			// Offsets stay zero here, unlike the diagonal cases of the eight-way compass.
			_leftOffset = 0;
			_rightOffset = 0;

			arrowSprite.localRotation = Quaternion.Euler(0, 0, _targetAngle);
		}else{
			arrowSprite.gameObject.SetActive(false);
		}
	}

	public override void activateFlash(){
		// Refreshes the direction and rotation first, because the switch below and
		// lineOverlapsTile both read them.
		updateClueText();

		// Nothing to flash when there is no enemy or the enemy is on this node's own cell.
		if (MatchManager.instance.enemy == null || MatchManager.instance.enemy.gridPos == _gridPos){
			return;
		}

		// Each case walks outward from the cell next to this node up to the grid edge. Cardinal
		// cases flash every cell in the row or column. Diagonal cases scan the whole quadrant and
		// keep only the cells the arrow's line crosses.
		switch(_currentArrowDir){
			case MatchPiece.Dir.UP:
				for (int i = (int)_gridPos.y+1; i < MatchManager.instance.gridHeight; i++){
					Vector2 playFieldPos = MatchManager.instance.toActualCoord(new Vector2(_gridPos.x,i));
					// toActualCoord gives a position local to the manager and TransformPoint turns
					// it into world space. The z is taken from the prefab, so flashes keep its
					// depth.
					Vector2 flashPosOptimized = MatchManager.instance.transform.TransformPoint(playFieldPos);
					Vector3 flashPos = new Vector3(flashPosOptimized.x, flashPosOptimized.y, flashPrefab.transform.position.z);

					Instantiate(flashPrefab,flashPos,Quaternion.identity);
					// Cells without a tile still get a flash, but only cells that have one are
					// notified.
					MatchTile tile = MatchManager.instance.getTile(new Vector2(_gridPos.x,i));
					if (tile != null){
						tile.onFlashObserved();
					}
				}
				break;
			case MatchPiece.Dir.UPRIGHT:
				for (int j = (int)_gridPos.x+1; j < MatchManager.instance.gridWidth; j++){
					// The quadrant scan starts one column and one row past this cell, so only
					// cells on the forward side of the infinite line are tested.
					for (int k = (int)_gridPos.y+1; k < MatchManager.instance.gridHeight; k++){
						Vector2 playFieldPos = MatchManager.instance.toActualCoord(new Vector2(j,k));
						if (lineOverlapsTile(playFieldPos)){
							Vector2 flashPosOptimized = MatchManager.instance.transform.TransformPoint(playFieldPos);
							Vector3 flashPos = new Vector3(flashPosOptimized.x, flashPosOptimized.y, flashPrefab.transform.position.z);

							Instantiate(flashPrefab,flashPos,Quaternion.identity);
							MatchTile tile = MatchManager.instance.getTile(new Vector2(j,k));
							if (tile != null){
								tile.onFlashObserved();
							}
						}
					}
				}
				break;
			case MatchPiece.Dir.RIGHT:
				for (int j = (int)_gridPos.x+1; j < MatchManager.instance.gridWidth; j++){
					Vector2 playFieldPos = MatchManager.instance.toActualCoord(new Vector2(j,_gridPos.y));
					Vector2 flashPosOptimized = MatchManager.instance.transform.TransformPoint(playFieldPos);
					Vector3 flashPos = new Vector3(flashPosOptimized.x, flashPosOptimized.y, flashPrefab.transform.position.z);

					
					Instantiate(flashPrefab,flashPos,Quaternion.identity);
					MatchTile tile = MatchManager.instance.getTile(new Vector2(j,_gridPos.y));
					if (tile != null){
						tile.onFlashObserved();
					}
				}
				break;
			case MatchPiece.Dir.DOWNRIGHT:
				for (int j = (int)_gridPos.x+1; j < MatchManager.instance.gridWidth; j++){
					for (int k = (int)_gridPos.y-1; k >= 0; k--){
						Vector2 playFieldPos = MatchManager.instance.toActualCoord(new Vector2(j,k));
						if (lineOverlapsTile(playFieldPos)){
							Vector2 flashPosOptimized = MatchManager.instance.transform.TransformPoint(playFieldPos);
							Vector3 flashPos = new Vector3(flashPosOptimized.x, flashPosOptimized.y, flashPrefab.transform.position.z);

							Instantiate(flashPrefab,flashPos,Quaternion.identity);
							MatchTile tile = MatchManager.instance.getTile(new Vector2(j,k));
							if (tile != null){
								tile.onFlashObserved();
							}
						}
					}
				}
				break;
			case MatchPiece.Dir.DOWN:
				for (int i = (int)_gridPos.y-1; i >= 0; i--){
					Vector2 playFieldPos = MatchManager.instance.toActualCoord(new Vector2(_gridPos.x,i));
					Vector2 flashPosOptimized = MatchManager.instance.transform.TransformPoint(playFieldPos);
					Vector3 flashPos = new Vector3(flashPosOptimized.x, flashPosOptimized.y, flashPrefab.transform.position.z);

					Instantiate(flashPrefab,flashPos,Quaternion.identity);
					MatchTile tile = MatchManager.instance.getTile(new Vector2(_gridPos.x,i));
					if (tile != null){
						tile.onFlashObserved();
					}
				}
				break;
			case MatchPiece.Dir.DOWNLEFT:
				for (int j = (int)_gridPos.x-1; j >= 0; j--){
					for (int k = (int)_gridPos.y-1; k >= 0; k--){
						Vector2 playFieldPos = MatchManager.instance.toActualCoord(new Vector2(j,k));
						if (lineOverlapsTile(playFieldPos)){
							Vector2 flashPosOptimized = MatchManager.instance.transform.TransformPoint(playFieldPos);
							Vector3 flashPos = new Vector3(flashPosOptimized.x, flashPosOptimized.y, flashPrefab.transform.position.z);
							
							Instantiate(flashPrefab,flashPos,Quaternion.identity);
							MatchTile tile = MatchManager.instance.getTile(new Vector2(j,k));
							if (tile != null){
								tile.onFlashObserved();
							}
						}
					}
				}
				break;
			case MatchPiece.Dir.LEFT:
				for (int j = (int)_gridPos.x-1; j >= 0; j--){
					Vector2 playFieldPos = MatchManager.instance.toActualCoord(new Vector2(j,_gridPos.y));
					Vector2 flashPosOptimized = MatchManager.instance.transform.TransformPoint(playFieldPos);
					Vector3 flashPos = new Vector3(flashPosOptimized.x, flashPosOptimized.y, flashPrefab.transform.position.z);
					
					Instantiate(flashPrefab,flashPos,Quaternion.identity);
					MatchTile tile = MatchManager.instance.getTile(new Vector2(j,_gridPos.y));
					if (tile != null){
						tile.onFlashObserved();
					}
				}
				break;
			case MatchPiece.Dir.UPLEFT:
				for (int j = (int)_gridPos.x-1; j >= 0; j--){
					for (int k = (int)_gridPos.y+1; k < MatchManager.instance.gridHeight; k++){
						Vector2 playFieldPos = MatchManager.instance.toActualCoord(new Vector2(j,k));
						if (lineOverlapsTile(playFieldPos)){
							Vector2 flashPosOptimized = MatchManager.instance.transform.TransformPoint(playFieldPos);
							Vector3 flashPos = new Vector3(flashPosOptimized.x, flashPosOptimized.y, flashPrefab.transform.position.z);
							
							Instantiate(flashPrefab,flashPos,Quaternion.identity);
							MatchTile tile = MatchManager.instance.getTile(new Vector2(j,k));
							if (tile != null){
								tile.onFlashObserved();
							}
						}
					}
				}
				break;
		}
	}

	/// <summary>
	/// Same traversal as activateFlash, but it spawns persistentFlashPrefab, keeps each TileFlash
	/// in _currentPersistentFlashes and calls onObserved. It does not refresh the direction, so it
	/// uses whatever updateClueText last set.
	/// </summary>
	public override void startPersistentFlash(){
		// Returns before any state changes when the enemy shares this cell, so the countdown below
		// is not started.
		if (MatchManager.instance.enemy.gridPos == _gridPos){
			return;
		}

		_doingPersistentFlash = true;
		// Starts the countdown that checkHeldDownTutorial runs down each frame.
		_persistentFlashCounter = _persistentFlashTutorialTime;

		switch(_currentArrowDir){
			case MatchPiece.Dir.UP:
				for (int i = (int)_gridPos.y+1; i < MatchManager.instance.gridHeight; i++){
					Vector2 playFieldPos = MatchManager.instance.toActualCoord(new Vector2(_gridPos.x,i));
					Vector2 flashPosOptimized = MatchManager.instance.transform.TransformPoint(playFieldPos);
					Vector3 flashPos = new Vector3(flashPosOptimized.x, flashPosOptimized.y, flashPrefab.transform.position.z);

					// The z again comes from flashPrefab, not persistentFlashPrefab.
					GameObject flash = Instantiate(persistentFlashPrefab,flashPos,Quaternion.identity) as GameObject;
					// Each spawned flash's TileFlash goes into the shared list; this method only
					// appends to it.
					_currentPersistentFlashes.Add(flash.GetComponent<TileFlash>());
					MatchTile tile = MatchManager.instance.getTile(new Vector2(_gridPos.x,i));
					if (tile != null){
						tile.onObserved();
					}
				}
				break;
			case MatchPiece.Dir.UPRIGHT:
				for (int j = (int)_gridPos.x+1; j < MatchManager.instance.gridWidth; j++){
					for (int k = (int)_gridPos.y+1; k < MatchManager.instance.gridHeight; k++){
						Vector2 playFieldPos = MatchManager.instance.toActualCoord(new Vector2(j,k));
						if (lineOverlapsTile(playFieldPos)){
							Vector2 flashPosOptimized = MatchManager.instance.transform.TransformPoint(playFieldPos);
							Vector3 flashPos = new Vector3(flashPosOptimized.x, flashPosOptimized.y, flashPrefab.transform.position.z);

							GameObject flash = Instantiate(persistentFlashPrefab,flashPos,Quaternion.identity) as GameObject;
							_currentPersistentFlashes.Add(flash.GetComponent<TileFlash>());
							MatchTile tile = MatchManager.instance.getTile(new Vector2(j,k));
							if (tile != null){
								tile.onObserved();
							}
						}
					}
				}
				break;
			case MatchPiece.Dir.RIGHT:
				for (int j = (int)_gridPos.x+1; j < MatchManager.instance.gridWidth; j++){
					Vector2 playFieldPos = MatchManager.instance.toActualCoord(new Vector2(j,_gridPos.y));
					Vector2 flashPosOptimized = MatchManager.instance.transform.TransformPoint(playFieldPos);
					Vector3 flashPos = new Vector3(flashPosOptimized.x, flashPosOptimized.y, flashPrefab.transform.position.z);
					
					GameObject flash = Instantiate(persistentFlashPrefab,flashPos,Quaternion.identity) as GameObject;
					_currentPersistentFlashes.Add(flash.GetComponent<TileFlash>());
					MatchTile tile = MatchManager.instance.getTile(new Vector2(j,_gridPos.y));
					if (tile != null){
						tile.onObserved();
					}
				}
				break;
			case MatchPiece.Dir.DOWNRIGHT:
				for (int j = (int)_gridPos.x+1; j < MatchManager.instance.gridWidth; j++){
					for (int k = (int)_gridPos.y-1; k >= 0; k--){
						Vector2 playFieldPos = MatchManager.instance.toActualCoord(new Vector2(j,k));
						if (lineOverlapsTile(playFieldPos)){
							Vector2 flashPosOptimized = MatchManager.instance.transform.TransformPoint(playFieldPos);
							Vector3 flashPos = new Vector3(flashPosOptimized.x, flashPosOptimized.y, flashPrefab.transform.position.z);

							GameObject flash = Instantiate(persistentFlashPrefab,flashPos,Quaternion.identity) as GameObject;
							_currentPersistentFlashes.Add(flash.GetComponent<TileFlash>());
							MatchTile tile = MatchManager.instance.getTile(new Vector2(j,k));
							if (tile != null){
								tile.onObserved();
							}
						}
					}
				}
				break;
			case MatchPiece.Dir.DOWN:
				for (int i = (int)_gridPos.y-1; i >= 0; i--){
					Vector2 playFieldPos = MatchManager.instance.toActualCoord(new Vector2(_gridPos.x,i));
					Vector2 flashPosOptimized = MatchManager.instance.transform.TransformPoint(playFieldPos);
					Vector3 flashPos = new Vector3(flashPosOptimized.x, flashPosOptimized.y, flashPrefab.transform.position.z);

					GameObject flash = Instantiate(persistentFlashPrefab,flashPos,Quaternion.identity) as GameObject;
					_currentPersistentFlashes.Add(flash.GetComponent<TileFlash>());
					MatchTile tile = MatchManager.instance.getTile(new Vector2(_gridPos.x,i));
					if (tile != null){
						tile.onObserved();
					}
				}
				break;
			case MatchPiece.Dir.DOWNLEFT:
				for (int j = (int)_gridPos.x-1; j >= 0; j--){
					for (int k = (int)_gridPos.y-1; k >= 0; k--){
						Vector2 playFieldPos = MatchManager.instance.toActualCoord(new Vector2(j,k));
						if (lineOverlapsTile(playFieldPos)){
							Vector2 flashPosOptimized = MatchManager.instance.transform.TransformPoint(playFieldPos);
							Vector3 flashPos = new Vector3(flashPosOptimized.x, flashPosOptimized.y, flashPrefab.transform.position.z);

							GameObject flash = Instantiate(persistentFlashPrefab,flashPos,Quaternion.identity) as GameObject;
							_currentPersistentFlashes.Add(flash.GetComponent<TileFlash>());
							MatchTile tile = MatchManager.instance.getTile(new Vector2(j,k));
							if (tile != null){
								tile.onObserved();
							}
						}
					}
				}
				break;
			case MatchPiece.Dir.LEFT:
				for (int j = (int)_gridPos.x-1; j >= 0; j--){
					Vector2 playFieldPos = MatchManager.instance.toActualCoord(new Vector2(j,_gridPos.y));
					Vector2 flashPosOptimized = MatchManager.instance.transform.TransformPoint(playFieldPos);
					Vector3 flashPos = new Vector3(flashPosOptimized.x, flashPosOptimized.y, flashPrefab.transform.position.z);
					
					GameObject flash = Instantiate(persistentFlashPrefab,flashPos,Quaternion.identity) as GameObject;
					_currentPersistentFlashes.Add(flash.GetComponent<TileFlash>());
					MatchTile tile = MatchManager.instance.getTile(new Vector2(j,_gridPos.y));
					if (tile != null){
						tile.onObserved();
					}
				}
				break;
			case MatchPiece.Dir.UPLEFT:
				for (int j = (int)_gridPos.x-1; j >= 0; j--){
					for (int k = (int)_gridPos.y+1; k < MatchManager.instance.gridHeight; k++){
						Vector2 playFieldPos = MatchManager.instance.toActualCoord(new Vector2(j,k));
						if (lineOverlapsTile(playFieldPos)){
							Vector2 flashPosOptimized = MatchManager.instance.transform.TransformPoint(playFieldPos);
							Vector3 flashPos = new Vector3(flashPosOptimized.x, flashPosOptimized.y, flashPrefab.transform.position.z);
							
							GameObject flash = Instantiate(persistentFlashPrefab,flashPos,Quaternion.identity) as GameObject;
							_currentPersistentFlashes.Add(flash.GetComponent<TileFlash>());
							MatchTile tile = MatchManager.instance.getTile(new Vector2(j,k));
							if (tile != null){
								tile.onObserved();
							}
						}
					}
				}
				break;
		}

	}

	/// <summary>
	/// Tests whether the arrow's line, drawn through this node's x and y at the arrow's current
	/// rotation, crosses a three-by-three square centred on point. Example at 45 degrees with the
	/// node at (0,0): m is 1 and n is 0. Point (3,3) gives a left-edge y of 1.5, inside [1.5,4.5],
	/// so the result is true. Point (3,9) misses all four edges and returns false.
	/// </summary>
	protected bool lineOverlapsTile(Vector2 point){
		// The constant is pi/180, which converts the Euler angle from degrees to radians.
		float angle = 0.0174532925f*arrowSprite.localRotation.eulerAngles.z;
		float m = Mathf.Tan(angle);
		// n is the line's y-intercept, so the line is y = m*x + n through this node's position.
		// Callers build point with toActualCoord, the same kind of value the frag tiles assign to
		// x and y.
		float n = this.y - m*this.x;

		// A half-size of 1.5 makes the test box three units wide around the cell centre.
		float left = point.x - 1.5f;
		float right = point.x + 1.5f;
		float bottom = point.y - 1.5f;
		float top = point.y + 1.5f;

		// The first two checks find where the line meets the vertical edges, and the last two
		// where it meets the horizontal ones.
		float yLeftIntercept = m*left + n;
		if (yLeftIntercept >= bottom && yLeftIntercept <= top){
			return true;
		}

		float yRightIntercept = m*right + n;
		if (yRightIntercept >= bottom && yRightIntercept <= top){
			return true;
		}

		// When m is zero, these divisions give infinity or NaN instead of throwing, so for a flat
		// line only the vertical-edge checks can succeed.
		float xBottomIntercept = (bottom-n)/m;
		if (xBottomIntercept >= left && xBottomIntercept <= right){
			return true;
		}

		float xTopIntercept = (top-n)/m;
		if (xTopIntercept >= left && xTopIntercept <= right){
			return true;
		}


		// An infinite line that touches the square must cross at least one edge, so four misses
		// mean no overlap.
		return false;
	}

	/// <summary>
	/// Runs the base activation. Then, only for the BiggestCompass type while the prompt is
	/// showing, it handles the first-click tutorial step.
	/// </summary>
	public override void activateTile(){
		base.activateTile();

		if (matchType == MatchTile.MatchType.BiggestCompass && _clickMeActive){
			if(!PersistentHubManager.instance.haveSeenTutorial("bigCompassSecondClicked")){
				// If the held-down key is still unseen, the prompt is recoloured and every text
				// mesh under it, including the root, shows the hold-down text. Commit applies each
				// text change.
				clickMeObj.GetComponent<tk2dTextMesh>().color = MatchComputerNode.holdDownColor;
				foreach (tk2dTextMesh tm in clickMeObj.GetComponentsInChildren<tk2dTextMesh>()){
					tm.text = "Hold\nDown!";
					tm.Commit();
				}
			}
			// Called on each qualifying click, whether or not the held-down key has been seen.
			PersistentHubManager.instance.tutotrialSeen("bigCompassClicked");
		}
	}

	/// <summary>
	/// Runs the persistent-flash counter down by frame time while the prompt is active, and calls
	/// tutotrialSeen with the held-down key, the same key shouldShowClickMe and activateTile check.
	/// With a time of 1.5 and frames of 0.02 seconds, this happens at about the 75th frame.
	/// </summary>
	protected override void checkHeldDownTutorial(){
		if (_clickMeActive && _doingPersistentFlash && _persistentFlashCounter > 0){
			_persistentFlashCounter -= Time.deltaTime;
			// Once the counter is at or below zero, the outer check fails, so the call happens
			// only once per persistent flash.
			if (_persistentFlashCounter <= 0){
				PersistentHubManager.instance.tutotrialSeen("bigCompassSecondClicked");
			}
		}
	}
}
