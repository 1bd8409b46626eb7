/*
 * Builds one randomized dungeon grid level. prepareLevel picks music, grid size and enemy count.
 * generateObjects then places the player and exit, then enemies, then the store, high-security
 * nodes, viruses and buried objects, unless a CustomObjectGenerator component takes over all three
 * steps. Each step scans every cell into a free-spot list, filters it, shuffles it and picks from
 * it, so later steps see pieces that earlier ones added to GridManager. Enemy spots are ranked by
 * a comparison delegate that reads _currentEnemyFavorsExit and _currentExitPos, state shared
 * between generateEnemies and the comparer.
 */
using UnityEngine;
using System.Collections.Generic;

public class DungeonMission : Mission {
	public bool followingEnemiesAllowed = true;

	/// <summary>
	/// Width, height and enemy ranges are inclusive: prepareLevel adds 1 to each max because
	/// integer Random.Range excludes its upper bound, so 4..4 always gives 4.
	/// </summary>
	public int minWidth = 4;
	public int maxWidth = 4;
	public int minHeight = 4;
	public int maxHeight = 4;
	public int minEnemies = 1;
	public int maxEnemies = 2;	
	/// <summary>
	/// Chance of stopping at each step of the walk down a sorted spot list. With 0.3 the best spot
	/// is taken 30% of the time, the second 0.7*0.3 = 21%, the third about 15%, and any remainder
	/// lands on the last spot.
	/// </summary>
	public float geometricWeight = 0.3f;
	/// <summary>
	/// Count of free cells whose node gets defconLevel set to highSecurityLevel; fewer are marked
	/// if fewer cells qualify.
	/// </summary>
	public int numHighSecurity = 2;
	public int highSecurityLevel = 1;
	public bool allowHighSecurityOnEnemies = true;
	public bool spawnStore = true;
	public bool spawnExit = true;
	public bool exitOppositePlayer = true; // force exit to go on the opposite side of the level if true | just avoid putting exit
	/// <summary>
	/// Each virus takes the next entry of the free-spot list directly, so this must not exceed the
	/// cells left after excluding the player, exit, store cell and, if barred, enemy cells.
	/// </summary>
	public int numViruses = 1;

	public GameObject[] tilePrefabs;
    public GameObject[] lowEnergyTilePrefabs;
    public GameObject[] highCycleTilePrefabs;
	public GameObject[] startBattleTiles;
	public GameObject firstEnemyPrefab;
	public GameObject secondEnemyPrefab;
	public bool usesSecondEnemy = false;
	public GameObject exitPrefab;
	public GameObject storePrefab;
	public GameObject targetText;

	protected int _numEnemies;
	public int numEnemies {
		get{ return _numEnemies; }
	}

	/// <summary>
	/// Enemy index n first takes mustSpawnEnemies[n], then the aggressive prefab for each pending
	/// aggressive enemy, and after that a random pick from maybeSpawnEnemies.
	/// </summary>
	public GameObject[] mustSpawnEnemies;
	public GameObject[] maybeSpawnEnemies;
	
	protected GridPiece.Dir _playerSide;
	public GameObject[] buriedPrefabs;
	/// <summary>
	/// Parallel to buriedPrefabs: the count of copies to bury for the prefab at the same index, so
	/// it needs at least as many entries.
	/// </summary>
	public int[] buriedNums;
	public GameObject virusPrefab;

	public bool requiredPlayerSide = false;
	public GridPiece.Dir playerSide;

	/// <summary>
	/// When true each buried object is placed at the best cell by its own comparePoints; when false
	/// the objects go to shuffled random cells.
	/// </summary>
	public bool sortBuriedObjsPosition;
    public AudioClip levelMusic;
    public float levelMusicVolume = 0.3f;
    public bool shouldPlayBattleMusic = true;

	/// <summary>
	/// Set per enemy in generateEnemies and read by enemySpawnCompare, so it must be set before
	/// each sort.
	/// </summary>
	protected bool _currentEnemyFavorsExit;
	protected Vector2 _currentExitPos;
	public bool putEnemyNearExit;

	public override void Start() {
	}

	public override void initStatusBar() {
	}

	/// <summary>
	/// Level-specific music wins when set. Otherwise, if the previous level left such music
	/// playing, the flag kept on DungeonGridManager triggers a switch back to the hub background
	/// music.
	/// </summary>
	public override void prepareLevel() {
        if (levelMusic != null) {
            GlobalAudio.instance.startDungeonMusic(levelMusic, levelMusicVolume);
            DungeonGridManager.dungInstance.isPlayingLevelSpecificMusic = true;
		}
		else if (DungeonGridManager.dungInstance.isPlayingLevelSpecificMusic == true) {
			GlobalAudio.instance.startDungeonMusic(PersistentHubManager.instance.levelBgMusic);
			DungeonGridManager.dungInstance.isPlayingLevelSpecificMusic = false;
		}

		initStatusBar();

		// Copies the inspector settings into the underscore fields inherited from Mission.
		_firstEnemyPrefab = firstEnemyPrefab;
		_secondEnemyPrefab = secondEnemyPrefab;
		
		// Example: minWidth 3 and maxWidth 5 give Random.Range(3, 6), so a width of 3, 4 or 5.
		GridManager.instance.gridWidth = Random.Range(minWidth, maxWidth + 1);
		GridManager.instance.gridHeight = Random.Range(minHeight, maxHeight + 1);
		_usesSecondEnemy = usesSecondEnemy;
		_numEnemies = Random.Range(minEnemies, maxEnemies + 1);
	}

	public override void generatePlayerAndExit(ComputerNode[,] _nodeMap) {
		// Names are drawn only while either one is unset; if _secondEnemyName stays null, the
		// first name is redrawn on every call.
		if (_enemyName == null | _secondEnemyName == null) {
			_enemyName = GlobalFuncs.getRandom(enemyNames);
			if (_usesSecondEnemy) {
				_secondEnemyName = GlobalFuncs.getRandom(enemyNames);
			}
		}

		playerGridPos = Vector2.zero; // set default values
		exitGridPos = Vector2.zero; // set default values 
		
		if (requiredPlayerSide)
			_playerSide = playerSide;
		else
			_playerSide = GlobalFuncs.getRandom(new GridPiece.Dir[] {GridPiece.Dir.UP, GridPiece.Dir.RIGHT, GridPiece.Dir.DOWN, GridPiece.Dir.LEFT});
		
		// The player goes on a random cell of the chosen edge and the exit on the opposite edge.
		// For example, UP puts the player at y = _gridHeight - 1 and the exit at y = 0, each at a
		// random x.
		switch (_playerSide) {
			case GridPiece.Dir.UP:
				playerGridPos = new Vector2(Random.Range(0, _gridWidth), _gridHeight - 1);
				exitGridPos = new Vector2(Random.Range(0, _gridWidth), 0);
				break;
			case GridPiece.Dir.RIGHT:
				playerGridPos = new Vector2(_gridWidth - 1, Random.Range(0, _gridHeight));
				exitGridPos = new Vector2(0, Random.Range(0, _gridHeight));
				break;
			case GridPiece.Dir.DOWN:
				playerGridPos = new Vector2(Random.Range(0, _gridWidth), 0);
				exitGridPos = new Vector2(Random.Range(0, _gridWidth), _gridHeight - 1);
				break;
			case GridPiece.Dir.LEFT:
				playerGridPos = new Vector2(0, Random.Range(0, _gridHeight));
				exitGridPos = new Vector2(_gridWidth - 1, Random.Range(0, _gridHeight));
				break;
		}
		
		GridPiece currentPiece = null;

		Vector2 playerActualPos = GridManager.instance.toActualCoord(playerGridPos);
		// An existing player is moved and reactivated rather than recreated; its gridPos, last
		// position and nextPoint are all reset to the new cell.
		if (GridManager.instance.player == null) {
			// Spawns in player.
			GameObject playerTemplate = Instantiate(playerPrefab) as GameObject;
			playerTemplate.transform.parent = GridManager.instance.transform;
			playerTemplate.transform.localScale = Vector3.one; // this is needed as the SetParent function sets localScale to 1
			currentPiece = playerTemplate.GetComponent<GridPiece>();
			currentPiece.x = playerActualPos.x;
			currentPiece.y = playerActualPos.y;
			currentPiece.initType();
			GridManager.instance.addToCurrentGrid(currentPiece);
		} else {
			// Move the current player
			Player player = GridManager.instance.player;
			
			player.x = playerActualPos.x;
			player.y = playerActualPos.y;
			player.gridPos = playerGridPos;
			player.resetLastGridPos();
			player.nextPoint = player.gridPos;
			GridManager.instance.addPiece(player);
			player.gameObject.SetActive(true);
		}

		if (!exitOppositePlayer) { // choose a random exit spot that's not on the player
			List<Vector2> freeSpots = new List<Vector2>();
			for (int x = 0; x < _gridWidth; x++) {
				for (int y = 0; y < _gridHeight; y++) {
					// A Manhattan distance of 2 or more rules out the player's cell and its four
					// direct neighbours; with the player at (0,0), (0,0), (1,0) and (0,1) are
					// excluded. If no cell qualifies, the opposite-edge exit from the switch is
					// kept.
					int manhDist = Mathf.Abs((int)playerGridPos.x - x) + Mathf.Abs((int)playerGridPos.y - y);
					if (manhDist >= 2)
						freeSpots.Add(new Vector2(x, y));
				}
			}
			if (freeSpots.Count > 0)
				exitGridPos = GlobalFuncs.getRandom(freeSpots);
		}
		// Recorded even when spawnExit is false, so an exit-favouring enemy still has a target
		// cell.
		_currentExitPos = exitGridPos;
		if (spawnExit) {
			Vector2 exitActualPos = GridManager.instance.toActualCoord(exitGridPos);
			GameObject exitTemplate = Instantiate(exitPrefab) as GameObject;
			exitTemplate.transform.parent = GridManager.instance.transform;
			exitTemplate.transform.localScale = Vector3.one; // this is needed as the SetParent function sets localScale to 1
			currentPiece = exitTemplate.GetComponent<GridPiece>();
			currentPiece.x = exitActualPos.x;
			currentPiece.y = exitActualPos.y;

			DungeonGridManager.dungInstance.exit = currentPiece as DungeonExit;

			GridManager.instance.addToCurrentGrid(currentPiece);
		}
	}
	
	/// <summary>
	/// Runs one pass per normal enemy plus each pending aggressive enemy, then clears the
	/// aggressive count so those extra enemies are spawned only once.
	/// </summary>
	public override void generateEnemies(ComputerNode[,] _nodeMap) {
		List<Vector2> freeSpots = new List<Vector2>(_gridWidth * (_gridHeight - 1));

		int exitFavoringEnemy = 0;
		if (_numEnemies > 0) // causes a warning if is not given other value though
			exitFavoringEnemy = Random.Range(0, _numEnemies);
		for (int n = 0; n < (_numEnemies + DungeonGridManager.dungInstance.numAggressiveEnemies); ++n) {
			if (putEnemyNearExit && n == exitFavoringEnemy) {
				_currentEnemyFavorsExit = true;
			}
			else {
				_currentEnemyFavorsExit = false;
			}
			
			GameObject currEnemyPrefab;
			// Example: one must-spawn prefab, two aggressive enemies and four passes give n=0 the
			// must-spawn prefab, n=1 and n=2 the aggressive prefab, and n=3 a random maybe-spawn
			// prefab.
			if (n < mustSpawnEnemies.Length)
				currEnemyPrefab = mustSpawnEnemies[n];
			else if (n < (mustSpawnEnemies.Length + DungeonGridManager.dungInstance.numAggressiveEnemies))
				currEnemyPrefab = aggresiveEnemyPrefab;
			else // maybeSpawnEnemies.Length must be > 0
				currEnemyPrefab = GlobalFuncs.getRandom(maybeSpawnEnemies);
		
			freeSpots.Clear();
			for (int x = 0; x < _gridWidth; x++) {
				for (int y = 0; y < _gridHeight; y++) {
					Vector2 coords = new Vector2(x, y);
					// The player's cell is always excluded; the exit cell is excluded only for
					// prefabs whose DungeonEnemy has neverOnExit set.
					if (currEnemyPrefab.GetComponent<DungeonEnemy>() != null && currEnemyPrefab.GetComponent<DungeonEnemy>().neverOnExit && coords == exitGridPos)
						continue;
					if (coords == playerGridPos)
						continue;
					if (coords == playerGridPos)
						Debug.LogError("WHAAT");
					freeSpots.Add(coords);
				}
			}

			// With no candidate cell this enemy is skipped before anything is instantiated.
			if (freeSpots.Count == 0)
				continue;

			GameObject enemyTemplate = Instantiate(currEnemyPrefab) as GameObject;
			enemyTemplate.transform.parent = GridManager.instance.transform;
			enemyTemplate.transform.localScale = Vector3.one; // this is needed as the SetParent function sets localScale to one
			Enemy enemyPiece = enemyTemplate.GetComponent<Enemy>();

			// Shuffling before the sort spreads spots that compare equal in random order, so ties
			// do not always favour low coordinates.
			GlobalFuncs.shuffle(freeSpots);
			freeSpots.Sort(enemyPointCompare(enemyPiece));
			float currWeight = geometricWeight;
			if (_currentEnemyFavorsExit)
				currWeight += 0.2f;
			int j = 0;
			while (Random.value > currWeight && j < freeSpots.Count - 1)
				j++;
			Vector2 enemyCoords = freeSpots[j];
			Vector2 enemyActualPos = GridManager.instance.toActualCoord(enemyCoords);
			enemyPiece.x = enemyActualPos.x;
			enemyPiece.y = enemyActualPos.y;
			
			enemyPiece.initType();
			GridManager.instance.addToCurrentGrid(enemyPiece);
		}
		DungeonGridManager.dungInstance.numAggressiveEnemies = 0;
	}

	/// <summary>
	/// The store cell is picked first and excluded from every later list. High-security nodes and
	/// viruses share one shuffled list, and buried objects use a list rebuilt after the viruses.
	/// </summary>
	public override void generateBuriedObjects(ComputerNode[,] _nodeMap) {
		GridPiece currentPiece = null;

		List<Vector2> freeSpots = new List<Vector2>();
		
		for (int x = 0; x < _gridWidth; x++) {
			for (int y = 0; y < _gridHeight; y++) {
				Vector2 coords = new Vector2(x, y);
				if (coords != playerGridPos && coords != exitGridPos)
					freeSpots.Add(coords);
			}
		}
		
		// Drawn even when spawnStore is false, so one cell is still kept free of high security,
		// viruses and buried objects.
		Vector2 firstPlacement = GlobalFuncs.getRandom(freeSpots);
		
		if (spawnStore) {
			Vector2 storeActualPos = GridManager.instance.toActualCoord(firstPlacement);
			GameObject storeTemplate = Instantiate(storePrefab) as GameObject;
			storeTemplate.transform.parent = GridManager.instance.transform;
			storeTemplate.transform.localScale = Vector3.one; // this is needed as the SetParent function sets localScale to 1
			currentPiece = storeTemplate.GetComponent<GridPiece>();
			currentPiece.x = storeActualPos.x;
			currentPiece.y = storeActualPos.y;
		}
		
		freeSpots.Clear();
		for (int x = 0; x < _gridWidth; x++) {
			for (int y = 0; y < _gridHeight; y++) {
				Vector2 coords = new Vector2(x, y);
				if (coords == playerGridPos || coords == firstPlacement || coords == exitGridPos)
					continue;
				// When barred, cells holding a piece of type 8, the flag enemySpawnCompare also
				// checks, cannot become high security.
				if (!allowHighSecurityOnEnemies) {
					bool hasEnemy = false;
					foreach (GridPiece gp in GridManager.instance.currentGridInhabitants(coords)) {
						if (gp.hasType(8)) {
							hasEnemy = true;
							break;
						}
					}
					if (hasEnemy)
						continue;
				}
				freeSpots.Add(coords);
			}
		}
		
		GlobalFuncs.shuffle(freeSpots);
		for (int j = 0; j < numHighSecurity && j < freeSpots.Count; j++) {
			Vector2 currCoords = freeSpots[j];
			DungeonComputerNode highSecurityNode = _nodeMap[(int)currCoords.x, (int)currCoords.y] as DungeonComputerNode;
			highSecurityNode.defconLevel = highSecurityLevel;
		}
		// spawn viruses now
		GlobalFuncs.shuffle(freeSpots);
		for (int i = 0; i < numViruses; i++) {
			Vector2 virusCoords = freeSpots[i];
			Vector2 virusActualPos = GridManager.instance.toActualCoord(virusCoords);
			GameObject virusTemplate = Instantiate(virusPrefab) as GameObject;
			virusTemplate.transform.parent = GridManager.instance.transform;
			virusTemplate.transform.localScale = Vector3.one; // this is needed as the SetParent function sets localScale to 1
			currentPiece = virusTemplate.GetComponent<GridPiece>();
			currentPiece.x = virusActualPos.x;
			currentPiece.y = virusActualPos.y;
		}

		// buried code
		// spawn buried objects
		freeSpots.Clear();
		// This list excludes the exit, store cell and cells with a type 8192 piece, but not the
		// player's cell.
		for (int x = 0; x < _gridWidth; x++) {
			for (int y = 0; y < _gridHeight; y++) {
				Vector2 coords = new Vector2(x, y);
				if (coords == exitGridPos || coords == firstPlacement || containsNPC(coords))
					continue;
				freeSpots.Add(new Vector2(x, y));
			}
		}

		GlobalFuncs.shuffle(freeSpots);
		
		List<GameObject> toBeSpawned = new List<GameObject>();
		// Expands counts into a flat list: buriedPrefabs [A, B] with buriedNums [2, 1] gives [A,
		// A, B], which is then shuffled.
		for (int buriedNumIndex = 0; buriedNumIndex < buriedPrefabs.Length; buriedNumIndex++) {
			GameObject currThingToSpawn = buriedPrefabs[buriedNumIndex];
			int numberOfThing = buriedNums[buriedNumIndex];
			
			for (int newSpawnIndex = 0; newSpawnIndex < numberOfThing; newSpawnIndex++) {
				toBeSpawned.Add(currThingToSpawn);
			}
		}

		GlobalFuncs.shuffle(toBeSpawned);
		if (!sortBuriedObjsPosition) {
			// Objects are paired with shuffled cells in order; any beyond the number of free cells
			// are not spawned.
			for (int i = 0; (i < toBeSpawned.Count) && (i < freeSpots.Count); i++) {
				Vector2 currCoords = freeSpots[i];
				Vector2 actualPos = GridManager.instance.toActualCoord(currCoords);
				GameObject buriedTemplate = Instantiate(toBeSpawned[i]) as GameObject;
				buriedTemplate.transform.parent = GridManager.instance.transform;
				buriedTemplate.transform.localScale = Vector3.one; // this is needed as the SetParent function sets localScale to 1
				currentPiece = buriedTemplate.GetComponent<GridPiece>();
				currentPiece.x = actualPos.x;
				currentPiece.y = actualPos.y;
				currentPiece.initType();
				GridManager.instance.addToCurrentGrid(currentPiece);
			}
		}
		else { // spawn according to sorted order instead
			// Here the count only caps how many objects spawn. The candidate cells are rebuilt on
			// every pass, skipping cells that already hold a type 512 piece, so each object avoids
			// those placed before it through addToCurrentGrid.
			int count = freeSpots.Count;
			for (int i = 0; (i < toBeSpawned.Count) && (i < count); i++) {
				GameObject buriedTemplate = Instantiate(toBeSpawned[i]) as GameObject;
				buriedTemplate.transform.parent = GridManager.instance.transform;
				buriedTemplate.transform.localScale = Vector3.one; // this is needed as the SetParent function sets localScale to 1
				BuriedPiece buriedPiece = buriedTemplate.GetComponent<BuriedPiece>();

				// spawn logic based on the comparison function
				List<Vector2> spots = new List<Vector2>();
				for (int x = 0; x < _gridWidth; x++) {
					for (int y = 0; y < _gridHeight; y++) {
						Vector2 coords = new Vector2(x, y);
						if (coords == exitGridPos || coords == firstPlacement)
							continue;
						// don't spawn on other buried objects
						if (containsBuried(coords))
							continue;
						spots.Add(new Vector2(x, y));
					}
				}
				
				GlobalFuncs.shuffle(spots);
				// The piece's own comparePoints ranks the cells, and the first one after sorting
				// is taken with no random walk.
				spots.Sort(buriedPointCompare(buriedPiece));
				Vector2 currCoords = spots[0];
				Vector2 actualPos = GridManager.instance.toActualCoord(currCoords);

				buriedPiece.x = actualPos.x;
				buriedPiece.y = actualPos.y;
				buriedPiece.initType();
				GridManager.instance.addToCurrentGrid(buriedPiece);
			}
		}
		// buried ends here
	}

	// generation method isn't placed in grid manager as different tutorials require different object spawn types
	public override void generateObjects(ComputerNode[,] _nodeMap) {
		// A CustomObjectGenerator on the same object replaces all three default steps and receives
		// this mission for its settings.
		if (this.GetComponent<CustomObjectGenerator>() != null) {
			CustomObjectGenerator customObjectGenerator = this.GetComponent<CustomObjectGenerator>();
			customObjectGenerator.generatePlayerAndExit(_nodeMap, this);
			customObjectGenerator.generateEnemies(_nodeMap, this);
			customObjectGenerator.generateBuriedObjects(_nodeMap, this);
			return;
		}
		
		// The order matters: enemies avoid the player and exit cells chosen first, and the buried
		// step excludes those cells and can inspect enemies already on the grid.
		generatePlayerAndExit(_nodeMap);
		generateEnemies(_nodeMap);
		generateBuriedObjects(_nodeMap);
	}

	protected bool containsBuried(Vector2 point) {
		foreach (GridPiece gp in GridManager.instance.currentGridInhabitants(point)) {
			if (gp.hasType(512)) // implies BuriedPiece
				return true;
		}
		return false;
	}
	
	protected bool containsNPC(Vector2 point) {
		foreach (GridPiece gp in GridManager.instance.currentGridInhabitants(point)) {
			if (gp.hasType(8192))
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Places an existing enemy again relative to the player's current cell, skipping cells with no
	/// node, then unstuns it, reactivates it and reruns its Start. The comparer still reads
	/// _currentEnemyFavorsExit as last set in generateEnemies, and the walk uses the base
	/// geometricWeight.
	/// </summary>
	public void spawnFollowingEnemy(GridPiece followEnemy) {
		List<Vector2> freeSpots = new List<Vector2>(_gridWidth * (_gridHeight - 1));
		Vector2 playerPos = GridManager.instance.player.gridPos;
		
		for (int x = 0; x < _gridWidth; x++) {
			for (int y = 0; y < _gridHeight; y++) {
				Vector2 coords = new Vector2(x, y);
				if (coords == playerPos || GridManager.instance.currentNode(coords) == null)
					continue;
				if (coords == playerPos)
					Debug.LogError("WHAAT");
				freeSpots.Add(coords);
			}
		}
		// With every cell excluded the enemy is left inactive and not added to the grid.
		if (freeSpots.Count == 0)
			return;
		
		GlobalFuncs.shuffle(freeSpots);
		freeSpots.Sort(enemyPointCompare(followEnemy as Enemy));
		int j = 0;
		while (Random.value > geometricWeight && j < freeSpots.Count - 1)
			j++;
		Vector2 enemyCoords = freeSpots[j];
		Vector2 enemyActualPos = GridManager.instance.toActualCoord(enemyCoords);
		followEnemy.x = enemyActualPos.x;
		followEnemy.y = enemyActualPos.y;
		(followEnemy as Enemy).stunned = false;
		followEnemy.gameObject.SetActive(true);
		followEnemy.Start();
		GridManager.instance.addToCurrentGrid(followEnemy);
	}

	/// <summary>
	/// Virtual so a subclass can change how buried objects rank cells; the default defers to the
	/// piece's comparePoints.
	/// </summary>
	public virtual System.Comparison<Vector2> buriedPointCompare(BuriedPiece buried) {
		return delegate(Vector2 point1, Vector2 point2) {
			return buriedSpawnCompare(buried, point1, point2);
		};
	}
	protected int buriedSpawnCompare(BuriedPiece buried, Vector2 point1, Vector2 point2) {
		return buried.comparePoints(point1, point2);
	}
	
	/// <summary>
	/// Wraps enemySpawnCompare in a Comparison for List.Sort; a negative result sorts point1
	/// earlier, meaning more preferred.
	/// </summary>
	public virtual System.Comparison<Vector2> enemyPointCompare(Enemy enemy) {
		return delegate(Vector2 point1, Vector2 point2) {
			return enemySpawnCompare(enemy, point1, point2);
		};
	}
	/// <summary>
	/// Cells without a type 8 piece always sort ahead of cells with one. If the current enemy
	/// favours the exit, the exit cell then comes first, followed by its direct neighbours.
	/// Remaining ties go to the enemy's comparePoints. Example: when favouring an exit at (2,0), an
	/// empty (1,0) ranks before an empty (3,3).
	/// </summary>
	protected int enemySpawnCompare(Enemy enemy, Vector2 point1, Vector2 point2) {
		bool hasEnemy1 = false;
		bool hasEnemy2 = false;
		foreach (GridPiece gp in GridManager.instance.currentGridInhabitants(point1)) {
			if (gp.hasType(8)) {
				hasEnemy1 = true;
				break;
			}
		}
		foreach (GridPiece gp in GridManager.instance.currentGridInhabitants(point2)) {
			if (gp.hasType(8)) {
				hasEnemy2 = true;
				break;
			}
		}
		if (hasEnemy1 && !hasEnemy2)
			return 1;
		else if (!hasEnemy1 && hasEnemy2)
			return -1;
		
		if (_currentEnemyFavorsExit) {
			if (point1 == _currentExitPos && point2 != _currentExitPos)
				return -1;
			else if (point2 == _currentExitPos && point1 != _currentExitPos)
				return 1;
			// near exit is a direct neighbor
			bool nearExitPoint1 = false;
			bool nearExitPoint2 = false;
			ComputerNode node1 = GridManager.instance.currentNode(point1);
			ComputerNode node2 = GridManager.instance.currentNode(point2);
			foreach (Vector2 neighbor in node1.allNeighbors()) {
				if (neighbor == _currentExitPos) {
					nearExitPoint1 = true;
					break;
				}
			}
			foreach (Vector2 neighbor in node2.allNeighbors()) {
				if (neighbor == _currentExitPos) {
					nearExitPoint2 = true;
					break;
				}
			}
			if (nearExitPoint1 && !nearExitPoint2) {
				return -1;
			}
			else if (!nearExitPoint1 && nearExitPoint2) {
				return 1;
			}
		}
	
		return enemy.comparePoints(point1, point2);
	}
}
