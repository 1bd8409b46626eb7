/*
 * Runs the dungeon-crawl layer on top of GridManager. It loads a mission prefab for each zone by
 * level index, builds the zone, and tracks health, money, the game state and the enemies that
 * follow the player from zone to zone. It also hands off to a separate battle scene and back. Much
 * of the flow is chained by method name through iTween "oncomplete", Invoke, SendMessage and
 * GlitchCameraEffect.glitchIn callbacks, for example exitLevel → glitchToNextLevel →
 * loadNextLevel, or enterBattle → glitchIntoBattle → loadBattleScene, so renaming those methods
 * silently breaks the chain. Battle results come back through retreatedFromBattle,
 * battleEndedPeacefully or battleWon, which set flags that the next Update consumes. When a
 * PersistentHubManager exists, Awake takes over the hub's inventory windows, and the return
 * methods hand them back before the scene is left.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class DungeonGridManager : GridManager {
	/// <summary>
	/// Cap checked only by addFollowingEnemy, where adds past five are dropped without notice.
	/// Start fills the set from the hub directly, so that path does not apply the cap.
	/// </summary>
	public const int MAX_FOLLOWING_ENEMIES = 5;

    public Sprite nodeScreenDefaultSprite;

    /// <summary>
    /// Whenever this array is non-null it takes precedence over missionTemplateNames. The names are
    /// only loaded through Resources.Load when the array is null. Start overwrites both from the
    /// hub when one exists.
    /// </summary>
    public GameObject[] missionTemplates;
    public string[] missionTemplateNames;

    /// <summary>
    /// Uses the template array's length if it is set, otherwise the names array's length, so at
    /// least one of the two arrays must be assigned.
    /// </summary>
    protected int numMissions {
        get {
            if (missionTemplates != null) {
                return missionTemplates.Length;
            } else {
                return missionTemplateNames.Length;
            }
        }
    }

    /// <summary>
    /// Same precedence as numMissions. On the Resources path, a missing resource or one that is not
    /// a GameObject comes back as null through the "as" cast.
    /// </summary>
    protected GameObject getMission(int i) {
        if (missionTemplates != null) {
            return missionTemplates[i];
        } else {
            return Resources.Load(missionTemplateNames[i]) as GameObject;
        }
    }

    /// <summary>
    /// Always reads the names array, even when templates are set, so it needs missionTemplateNames
    /// filled and levelNum inside its bounds.
    /// </summary>
    public string currentLevelName {
        get {
            return missionTemplateNames[levelNum];
        }
    }

    /// <summary>
    /// Holds -1 until Start records Random.seed. It is re-captured in loadNextLevel just before
    /// each mission prepares its level.
    /// </summary>
    protected int _currentLevelSeed = -1;

    public int currentLevelSeed {
        get {
            return _currentLevelSeed;
        }
        set {
            _currentLevelSeed = value;
        }
    }

    public GameObject ratVirusPrefab;
    /// <summary>
    /// Compared against Random.value with &lt;=, so 0.15 gives about a 15 percent chance on each
    /// check. maybeSpawnRatVirus runs the check after resumeGame and after each zone load.
    /// </summary>
    public float ratVirusSpawnProbability = 0.15f;
    /// <summary>
    /// Ensures at most one rat virus per network once set. Start restores it from the mid-dungeon
    /// save.
    /// </summary>
    protected bool _spawnedRatVirusThisNetwork = false;

    public bool spawnedRatVirusThisNetwork {
        get {
            return _spawnedRatVirusThisNetwork;
        }
    }

    /// <summary>
    /// Falls back to true when the current mission is not a DungeonMission, including when it is
    /// null.
    /// </summary>
    public bool shouldPlayBattleMusic {
        get {
            if (_mission as DungeonMission != null) {
                return (_mission as DungeonMission).shouldPlayBattleMusic;
            }
            return true;
        }
    }

    /// <summary>
    /// Undoes the reparenting done in Awake. _inventoryWindowParent is only recorded when a hub
    /// exists, which is why the same guard is used here.
    /// </summary>
    public void returnInventoryToHub() {
        if (PersistentHubManager.instance != null) {
            inventoryWindow.transform.parent = _inventoryWindowParent;
        }
    }

    /// <summary>
    /// Also hides the program inventory, which Awake switched on while the dungeon borrowed it.
    /// </summary>
    public void returnProgramInventoryToHub() {
        if (PersistentHubManager.instance != null) {
            programInventory.transform.parent = _programInventoryWindowParent;
            programInventory.gameObject.SetActive(false);
        }
    }

    public AudioClip battleMusic;
    public AudioClip explosionSound;
    public AudioClip alertSound;
    public AudioClip exitSound;
    public AudioClip smallErrorSound;
    public AudioClip trashSound;
    public AudioClip battleTransitionSound;

    public GameObject ballZapPrefab;

    public GameObject battleTransitionWindow;
    public tk2dTextMesh battleWindowText;
    public tk2dTextMesh battleAlertText;

    public PulseText healthText;
    public PulseText moneyPulseText;

    public GameObject whiteFlash;

    public GameObject virusAttachWindow;

    public ConfirmWindow confirmWindow;

    public SymbolLegend symbolLegend;

    public GameObject leavingNetworkWindow;
    public tk2dTextMesh leavingNetworkText;

    public GameObject itemOpenButton;
    public GameObject itemCloseButton;

    public ItemGetWindow itemGetWindow;

    public DungeonDigProgram digProgram;

    public GameObject loseWindow;

    public DungeonTextWindow dungTextWindow;

    public DungeonChatWindow dungChatWindow;

    /// <summary>
    /// One-shot callback: onTextWindowClose runs it once and then clears it. The chat and item-get
    /// events below follow the same pattern.
    /// </summary>
    protected BasicEvent _textWindowCloseEvent = null;
    public BasicEvent textWindowCloseEvent {
        get {
            return _textWindowCloseEvent;
        }
        set {
            _textWindowCloseEvent = value;
        }
    }

    protected BasicEvent _chatWindowCloseEvent = null;
    public BasicEvent chatWindowCloseEvent {
        get {
            return _chatWindowCloseEvent;
        }
        set {
            _chatWindowCloseEvent = value;
        }
    }

    protected BasicEvent _itemGetWindowCloseEvent = null;
    public BasicEvent itemGetWindowCloseEvent {
        get {
            return _itemGetWindowCloseEvent;
        }
        set {
            _itemGetWindowCloseEvent = value;
        }
    }

    protected bool _startPlayerAtSpecificPoint = false;
    public bool startPlayerAtSpecificPoint {
        get {
            return _startPlayerAtSpecificPoint;  
        }
        set {
            _startPlayerAtSpecificPoint = value;
        }
    }

    protected Vector2 _playerStartPoint;
    public Vector2 playerStartPoint {
        get {
            return _playerStartPoint;
        }
        set {
            _playerStartPoint = value;
        }
    }

    public GlitchText securityIncreaseText;

    protected bool _isPlayingLevelSpecificMusic = false;

    public bool isPlayingLevelSpecificMusic {
        get {
            return _isPlayingLevelSpecificMusic;
        }
        set {
            _isPlayingLevelSpecificMusic = value;
        }
    }

    public NineSliceSprite nineSliceBg;

    public GameObject store;
    public Inventory inventoryWindow;
    protected Transform _inventoryWindowParent;
    public ProgramInventory programInventory;
    protected Transform _programInventoryWindowParent;

    protected int _numAggressiveEnemies = 0;

    public int numAggressiveEnemies {
        get {
            return _numAggressiveEnemies;
        }
        set {
            _numAggressiveEnemies = value;
        }
    }

    /// <summary>
    /// Snapshot of the match grid's tile types indexed [x, y]. It stays null until updateBattleGrid
    /// runs or Start restores it from a save.
    /// </summary>
    protected MatchTile.MatchType[,] _battleGrid = null;
    public MatchTile.MatchType[,] battleGrid {
        get {
            return _battleGrid;
        }
    }

    protected int _lastBattleEnergy = 0;
    public int lastBattleEnergy {
        get {
            return _lastBattleEnergy;
        }
    }

    protected int _lastBattleCycles = 0;
    public int lastBattleCycles {
        get {
            return _lastBattleCycles;
        }
        set {
            _lastBattleCycles = value;
        }
    }

    /// <summary>
    /// Copies the current energy and every tile type out of MatchManager. Empty cells are stored as
    /// MatchType.None, so the array always covers the full width by height.
    /// </summary>
    public void updateBattleGrid() {
        _lastBattleEnergy = MatchManager.instance.energy;
        _battleGrid = new MatchTile.MatchType[MatchManager.instance.gridWidth,
                                              MatchManager.instance.gridHeight];
        for (int x = 0; x < MatchManager.instance.gridWidth; x++) {
            for (int y = 0; y < MatchManager.instance.gridHeight; y++) {
                MatchTile maybeTile = MatchManager.instance.getTile(new Vector2(x, y));
                if (maybeTile == null) {
                    _battleGrid[x, y] = MatchTile.MatchType.None;
                } else {
                    _battleGrid[x, y] = maybeTile.matchType;
                }
            }
        }
    }

    /// <summary>
    /// Scans every cell and returns on the first match. It requires _battleGrid to be non-null.
    /// Asking for None returns true whenever any cell was empty.
    /// </summary>
    public bool battleGridContains(MatchTile.MatchType matchType) {
        for (int x = 0; x < _battleGrid.GetLength(0); x++) {
            for (int y = 0; y < _battleGrid.GetLength(1); y++) {
                if (_battleGrid[x,y] == matchType) {
                    return true;
                }
            }
        }
        return false;
    }

    protected DungeonExit _exit = null;
    public DungeonExit exit {
        get {
            return _exit;
        }
        set {
            _exit = value;
        }
    }

    /// <summary>
    /// Enemies carried from zone to zone. loadNextLevel hides them instead of destroying them. As a
    /// set, adding the same piece twice has no effect.
    /// </summary>
    protected HashSet<GridPiece> _followingEnemies = new HashSet<GridPiece>();
    public HashSet<GridPiece> followingEnemies {
        get {
            return _followingEnemies;
        }
    }

    /// <summary>
    /// The count check comes before Add. At four members, re-adding a piece already present leaves
    /// the count at four. At five, any add is ignored.
    /// </summary>
    public void addFollowingEnemy(GridPiece piece) {
        if (_followingEnemies.Count < MAX_FOLLOWING_ENEMIES) {
            _followingEnemies.Add(piece);
        }
    }

    public void removeFollowingEnemy(GridPiece piece) {
        _followingEnemies.Remove(piece);
    }

    /// <summary>
    /// Reset to false in loadNextLevel so the pursuit spawn happens once per zone, on the first
    /// player turn.
    /// </summary>
    protected bool _haveSpawnedFollowingEnemies = false;
    public bool haveSpawnedFollowingEnemies {
        get {
            return _haveSpawnedFollowingEnemies;
        }
        set {
            _haveSpawnedFollowingEnemies = value;
        }
    }

    /// <summary>
    /// On the first player turn of a zone, either starts the pursuit spawn or, if the mission
    /// forbids following enemies, just marks the spawn as done so it is not retried.
    /// </summary>
    public override void beginPlayerTurn() {
        base.beginPlayerTurn();
        if (!_haveSpawnedFollowingEnemies) {
            if ((_mission as DungeonMission).followingEnemiesAllowed) {
                startSpawningFollowingEnemies();
            } else {
                _haveSpawnedFollowingEnemies = true;
            }
        }
    }

    /// <summary>
    /// The flag is set even when the set is empty, so later calls in the same zone do nothing.
    /// Turning off followingPath stops the player's path movement while the enemies appear.
    /// </summary>
    public void startSpawningFollowingEnemies() {
        if (!_haveSpawnedFollowingEnemies && _followingEnemies.Count > 0) {
            StartCoroutine(spawnFollowingEnemies());
            _player.followingPath = false;
        }
        _haveSpawnedFollowingEnemies = true;
    }

    /// <summary>
    /// Holds TEXT_STATE for the whole sequence. The wait is 0.4 s up front plus 0.5 s per enemy, so
    /// five enemies give 0.4 + 2.5 = 2.9 s before RUN_STATE is set.
    /// </summary>
    protected IEnumerator spawnFollowingEnemies() {
        _currentState = GameState.TEXT_STATE;
        securityIncreaseText.setText("In Pursuit!");
        securityIncreaseText.doGlitchInAndOut();
        audio.PlayOneShot(alertSound);
        yield return new WaitForSeconds(0.4f);
        foreach (GridPiece enemyPiece in _followingEnemies) {
            (_mission as DungeonMission).spawnFollowingEnemy(enemyPiece);
            audio.PlayOneShot(exitSound);
            // The zap effect is placed one unit below each enemy's position.
            Instantiate(ballZapPrefab, enemyPiece.transform.position - Vector3.up, Quaternion.identity);
            yield return new WaitForSeconds(0.5f);
        }
        _currentState = GameState.RUN_STATE;
    }

    public void glitchSequence() {
        StartCoroutine(doGlitchSequence());
    }

    /// <summary>
    /// Flashes every node through random palettes, one swap per frame, then puts back the palette
    /// index read from the hub before the loop began. Every non-null node is cast to
    /// DungeonComputerNode.
    /// </summary>
    protected IEnumerator doGlitchSequence() {
        Camera.main.GetComponent<GlitchCameraEffect>().startGlitchAudio();
        Camera.main.GetComponent<GlitchCameraEffect>().glitchOut(0.2f);
        // Because of the "yield return 0" per iteration, 20 iterations means 20 frames of palette
        // swaps.
        int framesForPaletteSwaps = 20;

        int oldPaletteIndex = PersistentHubManager.instance.levelPaletteIndex;

        for (int i = 0; i < framesForPaletteSwaps; i++) {
            // The int overload of Random.Range excludes its upper bound, so the index runs from 0
            // to Length - 1.
            int randomPalette = UnityEngine.Random.Range(0, PersistentHubManager.instance.nodePaletteMaterials.Length);
            for (int x = 0; x < _gridWidth; x++) {
                for (int y = 0; y < _gridHeight; y++) {
                    ComputerNode maybeNode = currentNode(new Vector2(x,y));
                    if (maybeNode != null) {
                        (maybeNode as DungeonComputerNode).changePalette(randomPalette);
                    }
                }
            }
            yield return 0;
        }

        for (int x = 0; x < _gridWidth; x++) {
            for (int y = 0; y < _gridHeight; y++) {
                ComputerNode maybeNode = currentNode(new Vector2(x,y));
                if (maybeNode != null) {
                    (maybeNode as DungeonComputerNode).changePalette(oldPaletteIndex);
                }
            }
        }
    }

    protected BattleSettings _battleSettings = null;
    public BattleSettings battleSettings {
        get {
            return _battleSettings;
        }
        set {
            _battleSettings = value;
        }
    }

    /// <summary>
    /// Set from the battle side through playerVirusDestroyed and enemyVirusDestroyed, then read and
    /// reset by Update after the battle. _enemyVirusInBattle is not read anywhere in this class.
    /// </summary>
    protected bool _playerVirusDestroyedInBattle = false;
    protected bool _enemyVirusDestroyedInBattle = false;
    protected bool _enemyVirusInBattle = false;

    public void playerVirusDestroyed() {
        _playerVirusDestroyedInBattle = true;
    }

    public void enemyVirusDestroyed() {
        _enemyVirusDestroyedInBattle = true;
    }

    /// <summary>
    /// Starts at 6, then is overwritten from MatchManager after each battle and from the save in
    /// Start.
    /// </summary>
    protected int _maxHealth = 6;

    public int maxHealth {
        get {
            return _maxHealth;
        }
    }

    protected int _health = 0;

    /// <summary>
    /// Pulses the health text only when the value changes. The zero check runs before the clamp.
    /// For example, with a max of 6, assigning 9 stores 6, while any assignment of 0 or less calls
    /// loseGame, even if health was already 0.
    /// </summary>
    public int health {
        get {
            return _health;
        }
        set {
            if (_health != value) {
                healthText.startPulse();
            }

            _health = value;
            
            if (_health <= 0) {
                loseGame();
            }

            if (_health > _maxHealth) {
                _health = _maxHealth;
            }
        }
    }

    protected int _maxEnergy = 8;

    public int maxEnergy {
        get {
            return _maxEnergy;
        }
    }

    /// <summary>
    /// A single slot shared by the virus window and the store. Whichever of virusAttached or
    /// openStore saves last is what returnToLastState or storeClosePressed restores.
    /// </summary>
    private GameState _lastState;

    /// <summary>
    /// Pauses into TEXT_STATE and slides the virus window up. With delay, the slide starts half a
    /// second later through Invoke on revealVirusWindow.
    /// </summary>
    public void virusAttached(Virus virus, bool delay) {
        audio.PlayOneShot(alertSound);
        _lastState = _currentState;
        _currentState = GameState.TEXT_STATE;
        
        if (!delay) {
            iTween.MoveTo(virusAttachWindow, iTween.Hash("y", 0, "time", 1f));
        } else {
            Invoke("revealVirusWindow", 0.5f);
        }
    }

    public void revealVirusWindow() {
        iTween.MoveTo(virusAttachWindow, iTween.Hash("y", 0, "time", 1f));
    }

    /// <summary>
    /// The state is restored after 0.5 s by name through Invoke, while the one-second slide down to
    /// y -48 is still running.
    /// </summary>
    public void virusWindowClosed() {
        playClickSound();
        iTween.MoveTo(virusAttachWindow, iTween.Hash("y", -48, "time", 1f));
        Invoke("returnToLastState", 0.5f);
    }

    public void returnToLastState() {
        _currentState = _lastState;
    }

    /// <summary>
    /// If several exit pieces are added, the last one becomes _exit, which bossDefeated and
    /// unlockExit reveal.
    /// </summary>
    public override void addPiece(GridPiece piece) {
        base.addPiece(piece);
        if (piece.hasType(GridPiece.EXIT_TYPE)) {
            _exit = piece as DungeonExit;
        }
    }

    /// <summary>
    /// Returns true for an empty piece list, and false as soon as one piece is not ready.
    /// </summary>
    public bool allPiecesTurnReady() {
        foreach (GridPiece piece in _gridPieces) {
            if (!piece.isTurnReady()) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Set by loseGame and moved by Update while in LOSE_STATE to drop the whole grid out of view.
    /// </summary>
    protected float _fallY;
    protected float _fallX;
    protected float _startFallY;

    public float loseShakeMagnitude = 0.25f;
    public float loseFallSpeed = 3f;
    public float minLoseExplosionTime = 0.2f;
    public float maxLoseExplosionTime = 1f;
    protected float _nextExplosionCounter;

    /// <summary>
    /// Switches to LOSE_STATE, puts a double-size zap at the player's cell in front of the grid (z
    /// -2), and records the starting position for Update's fall animation.
    /// </summary>
    public void loseGame() {
        Vector2 explosionCoord = _player.gridPos;
        Vector2 explosionActualCoords = toActualCoord(explosionCoord);
        _currentState = GameState.LOSE_STATE;
        sleep(0.5f);

        GameObject zapper = Instantiate(ballZapPrefab) as GameObject;
        zapper.transform.parent = gameObject.transform;
        zapper.transform.localScale = Vector2.one * 2;
        zapper.transform.localPosition = new Vector3(explosionActualCoords.x, explosionActualCoords.y, -2);

        audio.PlayOneShot(explosionSound);

        _startFallY = gameObject.transform.position.y;
        _fallX = transform.position.x;
        _fallY = transform.position.y;
        // The first follow-up explosion happens after a random delay between minLoseExplosionTime
        // and maxLoseExplosionTime. Update then draws a new delay after each one.
        _nextExplosionCounter = UnityEngine.Random.Range(minLoseExplosionTime, maxLoseExplosionTime);
        // Starts the AudioSource's own clip. Update stops it once the fall passes its stop depth.
        audio.Play();
    }

    /// <summary>
    /// After the base class builds the grid, sizes the background to the grid plus a margin and
    /// centres it.
    /// </summary>
    public override void generateLevel() {
        base.generateLevel();
        if (nineSliceBg != null) {
            // The size is rounded down to a sixteenth of a unit. For example, with 8 columns and a
            // CELL_SIZE of 4: (8 + 0.3125) × 4 × 16 = 532, which floors to 532, and 532 / 16 =
            // 33.25.
            nineSliceBg.width = Mathf.Floor((_gridWidth + 0.3125f) * CELL_SIZE * 16) / 16f;
            nineSliceBg.height = Mathf.Floor((_gridHeight + 0.125f) * CELL_SIZE * 16) / 16f;
            // Centres the sprite on the grid, correcting for the grid offsets in local space by
            // dividing by the scale, and keeps its own z.
            nineSliceBg.transform.localPosition = new Vector3(_gridWidth * CELL_SIZE / 2 - gridOffsetX / transform.localScale.x,
                                                              _gridHeight * CELL_SIZE / 2 - gridOffsetY / transform.localScale.y,
                                                              nineSliceBg.transform.localPosition.z);
            nineSliceBg.generateSlice();
            nineSliceBg.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Returns the same result as getMission(levelNum), through the same template-or-name
    /// precedence.
    /// </summary>
    protected override GameObject firstMission() {
        if (missionTemplates != null) {
            return missionTemplates[levelNum];
        } else {
            return Resources.Load(missionTemplateNames[levelNum]) as GameObject;
        }
    }

    /// <summary>
    /// Always returns to RUN_STATE first, then runs and clears the one-shot item-get callback.
    /// </summary>
    public void onItemGetClosed() {
        _currentState = GameState.RUN_STATE;
        if (_itemGetWindowCloseEvent != null) {
            _itemGetWindowCloseEvent();
            _itemGetWindowCloseEvent = null;
        }
    }

    /// <summary>
    /// Ignored outside STORE_STATE. The store leaves in 0.2 s, while the inventory takes a full
    /// second to slide down.
    /// </summary>
    public void storeClosePressed() {
        if (_currentState != GameState.STORE_STATE) {
            return;
        }
        playClickSound();
        _currentState = _lastState;
        iTween.MoveTo(store, iTween.Hash("y", -45, "time", 0.2f));
        iTween.MoveTo(inventoryWindow.gameObject, iTween.Hash("y", -48, "time", 1f));
    }

    /// <summary>
    /// Saves the current state for storeClosePressed. The inventory rises to y -11.375, the same
    /// shown position used by item mode and the leaving sequence.
    /// </summary>
    public void openStore() {
        playClickSound();
        _lastState = _currentState;
        _currentState = GameState.STORE_STATE;
        iTween.MoveTo(store, iTween.Hash("y", 5, "time", 1f));
        iTween.MoveTo(inventoryWindow.gameObject, iTween.Hash("y", -11.375f, "time", 1f));
    }

    public void exitLevel() {
        exitLevel(-1);
    }

    /// <summary>
    /// A specificLevel of -1 means the next zone in order. There are three outcomes: an explicit
    /// index (at or past the end leaves the network), a normal advance, or victory on the last
    /// zone. For example, with 3 missions, levelNum 1 shows "Loading Next Zone..." and becomes 2,
    /// while levelNum 2 takes the victory branch.
    /// </summary>
    public void exitLevel(int specificLevel) {
        if (Tutorial.instance != null) {
            Tutorial.instance.onLevelExit();
        }

        GlobalAudio.instance.audio.PlayOneShot(exitSound);
        _currentState = GameState.TRANSITION_STATE;
        if (specificLevel != -1) {
            // levelNum is assigned before the range check. On the leaving path,
            // leavingNetworkSequence adds one more, so loadNextLevel still sees levelNum >=
            // numMissions and quits to the hub.
            levelNum = specificLevel;
            if (specificLevel >= numMissions) {
                battleWindowText.text = "Leaving Network...";
                battleWindowText.Commit();
                battleAlertText.text = "Leaving...";
                battleAlertText.Commit();
                StartCoroutine(leavingNetworkSequence("glitchToNextLevel"));
                return;
            } else {
                battleWindowText.text = "Loading Zone...";
                battleWindowText.Commit();
                battleAlertText.text = "Zone Transfer";
                battleAlertText.Commit();
            }
        } else if (levelNum < numMissions - 1) {
            battleWindowText.text = "Loading Next Zone...";
            battleWindowText.Commit();
            battleAlertText.text = "Next Zone";
            battleAlertText.Commit();
        } else {
            if (PersistentHubManager.instance != null) {
                PersistentHubManager.instance.dungeonCompleted();
            }
            
            battleWindowText.text = "VICTORY!";
            battleWindowText.Commit();
            battleAlertText.text = "Leaving\nNetwork...";
            battleAlertText.Commit();
            // leavingNetworkSequence raises levelNum from numMissions - 1 to numMissions, so the
            // following loadNextLevel takes its quit branch instead of loading a mission.
            StartCoroutine(leavingNetworkSequence("glitchToNextLevel"));
            return;
        }
        // After a 0.5 s delay the window slides over the screen in 0.5 s. On completion it calls
        // glitchToNextLevel by name, which leads to loadNextLevel.
        iTween.MoveTo(battleTransitionWindow, iTween.Hash("y", 0, "time", 0.5f, "delay", 0.5f, "oncompletetarget", gameObject, "oncomplete", "glitchToNextLevel"));
        Instantiate(ballZapPrefab, _player.spriteRender.transform.position, Quaternion.identity);
        _player.gameObject.SetActive(false);
        // Only the sequential case increments here, because an explicit index was already stored.
        // This happens before loadNextLevel, which uses levelNum as the index of the mission to
        // build.
        if (specificLevel == -1)
            levelNum++;
    }

    /// <summary>
    /// Same covering transition as exitLevel, but it finishes in reloadScene, which resets the game
    /// instead of loading another zone.
    /// </summary>
    public void warpToNewDungeon() {
        GlobalAudio.instance.audio.PlayOneShot(exitSound);
        _currentState = GameState.TRANSITION_STATE;

        battleWindowText.text = "WARP!";
        battleWindowText.Commit();
        battleAlertText.text = "Warping\nSomewhere New";
        battleAlertText.Commit();

        iTween.MoveTo(battleTransitionWindow, iTween.Hash("y", 0, "time", 0.75f, "delay", 0.5f, "oncompletetarget", gameObject, "oncomplete", "glitchToWarpLevel"));
        Instantiate(ballZapPrefab, _player.spriteRender.transform.position, Quaternion.identity);
        _player.gameObject.SetActive(false);
    }

    /// <summary>
    /// Set by the iTween oncomplete callbacks below. leavingNetworkSequence loops on it to wait for
    /// the inventory slide to finish.
    /// </summary>
    protected bool _leavingInventoryUp = false;

    protected void leavingNetworkInventoryUp() {
        _leavingInventoryUp = true;
    }

    protected void leavingNetworkInventoryDown() {
        _leavingInventoryUp = false;
    }

    /// <summary>
    /// Types one status line every 0.3 s with a sound, throws away non-permanent items if any
    /// exist, hides the player, increments levelNum and sends finishMessage. Without the item purge
    /// the sequence takes 6 × 0.3 + 0.6 = 2.4 s.
    /// </summary>
    protected IEnumerator leavingNetworkSequence(string finishMessage) {
        leavingNetworkWindow.SetActive(true);
        leavingNetworkText.text = string.Empty;
        leavingNetworkText.Commit();
        float textTime = 0.3f;
        yield return new WaitForSeconds(textTime);
        audio.PlayOneShot(smallErrorSound);
        leavingNetworkText.text += "following packet crumbs...\n";
        leavingNetworkText.Commit();
        yield return new WaitForSeconds(textTime);
        audio.PlayOneShot(smallErrorSound);
        leavingNetworkText.text += "saving backups...\n";
        leavingNetworkText.Commit();
        yield return new WaitForSeconds(textTime);
        audio.PlayOneShot(smallErrorSound);
        leavingNetworkText.text += "deleting unauthorized items...\n";
        leavingNetworkText.Commit();
        // Only runs when at least one disposable item exists. Non-permanent items are removed one
        // at a time, 0.3 s apart.
        if (inventoryWindow.containsDisposableItem()) {
            _leavingInventoryUp = false;
            iTween.MoveTo(inventoryWindow.gameObject, iTween.Hash("y", -11.375f, "time", 0.25f,
                    "oncompletetarget", gameObject, "oncomplete", "leavingNetworkInventoryUp"));
            // Waits frame by frame until the upward slide's oncomplete sets the flag, so items are
            // trashed only once the window is in view.
            while (!_leavingInventoryUp) {
                yield return 0;
            }

            foreach (InventoryItem item in inventoryWindow.allItems()) {
                if (!item.isPermanent) {
                    audio.PlayOneShot(trashSound);
                    // The slot is cleared and its quantity text hidden before the item is
                    // destroyed. Destroy takes effect at the end of the frame, so the next line
                    // can still read the item's position for the zap.
                    item.ourSlot.item = null;
                    item.ourSlot.quantityText.gameObject.SetActive(false);
                    Destroy(item.gameObject);
                    Instantiate(ballZapPrefab, item.transform.position, Quaternion.identity);
                    yield return new WaitForSeconds(0.3f);
                }
            }

            yield return new WaitForSeconds(0.3f);
            // Slides down to y -59.375, the same hidden position used by itemCancelButtonPressed.
            // The sequence carries on without waiting for the slide to finish.
            iTween.MoveTo(inventoryWindow.gameObject, iTween.Hash("y", -59.375f, "time", 1f,
                    "oncompletetarget", gameObject, "oncomplete", "leavingNetworkInventoryDown"));
            yield return new WaitForSeconds(0.3f);
        }
        yield return new WaitForSeconds(textTime);
        audio.PlayOneShot(smallErrorSound);
        leavingNetworkText.text += "writing progress to disk...\n";
        leavingNetworkText.Commit();
        yield return new WaitForSeconds(textTime);
        audio.PlayOneShot(smallErrorSound);
        leavingNetworkText.text += "wasting time...\n";
        leavingNetworkText.Commit();
        yield return new WaitForSeconds(textTime);
        audio.PlayOneShot(smallErrorSound);
        leavingNetworkText.text += "returning to desktop...\n";
        leavingNetworkText.Commit();
        // The last line stays up for twice as long (0.6 s) before the player vanishes.
        yield return new WaitForSeconds(textTime * 2);
        Instantiate(ballZapPrefab, _player.transform.position - Vector3.up, Quaternion.identity);
        _player.gameObject.SetActive(false);
        // The increment happens for every caller. On the exitLevel paths this pushes levelNum to
        // numMissions or beyond, which loadNextLevel treats as leaving the network.
        levelNum += 1;
        SendMessage(finishMessage);
    }

    /// <summary>
    /// Also drops the piece from the following set, so a removed enemy is not carried into the next
    /// zone.
    /// </summary>
    public override void removePieceCompletely(GridPiece piece) {
        base.removePieceCompletely(piece);
        if (_followingEnemies.Contains(piece)) {
            _followingEnemies.Remove(piece);
        }
    }

    /// <summary>
    /// When true, loadNextLevel skips the mid-dungeon save and calls the tutorial's onRebuildLevel
    /// instead of onNewLevelLoad. It is cleared after use.
    /// </summary>
    protected bool _rebuildingLevel = false;

    /// <summary>
    /// levelNum is left unchanged, so loadNextLevel builds the same mission index again.
    /// </summary>
    public void rebuildLevel() {
        _currentState = GameState.TRANSITION_STATE;
        _rebuildingLevel = true;
        glitchToNextLevel();
    }

    /// <summary>
    /// After the 0.2 s glitch, GlitchCameraEffect is given this object and the method name
    /// loadNextLevel to call.
    /// </summary>
    public void glitchToNextLevel() {
        Camera.main.GetComponent<GlitchCameraEffect>().glitchIn(0.2f, gameObject, "loadNextLevel");
    }

    public void glitchToWarpLevel() {
        Camera.main.GetComponent<GlitchCameraEffect>().glitchIn(0.2f, gameObject, "reloadScene");
    }

    public void reloadScene() {
        Camera.main.GetComponent<GlitchCameraEffect>().startWave();
        returnInventoryToHub();
        returnProgramInventoryToHub();
        GlobalAudio.instance.stopDungeonMusic();
        DungeonLoader.instance.resetGame();
    }

    /// <summary>
    /// Tears down the current zone except the player and the following enemies. It then either
    /// leaves the network when levelNum is past the last mission, or builds the mission at
    /// levelNum, saves and reveals it.
    /// </summary>
    public void loadNextLevel() {
        foreach (GridPiece piece in _gridPieces) {
            if (piece != player && !_followingEnemies.Contains(piece)) {
                Destroy(piece.gameObject);
            }
        }

        // Objects tagged "Error" are not grid pieces, so they are removed separately.
        foreach (GameObject gameObj in GameObject.FindGameObjectsWithTag("Error")) {
            Destroy(gameObj);
        }

        // Following enemies survive the teardown but are hidden until the mission's
        // spawnFollowingEnemy is called for them in the new zone.
        foreach (GridPiece enemyPiece in _followingEnemies) {
            enemyPiece.gameObject.SetActive(false);
        }

        _player.stepsTaken = 0;

        // The player and following enemies are dropped from these lists along with everything
        // else, even though their objects survive.
        _gridPieces.Clear();
        _enemies.Clear();
        _treasures.Clear();
        _neutralObjects.Clear();
        _enemy = null;
        _exit = null;
		_haveSpawnedFollowingEnemies = false;

        statusBar.clearStatusBar();

        System.GC.Collect();

        // prevLevel is the index of the mission to build next. Earlier callers have already set
        // levelNum to it.
        int prevLevel = levelNum;

        // Past the last mission: the mid-dungeon save is cleared, disposable items are discarded,
        // the transition texts go to the hub for display, the borrowed windows are returned, and
        // the game quits to the hub.
        if (levelNum >= numMissions) {
            SaveData.clearMiddleOfDungeon();
            if (PersistentHubManager.instance != null) {
                inventoryWindow.discardAllItems();
                PersistentHubManager.instance.returnTitle = battleWindowText.text;
                PersistentHubManager.instance.returnText = battleAlertText.text;
                PersistentHubManager.instance.returningFromNetwork = true;
                returnInventoryToHub();
                returnProgramInventoryToHub();
            }

            GlobalAudio.instance.stopDungeonMusic();
            DungeonLoader.instance.quitGame();
            return;
        }

        if (Tutorial.instance != null) {
            Tutorial.instance.destroy();
        }

        // The old mission object is destroyed before the new one is instantiated. The new one is
        // parented to this object's parent.
        Destroy(_mission.gameObject);

        _mission = (Instantiate(getMission(prevLevel)) as GameObject).GetComponent<Mission>();
        _mission.transform.parent = transform.parent;
        // Writing the read seed back reinitialises the generator from it, so the level that
        // prepareLevel and generateLevel build follows from _currentLevelSeed.
        _currentLevelSeed = UnityEngine.Random.seed;
        UnityEngine.Random.seed = _currentLevelSeed;
        _mission.prepareLevel();

        _gridWidth = gridWidth;
        _gridHeight = gridHeight;

        generateLevel();

        // A rebuild replays the same zone and does not write a new mid-dungeon save.
        if (!_rebuildingLevel) {
            PersistentHubManager.instance.saveMiddleOfDungeon();
        }

        _currentState = GameState.RUN_STATE;
        StartCoroutine(glitchOutNextFrame());

        if (_rebuildingLevel) {
            _rebuildingLevel = false;
            if (Tutorial.instance != null) {
                Tutorial.instance.onRebuildLevel();
            }
        } else if (Tutorial.instance != null) {
            Tutorial.instance.onNewLevelLoad();
        }

        // Every newly loaded zone gets another chance at the rat virus, until one has spawned in
        // this network.
        maybeSpawnRatVirus();
    }

    /// <summary>
    /// All four conditions must hold: none spawned yet in this network, the mission allows it, the
    /// hub's virus is active, and the random roll passes. The rat is placed at the player's
    /// position.
    /// </summary>
    protected void maybeSpawnRatVirus() {
        if (!_spawnedRatVirusThisNetwork && _mission.ratVirusAllowed &&
            PersistentHubManager.instance.virusIsActive &&
            UnityEngine.Random.value <= ratVirusSpawnProbability) {

            _spawnedRatVirusThisNetwork = true;
            GameObject ratVirusGO = Instantiate(ratVirusPrefab) as GameObject;
            ratVirusGO.transform.parent = transform;
            ratVirusGO.transform.localScale = Vector3.one;
            GridPiece ratPiece = ratVirusGO.GetComponent<GridPiece>();
            ratPiece.x = _player.x;
            ratPiece.y = _player.y;
        }
    }

    /// <summary>
    /// Waits for two end-of-frame points, then glitches the camera back in and slides the
    /// transition window down to y -48.
    /// </summary>
    protected IEnumerator glitchOutNextFrame() {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Camera.main.GetComponent<GlitchCameraEffect>().glitchOut(0.3f);
        iTween.MoveTo(battleTransitionWindow, iTween.Hash("y", -48, "time", 0.5f));
    }
    
    /// <summary>
    /// Only acts in RUN_STATE with input unlocked. The confirm window calls quitLeavePressed on
    /// this object by name if the player agrees.
    /// </summary>
    public void maybeQuitPressed() {
        if (_currentState != GameState.RUN_STATE || _player.inputLocked) {
            return;
        }

        playClickSound();
        confirmWindow.targetObject = gameObject;
        confirmWindow.activateWindow("Exit Network?", "quitLeavePressed");
    }

    /// <summary>
    /// Both pause and unpause set a fixed state. Unpause always goes to RUN_STATE, whatever the
    /// state was before the pause.
    /// </summary>
    public void confirmWindowPause() {
        _currentState = GameState.TEXT_STATE;
    }

    public void confirmWindowUnpause() {
        _currentState = GameState.RUN_STATE;
    }

    /// <summary>
    /// The transition check keeps a second confirmation from starting another leaving sequence.
    /// </summary>
    public void quitLeavePressed() {
        if (_currentState == GameState.TRANSITION_STATE) {
            return;
        }

        playClickSound();
        leaveDungeon();
    }

    /// <summary>
    /// Leaving by choice or after a loss: clears the mid-dungeon save, saves the game, sets the
    /// return texts, then runs the leaving sequence, which ends in glitchToFinishLeavingDungeon.
    /// </summary>
    public void leaveDungeon() {
        if (Tutorial.instance != null) {
            Tutorial.instance.onLeaveNetwork();
        }

        Program.selectedProgram = null;
        SaveData.clearMiddleOfDungeon();
        if (PersistentHubManager.instance != null) {
            PersistentHubManager.instance.saveGame();
        }
        // finishLeavingDungeon reads these two texts into the hub's returnTitle and returnText.
        battleWindowText.text = "SO IT GOES";
        battleAlertText.text = "Oh Well...";
        battleAlertText.Commit();

        // Checked before the state is overwritten below. After a loss, the leaving window is moved
        // to where the lose window sits.
        if (_currentState == GameState.LOSE_STATE) {
            leavingNetworkWindow.transform.position = new Vector3(loseWindow.transform.position.x,
                                                                  loseWindow.transform.position.y,
                                                                  leavingNetworkWindow.transform.position.z);
        }

        _currentState = GameState.TRANSITION_STATE;
        StartCoroutine(leavingNetworkSequence("glitchToFinishLeavingDungeon"));
    }

    public void glitchToFinishLeavingDungeon() {
        Camera.main.GetComponent<GlitchCameraEffect>().glitchIn(0.2f, gameObject, "finishLeavingDungeon");
    }

    /// <summary>
    /// Uses a 5 s glitch, against 0.2 s for the other transitions, before finishEnterCredits.
    /// </summary>
    public void glitchToEnterCredits() {
        Camera.main.GetComponent<GlitchCameraEffect>().glitchIn(5f, gameObject, "finishEnterCredits");
    }

    public void finishLeavingDungeon() {
        if (PersistentHubManager.instance != null) {
            PersistentHubManager.instance.returnTitle = battleWindowText.text;
            PersistentHubManager.instance.returnText = battleAlertText.text;
            PersistentHubManager.instance.returningFromNetwork = true;
            returnInventoryToHub();
            returnProgramInventoryToHub();
        }
        
        GlobalAudio.instance.stopDungeonMusic();
        Camera.main.GetComponent<GlitchCameraEffect>().startWave();
        DungeonLoader.instance.quitGame();
    }

    /// <summary>
    /// Unlike finishLeavingDungeon, this does not set returningFromNetwork. It also shifts the
    /// hub's program bank 16 units left before handing over to the credits.
    /// </summary>
    public void finishEnterCredits() {
        if (PersistentHubManager.instance != null) {
            PersistentHubManager.instance.returnTitle = battleWindowText.text;
            PersistentHubManager.instance.returnText = battleAlertText.text;
            returnInventoryToHub();
            returnProgramInventoryToHub();
            (PersistentHubManager.instance.programBank).transform.position -= Vector3.right * 16;
        }
        
        GlobalAudio.instance.stopDungeonMusic();
        Camera.main.GetComponent<GlitchCameraEffect>().startWave();
        DungeonLoader.instance.enterCredits();
    }

    protected GridPiece _enemyBattling;
    public GridPiece enemyBattling {
        get {
            return _enemyBattling;
        }
    }

    /// <summary>
    /// Post-battle handshake: a result callback sets _justFinishedBattle, Update resolves the enemy
    /// and then waits, through _waitingForFirstPostBattleTurn, for every piece to be turn-ready.
    /// </summary>
    protected bool _waitingOnBattle = false;
    protected bool _justRetreated = false;
    protected bool _justPeacefullyLeftBattle = false;
    protected bool _justFinishedBattle = false;
    protected bool _waitingForFirstPostBattleTurn = false;

    /// <summary>
    /// Copies health and max health straight into the fields, bypassing the health setter, so there
    /// is no pulse, no loseGame check and no clamp.
    /// </summary>
    public void retreatedFromBattle() {
        _waitingOnBattle = false;
        _justFinishedBattle = true;
        _health = MatchManager.instance.health;
        _maxHealth = MatchManager.instance.maxHealth;
        battleWindowText.text = "Loading Map...";
        battleWindowText.Commit();
        battleAlertText.text = "Retreating!";
        battleAlertText.Commit();
        _justRetreated = true;
        _currentState = GameState.RUN_STATE;
    }

    public void battleEndedPeacefully() {
        _waitingOnBattle = false;
        _justFinishedBattle = true;
        _health = MatchManager.instance.health;
        _maxHealth = MatchManager.instance.maxHealth;
        battleWindowText.text = "Loading Map...";
        battleWindowText.Commit();
        battleAlertText.text = "Battle Over!";
        battleAlertText.Commit();
        _justPeacefullyLeftBattle = true;
        _currentState = GameState.RUN_STATE;
    }

    public void battleWon() {
        // If the enemy carried a virus that was not destroyed in the battle, the enemy is flagged
        // to pass it on when Update calls its die().
        if (_enemyBattling.virus != null && !_enemyVirusDestroyedInBattle) {
            (_enemyBattling as Enemy).transferVirusOnDeath = true;
        }
        _waitingOnBattle = false;
        _justFinishedBattle = true;
        _health = MatchManager.instance.health;
        _maxHealth = MatchManager.instance.maxHealth;
        battleWindowText.text = "Loading Map...";
        battleWindowText.Commit();
        battleAlertText.text = "Battle Finished";
        battleAlertText.Commit();
        _currentState = GameState.RUN_STATE;
    }

    /// <summary>
    /// Ignored during transitions. Records the opponent and settings, shows an ambush or approach
    /// message, swaps to battle music, and after the window covers the screen calls
    /// glitchIntoBattle by name.
    /// </summary>
    public void enterBattle(GridPiece enemyToBattle, BattleSettings settings) {
        if (_currentState == GameState.TRANSITION_STATE) {
            return;
        }

        _enemyBattling = enemyToBattle;
        _battleSettings = settings;

        // An attack during the enemy's turn always counts as a sneak attack, even if the settings
        // passed in said otherwise.
        if (_currentTurn == Turn.EnemyTurn || settings.enemySneakAttack) {
            // The settings object is stored by reference, so this change is also visible to the
            // caller's instance.
            _battleSettings.enemySneakAttack = true;
            battleAlertText.text = "Ambushed!";
            battleAlertText.Commit();
        } else {
            _battleSettings.enemySneakAttack = false;
            battleAlertText.text = "An Enemy\nApproaches!";
            battleAlertText.Commit();
        }
        _waitingOnBattle = true;
        _justRetreated = false;
        _justPeacefullyLeftBattle = false;
        _justFinishedBattle = false;
        _currentState = GameState.TRANSITION_STATE;
        battleWindowText.text = "Loading Battle...";
        battleWindowText.Commit();

        if (shouldPlayBattleMusic) {
            GlobalAudio.instance.pauseDungeonMusic();
            
            // Music on the enemy itself takes precedence over the default battleMusic when the
            // opponent is a DungeonEnemy.
            if (enemyBattling as DungeonEnemy != null &&
            (enemyBattling as DungeonEnemy).battleMusic != null) {
                GlobalAudio.instance.transitionToBattleMusic((enemyBattling as DungeonEnemy).battleMusic, battleTransitionSound);
            } else {
                GlobalAudio.instance.transitionToBattleMusic(battleMusic, battleTransitionSound);
            }
            
        } else {
            GlobalAudio.instance.audio.PlayOneShot(battleTransitionSound);
        }

        iTween.MoveTo(battleTransitionWindow, iTween.Hash("y", 0, "time", 1f, "delay", 0.5f,
                "oncompletetarget", gameObject, "oncomplete", "glitchIntoBattle"));
    }

    public void glitchIntoBattle() {
        Camera.main.GetComponent<GlitchCameraEffect>().glitchIn(0.2f, gameObject, "loadBattleScene");
    }

    public void loadBattleScene() {
        // The battle runs in the local scene "Hack3". It reports back through the three battle
        // result methods above.
        DungeonLoader.instance.switchToLocalScene("Hack3");
    }

    /// <summary>
    /// Set in both Awake and Start, so the most recently started instance is the one returned.
    /// </summary>
    protected static DungeonGridManager _dungInstance = null;
    public static DungeonGridManager dungInstance {
        get {
            return _dungInstance;
        }
    }

    public delegate void BasicEvent();

    /// <summary>
    /// Wraps a SendMessage to this GameObject in a BasicEvent, for use as one of the close-event
    /// callbacks.
    /// </summary>
    public BasicEvent sendSelfMessage(string message) {
        return delegate () {
            gameObject.SendMessage(message);
        };
    }

    public void bossDefeated() {
        _exit.revealExit();
    }

    public void unlockExit() {
        _exit.revealExit();
    }

    /// <summary>
    /// With a hub present, the scene's own inventory window is destroyed and the hub's inventory
    /// windows are moved in. Their original parents are kept so the return methods can put them
    /// back.
    /// </summary>
    public override void Awake() {
        base.Awake();
        _dungInstance = this;

        if (PersistentHubManager.instance != null) {
            Destroy(inventoryWindow.gameObject);
            _inventoryWindowParent = PersistentHubManager.instance.inventory.transform.parent;
            _programInventoryWindowParent = PersistentHubManager.instance.programInventory.transform.parent;
            PersistentHubManager.instance.inventory.transform.parent = transform.parent;
            PersistentHubManager.instance.programInventory.transform.parent = transform.parent;
            inventoryWindow = PersistentHubManager.instance.inventory;
            programInventory = PersistentHubManager.instance.programInventory;
            programInventory.gameObject.SetActive(true);
            // Each program object in the hub's program inventory is registered with the grid
            // through addProgram.
            foreach (GameObject prog in programInventory.allItems()) {
                addProgram(prog.GetComponent<Program>());
            }
        }
    }

    /// <summary>
    /// Does nothing if dungeon music is already playing, so a second call does not restart the
    /// track.
    /// </summary>
    public void beginMusic() {
        if (GlobalAudio.instance.isDungeonMusicPlaying()) {
            return;
        }

        GlobalAudio.instance.startDungeonMusic(PersistentHubManager.instance.levelBgMusic);
    }

    /// <summary>
    /// Order matters here. Mission sets and music come from the hub first, then health and money
    /// get their defaults or their saved values, the seed is captured, and only then does
    /// base.Start run. The player is placed from the save afterwards, and the game resumes after
    /// 0.5 s.
    /// </summary>
    public override void Start() {
        _dungInstance = this;
        if (PersistentHubManager.instance != null) {
            missionTemplates = PersistentHubManager.instance.levelSet;
            missionTemplateNames = PersistentHubManager.instance.levelNameSet;
            if (PersistentHubManager.instance.levelBgMusic != null) {
                Invoke("beginMusic", 1f);
            }

            if (PersistentHubManager.instance.levelBgPrefabToLoad != null &&
               PersistentHubManager.instance.levelBgPrefabToLoad != string.Empty) {
                   GameObject bgObj = Instantiate(
                           Resources.Load<GameObject>(PersistentHubManager.instance.levelBgPrefabToLoad)) as GameObject;
                   bgObj.transform.parent = transform.parent;
            }
        }

        if (GlobalAudio.instance.glitchAudioPlaying()) {
            StartCoroutine(glitchOutNextFrame());
        }

        // Defaults for a fresh run. A mid-dungeon save overwrites them just below.
        _health = _maxHealth;
        _money = 100;

        if (SaveData.inMiddleOfDungeon()) {
            _spawnedRatVirusThisNetwork = SaveData.middleOfDungeonRatVirusSpawned();
            _health = SaveData.middleOfDungeonHealth();
            _money = SaveData.middleOfDungeonMoney();
            _maxHealth = SaveData.middleOfDungeonMaxHealth();
            _maxEnergy = SaveData.middleOfDungeonMaxEnergy();
            levelNum = SaveData.middleOfDungeonLevelIndex();
            // Restored together with levelNum before _currentLevelSeed is captured and base.Start
            // runs, so the saved seed is the one recorded.
            UnityEngine.Random.seed = SaveData.middleOfDungeonSeed();

            if (SaveData.middleOfDungeonBattleGrid() != null && SaveData.middleOfDungeonBattleGrid() != string.Empty) {
                // A saved battle grid is rebuilt as 7 columns by 6 rows. An empty or null string
                // leaves _battleGrid as it is.
                _battleGrid = GlobalFuncs.stringListToBattleGrid(7, 6, SaveData.middleOfDungeonBattleGrid());
            }

            // The set is replaced with the enemies held by the hub, without applying the
            // MAX_FOLLOWING_ENEMIES cap. The hub's list is cleared afterwards so they are taken
            // only once.
            _followingEnemies = new HashSet<GridPiece>();
            foreach (GridPiece enemyPiece in PersistentHubManager.instance.levelFollowingEnemies) {
                _followingEnemies.Add(enemyPiece);
                enemyPiece.transform.parent = transform;
                enemyPiece.transform.localScale = Vector3.one;
                _haveSpawnedFollowingEnemies = false;
            }
            PersistentHubManager.instance.levelFollowingEnemies.Clear();
        } else {
            levelNum = 0;

            // In the default unchecked context, the explicit cast keeps only the low 32 bits of
            // the 64-bit tick count.
            UnityEngine.Random.seed = (int) DateTime.Now.Ticks;
        }
        _currentLevelSeed = UnityEngine.Random.seed;

        // Stays in TEXT_STATE through base.Start. resumeGame switches to RUN_STATE 0.5 s later
        // when a hub exists.
        _currentState = GameState.TEXT_STATE;
        base.Start();

        // Done after base.Start. The player's grid position, next path point and world coordinates
        // are all set, so they agree with each other.
        if (SaveData.inMiddleOfDungeon()) {
            Vector2 playerPos = SaveData.middleOfDungeonPlayerGridPos();
            Vector2 playerActualPos = toActualCoord(playerPos);
            _player.gridPos = playerPos;
            _player.nextPoint = _player.gridPos;
            _player.x = playerActualPos.x;
            _player.y = playerActualPos.y;
        }

        if (PersistentHubManager.instance != null) {
            battleWindowText.text = PersistentHubManager.instance.levelName;
        battleWindowText.Commit();
            battleAlertText.text = "Invading\nNetwork...";
        battleAlertText.Commit();
            // Snaps the transition window to y 0 so it covers the screen, showing the network name
            // and "Invading Network...".
            battleTransitionWindow.transform.position = new Vector3(battleTransitionWindow.transform.position.x, 0, battleTransitionWindow.transform.position.z);
            Invoke("resumeGame", 0.5f);
        }

        // Saves immediately on entry so a crash or quit mid-zone can resume, when a hub manager
        // exists.
        if (PersistentHubManager.instance != null) {
            PersistentHubManager.instance.saveMiddleOfDungeon();
        }
    }

    /// <summary>
    /// Invoked by name from Start. It unpauses, notifies the tutorial, and gives the rat virus its
    /// first chance to spawn.
    /// </summary>
    public void resumeGame() {
        _currentState = GameState.RUN_STATE;
        if (Tutorial.instance != null) {
            Tutorial.instance.onGameState();
        }

        maybeSpawnRatVirus();
    }

    /// <summary>
    /// Each frame refreshes the HUD, finishes any pending battle aftermath, releases turn switching
    /// once all pieces are ready, animates the lose fall, and then runs the base update.
    /// </summary>
    public override void Update() {
        moneyPulseText.setText("$" + _money);
        healthText.setText("HP:" + _health + "/" + _maxHealth);

        // Runs once per returning battle. Turn switching is blocked until every piece reports it
        // is turn-ready, and the player moves next.
        if (_justFinishedBattle) {
            _playerTurnNext = true;
            _justFinishedBattle = false;
            _waitingForFirstPostBattleTurn = true;
            _canSwitchTurns = false;

            // On a retreat the enemy is stunned, or a buried enemy's dig is undone. A peaceful end
            // uses its own hooks. Any other result means the battle was won, and the enemy dies.
            if (_justRetreated) {
                if (enemyBattling as Enemy != null) {
                    (_enemyBattling as Enemy).stunned = true;
                    (_enemyBattling as DungeonEnemy).onPlayerRanAway();
                } else if (enemyBattling as BuriedEnemy != null) {
                    (_enemyBattling as BuriedEnemy).undoDig();
                }
            } else if (_justPeacefullyLeftBattle) {
                if (enemyBattling as DungeonEnemy != null) {
                    (_enemyBattling as DungeonEnemy).onPeacefulBattleEnd();
                } else if (enemyBattling as BuriedEnemy != null) {
                    (_enemyBattling as BuriedEnemy).undoDig();
                }
            } else {
                _enemyBattling.die();
            }
            // Snaps the transition window back to y -48 and glitches the camera out to show the
            // map again.
            battleTransitionWindow.transform.position = new Vector3(battleTransitionWindow.transform.position.x, -48, battleTransitionWindow.transform.position.z);
            Camera.main.GetComponent<GlitchCameraEffect>().glitchOut(0.3f);
            // These flags are set from the battle scene through playerVirusDestroyed and
            // enemyVirusDestroyed. They are reset once handled so they do not carry into later
            // battles.
            if (_playerVirusDestroyedInBattle && _player.virus != null) {
                _player.virus.die();
            }

            if (_enemyVirusDestroyedInBattle && _enemyBattling != null && _enemyBattling.virus != null) {
                _enemyBattling.virus.die();
            }
            // Reset here so a virus destroyed in one battle does not affect the next battle.
            _playerVirusDestroyedInBattle = false;
            _enemyVirusDestroyedInBattle = false;

            if (shouldPlayBattleMusic) {
                GlobalAudio.instance.stopBattleMusic();
                GlobalAudio.instance.resumeDungeonMusic();
            }
        }

        // Same check as allPiecesTurnReady, repeated every frame until it passes.
        if (_waitingForFirstPostBattleTurn) {
            bool areAllPiecesTurnReady = true;
            foreach (GridPiece piece in _gridPieces) {
                if (!piece.isTurnReady()) {
                    areAllPiecesTurnReady = false;
                }
            }
            if (areAllPiecesTurnReady) {
                _waitingForFirstPostBattleTurn = false;
                _canSwitchTurns = true;
            }
        }

        // The fall depth scales with grid height and scale. For example, with 6 rows at scale 1
        // the limit is -4.25 × 6 - 7 = -32.5. At 3 units per second the lose window rises at
        // -15.25 (about 5.1 s), the audio stops at -30.5 (about 10.2 s), and the fall ends at
        // about 10.8 s.
        if (_currentState == GameState.LOSE_STATE) {
            if (_fallY - _startFallY > -4.25f * _gridHeight * transform.localScale.y - 7) {   
                _fallY -= loseFallSpeed * Time.deltaTime;
                Vector3 shakeOff = new Vector3(UnityEngine.Random.Range(-loseShakeMagnitude, loseShakeMagnitude),
                                                UnityEngine.Random.Range(-loseShakeMagnitude, loseShakeMagnitude),
                                                0);
                transform.position = new Vector3(_fallX, _fallY, transform.position.z) + shakeOff;

                // Halfway down the stop depth, the lose window starts sliding up to y 7.
                if (_fallY - _startFallY <= (-4.25f * _gridHeight * transform.localScale.y - 5) / 2) {
                    iTween.MoveTo(loseWindow, iTween.Hash("y", 7, "time", 0.5f));
                }

                if (_fallY - _startFallY <= -4.25f * _gridHeight * transform.localScale.y - 5) {
                    audio.Stop();
                }

                // Explosions only go off while the grid is still falling. Each explosion draws a
                // fresh random delay for the next one.
                if (_nextExplosionCounter > 0) {
                    _nextExplosionCounter -= Time.deltaTime;

                    if (_nextExplosionCounter <= 0) {
                        GameObject zapper = Instantiate(ballZapPrefab) as GameObject;
                        // Random positions fall within the grid's local bounds, 0 to CELL_SIZE
                        // times the cell count on each axis.
                        float explodeX = UnityEngine.Random.Range(0, CELL_SIZE * _gridWidth);
                        float explodeY = UnityEngine.Random.Range(0, CELL_SIZE * _gridHeight);
                        zapper.transform.parent = gameObject.transform;
                        zapper.transform.localScale = Vector3.one;
                        zapper.transform.localPosition = new Vector3(explodeX, explodeY, zapper.transform.localPosition.z);

                        audio.PlayOneShot(explosionSound);

                        _nextExplosionCounter = UnityEngine.Random.Range(minLoseExplosionTime, maxLoseExplosionTime);
                    }
                }
            }
        }

        base.Update();
    }

    /// <summary>
    /// The callback is cleared after it runs, so a callback that assigns a new close event has that
    /// event cleared as well.
    /// </summary>
    public void onTextWindowClose() {
        if (_textWindowCloseEvent != null) {
            _textWindowCloseEvent();
            _textWindowCloseEvent = null;
        }
    }

    public void onChatWindowClose() {
        if (_chatWindowCloseEvent != null) {
            _chatWindowCloseEvent();
            _chatWindowCloseEvent = null;
        }
    }

    public void stopMusic() {
        GlobalAudio.instance.stopMusic();
    }

    /// <summary>
    /// The inventory opens only in RUN_STATE, on the player's turn, with input unlocked and the
    /// player turn-ready.
    /// </summary>
    public void itemButtonPressed() {
        if (_currentState != GameState.RUN_STATE || _player.inputLocked || !_player.isOurTurn || !_player.isTurnReady()) {
            return;
        }

        playClickSound();
        iTween.MoveTo(inventoryWindow.gameObject, iTween.Hash("y", -11.375f, "time", 0.25f));
        _currentState = GameState.ITEM_STATE;
        itemOpenButton.SetActive(false);
        itemCloseButton.SetActive(true);
    }

    public void itemCancelButtonPressed() {
        itemCancelButtonPressed(true);
    }

    /// <summary>
    /// Ignored unless in item mode. Passing false closes the inventory without the click sound.
    /// </summary>
    public void itemCancelButtonPressed(bool shouldClick) {
        if (_currentState != GameState.ITEM_STATE) {
            return;
        }
        
        if (shouldClick) {
            playClickSound();
        }
        iTween.MoveTo(inventoryWindow.gameObject, iTween.Hash("y", -59.375f, "time", 0.5f));
        itemCloseButton.SetActive(false);
        itemOpenButton.SetActive(true);
        _currentState = GameState.RUN_STATE;
    }

    public override void retryButtonPressed() {
        playClickSound();
        returnInventoryToHub();
        returnProgramInventoryToHub();
        DungeonLoader.instance.resetGame();
    }

    /// <summary>
    /// Ignored while the hub has locked the game or the player's input is locked. levelNum is set
    /// to 1 before quitting.
    /// </summary>
    public override void quitButtonPressed() {
        if (PersistentHubManager.instance != null && PersistentHubManager.instance.gameLocked) {
            return;
        }

        if (_player.inputLocked) {
            return;
        }

        playClickSound(); 
        levelNum = 1;
        DungeonLoader.instance.quitGame();
    }

    public void flash(float time) {
        StartCoroutine(doFlash(time));
    }

    /// <summary>
    /// Fades the white overlay's alpha up and then down in a triangle over real time, so
    /// Time.timeScale does not slow it. For example, with a total of 0.4 s, alpha is 0.5 at 0.1 s,
    /// 1 at 0.2 s and 0.5 at 0.3 s.
    /// </summary>
    protected IEnumerator doFlash(float totalFlashTime) {
        float startTime = Time.realtimeSinceStartup;
        float t = Time.realtimeSinceStartup - startTime;
        // A total of zero or less skips the loop and only forces alpha to 0 below.
        while (t < totalFlashTime) {
            Color oldColor = whiteFlash.renderer.material.color;
            float alpha;
            if (t <= totalFlashTime / 2) {
                alpha = 2 / totalFlashTime * t;
            } else {
                alpha = 1 - 2 / totalFlashTime * (t - totalFlashTime / 2);
            }
            whiteFlash.renderer.material.color = new Color(oldColor.r, oldColor.g, oldColor.b, alpha);
            yield return 0;
            t = Time.realtimeSinceStartup - startTime;
        }
        
        Color color = whiteFlash.renderer.material.color;
        whiteFlash.renderer.material.color = new Color(color.r, color.g, color.b, 0);
    }
}
