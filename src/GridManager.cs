/*
 * Runs a turn-based game on a rectangular grid of cells: it instantiates the chosen mission, sizes
 * and positions the grid, keeps each piece in lists by role, and drives the turn cycle every
 * frame. In the run state each frame first flushes queued removals, then passes the turn from the
 * player to neutral objects to enemies and back. Once every piece reports it is turn-ready, it
 * rebuilds the occupancy grid, checks the mission's win and lose conditions, and runs preTurn,
 * performTurn, movement and postTurn over all pieces in list order. The current grid holds pieces
 * by present cell, while the claimed grid collects the cells pieces mean to enter this step.
 * Breadth-first and weighted searches over the mission's node map answer distance and path
 * queries, and button handlers move the state and load scenes, with static fields carrying level
 * and profit across loads.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GridManager : MonoBehaviour {

	public enum GameState { PAUSE_STATE, TEXT_STATE, RUN_STATE, WIN_STATE, LOSE_STATE, MENU_STATE, TRANSITION_STATE,
							STORE_STATE, ITEM_STATE, ITEM_BANK_STATE, EVENT_SEQUENCE_STATE };
	/// <summary>
	/// Starts in the text state, so Update does no turn work until something sets the run state,
	/// for example continueGame or finishResume.
	/// </summary>
	protected GameState _currentState = GameState.TEXT_STATE;

	protected const int GRID_DEPTH = 8;

	public const float CELL_SIZE = 4.25f;
	public AudioClip clickSound;
	public AudioClip startFragSound;
	public AudioClip nothingSound;

	public void playClickSound() {
		GlobalAudio.instance.audio.PlayOneShot(clickSound);
	}

	public void playNothingSound() {
		GlobalAudio.instance.audio.PlayOneShot(nothingSound);
	}

	public GameState currentState {
		get { return _currentState; }
		set { _currentState = value; }
	}

	/// <summary>
	/// Only the pause state counts here; menu, text and transition states also stop turn processing
	/// in Update but report false.
	/// </summary>
	public bool isPaused {
		get { return _currentState == GameState.PAUSE_STATE; }
	}

	public GameObject[] missionTypes;

	/// <summary>
	/// Set in both Awake and Start so other objects can reach the active manager; the last instance
	/// to wake replaces any earlier one.
	/// </summary>
	protected static GridManager _instance;
	public static GridManager instance {
		get { return _instance; }
		set { _instance = value; }
	}

	/// <summary>
	/// Static fields survive scene loads, so level number, profit and the seed flag carry from one
	/// loaded level to the next until a handler resets them.
	/// </summary>
	public static int missionType = 0;
	public static int levelNum = 1;

	public static int currentSeed = -1;
	public static int totalProfit = 0;
	public static bool useSeed = false;

	public enum Turn { PlayerTurn, NeutralTurn, EnemyTurn, SingleEnemyTurn };

	public TextWindow textWindow;
	public StatusBar statusBar;
	public tk2dTextMesh moneyText;
	public tk2dTextMesh moveMoneyText;

	protected Mission _mission;
	public Mission mission {
		get { return _mission; }
	}

	protected bool _initAfterGridDone = false;

	/// <summary>
	/// Indexed [x, y] with one list per cell, since several pieces can share a cell; both arrays
	/// are allocated in generateLevel.
	/// </summary>
	protected List<GridPiece>[,] _currentGrid;
	protected List<GridPiece>[,] _claimedGrid;

	protected List<GridPiece> _gridPieces = new List<GridPiece>();
	protected List<GridPiece> _piecesToRemove = new List<GridPiece>();
	protected List<GridPiece> _piecesToRemoveAndNotKill = new List<GridPiece>();

	/// <summary>
	/// addProgram ignores a program already present, so each program gets beginPlayerTurn,
	/// endPlayerTurn and performSync once per call.
	/// </summary>
	protected List<Program> _programs = new List<Program>(5);

	public void addProgram(Program program) {
		if(!_programs.Contains(program)) {
			_programs.Add(program);
		}
	}

	public void removeProgram(Program program) {
		_programs.Remove(program);
	}

	protected int _money = 10000;
    public bool moneyIsEnergy = false;
	public int money {
        get { return _money; }
        set { _money = value; }
    }

    /// <summary>
    /// In energy mode the stored money is shown divided by ENERGY_TO_MONEY and floored; the
    /// constant is a float, so 12 becomes 2.4 and shows as "2e", while 10000 shows as "2000e".
    /// </summary>
    public string moneyString {
        get {
        	if(moneyIsEnergy) {
        		return string.Format("{0}e", Mathf.FloorToInt(_money/ENERGY_TO_MONEY));
        	}

        	return string.Format("${0}", _money);
        }
    }

    public const float ENERGY_TO_MONEY = 5;

    /// <summary>
    /// Formats any amount by the same rule as moneyString, so prices and balances read in the same
    /// unit.
    /// </summary>
    public string moneyToStr(int money) {
    	if(moneyIsEnergy) {
    		return string.Format("{0}e", Mathf.FloorToInt(money/ENERGY_TO_MONEY));
    	}

    	return string.Format("${0}", money);
    }

	protected Turn _currentTurn;
	public Turn currentTurn {
		get { return _currentTurn; }
	}

	/// <summary>
	/// _canSwitchTurns gates the whole turn-advance block in Update; _playerTurnNext makes the next
	/// advance end every enemy's turn and hand control straight back to the player.
	/// </summary>
	protected bool _canSwitchTurns = true;
	protected bool _playerTurnNext = false;

	protected GridPiece _currentEnemy;
	protected int _currentEnemyIndex = 0;

	protected GridPiece _currentNeutralObj;
	protected int _currentNeutralIndex = 0;

	protected Player _player;
	public Player player {
		get { return _player; }
		set { _player = value; }
	}

	protected Enemy _enemy;
	public Enemy enemy {
		get { return _enemy; }
	}

	protected Treasure _treasure;
	public Treasure treasure {
		get { return _treasure; }
	}

	protected List<GridPiece> _turnEnemies;

	protected List<Treasure> _treasures = new List<Treasure>();
	public List<Treasure> treasures {
		get { return _treasures; }
	}

	protected List<GridPiece> _enemies = new List<GridPiece>();
	public List<GridPiece> enemies {
		get { return _enemies; }
	}

	protected List<GridPiece> _neutralObjects = new List<GridPiece>();
	public List<GridPiece> neutralObjects {
		get { return _neutralObjects; }
	}

	public void continueGame() {
		_currentState = GameState.RUN_STATE;
	}

	/// <summary>
	/// Gives one enemy a turn outside the normal rotation; Update's SingleEnemyTurn branches return
	/// control to the player as soon as that enemy's turn ends.
	/// </summary>
	public void singleTurnEnemy(Enemy enemy) {
		enemy.beginTurn();
		_currentEnemy = enemy;
		_currentTurn = Turn.SingleEnemyTurn;
	}

	public virtual void beginPlayerTurn() {
		_player.beginTurn();
		_currentTurn = Turn.PlayerTurn;
	}

	/// <summary>
	/// A piece can carry several type flags and is added to every matching list. The player type
	/// sets the player and starts its turn at once. Enemy and network enemy both count as enemies,
	/// but only the enemy type also becomes the enemy reference.
	/// </summary>
	public virtual void addPiece(GridPiece piece) {
		_gridPieces.Add(piece);
		if(piece.hasType(GridPiece.PLAYER_TYPE)) {
			_player = piece as Player;
			_player.beginTurn();
		}
		if(piece.hasType(GridPiece.ENEMY_TYPE)) {
			_enemy = piece as Enemy;
			_enemies.Add(piece);
		}
		if(piece.hasType(GridPiece.NETWORK_ENEMY_TYPE)) {
			_enemies.Add(piece);
		}
		if(piece.hasType(GridPiece.TREASURE_TYPE)) {
			_treasure = piece as Treasure;
			_treasures.Add(piece as Treasure);
		}
		if(piece.hasType(GridPiece.NEUTRAL_TYPE)) {
			_neutralObjects.Add(piece);
		}
	}

	/// <summary>
	/// List order matters: Update performs turns in _gridPieces order, so a piece moved to the
	/// front claims its next cell before the others.
	/// </summary>
	public virtual void moveToFrontOfGridPieces(GridPiece piece) {
		_gridPieces.Remove(piece);
		_gridPieces.Insert(0, piece);
	}

	protected GridPiece _pieceWaitingForDestroy = null;


	public virtual void enemyKilled() {}

	public void programsBeginTurn() {
		foreach(Program program in _programs) {
			program.beginPlayerTurn();
		}
	}

	public void programsEndTurn() {
		foreach(Program program in _programs) {
			program.endPlayerTurn();
		}
	}

	/// <summary>
	/// _aboutToWin stops repeated scheduling: the first frame that sees no enemies invokes the
	/// method named enemyDefeated after half a second, and later calls do nothing.
	/// </summary>
	protected virtual void checkEnemies() {
		if(!_aboutToWin && _enemies.Count == 0) {
			_aboutToWin = true;
			Invoke("enemyDefeated", 0.5f);
		}
	}

	protected bool _aboutToWin = false;
	public virtual void enemyDestroyed() {
	}

	public virtual void treasureFound() {
	}


    public virtual void Awake() {
        _instance = this;
    }

	protected virtual GameObject firstMission() {
		return missionTypes[missionType];
	}

	/// <summary>
	/// Order matters here: the mission is created and prepares the level before the public grid
	/// size is copied into the fields generateLevel uses, and the intro text starts only after the
	/// level is built.
	/// </summary>
	public virtual void Start() {
        _instance = this;
		_mission = ((GameObject) Instantiate(firstMission())).GetComponent<Mission>();
		_mission.transform.parent = transform.parent;

		InitFuncs.onInit();

        // When a network player exists the level comes from its settings; otherwise the mission
        // prepares a level on its own.
        if (NetworkPlayer.instance != null) {
            _mission.prepareLevelFromSettings(NetworkPlayer.instance.levelSettings);
        } else {
            _mission.prepareLevel();
        }

		_gridWidth = gridWidth;
		_gridHeight = gridHeight;

		generateLevel();
		_mission.activateIntroText();

		StartCoroutine(delayedInit());
	}

	/// <summary>
	/// Allocates both per-cell grids, creates an empty node map for the mission to fill, and
	/// centres the grid under its parent.
	/// </summary>
	public virtual void generateLevel() {
		_currentGrid = new List<GridPiece>[_gridWidth, _gridHeight];
		for(int x = 0; x < _gridWidth; x ++) {
			for(int y = 0; y < _gridHeight; y ++) {
				_currentGrid[x, y] = new List<GridPiece>(4);
			}
		}

		_claimedGrid = new List<GridPiece>[_gridWidth, _gridHeight];
		for(int x = 0; x < _gridWidth; x ++) {
			for(int y = 0; y < _gridHeight; y ++) {
				_claimedGrid[x, y] = new List<GridPiece>(4);
			}
		}

		constructCurrentGrid();

		_nodeMap = new ComputerNode[_gridWidth, _gridHeight];

		// With width 10 and scale 1, totalWidth is 42.5 and posX is -21.25 + 6 = -15.25, already a
		// multiple of 1/16; a height of 8 gives posY = -17.
		float sideWidth = 12f;
		float totalWidth = _gridWidth * CELL_SIZE * transform.localScale.x;
		float totalHeight = _gridHeight * CELL_SIZE * transform.localScale.y;

		float posX = -totalWidth / 2f + sideWidth / 2f;
		// Rounding to multiples of 1/16 keeps the grid origin on a fixed positional step before
		// the offsets are added.
		float snap = 0.0625f;
		posX = Mathf.RoundToInt(posX / snap) * snap + gridOffsetX;

		float posY = -totalHeight / 2f;
		posY = Mathf.RoundToInt(posY / snap) * snap + gridOffsetY;

		transform.localPosition = new Vector3(posX, posY, transform.localPosition.z);

		_mission.generateLevel(_nodeMap);
	}

	public virtual void waitForPieceDestroy(GridPiece piece) {
		_pieceWaitingForDestroy = piece;
	}

	/// <summary>
	/// Waiting three frames lets objects spawned during level generation finish their own startup
	/// before the grids are rebuilt from their positions and InitAfterGrid runs; Update's run logic
	/// returns early until the flag below is set.
	/// </summary>
	protected System.Collections.IEnumerator delayedInit() {
		yield return 0;
		yield return 0;
		yield return 0;

		constructCurrentGrid();
		constructClaimedGrid();

		foreach(GridPiece piece in _gridPieces) {
			piece.InitAfterGrid();
		}

		_initAfterGridDone = true;
	}

	/// <summary>
	/// Ends the piece's turn if it holds one, so the turn rotation in Update can move on, removes
	/// it from every role list, runs its destroy callback, clears the wait on it, and destroys its
	/// object.
	/// </summary>
	public virtual void removePieceCompletely(GridPiece piece) {
		if(piece != null) {
			if(piece.isOurTurn) {
				piece.endTurn();
			}
			
			_gridPieces.Remove(piece);
			// Pieces added to _enemies through either the enemy or the network enemy flag are removed
			// here.
			if(piece.hasType(GridPiece.ENEMY_TYPE) || piece.hasType(GridPiece.NETWORK_ENEMY_TYPE)) {
				_enemies.Remove(piece);
			} 
			if(piece.hasType(GridPiece.TREASURE_TYPE)) {
				_treasures.Remove(piece as Treasure);
			}
			if(piece.hasType(GridPiece.NEUTRAL_TYPE)) {
				_neutralObjects.Remove(piece);
			}
			piece.onPieceDestroy();

			// Clearing the wait lets Update's turn logic resume on the next frame.
			if(piece == _pieceWaitingForDestroy) {
				_pieceWaitingForDestroy = null;
			}
			DestroyObject(piece.gameObject);
		}
	}

	public virtual void Update() {
        // The label is refreshed every frame in every state, before any early return below.
        if(moneyIsEnergy) {
            moneyText.text = string.Format("Energy:\n{0}", moneyString);
        } else {
            moneyText.text = moneyString;
        }
        moneyText.Commit ();

		if(_currentState == GameState.PAUSE_STATE || _currentState == GameState.TEXT_STATE) {
			return;
		} else if(_currentState == GameState.RUN_STATE) {
			if(!_initAfterGridDone) {
				return;
			}

			// Removals are queued by removeFromGame and flushed here so role lists are not changed
			// while turns are being iterated.
			for(int i = 0; i < _piecesToRemove.Count; i ++) {
				GridPiece piece = _piecesToRemove[i];
				removePieceCompletely(piece);
			}
			
			// Pieces queued by removeFromGameAndNotKill leave every role list but keep their
			// objects and skip onPieceDestroy.
			foreach(GridPiece piece in _piecesToRemoveAndNotKill) {
				if(piece != null) {
					if(piece.isOurTurn) {
						piece.endTurn();
					}
					_gridPieces.Remove(piece);
					if(piece.hasType(GridPiece.ENEMY_TYPE) || piece.hasType(GridPiece.NETWORK_ENEMY_TYPE)) {
						_enemies.Remove(piece);
					} 
					if(piece.hasType(GridPiece.TREASURE_TYPE)) {
						_treasures.Remove(piece as Treasure);
					} 
					if(piece.hasType(GridPiece.NEUTRAL_TYPE)) {
						_neutralObjects.Remove(piece);
					}
				}
			}
			_piecesToRemoveAndNotKill.Clear();
	
			_piecesToRemove.Clear();

	        // Removal callbacks may change the state or set a piece to wait for, so both are
	        // checked again before any turn advances.
	        if(_currentState != GameState.RUN_STATE || _pieceWaitingForDestroy != null) {
	            return;
	        }

			if(_canSwitchTurns) {
				// Rotation runs player, then each neutral object in list order, then each enemy,
				// then the player again; with 2 neutrals and 3 enemies the player's turn is
				// followed by 5 single turns before it returns.
				if(_playerTurnNext) {
					foreach(Enemy enemy in _enemies) {
						if(enemy.isOurTurn) {
							enemy.endTurn();
						}
					}
					beginPlayerTurn();
					_playerTurnNext = false;
				} else if(_currentTurn == Turn.PlayerTurn && _player.isOurTurn) {
					// Still player's turn until function returns
				} else if(_currentTurn == Turn.PlayerTurn && !_player.isOurTurn && _neutralObjects.Count > 0) {
					_currentNeutralIndex = 0;
					_currentNeutralObj = _neutralObjects[_currentNeutralIndex ++];
					_currentNeutralObj.beginTurn();
					_currentTurn = Turn.NeutralTurn;
				} else if(_currentTurn == Turn.PlayerTurn && !_player.isOurTurn && _enemies.Count > 0) {
					_currentEnemyIndex = 0;
					// The enemy list is copied so enemies removed or added during the rotation do
					// not shift the indices used to step through it.
					_turnEnemies = new List<GridPiece>(_enemies);

					_currentEnemy = _turnEnemies[_currentEnemyIndex ++];
					_currentEnemy.beginTurn();
					_currentTurn = Turn.EnemyTurn;
				} else if(_currentTurn == Turn.PlayerTurn && !_player.isOurTurn) {
					beginPlayerTurn();
				} else if(_currentTurn == Turn.NeutralTurn && _currentNeutralObj.isOurTurn && _currentNeutralObj.alive) {
					// Still neutral's turn until function returns
				} else if(_currentTurn == Turn.NeutralTurn && (!_currentNeutralObj.isOurTurn || !_currentNeutralObj.alive)) {
					if(_currentNeutralIndex < _neutralObjects.Count) {
						_currentNeutralObj = _neutralObjects[_currentNeutralIndex ++];
						_currentNeutralObj.beginTurn();
					} else if(_enemies.Count > 0) {
						_currentEnemyIndex = 0;
						_turnEnemies = new List<GridPiece>(_enemies);

						_currentEnemy = _turnEnemies[_currentEnemyIndex ++];
						_currentEnemy.beginTurn();
						_currentTurn = Turn.EnemyTurn;
					} else {
						beginPlayerTurn();
					}
				} else if(_currentTurn == Turn.EnemyTurn && _currentEnemy.isOurTurn && _currentEnemy.alive) {
					// Still enemy's turn until function returns
				} else if(_currentTurn == Turn.EnemyTurn && (!_currentEnemy.isOurTurn || !_currentEnemy.alive)) {
					if(_currentEnemyIndex < _turnEnemies.Count) {
						_currentEnemy = _turnEnemies[_currentEnemyIndex ++];
						_currentEnemy.beginTurn();
					} else {
						beginPlayerTurn();
						_turnEnemies.Clear();
					}
				} else if(_currentTurn == Turn.SingleEnemyTurn && _currentEnemy.isOurTurn) {
					// Still enemy's turn until function returns
				} else if(_currentTurn == Turn.SingleEnemyTurn && !_currentEnemy.isOurTurn) {
					beginPlayerTurn();
				}

			}

			// Any piece that is not turn-ready holds back the whole step for every piece, so all
			// pieces act in lockstep.
			bool canPerformTurns = true;
			foreach(GridPiece piece in _gridPieces) {
				if(!piece.isTurnReady()) {
					canPerformTurns = false;
				}
			}

			if(canPerformTurns) {
				// The grids are rebuilt from positions first so win and lose checks and every
				// piece's turn see current occupancy and an empty claimed grid.
				constructCurrentGrid();
				constructClaimedGrid();

				if(_mission != null) {
					_mission.checkWinCondition();
					_mission.checkLoseCondition();
		        }

		        // A win or loss found just above stops this step before any piece acts.
		        if(_currentState != GameState.RUN_STATE) {
		            return;
		        }

				// turnPerformed is reset for every piece before any turn runs, so performPieceTurn
				// lets each act once in this step.
				foreach(GridPiece piece in _gridPieces) {
					piece.turnPerformed = false;
					piece.preTurn();
				}


				// The indexed loop re-reads Count, so pieces added during a turn also act; a
				// foreach over a List throws if the list changes while it is being enumerated.
				for(int i = 0; i < _gridPieces.Count; i ++) {
					GridPiece piece = _gridPieces[i];
					performPieceTurn(piece);
				}

				// Movement begins only after every piece has chosen its next point, so all choices
				// see the same claimed grid.
				foreach(GridPiece piece in _gridPieces) {
					performTurnMovement(piece);
				}


				foreach(GridPiece piece in _gridPieces) {
					piece.postTurn();
				}

				foreach(Program program in _programs) {
					program.performSync();
				}
			}
		}
	}

	/// <summary>
	/// Public so one piece can run another's turn early; the turnPerformed flag then keeps the
	/// second call from the main loop from acting again. After the turn the piece's target cell,
	/// when inside the grid, is recorded in the claimed grid.
	/// </summary>
	public void performPieceTurn(GridPiece piece) {
		if(!piece.turnPerformed){
			piece.turnPerformed = true;

			piece.performTurn();

			if(inGrid(piece.nextPoint)) {
				int xPos = (int) piece.nextPoint.x;
				int yPos = (int) piece.nextPoint.y;

				_claimedGrid[xPos, yPos].Add(piece);
			}
		}
	}

	/// <summary>
	/// Only pieces whose next point differs from their current cell move, toward the centre of that
	/// cell in local coordinates.
	/// </summary>
	public void performTurnMovement(GridPiece piece) {

		if(piece.nextPoint != piece.gridPos) {
			float speed = piece.moveSpeed;
			Vector2 pos = toActualCoord(piece.nextPoint);
			piece.moveToPoint(pos, speed);

			// An enemy moving stops the player from following a path.
			if(piece.hasType(GridPiece.ENEMY_TYPE)) {
				_player.followingPath = false;
			}
		} 
	}

	/// <summary>
	/// Rebuilds occupancy from each piece's position and stores the cell on the piece as gridPos;
	/// pieces outside the grid get a gridPos but appear in no cell.
	/// </summary>
	public void constructCurrentGrid() {
		for(int x = 0; x < _gridWidth; x ++) {
			for(int y = 0; y < _gridHeight; y ++) {
				_currentGrid[x, y].Clear();
			}
		}

		foreach(GridPiece piece in _gridPieces) {
			Vector2 pos = toGridCoord(piece.x, piece.y);
			piece.gridPos = pos;
			if(inGrid(pos)) {
				int x = (int) pos.x;
				int y = (int) pos.y;
				_currentGrid[x, y].Add(piece);
			}
		}
	}

	/// <summary>
	/// Only clears the claimed grid; it is refilled as pieces perform their turns.
	/// </summary>
	public void constructClaimedGrid() {
		for(int x = 0; x < _gridWidth; x ++) {
			for(int y = 0; y < _gridHeight; y ++) {
				_claimedGrid[x, y].Clear();
			}
		}
	}

	/// <summary>
	/// gridPos is used as an index directly, so the piece's gridPos must lie inside the grid.
	/// </summary>
	public void removeFromCurrentGrid(GridPiece piece) {
		int x = (int) piece.gridPos.x;
		int y = (int) piece.gridPos.y;
		_currentGrid[x, y].Remove(piece);
	}

    protected ComputerNode[,] _nodeMap;

    /// <summary>
    /// Indexes the node map directly, so the point must lie inside the grid; cells with no node
    /// return null.
    /// </summary>
    public ComputerNode currentNode (Vector2 point) {
        return _nodeMap[(int) point.x, (int) point.y];
    }

    /// <summary>
    /// Returns the first piece in the cell with the buried type flag, or null when the cell holds
    /// none or lies outside the grid.
    /// </summary>
    public BuriedPiece getBuried(Vector2 point) {
    	foreach(GridPiece piece in currentGridInhabitants(point)) {
    		if(piece.hasType(GridPiece.BURIED_TYPE)) {
    			return piece as BuriedPiece;
    		}
    	}
    	return null;
    }

    public Virus getVirus(Vector2 point) {
        foreach(GridPiece piece in currentGridInhabitants(point)) {
            if(piece.hasType(GridPiece.VIRUS_TYPE)) {
                return piece as Virus;
            }
        }
        return null;
    }

    public void setNode (Vector2 point, ComputerNode node) {
        _nodeMap[(int) point.x, (int) point.y] = node;
    }

    protected int _gridWidth;
    protected int _gridHeight;

    public int gridWidth;
    public int gridHeight;

    public float gridOffsetX;
    public float gridOffsetY;

    /// <summary>
    /// Links each visited point to the point it was reached from, so a path is rebuilt by walking
    /// back to the start.
    /// </summary>
    protected class PathNode {
        public Vector2 point;
        public PathNode lastNode;

        public PathNode(Vector2 point, PathNode lastNode) {
            this.point = point;
            this.lastNode = lastNode;
        }
    }

    public bool inGridLocation(GridPiece piece) {
    	if(inGrid(piece.gridPos)) {
    		int x = (int) piece.gridPos.x;
    		int y = (int) piece.gridPos.y;
    		return _currentGrid[x, y].Contains(piece);
    	}
    	return false;
    }

    /// <summary>
    /// Counts pieces in the cell that are visible, have a child sprite and take part in sorting;
    /// out-of-grid points count 0.
    /// </summary>
    public int numVisible(Vector2 point) {
    	if(inGrid(point)) {
    		int x = (int) point.x;
    		int y = (int) point.y;
    		
    		int num = 0;
	        foreach(GridPiece piece in _currentGrid[x, y]) {
	        	if(piece != null && 
					piece.isVisible && 
	        		piece.spriteIsChild &&
	        		piece.shouldSort) {
        			num ++;
	        	}
	        }
	        return num;

    	}
    	return 0;
    }

    /// <summary>
    /// Gives the piece's position among the counted pieces of its cell: with cell list [visible A,
    /// hidden B, piece], the result is 1. A piece not in its cell's list gets the full count.
    /// </summary>
    public int visibleIndex(GridPiece piece) {
    	if(inGrid(piece.gridPos)) {
    		int x = (int) piece.gridPos.x;
    		int y = (int) piece.gridPos.y;
    		
	        int i = 0;
	        for(int c = 0; c < _currentGrid[x, y].Count; c ++) {
	        	GridPiece testPiece = _currentGrid[x, y][c];
	        	if(testPiece == piece) {
	        		return i;
	        	} else if(testPiece != null &&
						testPiece.isVisible && 
		        		testPiece.spriteIsChild &&
		        		testPiece.shouldSort) {
	    			i ++;
	        	}
	        }
	        return i;
    	}
    	return 0;
    }

    protected class AStarPathNode {
        public Vector2 point;
        public AStarPathNode lastNode;
        public int gScore;
        public int fScore;

        public AStarPathNode(Vector2 point, AStarPathNode lastNode) {
            this.point = point;
            this.lastNode = lastNode;
        }
    }



    /// <summary>
    /// Evaluated lazily, so the cell list is read as the caller enumerates; a point outside the
    /// grid yields nothing.
    /// </summary>
    public IEnumerable<GridPiece> currentGridInhabitants(Vector2 point) {
    	if(inGrid(point)) {
    		int x = (int) point.x;
    		int y = (int) point.y;

	        for(int i = 0; i < _currentGrid[x, y].Count; i ++) {
	            yield return _currentGrid[x, y][i];
	        }
    	} else {
    		yield break;
    	}
    }

    public IEnumerable<GridPiece> claimedGridInhabitants(Vector2 point) {
    	if(inGrid(point)) {
    		int x = (int) point.x;
    		int y = (int) point.y;
	        for(int i = 0; i < _claimedGrid[x, y].Count; i ++) {
	            yield return _claimedGrid[x, y][i];
	        }
    	} else {
    		yield break;
    	}
    }

    /// <summary>
    /// Breadth-first search over the node map from the start cell, counting node steps; returns the
    /// step count of the first cell that holds the piece, 0 if it shares the start cell, and -1
    /// when the start has no node or the piece is never reached.
    /// </summary>
    public int distToPiece(Vector2 startPos, GridPiece pieceToFind) {
        HashSet<ComputerNode> visited = new HashSet<ComputerNode>();
        Queue<ComputerNode> nextVisit = new Queue<ComputerNode>();
        Queue<int> nextVisitDist = new Queue<int>();

        ComputerNode startNode = _nodeMap[(int) startPos.x, (int) startPos.y];
        if(startNode == null) {
            return -1;
        }
        nextVisit.Enqueue(startNode);
        nextVisitDist.Enqueue(0);

        while(nextVisit.Count > 0) {
            ComputerNode node = nextVisit.Dequeue();
            int dist = nextVisitDist.Dequeue();
            visited.Add(node);
            foreach(GridPiece piece in currentGridInhabitants(node.gridPos)) {
                if(piece == pieceToFind) {
                    return dist;
                }
            }
            foreach(Vector2 neighbor in node.allNeighbors()) {
                // Neighbours are used as node map indices directly, so they must lie inside the
                // grid.
                ComputerNode neighborNode = _nodeMap[(int) neighbor.x, (int) neighbor.y];
                if(neighborNode == null) {
                    continue;
                }

                if(!visited.Contains(neighborNode)) {
                    nextVisit.Enqueue(neighborNode);
                    nextVisitDist.Enqueue(dist + 1);
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Breadth-first search that returns the cells from start to the piece's cell, both included;
    /// cells holding any piece matching blockedTypes are never entered, so the target cell must
    /// also be free of those types. Returns null when the start has no node or the piece cannot be
    /// reached.
    /// </summary>
    public Vector2[] pathToPiece (Vector2 startPos, GridPiece pieceToFind, uint blockedTypes) {

        HashSet<Vector2> visited = new HashSet<Vector2>();
        Queue<PathNode> nextVisit = new Queue<PathNode>();

        PathNode startNode = new PathNode(startPos, null);
        if(currentNode(startPos) == null) {
            return null;
        }
        nextVisit.Enqueue(startNode);

        while(nextVisit.Count > 0) {
            PathNode node = nextVisit.Dequeue();
            ComputerNode compNode = currentNode(node.point);

            visited.Add(node.point);

            foreach(GridPiece piece in currentGridInhabitants(node.point)) {
                if(piece == pieceToFind) {
                    List<Vector2> pathArray = new List<Vector2>();

                    PathNode pathNode = node;

                    do {
                        pathArray.Add(pathNode.point);
                        pathNode = pathNode.lastNode;
                    } while(pathNode != null);

                    pathArray.Reverse();

                    return pathArray.ToArray();
                }
            }
            // A cell with no node can still end a search because it is checked for the piece
            // first, but it is not expanded further.
            if(compNode == null) {
                continue;
            }
            foreach(Vector2 neighbor in compNode.allNeighbors()) {
                if(visited.Contains(neighbor)) {
                    continue;
                } 

                bool free = true;
                foreach(GridPiece piece in currentGridInhabitants(neighbor)) {
                    if(piece.hasType(blockedTypes)) {
                        free = false;
                        break;
                    }
                }

                if(free) {
                    nextVisit.Enqueue(new PathNode(neighbor, node));
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Cost of stepping into a vertex; findAStarPath adds it for every cell entered after the
    /// start.
    /// </summary>
    public delegate int WeightFunction(Vector2 vertex);

    /// <summary>
    /// Picks the open node with the lowest fScore by a linear scan, ties going to the first found,
    /// and returns the cells from start to target, both included, or null when the start has no
    /// node or the target is unreachable. With the heuristic at 0, fScore equals gScore, so the
    /// path found has the lowest total weight: start, then A weighing 2, then B weighing 3 totals
    /// 5.
    /// </summary>
    public Vector2[] findAStarPath (Vector2 startPos, Vector2 targetPos, WeightFunction weightFunc) {

        HashSet<Vector2> visited = new HashSet<Vector2>();
        Dictionary<Vector2, AStarPathNode> toVisit = new Dictionary<Vector2, AStarPathNode>();

        AStarPathNode startNode = new AStarPathNode(startPos, null);
        if(currentNode(startPos) == null) {
            return null;
        }
        startNode.gScore = 0;
        startNode.fScore = 0;
        toVisit[startPos] = startNode;

        while(toVisit.Count > 0) {
            AStarPathNode smallestNode = null;
            foreach(AStarPathNode firstNode in toVisit.Values) {
                smallestNode = firstNode;
                break;
            }

            int minFScore = smallestNode.fScore;

            foreach(AStarPathNode candidate in toVisit.Values) {
                if(candidate.fScore < minFScore) {
                    minFScore = candidate.fScore;
                    smallestNode = candidate;
                }
            }

            AStarPathNode node = smallestNode;

            // The target counts as reached only when it is taken from the open set, not when it is
            // first seen as a neighbour, so a cheaper route found meanwhile still wins.
            if(node.point == targetPos) {
                List<Vector2> pathArray = new List<Vector2>();

                AStarPathNode pathNode = node;

                do {
                    pathArray.Add(pathNode.point);
                    pathNode = pathNode.lastNode;
                } while(pathNode != null);

                pathArray.Reverse();
                return pathArray.ToArray();
            }

            toVisit.Remove(node.point);
            visited.Add(node.point);

            foreach(Vector2 neighbor in currentNode(node.point).allNeighbors()) {
                if(visited.Contains(neighbor)) {
                    continue;
                } 

                ComputerNode neighborNode = _nodeMap[(int) neighbor.x, (int) neighbor.y];
                if(neighborNode == null) {
                    continue;
                }

                // While any error window is open, cells whose world position overlaps the Error
                // physics layer are skipped.
                if(ErrorWindow.numErrorWindows > 0 && Physics2D.OverlapPoint(toWorldPos(neighbor), LayerMask.GetMask("Error"))) {
                    continue;
                }

                int gScore = node.gScore + weightFunc(neighbor);
                if(!toVisit.ContainsKey(neighbor)) {
                    AStarPathNode pathNode = new AStarPathNode(neighbor, node);
                    pathNode.gScore = gScore;
                    pathNode.fScore = pathNode.gScore + AStarHeuristic(neighbor, targetPos);
                    toVisit[neighbor] = pathNode;
                } else if(gScore < toVisit[neighbor].gScore){
                    toVisit[neighbor].lastNode = node;
                    toVisit[neighbor].gScore = gScore;
                    toVisit[neighbor].fScore = gScore + AStarHeuristic(neighbor, targetPos);
                }
            }
        }

        return null;
    }

    protected int AStarHeuristic (Vector2 source, Vector2 dest) {
        return 0;
    }

    /// <summary>
    /// Adds the piece to the cell under its position without updating its gridPos; positions
    /// outside the grid are ignored.
    /// </summary>
    public void addToCurrentGrid(GridPiece piece) {
        Vector2 pos = toGridCoord(piece.x, piece.y);

        if(inGrid(pos)) {
            int xPos = (int)pos.x;
            int yPos = (int)pos.y;

			_currentGrid[xPos, yPos].Add(piece);	
        }
    }
	public bool inGrid(Vector2 point) {
		return (point.x >= 0 && point.x < _gridWidth && point.y >= 0 && point.y < _gridHeight);
    }

    /// <summary>
    /// Floors local coordinates to cell indices: x of 10 gives 10 / 4.25 = 2.35, so cell 2;
    /// negative positions give negative cells that inGrid rejects.
    /// </summary>
    public Vector2 toGridCoord (float x, float y) {
        return new Vector2(Mathf.Floor (x / CELL_SIZE), Mathf.Floor(y / CELL_SIZE));
    }

    /// <summary>
    /// Returns the local centre of a cell: cell 2 gives 2 * 4.25 + 2.125 = 10.625.
    /// </summary>
    public Vector2 toActualCoord (Vector2 point) {
        return new Vector2(point.x * CELL_SIZE + CELL_SIZE/2, point.y * CELL_SIZE + CELL_SIZE/2);
    }

	public void removeFromGame(GridPiece item) {
		_piecesToRemove.Add(item);
	}

	public void removeFromGridPieces(GridPiece item) {
		_gridPieces.Remove(item);
	}

	/// <summary>
	/// Takes the piece out of its current cell at once, while list removal waits for the next
	/// run-state frame.
	/// </summary>
	public void removeFromGameAndNotKill(GridPiece item) {
		_piecesToRemoveAndNotKill.Add(item);
		removeFromCurrentGrid(item);
	}

    /// <summary>
    /// Maps the mouse from screen to world through the input camera, then into this grid's local
    /// space before flooring to a cell.
    /// </summary>
    public Vector2 mouseGridPos() {
        Vector3 mousePos = InputCamera.main.ScreenToWorldPoint(InputMan.mousePosition);
        Vector3 localPos = transform.InverseTransformPoint(mousePos);
        return toGridCoord(localPos.x, localPos.y);
    }

   	public Vector2 toWorldPos(Vector2 gridPos) {
    	Vector2 pos = toActualCoord(gridPos);
    	return (Vector2) transform.TransformPoint(pos);
   	}

   	/// <summary>
   	/// The state guard adds the money to totalProfit once per win, even if this is called again.
   	/// </summary>
   	public void missionAccomplished() {
   		if(_currentState == GameState.WIN_STATE) {
   			return;
   		}
   		_currentState = GameState.WIN_STATE;
   		totalProfit += _money;
   	}

   	public void missionFailed() {
   		if(_currentState == GameState.LOSE_STATE) {
   			return;
   		}
   		_currentState = GameState.LOSE_STATE;
   	}

   	/// <summary>
   	/// After a loss, progress resets and the main menu loads; after a win, the level number rises
   	/// and the same scene reloads. In any other state nothing happens.
   	/// </summary>
   	public void nextButtonPressed() {
   		if(_currentState == GameState.LOSE_STATE) {
   			playClickSound();
   			levelNum = 1;
   			totalProfit = 0;			
   			Application.LoadLevel("MainMenuScene");
   		} else if(_currentState == GameState.WIN_STATE) {
   			playClickSound();
   			levelNum ++;
   			Application.LoadLevel(Application.loadedLevel);
   		}
   	}

   	/// <summary>
   	/// Needs a network player instance; the outcome sent is a win only when the state is the win
   	/// state.
   	/// </summary>
   	public void endMissionButtonPressed() {
        bool isWin = _currentState == GameState.WIN_STATE;
   		playClickSound();
        NetworkPlayer.instance.missionFinished(isWin);
   		Application.LoadLevel("NetworkScene");
   	}

   	/// <summary>
   	/// The menu opens only during the run state on the player's turn, and its slide ignores time
   	/// scale so it still moves while time is stopped.
   	/// </summary>
   	public void menuButtonPressed() {
   		if(_currentState != GameState.RUN_STATE || !_player.isOurTurn) {
   			return;
   		}

		playClickSound();
   		_currentState = GameState.MENU_STATE;

   		iTween.MoveTo(menu, iTween.Hash("y", 0, "time", 0.5f, "ignoretimescale", true));
   	}

   	/// <summary>
   	/// The state stays in the menu state, which Update's turn logic skips, until the slide back
   	/// finishes half a second later.
   	/// </summary>
   	public void resumeButtonPressed() {
		playClickSound();
   		iTween.MoveTo(menu, iTween.Hash("y", -48, "time", 0.5f, "ignoretimescale", true));

   		Invoke("finishResume", 0.5f);
   	}

   	public void finishResume() {
   		_currentState = GameState.RUN_STATE;
   	}

   	public virtual void quitButtonPressed() {
		playClickSound();
   		levelNum = 1;
   		totalProfit = 0;

   		Application.LoadLevel("HubScene");
   	}

   	public virtual void abortButtonPressed() {
		playClickSound();
        NetworkPlayer.instance.missionFinished(false);
   		Application.LoadLevel("NetworkScene");
   	}

   	/// <summary>
   	/// The static flag survives the reload of the current scene.
   	/// </summary>
   	public virtual void retryButtonPressed() {
		playClickSound();
   		useSeed = true;
   		Application.LoadLevel(Application.loadedLevel);
   	}

    public GameObject menu;

    public void sleep(float time) {
        StartCoroutine(doSleep(time));
    }

    /// <summary>
    /// Stops scaled time and waits on real time, which keeps advancing while the scale is 0; the
    /// scale is then set to 1, not to its value before the call.
    /// </summary>
    protected System.Collections.IEnumerator doSleep(float time) {
        Time.timeScale = 0f;
        float startTime = Time.realtimeSinceStartup;
        while(Time.realtimeSinceStartup - startTime < time) {
            yield return 0;
        }
        Time.timeScale = 1f;
    }
}
