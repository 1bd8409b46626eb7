/*
 * A guide that walks a random path and makes the player repeat it mirrored left to right. After
 * two frames it builds its path and the mirrored one from the player's cell, moves the exit to the
 * mirrored end and opens an intro or retry chat. Closing that chat starts the walk a second later,
 * during which player input is locked and each step pauses. Afterwards each player move is checked
 * against the mirrored path: a wrong step rebuilds the level unless an active enemy stands there,
 * and reaching the end unlocks the exit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MimicMonkey : GridPiece {
	/// <summary>
	/// Both paths hold numPathSteps + 1 points, with index 0 as the start; _mirrorPath starts at
	/// the player's cell.
	/// </summary>
	protected Vector2[] _myPath;
	protected Vector2[] _mirrorPath;
	protected int _myPathIndex;
	/// <summary>
	/// Index in _mirrorPath of the next cell the player must reach; it starts at 1 and is clamped
	/// to the last index.
	/// </summary>
	protected int _playerPathIndex;
	/// <summary>
	/// The player position already checked, so turns in which the player did not move are ignored.
	/// </summary>
	protected Vector2 _lastPlayerPos;

	protected bool _hasPath;
	protected bool _followingPath;
	protected bool _hasUnlockedExit;
	protected bool _givenEnemySpeech;

	public int numPathSteps = 5;
	public AudioClip moveSound;
	public AudioClip leaveSound;
	public float pauseOnEachPath = 0.8f;
	protected float _pauseCounter;
	public GameObject disappearPrefab;
	public string npcName = "@mlc";

	public string introChatFilename;
	protected Sprite _chatSprite;
	
	protected float wobbleInterval = 0.03f;
	protected float _wobbleCounter;
	protected float wobbleAngle = 15f;

	public string failChatFilename;
	public string enemyOffPathFilename;

	public bool dontReturnToStartOfPath;

	/// <summary>
	/// Static, so it outlives this instance, and every later build shows failChatFilename instead
	/// of the intro.
	/// </summary>
	public static bool shownFirstIntroAlready = false;

	public override bool isTurnReady () {
		// The monkey's turn also waits until the per-step pause has counted down.
		return base.isTurnReady () && _pauseCounter <= 0f;
	}

	public override void Start () {
		base.Start();

		_chatSprite = _spriteRender.sprite;

		Player player = GridManager.instance.player;
		// Input stays locked until the monkey has walked its whole path.
		player.inputLocked = true;

		StartCoroutine(buildPath());
	}

	protected IEnumerator buildPath () {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		GridManager.instance.moveToFrontOfGridPieces(this);

		Player player = GridManager.instance.player;

		_myPath = new Vector2[numPathSteps + 1];
		_mirrorPath = new Vector2[numPathSteps + 1];
		_myPath[0] = _gridPos;
		_mirrorPath[0] = player.gridPos;

		Vector2 currentPoint = _gridPos;
		Vector2 currentMirrorPoint = player.gridPos;

		List<GridPiece.Dir> _possibleDirs = new List<GridPiece.Dir>(8);
		for (int i = 0; i < numPathSteps; i++) {
			ComputerNode currentNode = GridManager.instance.currentNode(currentPoint);
			_possibleDirs.Clear();
			foreach (GridPiece.Dir maybeDir in GridPiece.allDirs) {
				Vector2 maybeNextPoint = GridPiece.pointFromDir(currentPoint, maybeDir);
				if (!GridManager.instance.inGrid(maybeNextPoint)) {
					continue;
				}
				// With dontReturnToStartOfPath set, the start cell is never chosen as a step,
				// though other cells may be revisited.
				if (dontReturnToStartOfPath && maybeNextPoint == _myPath[0]) {
					continue;
				}

				// Only directions linked from the current node qualify, so the monkey's path
				// follows node connections; the mirrored steps are not checked against the grid.
				if (currentNode.isNeighboringPos(maybeNextPoint)) {
					_possibleDirs.Add(maybeDir);
				}
			}
			GridPiece.Dir nextDir = GlobalFuncs.getRandom(_possibleDirs);

			Vector2 nextPathPoint = GridPiece.pointFromDir(currentPoint, nextDir);
			// Mirroring swaps only the left and right component, e.g. UPRIGHT becomes UPLEFT, and
			// up or down stays the same.
			Vector2 nextMirrorPoint = GridPiece.pointFromDir(currentMirrorPoint, horizontalMirrorDir(nextDir));

			_myPath[i+1] = nextPathPoint;
			_mirrorPath[i+1] = nextMirrorPoint;
			currentPoint = nextPathPoint;
			currentMirrorPoint = nextMirrorPoint;
		}

		// The exit is moved to the mirrored path's last point and re-added to the grid, so the
		// correct route ends on the exit.
		Vector2 actualExitPos = GridManager.instance.toActualCoord(_mirrorPath[_mirrorPath.Length - 1]);
		DungeonExit exit = DungeonGridManager.dungInstance.exit;
		exit.x = actualExitPos.x;
		exit.y = actualExitPos.y;
		exit.gridPos = _mirrorPath[_mirrorPath.Length - 1];
		exit.nextPoint = exit.gridPos;
		GridManager.instance.addToCurrentGrid(exit);

		_myPathIndex = 0;
		// The player already stands on _mirrorPath[0], so the first cell checked is index 1.
		_playerPathIndex = 1;
		_lastPlayerPos = player.gridPos;

		DungeonEnemy.currentEnemyName = npcName;
		DungeonEnemy.currentEnemySprite = _chatSprite;
		// Closing the intro or retry chat starts the walk through delayFollowPath.
		DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(delayFollowPath);
        if (!shownFirstIntroAlready) {
			shownFirstIntroAlready = true;
            DungeonGridManager.dungInstance.dungChatWindow.activateFile(introChatFilename, npcName.ToUpper() + ".CHAT");
		}
        else {
			DungeonGridManager.dungInstance.dungChatWindow.activateFile(failChatFilename, npcName.ToUpper() + ".CHAT");
        }
	}

	public void delayFollowPath () {
		Invoke("startFollowingPath", 1f);
	}

	protected void startFollowingPath () {
		_hasPath = true;
		_followingPath = true;
		DungeonGridManager.dungInstance.currentState = GridManager.GameState.RUN_STATE;
	}

	protected GridPiece.Dir horizontalMirrorDir (GridPiece.Dir dir) {
		switch (dir) {
		case GridPiece.Dir.RIGHT:
			return GridPiece.Dir.LEFT;
		case GridPiece.Dir.LEFT:
			return GridPiece.Dir.RIGHT;
		case GridPiece.Dir.UPRIGHT:
			return GridPiece.Dir.UPLEFT;
		case GridPiece.Dir.UPLEFT:
			return GridPiece.Dir.UPRIGHT;
		case GridPiece.Dir.DOWNRIGHT:
			return GridPiece.Dir.DOWNLEFT;
		case GridPiece.Dir.DOWNLEFT:
			return GridPiece.Dir.DOWNRIGHT;
		default:
			return dir;
		}
	}

	public override void performTurn () {
		base.performTurn ();

		// While walking, each turn advances to the next point and sets a pause; the turn after the
		// last point hides the monkey, spawns the disappear effect and unlocks input.
		if (_hasPath && _followingPath) {
			_myPathIndex++;
			if (_myPathIndex < _myPath.Length) {
				_nextPoint = _myPath[_myPathIndex];
				audio.PlayOneShot(moveSound);
				_pauseCounter = pauseOnEachPath;
			} else {
				_followingPath = false;
				Player player = GridManager.instance.player;
				player.inputLocked = false;
				audio.PlayOneShot(leaveSound);
				_spriteRender.enabled = false;
				shouldSort = false;
				Instantiate(disappearPrefab, transform.position, Quaternion.identity);
			}
		} else if (_hasPath) {
			Player player = GridManager.instance.player;
			// Once the walk is done, a check happens only when the player has moved since the last
			// accepted cell.
			if (player.gridPos != _lastPlayerPos) {
				Vector2 correctDir = _mirrorPath[_playerPathIndex];
				if (player.gridPos != correctDir) {
					bool foundEnemy = false;
					foreach (GridPiece piece in GridManager.instance.currentGridInhabitants(player.gridPos)) {
						// An alive, unstunned non-NPC enemy excuses the wrong cell; the move is
						// not recorded, so the player must still reach the expected cell.
						if (piece.hasType(Enemy.ENEMY_TYPE) && !piece.hasType(NPC_TYPE) && piece.alive && !(piece as Enemy).stunned) {
							foundEnemy = true;
						}
					}

					if (!foundEnemy) {
						// Any other wrong cell restarts the level.
						player.stopFollowingPath();
						DungeonGridManager.dungInstance.rebuildLevel();
					} else if (!_givenEnemySpeech) {
						// The off-path speech is given only once per instance.
						_givenEnemySpeech = true;
						DungeonEnemy.currentEnemyName = npcName;
						DungeonEnemy.currentEnemySprite = _chatSprite;
						DungeonGridManager.dungInstance.dungChatWindow.activateFile(enemyOffPathFilename, npcName.ToUpper() + ".CHAT");
					}
					return;
				}

				_lastPlayerPos = player.gridPos;
				_playerPathIndex++;
				// Passing the last point clamps the index and unlocks the exit once; e.g. with 5
				// steps, the fifth correct move raises the index to 6, which is clamped to 5.
				if (_playerPathIndex > _mirrorPath.Length-1 && !_hasUnlockedExit) {
					_playerPathIndex = _mirrorPath.Length-1;
					DungeonGridManager.dungInstance.unlockExit();
					_hasUnlockedExit = true;
				}
			}
		}
	}

	public override void moveToPoint (Vector2 point, float speed) {
		base.moveToPoint (point, speed);

		// Each move tilts the sprite by wobbleAngle and restarts the wobble timer.
		_wobbleCounter = wobbleInterval;
		_spriteRender.transform.localRotation = Quaternion.Euler(0, 0, wobbleAngle);
	}
	
	public override void Update () {
		base.Update();

		if (_pauseCounter > 0f) {
			_pauseCounter -= Time.deltaTime;
		}

		// While moving, the tilt flips sign every wobbleInterval, giving 15 then -15 degrees; when
		// still, the sprite returns upright.
		if (_moveSpeed != 0f) {
			_wobbleCounter -= Time.deltaTime; 
			if (_wobbleCounter <= 0f) {
				float currRot = _spriteRender.transform.localRotation.eulerAngles.z;
				_spriteRender.transform.localRotation = Quaternion.Euler(0, 0, -currRot);
				
				_wobbleCounter = wobbleInterval;
			}
		} else {
			_spriteRender.transform.localRotation = Quaternion.identity;
		}
	}
}
