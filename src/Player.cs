using UnityEngine;

/// <summary>
/// The player's piece on the grid. GridManager begins its turn; at each sync of that turn the piece
/// explores the node it stands on and then moves to a clicked connected node, or takes the next
/// step of a path. A move ends the turn at the next sync when endTurnOnMove is set. Programs lock
/// the clicks (locked), scripted scenes lock all input (inputLocked), and a warp holds the syncs
/// (syncLocked).
/// </summary>
public class Player : GridPiece {
	public AudioClip walkSound;
	public AudioClip clickSound;

	public bool endTurnOnMove = true;

	protected bool _endTurnNextSync;
	public bool endTurnNextSync {
		get { return _endTurnNextSync; }
		set { _endTurnNextSync = value; }
	}

	/// <summary>
	/// Set while a program picks its target or a window is open; clicks on nodes are ignored.
	/// </summary>
	protected bool _locked;
	public bool locked {
		get { return _locked; }
		set { _locked = value; }
	}

	/// <summary>
	/// Set while a scripted scene runs; clicks, programs, items and quitting are refused, but a path
	/// given through pathToPoint is still walked.
	/// </summary>
	protected bool _inputLocked;
	public bool inputLocked {
		get { return _inputLocked; }
		set { _inputLocked = value; }
	}

	/// <summary>
	/// While set the player is not turn-ready, so the whole grid waits, as after a warp.
	/// </summary>
	protected bool _syncLocked;
	public bool syncLocked {
		get { return _syncLocked; }
		set { _syncLocked = value; }
	}

	protected Vector2[] _path;
	protected int _pathIndex;
	protected bool _followingPath;
	public bool followingPath {
		get { return _followingPath; }
		set { _followingPath = value; }
	}

	protected int _stepsTaken;
	public int stepsTaken {
		get { return _stepsTaken; }
		set { _stepsTaken = value; }
	}

	/// <summary>
	/// The cell the player stood on before the current one; equal to the current cell once reset.
	/// </summary>
	protected Vector2 _lastGridPos;
	protected Vector2 _lastDifferentGridPos;
	public Vector2 lastDifferentGridPos {
		get { return _lastDifferentGridPos; }
	}

	public override void initType() {
		_type = PLAYER_TYPE;
	}

	/// <summary>
	/// Registers with the grid at once, so the mission that spawns the player and the manager that
	/// moves it to a saved cell find it before Start.
	/// </summary>
	public override void Awake() {
		base.Awake();
		if(GridManager.instance != null) {
			GridManager.instance.player = this;
		}
	}

	public override void Start() {
		base.Start();
		_lastGridPos = _gridPos;
		_lastDifferentGridPos = _gridPos;
	}

	/// <summary>
	/// The programs get their turn start with the player's.
	/// </summary>
	public override void beginTurn() {
		if(_virus != null && _virus.hostBeginTurn()) {
			return;
		}
		base.beginTurn();
		_endTurnNextSync = false;
		GridManager.instance.programsBeginTurn();
	}

	/// <summary>
	/// Pieces and programs may end the player's turn from outside it; a virus only counts the
	/// turns that really end.
	/// </summary>
	public override void endTurn() {
		if(_isOurTurn && _virus != null && _virus.hostEndTurn()) {
			return;
		}
		base.endTurn();
		GridManager.instance.programsEndTurn();
	}

	public override bool isTurnReady() {
		return base.isTurnReady() && !_syncLocked;
	}

	/// <summary>
	/// Runs first in every sync, once the cells are rebuilt, so pieces acting this sync already see
	/// where the player came from. Any change of cell counts as a step, a warp as well as a walk.
	/// </summary>
	public override void preTurn() {
		if(_gridPos != _lastGridPos) {
			_lastDifferentGridPos = _lastGridPos;
			_lastGridPos = _gridPos;
			_stepsTaken ++;
		}
	}

	/// <summary>
	/// The node under the player is explored at every sync of its turn, once its clue or money is
	/// taken. A move made last sync ends the turn here, when it has landed.
	/// </summary>
	public override void performTurn() {
		if(_virus != null && _virus.hostPreTurn()) {
			return;
		}
		if(_isOurTurn) {
			ComputerNode node = GridManager.instance.currentNode(_gridPos);
			if(node != null && !node.hasClue && !node.hasMoney) {
				node.updateDistText();
			}

			if(_endTurnNextSync) {
				endTurn();
			} else if(_virus == null || !_virus.hostPreOurTurn()) {
				performOurTurn();
				if(_virus != null) {
					_virus.hostPostOurTurn();
				}
			}
		}
		if(_virus != null) {
			_virus.hostPostTurn();
		}
	}

	/// <summary>
	/// A clue or money on the node comes first; then a path being followed takes its next step;
	/// otherwise the hovered connected node is highlighted and a click moves there. A click on a
	/// cell under an error window is not a move.
	/// </summary>
	public override void performOurTurn() {
		if(GridManager.instance.currentState != GridManager.GameState.RUN_STATE) {
			return;
		}

		ComputerNode currentNode = GridManager.instance.currentNode(_gridPos);
		if(currentNode == null) {
			return;
		}

		if(currentNode.hasClue) {
			currentNode.activateClue();
		} else if(currentNode.hasMoney) {
			currentNode.activateMoney();
		} else if(_followingPath && _path != null && _pathIndex < _path.Length) {
			Vector2 nextStep = _path[_pathIndex ++];
			// A link cut since the path was found ends the walk where it is.
			if(!currentNode.isNeighboringPos(nextStep)) {
				stopFollowingPath();
				return;
			}
			walkTo(nextStep);
			// Cleared with the last step, so the walk counts as over once that step has landed.
			if(_pathIndex >= _path.Length) {
				stopFollowingPath();
			}
		} else if(!_locked && !_inputLocked) {
			Vector2 mouseGridPos = GridManager.instance.mouseGridPos();
			if(GridManager.instance.inGrid(mouseGridPos) && currentNode.isNeighboringPos(mouseGridPos)) {
				ComputerNode.hoverNode = GridManager.instance.currentNode(mouseGridPos);

				bool touchingErrorWindow = (ErrorWindow.numErrorWindows > 0 && Physics2D.OverlapPoint(GridManager.instance.toWorldPos(mouseGridPos), LayerMask.GetMask("Error")));
				if(InputMan.mouseUp && !touchingErrorWindow && canEnterPoint(mouseGridPos)) {
					GlobalAudio.instance.audio.PlayOneShot(clickSound, .5f);
					walkTo(mouseGridPos);
				}
			} else {
				ComputerNode.hoverNode = null;
			}
		}
	}

	/// <summary>
	/// Claims the neighbouring point as the next move and pays the price of its node's security
	/// level; the node left behind hides its distance text.
	/// </summary>
	protected void walkTo(Vector2 point) {
		ComputerNode currentNode = GridManager.instance.currentNode(_gridPos);
		ComputerNode targetNode = GridManager.instance.currentNode(point);

		audio.PlayOneShot(walkSound);
		_nextPoint = point;
		currentNode.deactivateDistText();

		changeMoney(-ComputerNode.securityLevelToPrice(targetNode.securityLevel));
		if(endTurnOnMove) {
			_endTurnNextSync = true;
		}
	}

	/// <summary>
	/// Finds the shortest walk over connected nodes to point and follows it one step per turn. No
	/// path, or a point the player already stands on, leaves the player where it is.
	/// </summary>
	public void pathToPoint(Vector2 point) {
		Vector2[] path = GridManager.instance.findAStarPath(_gridPos, point, delegate(Vector2 vertex) {
			return 1;
		});
		if(path == null || path.Length < 2) {
			stopFollowingPath();
			return;
		}
		_path = path;
		// Index 0 is the cell the player stands on.
		_pathIndex = 1;
		_followingPath = true;
	}

	public void stopFollowingPath() {
		_followingPath = false;
		_path = null;
		_pathIndex = 0;
	}

	/// <summary>
	/// For a player put down on a new cell by hand: that cell becomes the whole movement history, so
	/// the move is no step, the path is dropped and the piece does not slide back.
	/// </summary>
	public void resetLastGridPos() {
		_lastGridPos = _gridPos;
		_lastDifferentGridPos = _gridPos;
		stopFollowingPath();
		_currentMovementTarget = new Vector2(x, y);
		_moveSpeed = 0.0f;
	}

	/// <summary>
	/// Costs are negative amounts. In a dungeon the money counter pulses; the grids rewrite their
	/// money text from the new amount every frame.
	/// </summary>
	public void changeMoney(int amount) {
		GridManager.instance.money += amount;
		if(DungeonGridManager.dungInstance != null) {
			DungeonGridManager.dungInstance.moneyPulseText.startPulse();
		}
	}

	/// <summary>
	/// Global money is the network's while a network is loaded, and the total profit of the
	/// missions otherwise.
	/// </summary>
	public void changeGlobalMoney(int amount) {
		if(NetworkGridManager.netInstance != null) {
			NetworkGridManager.netInstance.money += amount;
		} else {
			GridManager.totalProfit += amount;
		}
	}

	public void playAnimation(string stateName) {
		GetComponentInChildren<Animator>().Play(stateName);
	}
}
