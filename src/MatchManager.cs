/*
 * Runs one match-three battle. Start builds or restores the tile grid and removes any starting
 * runs. Update then drives a state machine that reads the mouse to press, click and swap tiles.
 * Once every piece is ready, it drops tiles into gaps, spawns new ones at the top, and turns each
 * horizontal or vertical run of three or more into energy, cycles, money, damage or a larger tile.
 * Pieces live in _matchPieces and are re-indexed by position into _currentGrid each settled turn,
 * while _claimedGrid records the cells they will move into. A committed swap sets
 * _enemyTurnOnQuiet, and once the board is quiet a cycle is spent and the enemies in _enemies act
 * in order before control returns to the player. When a DungeonGridManager instance exists, grid
 * size, health, money, the saved board and scene changes go through it; otherwise the battle runs
 * alone, with enemies spawned after a countdown and a score kept.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Random=UnityEngine.Random;
using System.Linq;

/// <summary>
/// Other components reach the active battle through the static instance property, which Awake and
/// Start both point at this object.
/// </summary>
public class MatchManager : MonoBehaviour {
  /// <summary>
  /// Update's switch has cases only for START, DONE, LOSE, PLACE_ITEM, SWAPPING, TEXT and RUN. In
  /// PAUSE, ITEM, TRANSITION and BIG_EXPLOSION the HUD text still refreshes each frame, but the
  /// grid neither settles nor takes input.
  /// </summary>
  public enum GameState {
    PAUSE_STATE,
    RUN_STATE,
    SWAPPING_STATE,
    START_STATE,
    DONE_STATE,
    LOSE_STATE,
    TEXT_STATE,
    ITEM_STATE,
    PLACE_ITEM_STATE,
    TRANSITION_STATE,
    BIG_EXPLOSION_STATE
  }

  /// <summary>
  /// This class assigns only PlayerTurn and EnemyTurn; isOurTurn and playerCanMove both compare
  /// against PlayerTurn.
  /// </summary>
  public enum Turn {
    PlayerTurn,
    EnemyTurn,
    SingleEnemyTurn
  }
  public delegate void BasicEvent();
  /// <summary>
  /// Predicate that pathToPoint calls on each neighbouring in-grid cell to decide whether the
  /// search may step onto it.
  /// </summary>
  public delegate bool CanEnterFunc(Vector2 point);

  /// <summary>
  /// Each cell holds up to this many pieces, stacked in depth slots. The grid-building methods and
  /// performPieceTurn throw a UnityException when a cell would need one more.
  /// </summary>
  protected const int GRID_DEPTH = 4;
  /// <summary>
  /// Local-space size of one cell. Cell (x,y) covers [3x, 3x+3) on each axis, and its centre is at
  /// 3x+1.5 (see toGridCoord and toActualCoord).
  /// </summary>
  public const float CELL_SIZE = 3f;
  /// <summary>
  /// Used only by the swap-back moves in Update; ordinary turn movement uses each piece's own
  /// moveSpeed.
  /// </summary>
  protected const float MOVE_SPEED = 15f;
  protected GameState _currentState = GameState.START_STATE;
  
  public AudioSource explosionSource;
  public AudioSource litSource;
  public AudioSource rumbleSource;
  public AudioClip clickSound;
  public AudioClip explosionSound;
  public AudioClip swapSound;
  public AudioClip matchSound;
  public AudioClip nothingSound;
  public AudioClip winMusic;
  public AudioClip winTransition;
  public AudioClip smallErrorSound;
  public AudioClip trashSound;
  
  public GameObject[] everyTilePrefab;
  public GameObject[] tilePrefabs;
  public GameObject[] lowEnergyTilePrefabs;
  public GameObject[] highCycleTilePrefabs;
  public GameObject   ballZapPrefab;
  public GameObject   enemyPrefab;
  public GameObject   idleEnemyPrefab;
  public GameObject   horizontalEnemyPrefab;
  public GameObject   verticalEnemyPrefab;
  public GameObject   energyGainFlyTextPrefab;
  public GameObject   energyGainFlySpritePrefab;
  public GameObject   moneyGainFlyTextPrefab;
  public GameObject   moneyGainFlySpritePrefab;
  public GameObject   actionGainFlyTextPrefab;
  public GameObject   actionGainFlySpritePrefab;
  public GameObject   smallFragTilePrefab;
  public GameObject   bigFragTilePrefab;
  public GameObject   biggestFragTilePrefab;
  public GameObject   bigApeBombPrefab;
  public GameObject   biggerApeBombPrefab;
  public GameObject   biggestApeBombPrefab;
  public GameObject   invincibleBigFragTilePrefab;
  public GameObject   invincibleBiggestFragTilePrefab;
  public GameObject   smallCompassTilePrefab;
  public GameObject   bigCompassTilePrefab;
  public GameObject   biggestCompassTilePrefab;
  public GameObject   tooltip;
  public tk2dTextMesh tooltipText;
  public GameObject   smallTooltip;
  public tk2dTextMesh smallTooltipText;
  public GameObject   whiteFlash;
  
  public StatusBar statusBar;
  public Transform currentEnemyWindow;
  public Transform nextEnemyWindow;
  public SpriteRenderer heldTileDropShadow;
  public PulseSprite localRedPulse;
  public EnemyApproachWindow enemyApproachWindow;
  public Inventory inventoryWindow;
  protected Transform _inventoryWindowParent;
  public GameObject itemOpenButton;
  public GameObject itemCloseButton;
  
  public GameObject loseWindow;
  public GameObject winWindow;
  public GameObject winOkayButton;
  
  public GameObject battleTransitionWindow;
  public tk2dTextMesh battleWindowText;
  public tk2dTextMesh battleAlertText;

  public GameObject leavingNetworkWindow;
  public tk2dTextMesh leavingNetworkText;
  
  public GameObject enemyStatusWindow;
  public tk2dTextMesh enemyNameText;
  public tk2dTextMesh enemyDefeatedText;
  public SpriteRenderer enemyPortraitSprite;
  public GameObject statusText;
  
  public PulseText healthText;
  public PulseText energyText;
  public PulseText actionsText;
  public PulseText moneyText;
  public GlitchText bigActionsText;
  public RadialExpandSprite bigActionsTextParent;
  public tk2dTextMesh enemyHealthText;
  
  public ConfirmWindow confirmWindow;
  public GeneralTextWindow textWindow;
  public GeneralChatWindow chatWindow;
  protected BasicEvent _chatWindowCloseEvent;
  public SpriteRenderer targetReticle;
  public SpriteRenderer hoverItem;
  public Sprite targetNormalSprite;
  public Sprite targetClickSprite;

  protected InventoryItem _currentTileItem;
  protected GameObject _itemToSpawnObj;
  
  protected Vector3 _enemyStatusStartPos;
  
  public string[] enemyNames;
  public string[] enemyDefeatPhrases;
  public string[] enemyTauntPhrases;
  public string[] enemyUnhurtPhrases;
  protected bool _enemyWindowShake = false;

  public PulseText resourcesText;
  
  /// <summary>
  /// Indexes pieces by the cell they occupy now. It is rebuilt from piece positions by
  /// constructCurrentGrid and also edited piece by piece through addToCurrentGrid and
  /// removeFromCurrentGrid.
  /// </summary>
  protected MatchPiece[,,] _currentGrid;
  /// <summary>
  /// Cleared at the start of each settled turn; performPieceTurn then fills it with the cell each
  /// piece will move into.
  /// </summary>
  protected MatchPiece[,,] _claimedGrid;
  /// <summary>
  /// Filled from each piece's nextPoint by constructNextGrid, with the same depth-slot rule as the
  /// other grids.
  /// </summary>
  protected MatchPiece[,,] _nextGrid;
  
  /// <summary>
  /// Every registered piece. addPiece appends and removePiece takes a piece out at once;
  /// removeFromGame defers removal to the RUN/TEXT update, after the loops over this list.
  /// </summary>
  protected List<MatchPiece> _matchPieces = new List<MatchPiece>();

  protected MatchPiece _playerVirus;
  protected MatchPiece _enemyVirus;

  /// <summary>
  /// Match rewards follow base + (tiles - 3) * bonus. For example, a five-tile battery run gives 3
  /// + 2 * 1 = 5 energy.
  /// </summary>
  public int batteryMatchEnergy = 3;
  public int batteryMatchBonusEnergy = 1;
  public int nodeMatchEnergy = 1;
  public int nodeMatchBonusEnergy = 1;
  /// <summary>
  /// Cycles for a Computer run: a four-tile run gives 1 + 1 * 1 = 2 cycles.
  /// </summary>
  public int nodeMatchCycles = 1;
  public int nodeMatchBonusCycles = 1;
  public int moneyMatchMoney = 10;
  public int moneyMatchBonusMoney = 5;
  public int compassMatchActions = 4;
  public int compassMatchBonusActions = 1;
  public int maxHealth = 10;
  public int maxEnergy = 10;
  protected int _health;
  protected int _energy;
  protected int _money;
  /// <summary>
  /// Overwritten in START_STATE by the first enemy's playerActions (or playerSneakAttackActions),
  /// so this initial value only shows before the first Update.
  /// </summary>
  protected int _actions = 4;
  /// <summary>
  /// Used only when no DungeonGridManager exists: each time an enemy is destroyed, the spawn
  /// countdown is reset to this many finished cycles.
  /// </summary>
  public int actionsToNextEnemySpawn = 3;
  
  protected Turn _currentTurn;
  
  protected MatchPiece _currentEnemy;
  protected int _currentEnemyIndex;
  
  /// <summary>
  /// Decremented once per quiet player cycle while no enemy is present and nothing is on deck. At
  /// zero or below a new enemy is spawned.
  /// </summary>
  protected int _nextEnemySpawnCounter;
  
  /// <summary>
  /// When set, the next settled turn moves the tile pieces at the two stored cells into each
  /// other's cell instead of running a normal turn, then clears the flag.
  /// </summary>
  protected bool _swapBackNextTurn = false;
  protected Vector2 _swapBackTile1;
  protected Vector2 _swapBackTile2;
  
  /// <summary>
  /// Filled by removeFromGame and drained near the end of the RUN/TEXT update. There each piece is
  /// taken out of _matchPieces and _enemies and destroyed, and _enemy is cleared if it was the
  /// removed piece.
  /// </summary>
  protected List<MatchPiece> _piecesToRemove = new List<MatchPiece>();
  
  /// <summary>
  /// Tile under the mouse when the current press began. It is dropped when the button is released,
  /// when the tile moves or stops being held, or when the pointer is over an error window.
  /// </summary>
  protected MatchTile _downTile;
  protected Vector2 _downPoint;

  protected int _score = 0;
  
  /// <summary>
  /// Remembers the last living enemy's alternative tileset. nextInGameTile keeps using it for
  /// refills even after that enemy is gone.
  /// </summary>
  protected GameObject[] _enemyAlternativeTiles;

  protected bool _leavingInventoryUp = false;

  protected bool _hasLastTile;
  protected Vector2 _lastTilePos;

  /// <summary>
  /// Whichever MatchManager ran Awake or Start most recently.
  /// </summary>
  public static MatchManager instance {
    get {
      return _instance;
    }
  }
  
  public bool isPaused {
    get {
      return _currentState == GameState.PAUSE_STATE;
    }
  }

  public void playExplosionSound() {
    if (!explosionSource.isPlaying) {
      explosionSource.Play();
    }
  }
  
  public void playLitSound() {
    if (!litSource.isPlaying) {
      litSource.Play();
    }
  }
  
  public void playRumbleSound() {
    if (!rumbleSource.isPlaying) {
      rumbleSource.Play();
    }
  }
  
  public void playClickSound() {
    GlobalAudio.instance.audio.PlayOneShot(clickSound);
  }
  
  public void playNothingSound() {
    GlobalAudio.instance.audio.PlayOneShot(nothingSound);
  }
  
  public BasicEvent chatWindowCloseEvent {
    get {
      return _chatWindowCloseEvent;
    } set {
      _chatWindowCloseEvent = value;
    }
  }
  
  public GameState currentState {
    get {
      return _currentState;
    } set {
      _currentState=value;
    }
  }
  
  public void continueGame() {
    _currentState = GameState.RUN_STATE;
  }
  
  /// <summary>
  /// The text pulses only when the value actually changes. There is no upper clamp at maxHealth;
  /// any value at or below zero is stored as 0 and calls loseGame, again on every such set.
  /// </summary>
  public int health {
    get {
      return _health;
    } set {
      if (_health != value) {
        healthText.startPulse();
      }
      _health = value;
      if (_health <= 0) {
        _health = 0;
        loseGame();
      }
    }
  }
  
  /// <summary>
  /// Clamped from above at maxEnergy only, so a negative value is stored unchanged.
  /// </summary>
  public int energy {
    get {
      return _energy;
    } set {
      _energy = value;
      if (_energy > maxEnergy) {
        _energy = maxEnergy;
      }
    }
  }
  
  /// <summary>
  /// While a dungeon is loaded, the dungeon manager's money is the value read and written;
  /// otherwise the local _money is used.
  /// </summary>
  public int money {
    get {
      if (DungeonGridManager.dungInstance != null) {
        return DungeonGridManager.dungInstance.money;
      }
      return _money;
    } set {
      if (DungeonGridManager.dungInstance != null) {
        DungeonGridManager.dungInstance.money = value;
      } else {
        _money = value;
      }
    }
  }
  
  public int actions {
    get { 
      return _actions;
    } set {
      _actions = value;
    }
  }
  
  public void startPlayerTurn() {
    _currentTurn = Turn.PlayerTurn;
  }
  
  public bool isOurTurn {
    get {
      return _currentTurn == Turn.PlayerTurn;
    }
  }
  
  public void addProgram(MatchProgram program) {
    _programs.Add(program);
  }
  
  /// <summary>
  /// Each program's performSync runs once at the end of every normal settled turn in the RUN/TEXT
  /// update.
  /// </summary>
  protected List<MatchProgram> _programs = new List<MatchProgram>(5);
  
  public bool tileIsHeld {
    get {
      return _downTile != null && _downTile.tileHeld;
    }
  }
  
  /// <summary>
  /// Chooses tiles for the starting board: a random prefab from the mission's tile set when it is
  /// non-empty, otherwise from tilePrefabs.
  /// </summary>
  protected GameObject nextSpawningTile(int column) {
    DungeonMission mission = DungeonGridManager.dungInstance != null ? DungeonGridManager.dungInstance.mission as DungeonMission : null;
    GameObject[] tiles = tilePrefabs;
    if (mission != null && mission.tilePrefabs != null && mission.tilePrefabs.Length > 0) {
      tiles = mission.tilePrefabs;
    }
    return GlobalFuncs.getRandom(tiles);
  }
  
  /// <summary>
  /// Chooses each refill tile spawned above the grid during play. The mission's sets replace the
  /// inspector sets whenever they are non-empty. A living enemy's alternative tileset, or the one
  /// remembered from it, overrides every other choice.
  /// </summary>
  protected GameObject nextInGameTile(int column) {
    DungeonMission mission = DungeonGridManager.dungInstance.mission as DungeonMission;
    GameObject[] tiles = tilePrefabs;
    if (mission.tilePrefabs != null && mission.tilePrefabs.Length > 0) {
      tiles = mission.tilePrefabs;
    }
    // Low-energy set when energy is 1 or less, unless an alternative tileset applies. With no
    // enemy, that needs nothing remembered; with an enemy, that enemy must have no alternative
    // set.
    if (_energy <= 1 && (_enemy != null || _enemyAlternativeTiles == null) && 
        (_enemy == null || !_enemy.hasAlternativeTileset()) ) {
      tiles = lowEnergyTilePrefabs;
      if (mission.lowEnergyTilePrefabs != null && mission.lowEnergyTilePrefabs.Length > 0) {
        tiles = mission.lowEnergyTilePrefabs;
      }
    } else if (_enemy != null && !_enemy.hasAlternativeTileset() &&
        _actions > _enemy.playerActions+1 ) {
      tiles = highCycleTilePrefabs;
      if (mission.highCycleTilePrefabs != null && mission.highCycleTilePrefabs.Length > 0) {
        tiles = mission.highCycleTilePrefabs;
      }
    }
    if (_enemy != null && _enemy.alive && _enemy.hasAlternativeTileset()) {
      _enemyAlternativeTiles = _enemy.alternativeTileset;
      tiles = _enemy.alternativeTileset;
    } else if (_enemyAlternativeTiles != null) {
      tiles = _enemyAlternativeTiles;
    }
    return GlobalFuncs.getRandom(tiles);
  }
  
  /// <summary>
  /// Only reachable in RUN_STATE while the player can move. The confirm window is given the method
  /// name quitLeavePressed to call back on yes.
  /// </summary>
  public void maybeQuitPressed() {
    if (!playerCanMove || currentState != GameState.RUN_STATE) {
      return;
    }
    playClickSound();
    confirmWindow.activateWindow();
    confirmWindow.activateWindow("Exit Network?", "quitLeavePressed");
  }

  /// <summary>
  /// Called by the confirm window while it is open; TEXT_STATE still settles the grid but blocks
  /// new presses and item use.
  /// </summary>
  public void confirmWindowPause() {
    _currentState = GameState.TEXT_STATE;
  }
  
  public void confirmWindowUnpause() {
    _currentState = GameState.RUN_STATE;
  }

  /// <summary>
  /// After the approach window closes, an enemy that has not yet sneak attacked acts first. While it
  /// is still acting, the index moves past it, so it does not act again when it finishes.
  /// </summary>
  public void approachWindowUnpause() {
    _currentState = GameState.RUN_STATE;
    if (_enemy != null && !_enemy.doneSneakAttack) {
      _currentEnemyIndex = 0;
      _currentEnemy = _enemy;
      _currentTurn = Turn.EnemyTurn;
      (_currentEnemy as MatchEnemy).beginSneakAttackTurn();
      if (_currentEnemy.isOurTurn) {
        _currentEnemyIndex++;
      }
    }
    if (Tutorial.instance != null) {
      Tutorial.instance.onEnemyApproachClose();
    }
  }

  public void quitLeavePressed() {
    playClickSound();
    leaveDungeon();
  }

  /// <summary>
  /// Ignored during TRANSITION_STATE, so a second press cannot start the leaving sequence again.
  /// </summary>
  public void dangButtonPressed() {
    if (_currentState == GameState.TRANSITION_STATE) {
      return;
    }
    playClickSound();
    leaveDungeon();
  }
  
  /// <summary>
  /// Does nothing while the hub reports the game locked. Otherwise it clears the mid-dungeon save
  /// and saves through the hub, then sets the title and alert texts that finishLeavingDungeon later
  /// hands to the hub. Control then goes leavingGridSequence, then glitchToFinishLeavingDungeon,
  /// then finishLeavingDungeon.
  /// </summary>
  public void leaveDungeon() {
    if (PersistentHubManager.instance != null && PersistentHubManager.instance.gameLocked) {
      return;
    }
	SaveData.clearMiddleOfDungeon();
	if (PersistentHubManager.instance != null) {
	  PersistentHubManager.instance.saveGame();
	}
    battleWindowText.text = "SO IT GOES";
    battleWindowText.Commit();
    battleAlertText.text = "Oh Well...";
    battleAlertText.Commit();
    // After a loss, the leaving window takes the lose window's x and y, keeping its own z, so it
    // appears where the lose window is.
    if (_currentState == GameState.LOSE_STATE) {
      leavingNetworkWindow.transform.position = new Vector3(loseWindow.transform.position.x, loseWindow.transform.position.y, leavingNetworkWindow.transform.position.z);
    }
    _currentState = GameState.TRANSITION_STATE;
    StartCoroutine(leavingGridSequence("glitchToFinishLeavingDungeon"));
  }
  
  protected void leavingNetworkInventoryUp() {
    _leavingInventoryUp = true;
  }
  
  protected void leavingNetworkInventoryDown() {
    _leavingInventoryUp = false;
  }
  
  // send finishMessage to self when done
  protected IEnumerator leavingGridSequence(string finishMessage) {
    // Lines are appended to the window one at a time, each 0.3 seconds after the last with an
    // error blip; the final line is held twice as long before the finish message is sent.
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
    // Disposable items are removed only when the inventory holds one: the inventory slides up,
    // each non-permanent item is zapped one by one, and it slides back down.
    if (inventoryWindow.containsDisposableItem()) {
      // Reset before the tween starts so the wait loop below ends only when this tween's
      // completion callback, leavingNetworkInventoryUp, sets it again.
      _leavingInventoryUp = false;
      iTween.MoveTo(inventoryWindow.gameObject, iTween.Hash("y", -11.375f, "time", 0.25f,
          "oncompletetarget", gameObject, "oncomplete", "leavingNetworkInventoryUp"));
      while (!_leavingInventoryUp) {
        yield return 0;
      }
      foreach (InventoryItem item in inventoryWindow.allItems()) {
        if (!item.isPermanent) {
          audio.PlayOneShot(trashSound);
          // The slot reference is cleared and its quantity text hidden before the item object is
          // destroyed, so the slot no longer shows or points at it.
          item.ourSlot.item = null;
          item.ourSlot.quantityText.gameObject.SetActive(false);
          Destroy(item.gameObject);
          Instantiate(ballZapPrefab, item.transform.position, Quaternion.identity);
          yield return new WaitForSeconds(0.3f);
        }
      }
      yield return new WaitForSeconds(0.3f);
      iTween.MoveTo(inventoryWindow.gameObject, iTween.Hash("y", -59.375f, "time", 0.5f,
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
    yield return new WaitForSeconds(textTime * 2);
    SendMessage(finishMessage);
  }
  
  /// <summary>
  /// The camera glitch effect calls finishLeavingDungeon on this object when it completes.
  /// </summary>
  public void glitchToFinishLeavingDungeon() {
    Camera.main.GetComponent<GlitchCameraEffect>().glitchIn(0.2f, gameObject, "finishLeavingDungeon");
  }
  
  /// <summary>
  /// The hub receives the texts set by leaveDungeon and a flag saying the player returned from a
  /// network. The dungeon inventories and music are handed back, and the Hub scene loads
  /// asynchronously only when a dungeon manager exists.
  /// </summary>
  public void finishLeavingDungeon() {
    if (PersistentHubManager.instance != null) {
      PersistentHubManager.instance.returnTitle = battleWindowText.text;
      PersistentHubManager.instance.returnText = battleAlertText.text;
      PersistentHubManager.instance.returningFromNetwork = true;
    }
    if (DungeonGridManager.dungInstance != null) {
      DungeonGridManager.dungInstance.returnInventoryToHub();
      DungeonGridManager.dungInstance.returnProgramInventoryToHub();
      GlobalAudio.instance.stopDungeonMusic();
      GlobalAudio.instance.stopBattleMusic();
      DungeonGridManager.dungInstance.transform.parent.parent = transform;
      Camera.main.GetComponent<GlitchCameraEffect>().startWave();
      Application.LoadLevelAsync("Hub");
    }
  }
  
  /// <summary>
  /// Inside a dungeon this reloads the DungeonCrawl scene after returning both inventories; without
  /// one it reloads the current level.
  /// </summary>
  public void retryButtonPressed() {
    playClickSound();
    if (DungeonGridManager.dungInstance != null) {
      if (DungeonGridManager.dungInstance.shouldPlayBattleMusic) {
        GlobalAudio.instance.stopBattleMusic();
      }
      DungeonGridManager.dungInstance.returnInventoryToHub();
      DungeonGridManager.dungInstance.returnProgramInventoryToHub();
      DungeonGridManager.dungInstance.transform.parent.parent = transform;
      Application.LoadLevel("DungeonCrawl");
    } else {
      Application.LoadLevel(Application.loadedLevel);
    }
  }
  
  /// <summary>
  /// Ignored while the game is locked, when no enemy is present, or outside RUN_STATE.
  /// </summary>
  public void showEnemyInfo() {
    if (PersistentHubManager.instance != null && PersistentHubManager.instance.gameLocked) {
      return;
    }
    if (_enemy == null || currentState != GameState.RUN_STATE) {
      return;
    }
    playClickSound();
    enemyApproachWindow.activateInfoWindow( _enemy.enemyName );
  }
  
  /// <summary>
  /// Set whenever a swap is committed, a tile falls or spawns, or a swap-back starts. Cleared at
  /// the start of the next normal settled turn, where falling may set it again.
  /// </summary>
  protected bool _movingTiles;
  public bool movingTiles {
    get {
      return _movingTiles;
    } set {
      _movingTiles = value;
    }
  }
  
  /// <summary>
  /// Recomputed every RUN/TEXT frame from each piece's isFire.
  /// </summary>
  protected bool _fireInGrid;
  public bool fireInGrid {
    get {
      return _fireInGrid;
    }
  }
  
  /// <summary>
  /// Recomputed every RUN/TEXT frame: true while any enemy in _enemies reports retreating.
  /// </summary>
  protected bool _enemyRetreating;

  protected bool _locked;
  public bool locked {
    get {
      return _locked;
    } set {
      _locked = value;
    }
  }

  protected bool _itemLocked;
  public bool itemLocked {
    get {
      return _itemLocked;
    } set {
      _itemLocked = value;
    }
  }

  /// <summary>
  /// The player needs their own turn, no lock, no moving tiles, no fire, no item in use, no
  /// retreating enemy and at least one cycle left.
  /// </summary>
  public bool playerCanMove {
    get {
        return _currentTurn == Turn.PlayerTurn && 
          !_locked && !_movingTiles && !_fireInGrid && !_itemLocked && !_enemyRetreating && _actions > 0;
    }
  }

  public bool gridIsSettled {
    get {
      return !_locked && !_movingTiles && !_fireInGrid;
    }
  }

  /// <summary>
  /// Falling ignores _movingTiles, so gravity keeps shifting columns while earlier tiles are still
  /// in motion.
  /// </summary>
  public bool tilesCanMove {
    get {
      return !_fireInGrid && !_itemLocked;
    }
  }

  /// <summary>
  /// Also requires that nothing is moving, so runs are only scanned once all tiles have landed.
  /// </summary>
  public bool tilesCanMatch {
    get {
      return !_movingTiles && !_fireInGrid && !_itemLocked;
    }
  }

  /// <summary>
  /// Set by a committed swap or by startEnemyTurn. It is consumed the first time the grid is quiet
  /// on the player's turn; that spends a cycle and starts the enemies' turn.
  /// </summary>
  protected bool _enemyTurnOnQuiet;
  
  public void startEnemyTurn() {
    _enemyTurnOnQuiet = true;
  }

  /// <summary>
  /// Only arms the reticle. The item is placed from PLACE_ITEM_STATE in Update when the mouse is
  /// released over a grid cell.
  /// </summary>
  public void startPlaceItem(InventoryItem item) {
    _currentTileItem = item;
    targetReticle.gameObject.SetActive(true);
    targetReticle.sprite = targetNormalSprite;
    inventoryWindow.placingItem();
  }
  
  public void itemButtonPressed() {
    if (_currentState == GameState.RUN_STATE && playerCanMove) {
      playClickSound();
      inventoryWindow.openInventory();
      itemOpenButton.SetActive(false);
      itemCloseButton.SetActive(true);
    }
  }
  
  /// <summary>
  /// In ITEM_STATE it closes the inventory; in PLACE_ITEM_STATE it cancels placement on both the
  /// item and the inventory and hides the reticle. In any other state it only restores the
  /// open/close buttons.
  /// </summary>
  public void itemCancelButtonPressed() {
    if (_currentState == GameState.ITEM_STATE) {
      playClickSound();
      inventoryWindow.closeActuallyPressed();
      itemCloseButton.SetActive(false);
      itemOpenButton.SetActive(true);
    } else if (_currentState == GameState.PLACE_ITEM_STATE) {
      playClickSound();
      _currentTileItem.cancelPlacingItem();
      inventoryWindow.cancelPlacingItem();
      targetReticle.gameObject.SetActive(false);
    } else {
      itemCloseButton.SetActive(false);
      itemOpenButton.SetActive(true);
    }
  }
  
  /// <summary>
  /// Set when the last enemy of a dungeon battle is destroyed. If health then reaches zero,
  /// loseGame stops the win window's tween and slides it away.
  /// </summary>
  protected bool _wonBattle = false;
  public void loseGame() {
    if (_wonBattle) {
      winOkayButton.SetActive(false);
      iTween.Stop(winWindow);
      iTween.MoveTo(winWindow, iTween.Hash("y", -48, "time", 0.5f));
    }
    // Integer division picks the middle cell. A 7 by 5 grid gives cell (3,2), whose local centre
    // is (10.5, 7.5), where the big zap appears.
    Vector2 center = new Vector2(_gridWidth/2, _gridHeight/2);
    Vector2 actualCenter = toActualCoord(center);
    _currentState = GameState.LOSE_STATE;
    // Freezes game time for half a real second (see doSleep) while the explosion starts.
    sleep(0.5f);
    GameObject obj = Instantiate(ballZapPrefab) as GameObject;
    obj.transform.parent = transform;
    obj.transform.localScale = Vector2.one*2;
    obj.transform.localPosition = new Vector3(actualCenter.x, actualCenter.y, obj.transform.localPosition.z);
    audio.PlayOneShot(explosionSound);
    // Records the start of the fall that LOSE_STATE in Update animates, and arms the first random
    // explosion timer.
    _startFallY = transform.position.y;
    _fallX = transform.position.x;
    _fallY = transform.position.y;
    _nextExplosionCounter = Random.Range(minLoseExplosionTime, maxLoseExplosionTime);
    // Starts this object's own AudioSource, which LOSE_STATE stops once the fall ends.
    audio.Play();
  }
  
  public float statusShakeMagnitude = 2f;
  
  public void activateEnemyDefeatedWindow(string enemyName) {
    activateEnemyDefeatedWindow(enemyName, GlobalFuncs.getRandom(enemyDefeatPhrases));
  }
  
  /// <summary>
  /// Shows the enemy status window with a name and phrase and turns the shake on. It reads
  /// _enemy.startSprite, so an enemy must still be set.
  /// </summary>
  public void activateEnemyDefeatedWindow(string enemyName, string enemyPhrase) {
    enemyNameText.text = enemyName;
    enemyNameText.Commit();
    enemyDefeatedText.text = enemyPhrase;
    enemyDefeatedText.Commit();
    enemyStatusWindow.SetActive(true);
    _enemyStatusStartPos = enemyStatusWindow.transform.position;
    _enemyWindowShake = true;
    enemyPortraitSprite.sprite = _enemy.startSprite;
  }
  
  public void activateEnemyTauntWindow(string enemyName) {
    activateEnemyTauntWindow(enemyName, GlobalFuncs.getRandom(enemyTauntPhrases));
  }
  
  /// <summary>
  /// Same window as the defeat version, but the shake is turned off.
  /// </summary>
  public void activateEnemyTauntWindow(string enemyName, string enemyTaunt) {
    enemyNameText.text = enemyName;
    enemyNameText.Commit();
    enemyDefeatedText.text = enemyTaunt;
    enemyDefeatedText.Commit();
    enemyStatusWindow.SetActive(true);
    _enemyStatusStartPos = enemyStatusWindow.transform.position;
    _enemyWindowShake = false;
    enemyPortraitSprite.sprite = _enemy.startSprite;
  }
  
  public bool isEnemyStatusWindowActive() {
    return enemyStatusWindow.activeSelf;
  }
  
  /// <summary>
  /// Puts the window back at the position stored when it opened, undoing any shake offset.
  /// </summary>
  public void deactivateEnemyDefeatedWindow() {
    enemyStatusWindow.SetActive(false);
    enemyStatusWindow.transform.position = _enemyStatusStartPos;
  }

  protected MatchEnemy _enemy;
  public MatchEnemy enemy {
    get {
      return _enemy;
    } 
  }
  /// <summary>
  /// Ignored after losing. In a dungeon, the battle is won only when no on-deck enemies exist or
  /// all have been brought in; otherwise the next enemy is brought in later by Update once _enemies
  /// is empty. Without a dungeon, the score rises and the spawn countdown restarts.
  /// </summary>
  public void enemyDestroyed() {
    if (_currentState == GameState.LOSE_STATE) {
      return;
    }
    if (DungeonGridManager.dungInstance != null) {
      if (_onDeckEnemies == null || _enemySequenceIndex >= _onDeckEnemies.Length) {
        DungeonGridManager.dungInstance.battleWon();
        if (!FlowerFirstBattleTutorial.firstBattleActive) {
          PersistentHubManager.instance.tutotrialSeen("battleComplete");
        }
        winOkayButton.SetActive(false);
        iTween.MoveTo(winWindow, iTween.Hash("y", 0, "time", 0.5f, "delay", 0.5f));
        // TEXT_STATE keeps the grid settling but blocks input, and it is the state
        // winButtonPressed requires.
        _currentState = GameState.TEXT_STATE;
        battleWindowText.text = "Loading Map...";
        battleWindowText.Commit();
        battleAlertText.text = "Battle Finished";
        battleAlertText.Commit();
        if (DungeonGridManager.dungInstance.shouldPlayBattleMusic) {
          GlobalAudio.instance.transitionToBattleMusic(winMusic, winTransition);
        }
        _wonBattle = true;
        return;
      }
    }
    if (DungeonGridManager.dungInstance == null) {
      _score++;
      _nextEnemySpawnCounter =  actionsToNextEnemySpawn;
    }
  }
  
  /// <summary>
  /// Saves the board back into the dungeon, reports the retreat and enters DONE_STATE. The
  /// transition window then slides in, and its tween completion calls glitchIntoDungeonScene, which
  /// goes on to loadDungeonScene.
  /// </summary>
  public void fullRetreat() {
    DungeonGridManager.dungInstance.updateBattleGrid();
    DungeonGridManager.dungInstance.retreatedFromBattle();
    _currentState = GameState.DONE_STATE;
    battleWindowText.text = "Loading Map...";
    battleWindowText.Commit();
    battleAlertText.text = "Retreating!";
    battleAlertText.Commit();
    iTween.MoveTo(battleTransitionWindow, iTween.Hash("y", 0, "time", 0.5f,
        "oncompletetarget", gameObject, "oncomplete", "glitchIntoDungeonScene"));
  }
  
  /// <summary>
  /// Same path as fullRetreat, but reports a peaceful end and delays the slide by half a second.
  /// </summary>
  public void peacefulBattleEnd() {
    DungeonGridManager.dungInstance.updateBattleGrid();
    DungeonGridManager.dungInstance.battleEndedPeacefully();
    _currentState = GameState.DONE_STATE;
    battleWindowText.text = "Loading Map...";
    battleWindowText.Commit();
    battleAlertText.text = "Battle Over!";
    battleAlertText.Commit();
    iTween.MoveTo(battleTransitionWindow, iTween.Hash("y", 0, "delay", 0.5f, "time", 0.5f,
        "oncompletetarget", gameObject, "oncomplete", "glitchIntoDungeonScene")); 
  }
  
  public void startSomeExplosions(float timeForExplosions, float timeBetweenExplosions) {
    StartCoroutine( doSomeExplosions(timeForExplosions, timeBetweenExplosions) );
  }
  
  /// <summary>
  /// Counts down in scaled time, so it pauses during sleep. Each time the interval elapses, a zap
  /// appears at a random local point inside the grid area. For example, 2 seconds with 0.5 seconds
  /// between gives about four explosions.
  /// </summary>
  protected IEnumerator doSomeExplosions(float timeForExplosions, float timeBetweenExplosions) {
    float t = timeForExplosions;
    float nextExplosionCounter = timeBetweenExplosions;
    while (t > 0) {
      yield return 0;
      t -= Time.deltaTime;
      nextExplosionCounter -= Time.deltaTime;
      if (nextExplosionCounter <= 0) {
        GlobalAudio.instance.audio.PlayOneShot(explosionSound, 1f);
        GameObject explosionObj = Instantiate(ballZapPrefab) as GameObject;
        float x = Random.Range(0f, CELL_SIZE*_gridWidth);
        float y = Random.Range(0f, CELL_SIZE*_gridHeight);
        explosionObj.transform.parent = transform;
        explosionObj.transform.localScale = Vector3.one;
        explosionObj.transform.localPosition = new Vector3(x, y, explosionObj.transform.localPosition.z);
        nextExplosionCounter = timeBetweenExplosions;
      }
    }
  }
  
  /// <summary>
  /// Only the two viruses spawned in Start are recognised; any other piece is ignored.
  /// </summary>
  public void virusDestroyed(MatchPiece virus) {
    if (virus == _playerVirus) {
      DungeonGridManager.dungInstance.playerVirusDestroyed();
    } else if (virus == _enemyVirus) {
      DungeonGridManager.dungInstance.enemyVirusDestroyed();
    }
  }
  
  /// <summary>
  /// Only works in TEXT_STATE, which enemyDestroyed sets on a win, and not while the game is
  /// locked.
  /// </summary>
  public void winButtonPressed() {
    if (_currentState != GameState.TEXT_STATE) {
      return;
    }
    if (PersistentHubManager.instance != null && PersistentHubManager.instance.gameLocked) {
      return;
    }
    playClickSound();
    _currentState = GameState.DONE_STATE;
    DungeonGridManager.dungInstance.updateBattleGrid();
    iTween.MoveTo(battleTransitionWindow, iTween.Hash("y", 0, "time", 0.5f,
        "oncompletetarget", gameObject, "oncomplete", "glitchIntoDungeonScene")); 
  }
  
  public void glitchIntoDungeonScene() {
    Camera.main.GetComponent<GlitchCameraEffect>().glitchIn(0.2f, gameObject, "loadDungeonScene");
  }
  
  /// <summary>
  /// The inventory window borrowed in Awake goes back to its saved parent before the scene changes.
  /// </summary>
  public void loadDungeonScene() {
    inventoryWindow.transform.parent = _inventoryWindowParent;
    if (Tutorial.instance != null) {
      Tutorial.instance.leavingBattleScene();
    }
    Application.LoadLevel("DungeonCrawl");
  }
  
  /// <summary>
  /// Enemy pieces also become the current _enemy, so the last one added wins. They are appended to
  /// _enemies, whose order is the order enemies act.
  /// </summary>
  public void addPiece(MatchPiece piece) {
    _matchPieces.Add(piece);
    if (piece.hasType(MatchPiece.ENEMY_TYPE)) {
      _enemy = piece as MatchEnemy;
      _enemies.Add(piece);
    }
  }
  
  public void removePiece(MatchPiece piece) {
    _matchPieces.Remove(piece);
  }
  
  protected static MatchManager _instance = null;
  
  /// <summary>
  /// If the dungeon already owns a different inventory window, this scene's copy is destroyed. The
  /// dungeon's window is detached to the scene root and used instead, and its old parent is kept
  /// for loadDungeonScene.
  /// </summary>
  protected void Awake() {
    _instance = this;
    if (DungeonGridManager.dungInstance != null && DungeonGridManager.dungInstance.inventoryWindow != inventoryWindow) {
      Destroy(inventoryWindow.gameObject);
      _inventoryWindowParent = DungeonGridManager.dungInstance.inventoryWindow.transform.parent;
      DungeonGridManager.dungInstance.inventoryWindow.transform.parent = null;
      inventoryWindow = DungeonGridManager.dungInstance.inventoryWindow;
    }
  }
  
  protected bool _swapReady = true;
  /// <summary>
  /// Cleared by the first committed swap or item placement.
  /// </summary>
  protected bool _justStarted = true;
  /// <summary>
  /// Inspector defaults, replaced by the dungeon's battle settings in Start and then copied into
  /// _gridWidth and _gridHeight, which size the three grid arrays.
  /// </summary>
  public int gridWidth = 7;
  public int gridHeight = 5;
  protected int _gridWidth;
  protected int _gridHeight;

  public float loseShakeMagnitude = 0.25f;
  public float loseFallSpeed = 3f;
  protected float _fallY;
  protected float _fallX;
  protected float _startFallY;
  public float minLoseExplosionTime = 0.2f;
  public float maxLoseExplosionTime = 1f;
  protected float _nextExplosionCounter;

  /// <summary>
  /// Turn order for the enemy phase: Update walks it from index 0 with _currentEnemyIndex.
  /// </summary>
  protected List<MatchPiece> _enemies = new List<MatchPiece>();
  
  public void initStatusBar() {
  }

  /// <summary>
  /// Enemies after the first, instantiated in START_STATE with only their status bars set up. Each
  /// is initialised when brought in, and _enemySequenceIndex is the next one to bring in.
  /// </summary>
  protected MatchPiece[] _onDeckEnemies;
  protected int _enemySequenceIndex;
  public int enemySequenceIndex {
    get {
      return _enemySequenceIndex;
    }
  }
    
  protected void Start() {
    _instance = this;
    InitFuncs.onInit();
    if (Tutorial.instance != null) {
      Tutorial.instance.enteredBattleScene();
    }
    initStatusBar();
    
    // Defaults for a standalone battle; inside a dungeon the block below replaces the limits,
    // refills energy and takes health from the dungeon.
    _health = maxHealth;
    _energy = maxEnergy;
    _enemyStatusStartPos = enemyStatusWindow.transform.position;
    
    if (DungeonGridManager.dungInstance != null) {
      gridWidth = DungeonGridManager.dungInstance.battleSettings.gridWidth;
      gridHeight = DungeonGridManager.dungInstance.battleSettings.gridHeight;
      maxHealth = DungeonGridManager.dungInstance.maxHealth;
      maxEnergy = DungeonGridManager.dungInstance.maxEnergy;
      _energy = maxEnergy;
      _health = DungeonGridManager.dungInstance.health;
      battleAlertText.text = DungeonGridManager.dungInstance.battleAlertText.text;
      battleAlertText.Commit();
      Camera.main.GetComponent<GlitchCameraEffect>().glitchOut(0.3f);
    }
    
    _gridWidth = gridWidth;
    _gridHeight = gridHeight;
    _currentGrid = new MatchPiece[_gridWidth, _gridHeight, GRID_DEPTH];
    _claimedGrid = new MatchPiece[_gridWidth, _gridHeight, GRID_DEPTH];
    _nextGrid    = new MatchPiece[_gridWidth, _gridHeight, GRID_DEPTH];
    // Indexes any pieces already registered, so the fill loop below skips cells that already hold
    // a tile.
    constructCurrentGrid();
    
    // A fresh board is generated when there is no dungeon or it has no saved battleGrid; otherwise
    // the saved tile types are rebuilt.
    if (DungeonGridManager.dungInstance == null || DungeonGridManager.dungInstance.battleGrid == null) {
      for (int x = 0; x < _gridWidth; x++) {
        for (int y = 0; y < _gridHeight; y++) {
          Vector2 point = toActualCoord(new Vector2(x,y));
          if (getTile(new Vector2(x,y)) != null) {
            continue;
          }
          //pick a random tile
          GameObject tileObj = Instantiate(nextSpawningTile(x)) as GameObject;
          tileObj.transform.parent = transform;
          tileObj.transform.localScale = Vector3.one;
          MatchPiece tile = tileObj.GetComponent<MatchPiece>();
          tile.x = point.x;
          tile.y = point.y;
          tile.init();
          // Indexed immediately so that getTile sees it when the mission's start tiles and
          // neighbour checks below run.
          addToCurrentGrid(tile);
        }
      }
      DungeonMission mission = DungeonGridManager.dungInstance != null ? DungeonGridManager.dungInstance.mission as DungeonMission : null;
      // For each mission start tile, the candidate cells are those whose tile is not of that type
      // and whose in-grid neighbours in MatchPiece.allDirs include none of it. One candidate is
      // chosen at random and its tile is replaced; if there are none, that start tile is skipped.
      if (mission != null && mission.startBattleTiles != null && mission.startBattleTiles.Length > 0) {
        List<Vector2> spots = new List<Vector2>();
        foreach (GameObject matchObj in mission.startBattleTiles) {
          MatchTile.MatchType type = matchObj.GetComponent<MatchTile>().matchType;
          spots.Clear();
          for (int x = 0; x < _gridWidth; x++) {
            for (int y = 0; y < _gridHeight; y++) {
              Vector2 point = new Vector2(x,y);
              MatchTile nextTile = getTile(point);
              if (nextTile != null && nextTile.matchType == type) {
                continue;
              }
              bool bad = false;
              foreach (MatchPiece.Dir dir in MatchPiece.allDirs) {
                Vector2 point2 = MatchPiece.pointFromDir(point, dir);
                if (inGrid(point2)) {
                  nextTile = getTile(point2);
                  if (nextTile != null && nextTile.matchType == type) {
                    bad = true;
                  }
                }
              }
              if (bad) {
                continue;
              }
              spots.Add(point);
            }
          }
          if (spots.Count > 0) {
            Vector2 spot = GlobalFuncs.getRandom(spots);
            Vector2 actualSpot = toActualCoord(spot);
            MatchTile nextTile = getTile(spot);
            // The old tile leaves the grid index and the piece list before it is destroyed, so
            // later lookups in this loop cannot return it.
            removeFromCurrentGrid(nextTile);
            _matchPieces.Remove(nextTile);
            Destroy(nextTile.gameObject);
            GameObject tileObj = Instantiate(matchObj) as GameObject;
            tileObj.transform.parent = transform;
            tileObj.transform.localScale = Vector3.one;
            MatchPiece tile = tileObj.GetComponent<MatchPiece>();
            tile.x = actualSpot.x;
            tile.y = actualSpot.y;
            tile.init();
            addToCurrentGrid(tile);
          }
        }
      }
      // Stores the newly generated board in the dungeon and marks the save as mid-dungeon.
      if (DungeonGridManager.dungInstance != null) {
        DungeonGridManager.dungInstance.updateBattleGrid();
		SaveData.saveMiddleOfDungeon(true);
      }
    } else {
      for (int x = 0; x < _gridWidth; x++) {
        for (int y = 0; y < _gridHeight; y++) {
          Vector2 point = toActualCoord(new Vector2(x,y));
          // A saved type with no matching prefab in everyTilePrefab leaves the cell empty. The
          // restored tiles are not indexed here but by the constructCurrentGrid call after
          // positioning.
          GameObject matchObj = tileFromType(DungeonGridManager.dungInstance.battleGrid[x,y]);
          if (matchObj == null) {
            continue;
          }
          GameObject tileObj = Instantiate(matchObj) as GameObject;
          tileObj.transform.parent = transform;
          tileObj.transform.localScale = Vector3.one;
          MatchPiece tile = tileObj.GetComponent<MatchPiece>();
          tile.x = point.x;
          tile.y = point.y;
          tile.init();
        }
      }
    }
    
    //fix x and Y
    float myWidth = 13.875f;
    // Centres the grid vertically on the parent origin and horizontally on myWidth / 2. For 7 by 5
    // cells at scale 1: x = -10.5 + 6.9375 = -3.5625 and y = -7.5.
    float totalGridWidth = _gridWidth * CELL_SIZE * transform.localScale.x;
    float totalGridHeight = _gridHeight * CELL_SIZE * transform.localScale.y;
    float xOffset = (-totalGridWidth/2) + myWidth/2;
    float yOffset = -totalGridHeight/2;
    transform.localPosition = new Vector3(xOffset, yOffset, transform.localPosition.z);
    
    // Rebuilds the index from scratch, which also resets every piece's gridPos and nextPoint to
    // its current cell.
    constructCurrentGrid();
    
    if (DungeonGridManager.dungInstance != null) {
      // Each side's virus is spawned at double scale and remembered, so virusDestroyed can tell
      // which side lost it.
      if (DungeonGridManager.dungInstance.player.virus != null) {
        GameObject virusObj = Instantiate(DungeonGridManager.dungInstance.player.virus.matchVirusPrefab) as GameObject;
        virusObj.transform.parent = transform;
        virusObj.transform.localScale = Vector3.one*2;
        MatchPiece piece = virusObj.GetComponent<MatchPiece>();
        _playerVirus = piece;
        piece.init();
      }
      if (DungeonGridManager.dungInstance.enemyBattling.virus != null) {
        GameObject virusObj = Instantiate(DungeonGridManager.dungInstance.enemyBattling.virus.matchVirusPrefab) as GameObject;
        virusObj.transform.parent = transform;
        virusObj.transform.localScale = Vector3.one*2;
        MatchPiece piece = virusObj.GetComponent<MatchPiece>();
        _enemyVirus = piece;
        piece.init();
      }
    }
    
    // Up to five passes remove starting runs by replacing the first tile of each run with one that
    // matches none of its neighbours. For example, a run of five loses its first tile in one pass
    // and leaves a run of four for the next pass. The loop stops early once a pass finds no run.
    int maxMatches = 5;
    for (int i = 0; i < maxMatches; i++) {
      List<Match> matches = new List<Match>();
      for (int y = 0; y < gridHeight; y++) {
        for (int x = 0; x < gridWidth; x++) {
          MatchTile tile = getTile(new Vector2(x,y));
          if (tile == null) {
            continue;
          }
          MatchTile.MatchType type = tile.matchType;
          // Extends right while the type repeats. A run of n >= 3 is recorded, and x jumps to its
          // last tile so its middle is not recorded again. In a row A A A B, x = 0 yields tiles 0
          // to 2 and scanning resumes at x = 3.
          int matchCount = x+1;
          for (; matchCount < gridWidth; matchCount++) {
            MatchTile nextTile = getTile(new Vector2(matchCount,y));
            if (nextTile == null) {
              break;
            }
            if (nextTile.matchType != type) {
              break;
            }
          }
          if (matchCount - x >= 3) {
            Vector2[] tiles = new Vector2[matchCount-x];
            for (int i2 = x; i2 < matchCount; i2++) {
              tiles[i2-x] = new Vector2(i2, y);
            }
            matches.Add( new Match(type, tiles) );
            x = matchCount - 1;
          }
        }
      }
      // Same scan per column, extending upward, so a tile can belong to both a horizontal and a
      // vertical run.
      for (int x = 0; x < gridWidth; x++) {
        for (int y = 0; y < gridHeight; y++) {
          MatchTile tile = getTile(new Vector2(x,y));
          if (tile == null) {
            continue;
          }
          MatchTile.MatchType type = tile.matchType;
          int matchCount = y+1;
          for (; matchCount < gridHeight; matchCount++) {
            MatchTile nextTile = getTile(new Vector2(x,matchCount));
            if (nextTile == null) {
              break;
            }
            if (nextTile.matchType != type) {
              break;
            }
          }
          if (matchCount - y >= 3) {
            Vector2[] tiles = new Vector2[matchCount-y];
            for (int i2 = y; i2 < matchCount; i2++) {
              tiles[i2-y] = new Vector2(x, i2);
            }
            matches.Add( new Match(type, tiles) );
            y = matchCount - 1;
          }
        }
      }
      foreach (Match match in matches) {
        Vector2 point = match.tiles[0];
        GameObject nonmatchTile = nonMatchTile(point);
        MatchTile oldTile = getTile(point);
        removeFromCurrentGrid(oldTile);
        _matchPieces.Remove(oldTile);
        Destroy(oldTile.gameObject);
        GameObject tileObj = Instantiate(nonmatchTile) as GameObject;
        tileObj.transform.parent = transform;
        tileObj.transform.localScale = Vector3.one;
        MatchPiece tile = tileObj.GetComponent<MatchPiece>();
        Vector2 actualPoint = toActualCoord(point);
        tile.x = actualPoint.x;
        tile.y = actualPoint.y;
        tile.init();
        addToCurrentGrid(tile);
      }
      if (matches.Count == 0) {
        break;
      }
    }
  }
  
  /// <summary>
  /// Takes the mission or default tile set, drops every type found on an in-grid neighbour in
  /// MatchPiece.allDirs, and returns a random survivor. If none survive it logs an error and
  /// returns null.
  /// </summary>
  protected GameObject nonMatchTile(Vector2 point) {
    List<GameObject> allowedTiles = new List<GameObject>();
    DungeonMission mission = DungeonGridManager.dungInstance != null ? DungeonGridManager.dungInstance.mission as DungeonMission : null;
    GameObject[] tiles = tilePrefabs;
    if (mission != null && mission.tilePrefabs != null && mission.tilePrefabs.Length > 0) {
      tiles = mission.tilePrefabs;
    }
    foreach (GameObject option in tiles) {
      MatchTile.MatchType type = option.GetComponent<MatchTile>().matchType;
      bool fits = false;
      foreach (MatchPiece.Dir dir in MatchPiece.allDirs) {
        Vector2 newPoint = MatchPiece.pointFromDir(point, dir);
        if (!inGrid(newPoint)) {
          continue;
        }
        MatchTile newTile = getTile(newPoint);
        if (type == newTile.matchType) {
          fits = true;
          break;
        }
      }
      if (!fits) {
        allowedTiles.Add(option);
      }
    }
    if (allowedTiles.Count > 0) {
      return GlobalFuncs.getRandom(allowedTiles);
    }
    Debug.LogError("NonMatchTile didn't allow any tiles??");
    return null;
  }
  
  /// <summary>
  /// Returns the first prefab in everyTilePrefab with the given type, or null when none has it.
  /// </summary>
  protected GameObject tileFromType(MatchTile.MatchType type) {
    foreach (GameObject option in everyTilePrefab) {
      if (option.GetComponent<MatchTile>().matchType == type) {
        return option;
      }
    }
    return null;
  }
  
  /// <summary>
  /// Exact distance 1 holds only for orthogonal neighbours; diagonal neighbours are about 1.414
  /// apart.
  /// </summary>
  protected static bool pointsAdj(Vector2 point1, Vector2 point2) {
    return Vector2.Distance(point1, point2) == 1;
  }
  
  protected void Update() {
    // Both tooltips are switched off at the start of every Update, so they stay visible only if
    // something activates them again each frame.
    tooltip.SetActive(false);
    smallTooltip.SetActive(false);
    // While the hub locks the game, no HUD refresh, input or state processing happens.
    if (PersistentHubManager.instance != null && PersistentHubManager.instance.gameLocked) {
      return;
    }
    if (enemyStatusWindow.activeInHierarchy && _enemyWindowShake) {
      // shake
      enemyStatusWindow.transform.position = _enemyStatusStartPos + 
          (Vector3.right * Random.Range(-statusShakeMagnitude, statusShakeMagnitude)) + 
          (Vector3.up * Random.Range(-statusShakeMagnitude, statusShakeMagnitude));
    }
    // HUD texts are rewritten every frame from the current values; with no enemy the cycle and
    // enemy HP displays show placeholders.
    healthText.setText(string.Format("HP:{0}/{1}", _health, maxHealth) );
    energyText.setText(string.Format("e:{0}/{1}", _energy, maxEnergy) );
    moneyText.setText(string.Format("${0}", money));
    if (_enemy != null) {
      actionsText.setText(string.Format("cycles\n{0}/{1}", _actions, _enemy.playerActions));
      bigActionsText.setText(_actions.ToString());
      if (_enemy.isInvincible) {
        enemyHealthText.text = "x?";
      } else {
        enemyHealthText.text = string.Format("x{0}", _enemy.hp);
      }
      enemyHealthText.Commit();
    } else {
      actionsText.setText("cycles\nx/x");
      bigActionsText.setText("X");
      enemyHealthText.text = "x?";
      enemyHealthText.Commit();
    }
    switch (currentState) {
    // Runs on the first Update and switches to RUN_STATE first. In a dungeon the first
    // battle-settings prefab becomes the active enemy; a sneak attack gives the player
    // playerSneakAttackActions cycles instead of playerActions.
    case GameState.START_STATE:
      _currentState = GameState.RUN_STATE;
      if (DungeonGridManager.dungInstance != null) {
        GameObject enemyObj = DungeonGridManager.dungInstance.battleSettings.enemyPrefabs[0];
        GameObject enemy = Instantiate(enemyObj) as GameObject;
        enemy.transform.parent = transform;
        enemy.transform.localScale = Vector3.one;
        enemy.GetComponent<MatchEnemy>().init();
        int actions = enemy.GetComponent<MatchEnemy>().playerActions;
        if (DungeonGridManager.dungInstance.battleSettings.enemySneakAttack) {
          actions = enemy.GetComponent<MatchEnemy>().playerSneakAttackActions;
        }
        _actions = actions;
        
        // The remaining prefabs become on-deck enemies. Only the first of them is shown in the
        // next-enemy window.
        if (DungeonGridManager.dungInstance.battleSettings.enemyPrefabs.Length > 1) {
          _onDeckEnemies = new MatchPiece[DungeonGridManager.dungInstance.battleSettings.enemyPrefabs.Length-1];
          for (int i = 1; i < DungeonGridManager.dungInstance.battleSettings.enemyPrefabs.Length; i++) {
            GameObject otherFey = DungeonGridManager.dungInstance.battleSettings.enemyPrefabs[i];
            enemy = Instantiate(otherFey) as GameObject;
            enemy.transform.parent = transform;
            enemy.transform.localScale = Vector3.one;
            _onDeckEnemies[i-1] = enemy.GetComponent<MatchPiece>();
            enemy.GetComponent<MatchEnemy>().initStatusBar();
          }
          (_onDeckEnemies[0] as MatchEnemy).addStatusToNextWindow();
          _enemySequenceIndex = 0;
        }
      } else {
        GameObject enemy = Instantiate(enemyPrefab) as GameObject;
        enemy.transform.parent = transform;
        enemy.transform.localScale = Vector3.one;
        enemy.GetComponent<MatchEnemy>().init();
        _actions = enemy.GetComponent<MatchEnemy>().playerActions;
      }
      break;
    case GameState.DONE_STATE:
      // not sure if there's a point to anything here
      break;
    case GameState.LOSE_STATE:
      // LOSE GRAPHIC
      float yDiff = _fallY - _startFallY;
      float yDiffNeeded = CELL_SIZE * -_gridHeight;
      if (yDiff > yDiffNeeded*transform.localScale.y - 5) {
        _fallY -= loseFallSpeed * Time.deltaTime;
        Vector3 shakeOmega = new Vector3(Random.Range(-loseShakeMagnitude, loseShakeMagnitude),
                                         Random.Range(-loseShakeMagnitude, loseShakeMagnitude),
                                         0);
        transform.position = new Vector3(_fallX, _fallY, transform.position.z)+shakeOmega;
        yDiff = _fallY - _startFallY;
        yDiffNeeded = CELL_SIZE * -_gridHeight;
        // Past half the drop (10 units in that example) the lose window is sent to y = 7; this
        // tween is reissued every frame until the fall ends.
        if (yDiff <= (yDiffNeeded*transform.localScale.y - 5)/2f) {
          iTween.MoveTo(loseWindow, iTween.Hash("y", 7, "time", 0.5f));
        }
        yDiff = _fallY - _startFallY;
        yDiffNeeded = CELL_SIZE * -_gridHeight;
        // The frame that reaches the full drop stops the audio. After that the outer condition
        // fails, so the fall, shake and explosions stop.
        if (yDiff <= yDiffNeeded*transform.localScale.y - 5) {
          audio.Stop();
        }
        if (_nextExplosionCounter > 0) {
          _nextExplosionCounter -= Time.deltaTime;
          if (_nextExplosionCounter <= 0) {
            GameObject explosion = Instantiate(ballZapPrefab) as GameObject;
            float explosionX = Random.Range(0, CELL_SIZE * _gridWidth);
            float explosionY = Random.Range(0, CELL_SIZE * _gridHeight);
            explosion.transform.parent = transform;
            explosion.transform.localScale = Vector3.one;
            explosion.transform.localPosition = new Vector3(explosionX, explosionY, explosion.transform.localPosition.z);
            audio.PlayOneShot(explosionSound);
            _nextExplosionCounter = Random.Range(minLoseExplosionTime, maxLoseExplosionTime);
          }
        }
      }
      break;
    case GameState.PLACE_ITEM_STATE:
      Vector2 mousepoint = InputCamera.main.ScreenToWorldPoint(InputMan.mousePosition);
      // Mouse world position is turned into grid-local units by subtracting the grid's position
      // and dividing by its scale.
      Vector2 gridPoint = new Vector2((mousepoint.x - transform.position.x)/ transform.localScale.x, 
                                      (mousepoint.y - transform.position.y)/ transform.localScale.y);
      Vector2 gridPos = toGridCoord(gridPoint.x, gridPoint.y);
      // The reticle is hidden behind error windows: with any open, a cell only counts if no
      // Error-layer collider covers its centre.
      bool stillShowTarget = ErrorWindow.numErrorWindows==0 || !gridPosOverlapsErrorWindow(gridPos);
      if (stillShowTarget && inGrid(gridPos)) { 
        Vector2 actualPos = toActualCoord(gridPos);
        targetReticle.transform.localPosition = new Vector3(actualPos.x, actualPos.y, targetReticle.transform.localPosition.z); 
        // Release places the item only if the reticle already showed the click sprite, meaning the
        // button was seen held over a grid cell on an earlier frame.
        if (InputMan.mouseUp && targetReticle.sprite == targetClickSprite) {
          _currentTileItem.placeItem(gridPos);
          _justStarted = false;
        }
        
        if (InputMan.mouseHeld) {
          targetReticle.sprite = targetClickSprite;
        } else {
          targetReticle.sprite = targetNormalSprite;
        }
      } else {
        targetReticle.sprite = targetNormalSprite;
      }
      break;
    case GameState.SWAPPING_STATE:
      resourcesText.setAlpha(0);
      Vector2 mousepoint2 = InputCamera.main.ScreenToWorldPoint(InputMan.mousePosition);
      
      // The swap is cancelled if the held tile, or its partner when there is one, sits over an
      // Error-layer collider while error windows are open.
      bool stillSwapping = ErrorWindow.numErrorWindows==0 || (!Physics2D.OverlapPoint(_downTile.spriteRender.transform.position, LayerMask.GetMask("Error"))
          && !(_downTile.partnerTile != null && Physics2D.OverlapPoint(_downTile.partnerTile.spriteRender.transform.position, LayerMask.GetMask("Error"))) );
      if (!stillSwapping) {
        _currentState = GameState.RUN_STATE;
        _downTile.cancelTileHeld();
        _downTile = null;
      } else if (!InputMan.mouseHeld) {
        // Set whether or not the swap succeeds; the next normal settled turn clears it.
        _movingTiles = true;
        if (_downTile.commitTileSwap()) {
          GlobalAudio.instance.audio.PlayOneShot(swapSound);
          // A successful swap schedules the enemy phase for the next moment the board is quiet on
          // the player's turn.
          _enemyTurnOnQuiet = true;
          _justStarted = false;
          if (Tutorial.instance != null) {
            Tutorial.instance.onTilesSwapped();
          }
        } else {
          GlobalAudio.instance.audio.PlayOneShot(nothingSound);
        }
        _currentState = GameState.RUN_STATE;
      }
      break;
    case GameState.TEXT_STATE:
    case GameState.RUN_STATE:
      // While any tile is no longer alive but not yet dead, the whole RUN/TEXT update stops for
      // this frame, including input and settling.
      foreach (MatchPiece p in _matchPieces) {
        if (p.hasType(MatchPiece.TILE_TYPE) && p.alive == false && (p as MatchTile).dead == false) {
          return;
        }
      }
      // When the acting enemy is no longer on its turn or has died, the next enemy in _enemies
      // begins. Once the list is exhausted, the turn returns to the player and the cycle display
      // pulses.
      if (_currentTurn == Turn.EnemyTurn) {
        if (!_currentEnemy.isOurTurn || !_currentEnemy.alive) {
          if (_currentEnemyIndex < _enemies.Count) {
            _currentEnemy = _enemies[_currentEnemyIndex++];
            _currentEnemy.beginTurn();
          } else {
            _currentTurn = Turn.PlayerTurn;
            actionsText.startPulse();
            bigActionsTextParent.doGlitchInAndOut();
          }
        }
      }
      Vector2 mouseposition = InputCamera.main.ScreenToWorldPoint(InputMan.mousePosition);
      Vector2 worldPoint = new Vector2((mouseposition.x - transform.position.x)/ transform.localScale.x, 
                                       (mouseposition.y - transform.position.y)/transform.localScale.y);
      Vector2 mouseGridPoint = toGridCoord(worldPoint.x, worldPoint.y);
      bool tileDown = ErrorWindow.numErrorWindows==0 || !gridPosOverlapsErrorWindow(mouseGridPoint);
      // A new press needs RUN_STATE, a player who can move, and a cell inside the grid not covered
      // by an error window.
      if (tileDown && inGrid(mouseGridPoint) && _currentState == GameState.RUN_STATE && playerCanMove && InputMan.mouseDown) {
        _downTile = getTile(mouseGridPoint);
        _downPoint = mouseGridPoint;
        if (_downTile != null) {
          _downTile.tileDown();
        }
      }
      if (_downTile != null) {
        // Once the tile has moved or its hold has ended, the press is dropped. On release the tile
        // is clicked only if it never moved and no tooltip is showing; tileUp is always sent.
        if (_downTile.movedSincePressed || !_downTile.tileHeld) {
          _downTile = null;
        } else if (InputMan.mouseUp) {
          if (!_downTile.movedSincePressed && !_downTile.showingTooltip &&
              _currentState == GameState.RUN_STATE && playerCanMove) {
            _downTile.tileClicked();
          }
          _downTile.tileUp();
          _downTile = null;
        }
      }
      
      _fireInGrid = false;
      foreach (MatchPiece piece in _matchPieces) {
        if (piece.isFire()) {
          _fireInGrid = true;
          break;
        }
      }
      
      if (_downTile != null && ErrorWindow.numErrorWindows > 0 && mousePosOverlapsErrorWindow(mouseposition)) {
        _downTile.cancelTileHeld();
        _downTile = null;
      }
      
      _enemyRetreating = false;
      foreach (MatchEnemy enemy in _enemies) {
        if (enemy.retreating) {
          _enemyRetreating = true;
          break;
        }
      }
      
      if (!_swapReady && !InputMan.mouseHeld) {
        _swapReady = true;
      }
      // Energy hint over a clickable tile with a nonzero cost: a cost of 2 shows "2e" and a cost
      // of -2 shows "+2e". It is hidden when the mouse is not hovering, unless the text is
      // pulsing.
      if (playerCanMove && _currentState == GameState.RUN_STATE && inGrid(mouseGridPoint)) {
        MatchTile hoverTile = getTile(mouseGridPoint);
        if (hoverTile != null && hoverTile.canClick && hoverTile.cost != 0 && !hoverTile.movedSincePressed) {
          Vector2 hoverPosition = toActualCoord(mouseGridPoint);
          float offset = 0;
          resourcesText.transform.localPosition = new Vector3(hoverPosition.x, hoverPosition.y + offset, resourcesText.transform.localPosition.z);
          if (hoverTile.cost > 0) {
            resourcesText.setText(string.Format("{0}e", hoverTile.cost));
          } else {
            resourcesText.setText(string.Format("+{0}e", -hoverTile.cost));
          }      
          if (!resourcesText.pulsing) {
            resourcesText.setAlpha(1);
          }
          if (!InputMan.mouseHovering) {
            resourcesText.setAlpha(0);
          }
        } else if (!resourcesText.pulsing) {
          resourcesText.setAlpha(0);
        }
      } else if (!resourcesText.pulsing) {
        resourcesText.setAlpha(0);
      }
      
      // Deferred removals run after the input and flag loops above. Removing the current _enemy
      // clears it, which switches the HUD to placeholders and lets the next on-deck enemy be
      // brought in.
      foreach (MatchPiece piece in _piecesToRemove) {
        if (piece != null) {
          _matchPieces.Remove(piece);
          if (piece == _enemy) {
            _enemy = null;
          }
          if (piece.hasType(MatchPiece.ENEMY_TYPE)) {
            _enemies.Remove(piece);
          }
          Destroy(piece.gameObject);
        }
      }
      _piecesToRemove.Clear();
      
      // The turn logic below runs only when every piece reports isTurnReady.
      bool allTilesReady = true;
      foreach (MatchPiece piece in _matchPieces) {
        if (!piece.isTurnReady()) {
          allTilesReady = false;
        }
      }
      if (allTilesReady) {
        // The index is rebuilt from positions, which resets each piece's nextPoint, and all claims
        // are wiped before pieces pick new targets.
        constructCurrentGrid();
        constructClaimedGrid();

        if (_swapBackNextTurn) {
          _enemyTurnOnQuiet = false;
          _swapBackNextTurn = false;
          _movingTiles = true;
          // Non-tile pieces at the two cells stay put; only tiles are moved into the other cell,
          // with onSwapCancel sent first.
          foreach (MatchPiece collider in currentGridInhabitants(_swapBackTile1)) {
            if (collider.hasType(MatchPiece.NON_TILE_TYPE)) {
              continue;
            }
            collider.onSwapCancel();
            Vector2 nextPos = toActualCoord(_swapBackTile2);
            collider.nextPoint = _swapBackTile2;
            collider.moveToPoint(nextPos, MOVE_SPEED);
          }
          foreach (MatchPiece collider in currentGridInhabitants(_swapBackTile2)) {
            if (collider.hasType(MatchPiece.NON_TILE_TYPE)) {
              continue;
            }
            collider.onSwapCancel();
            Vector2 nextPos = toActualCoord(_swapBackTile1);
            collider.nextPoint = _swapBackTile1;
            collider.moveToPoint(nextPos, MOVE_SPEED);
          }
        } else {
          if (_movingTiles) {
            _movingTiles = false;
          }
          // Clearing turnPerformed lets performPieceTurn run each piece exactly once this turn.
          foreach (MatchPiece piece in _matchPieces) {
            piece.turnPerformed = false;
            piece.preTurn();
          }
          // While an item holds the lock, it gets its own turn before gravity and matching.
          if (_itemLocked) {
            _currentTileItem.performTurn();
          }
          if (tilesCanMove) {
            // Gravity works bottom to top, so a whole column shifts one cell per turn. If (2,0) is
            // empty, the tile at (2,1) targets (2,0); since that tile is now leaving, the tile at
            // (2,2) targets (2,1), and so on up the column.
            for (int x = 0; x < _gridWidth; x++) {
              for (int y = 0; y < _gridHeight; y++) {
                MatchTile tile = getTile(new Vector2(x,y));
                if (tile == null || tile.gridPos != tile.nextPoint) {
                  Vector2 nextPoint = new Vector2(x, y+1);
                  if (inGrid(nextPoint)) {
                    MatchTile diagTile = getTile(nextPoint);
                    if (diagTile != null) {
                      _movingTiles = true;
                      MatchTile aboveTile = getTile(nextPoint);
                      if (aboveTile != null) {
                        aboveTile.nextPoint = new Vector2(x, y);
                      }
                    }
                  } else { //spawn new tile
                    // A gap at the top row gets a new tile placed one cell above the grid and
                    // aimed at the top cell; it enters through performTurnMovement.
                    _movingTiles = true;
                    GameObject tileObj = Instantiate(nextInGameTile(x)) as GameObject;
                    Vector2 point = toActualCoord(nextPoint);
                    tileObj.transform.parent = transform;
                    tileObj.transform.localScale = Vector3.one;
                    MatchPiece newTile = tileObj.GetComponent<MatchPiece>();
                    newTile.x = point.x;
                    newTile.y = point.y;
                    newTile.init();
                    newTile.nextPoint = new Vector2(x, y);
                  }
                }
              }
            }
          }
          // While anything moves, pieces still take their turns and move, but runs are not scanned
          // and neither the enemy phase nor program sync happens.
          if (!tilesCanMatch) {
            for (int i = 0; i < _matchPieces.Count; i++) {
              performPieceTurn(_matchPieces[i]);
            }
            foreach (MatchPiece piece in _matchPieces) {
              performTurnMovement(piece);
            }
            return;
          }
          
          // Same run scan as in Start, over the live board.
          List<Match> matches = new List<Match>();
          for (int y = 0; y < gridHeight; y++) {
            for (int x = 0; x < gridWidth; x++) {
              MatchTile tile = getTile(new Vector2(x,y));
              if (tile == null) {
                continue;
              }
              MatchTile.MatchType type = tile.matchType;
              int matchCount = x+1;
              for (; matchCount < gridWidth; matchCount++) {
                MatchTile nextTile = getTile(new Vector2(matchCount,y));
                if (nextTile == null) {
                  break;
                }
                if (nextTile.matchType != type) {
                  break;
                }
              }
              if (matchCount - x >= 3) {
                Vector2[] tiles = new Vector2[matchCount-x];
                for (int i=x; i < matchCount; i++) {
                  tiles[i-x] = new Vector2(i, y);
                }
                matches.Add( new Match(type, tiles) );
                x = matchCount - 1;
              }
            }
          }
          for (int x = 0; x < gridWidth; x++) {
            for (int y = 0; y < gridHeight; y++) {
              MatchTile tile = getTile(new Vector2(x,y));
              if (tile == null) {
                continue;
              }
              MatchTile.MatchType type = tile.matchType;
              int matchCount = y+1;
              for (; matchCount < gridHeight; matchCount++) {
                MatchTile nextTile = getTile(new Vector2(x,matchCount));
                if (nextTile == null) {
                  break;
                }
                if (nextTile.matchType != type) {
                  break;
                }
              }
              if (matchCount - y >= 3) {
                Vector2[] tiles = new Vector2[matchCount-y];
                for (int i=y; i < matchCount; i++) {
                  tiles[i-y] = new Vector2(x, i);
                }
                matches.Add ( new Match(type, tiles) );
                y = matchCount - 1;
              }
            }
          }
          
          bool playMatchSound = true;
          if (matches.Count != 0 && Tutorial.instance != null) {
            Tutorial.instance.onMatchMade();
          }
          if (matches.Count > 0) {
            Camera.main.GetComponent<ScreenShake>().smallShake();
          }
          // The match sound plays at most once per turn, however many runs were found.
          foreach (Match match in matches) {
            if (playMatchSound) {
              playMatchSound = false;
              audio.PlayOneShot(matchSound, 2f);
            }
            activateMatchEffect(match);
            // Smaller runs upgrade: the matched tiles die and the next larger piece appears at the
            // most recently moved tile of the run.
            if (match.type == MatchTile.MatchType.Frag) {
              spawnInMostRecentTile(match, bigFragTilePrefab);
            } else if (match.type == MatchTile.MatchType.BigFrag) {
              spawnInMostRecentTile(match, biggestFragTilePrefab);
            } else if (match.type == MatchTile.MatchType.ApeBomb) {
              spawnInMostRecentTile(match, bigApeBombPrefab);
            } else if (match.type == MatchTile.MatchType.ApeBigBomb) {
              spawnInMostRecentTile(match, biggerApeBombPrefab);
            } else if (match.type == MatchTile.MatchType.ApeBiggerBomb) {
              spawnInMostRecentTile(match, biggestApeBombPrefab);
            } else if (match.type == MatchTile.MatchType.InvincibleFrag) {
              spawnInMostRecentTile(match, invincibleBigFragTilePrefab);
            } else if (match.type == MatchTile.MatchType.InvincibleBigFrag) {
              spawnInMostRecentTile(match, invincibleBiggestFragTilePrefab);
            } else if (match.type == MatchTile.MatchType.BiggestFrag || match.type == MatchTile.MatchType.InvincibleBiggestFrag) {
              if (_currentState != GameState.TEXT_STATE) {
                if (!FlowerTutorialEnemy.flowerBattleActive) {
                  health -= 2;
                }
                flash(0.4f);
                sleep(1f);
                Camera.main.GetComponent<ScreenShake>().bigShake();
              }
            } else if (match.type == MatchTile.MatchType.Battery) {
              // One flying sprite starts from each matched tile, each 0.2 seconds later than the
              // previous one.
              int energyGained = batteryMatchEnergy + (match.tiles.Length - 3) * batteryMatchBonusEnergy;
              energy += energyGained;
              flyTextInMostRecentTile(match, energyGainFlyTextPrefab, energyText.gameObject, string.Format("+{0}e", energyGained));
              float delay = 0f;
              foreach (Vector2 point in match.tiles) {
                Vector2 actualPoint = toActualCoord(point);
                GameObject obj = Instantiate(energyGainFlySpritePrefab) as GameObject;
                obj.transform.parent = transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = new Vector3(actualPoint.x, actualPoint.y, obj.transform.localPosition.z);
                FlySprite fly = obj.GetComponent<FlySprite>();
                fly.target = energyText.gameObject;
                fly.delay += delay;
                delay += 0.2f;
              }
            } else if (match.type == MatchTile.MatchType.ChargedBattery) {
              // Always twice maxEnergy, so with a maximum of 10 the text shows +20 while the
              // setter clamps energy to 10.
              int energyGained = maxEnergy * 2;
              energy += energyGained;
              flyTextInMostRecentTile(match, energyGainFlyTextPrefab, energyText.gameObject, string.Format("+{0}e", energyGained));
              float delay = 0f;
              foreach (Vector2 point in match.tiles) {
                Vector2 actualPoint = toActualCoord(point);
                GameObject obj = Instantiate(energyGainFlySpritePrefab) as GameObject;
                obj.transform.parent = transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = new Vector3(actualPoint.x, actualPoint.y, obj.transform.localPosition.z);
                FlySprite fly = obj.GetComponent<FlySprite>();
                fly.target = energyText.gameObject;
                fly.delay += delay;
                delay += 0.2f;
              }
            } else if (match.type == MatchTile.MatchType.Computer) {
              int actionsGained = nodeMatchCycles + (match.tiles.Length - 3) * nodeMatchBonusCycles;
              _actions += actionsGained;
              flyTextInMostRecentTile(match, actionGainFlyTextPrefab, actionsText.gameObject, string.Format("+{0} Cyc", actionsGained));
              // Sprites skip the most recently moved tile, where the fly text starts.
              Vector2 lastPoint = mostRecentTile(match);
              float delay = 0f;
              foreach (Vector2 point in match.tiles) {
                if (point == lastPoint) {
                  continue;
                }
                Vector2 actualPoint = toActualCoord(point);
                GameObject obj = Instantiate(actionGainFlySpritePrefab) as GameObject;
                obj.transform.parent = transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = new Vector3(actualPoint.x, actualPoint.y, obj.transform.localPosition.z);
                FlySprite fly = obj.GetComponent<FlySprite>();
                fly.target = actionsText.gameObject;
                fly.delay += delay;
                delay += 0.2f;
              }
            } else if (match.type == MatchTile.MatchType.Treasure) {
              // A four-tile treasure run gives 10 + 1 * 5 = 15 money.
              int moneyGained = moneyMatchMoney + (match.tiles.Length - 3) * moneyMatchBonusMoney;
              money += moneyGained;
              flyTextInMostRecentTile(match, moneyGainFlyTextPrefab, moneyText.gameObject, string.Format("+${0}", moneyGained));
              float delay = 0f;
              foreach (Vector2 point in match.tiles) {
                Vector2 actualPoint = toActualCoord(point);
                GameObject obj = Instantiate(moneyGainFlySpritePrefab) as GameObject;
                obj.transform.parent = transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = new Vector3(actualPoint.x, actualPoint.y, obj.transform.localPosition.z);
                FlySprite fly = obj.GetComponent<FlySprite>();
                fly.target = moneyText.gameObject;
                fly.delay += delay;
                delay += 0.2f;
              }
            } else if (match.type == MatchTile.MatchType.Compass) {
              spawnInMostRecentTile(match, bigCompassTilePrefab);
            } else if (match.type == MatchTile.MatchType.BigCompass) {
              spawnInMostRecentTile(match, biggestCompassTilePrefab);
            } else if (match.type == MatchTile.MatchType.BiggestCompass) {
              // A four-tile run of the largest compass gives 4 + 1 * 1 = 5 cycles.
              int actionsGained = compassMatchActions + (match.tiles.Length - 3) * compassMatchBonusActions;
              _actions += actionsGained;
              flyTextInMostRecentTile(match, actionGainFlyTextPrefab, actionsText.gameObject, string.Format("+{0} Cyc", actionsGained));
              float delay = 0f;
              foreach (Vector2 point in match.tiles) {
                Vector2 actualPoint = toActualCoord(point);
                GameObject obj = Instantiate(actionGainFlySpritePrefab) as GameObject;
                obj.transform.parent = transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = new Vector3(actualPoint.x, actualPoint.y, obj.transform.localPosition.z);
                FlySprite fly = obj.GetComponent<FlySprite>();
                fly.target = actionsText.gameObject;
                fly.delay += delay;
                delay += 0.2f;
              }
            }
          }
          // The win OK button appears on any quiet turn where the player can move.
          if (playerCanMove && matches.Count == 0) {
            winOkayButton.SetActive(true);
          }
          // Ends the player's cycle once the board is quiet after a swap. With enemies present,
          // one cycle is spent and the enemies act from index 0. In a dungeon with enemies still
          // on deck, the next one is initialised and the player's cycles reset to its
          // playerActions. Otherwise the standalone countdown runs.
          if (_enemyTurnOnQuiet && _currentState == GameState.RUN_STATE && !_movingTiles && matches.Count == 0 && 
              _currentTurn == Turn.PlayerTurn) {
            _enemyTurnOnQuiet = false;
            if (Tutorial.instance != null) {
              Tutorial.instance.onFinishExplosion();
            }
            if (_enemies.Count > 0) {
              _actions--;
              if (Tutorial.instance != null) {
                Tutorial.instance.onCycleUsed();
              }
              actionsText.startPulse();
              bigActionsTextParent.doGlitchInAndOut();
              _currentEnemyIndex = 0;
              _currentEnemy = _enemies[_currentEnemyIndex++];
              _currentEnemy.beginTurn();
              _currentTurn = Turn.EnemyTurn;
            } else if (DungeonGridManager.dungInstance != null && _onDeckEnemies != null && _enemySequenceIndex < _onDeckEnemies.Length) {
              MatchPiece fey = _onDeckEnemies[_enemySequenceIndex++];
              fey.init();
              if (_enemySequenceIndex < _onDeckEnemies.Length) {
                (_onDeckEnemies[_enemySequenceIndex] as MatchEnemy).addStatusToNextWindow();
              }
              _actions = (fey as MatchEnemy).playerActions;
            } else {
              _nextEnemySpawnCounter--;
              if (_nextEnemySpawnCounter <= 0) {
                GameObject enemyPrefab = idleEnemyPrefab;
                // In standalone play, idle enemies spawn until more than one enemy has been
                // destroyed; after that a horizontal or vertical enemy is picked at random.
                if (_score > 1) {
                  enemyPrefab = GlobalFuncs.getRandom(new GameObject[]{horizontalEnemyPrefab, verticalEnemyPrefab});
                }
                GameObject enemy = Instantiate(enemyPrefab) as GameObject;
                enemy.transform.parent = transform;
                enemy.transform.localScale = Vector3.one;
                enemy.GetComponent<MatchEnemy>().init();
                _actions = enemy.GetComponent<MatchEnemy>().playerActions;
              }
            }
          } else if (_currentState == GameState.RUN_STATE && !_movingTiles && matches.Count == 0 && 
              _currentTurn == Turn.EnemyTurn) {
              (_currentEnemy as MatchEnemy).gridSettled();
          }
          // If the board quiets during an enemy turn, the acting enemy has just been told through
          // gridSettled. Every piece then takes its turn once, claiming its target cell, and moves
          // toward it; programs sync last.
          for (int i = 0; i < _matchPieces.Count; i++) {
            performPieceTurn(_matchPieces[i]);
          }
          foreach (MatchPiece piece in _matchPieces) {
            performTurnMovement(piece);
          }
          
          foreach (MatchProgram prog in _programs) {
            prog.performSync();
          }
        }
      }
      break;
    }
  }
  
  protected void LateUpdate() {
    if (Tutorial.instance != null && Tutorial.instance.lateUpdateDuringBattle) {
      Tutorial.instance.LateUpdate();
    }
  }
  
  /// <summary>
  /// A detected run: the shared type and the grid cells it covers, listed left to right or bottom
  /// to top.
  /// </summary>
  protected struct Match {
    public MatchTile.MatchType type;
    public Vector2[] tiles;
    
    public Match(MatchTile.MatchType type, Vector2[] tiles) {
      this.type = type;
      this.tiles = tiles;
    }
  }
  
  /// <summary>
  /// Every tile piece in the run's cells gets a sprite offset pointing at the most recently moved
  /// tile's centre, then dies. A tile at (1.5, 4.5) with a target at (7.5, 4.5) gets (6, 0).
  /// </summary>
  protected void activateMatchEffect(Match match) {
    Vector2 actualMatch = mostRecentTile(match);
    Vector2 actualMatchActual = toActualCoord(actualMatch);
    foreach (Vector2 pos in match.tiles) {
      foreach (MatchPiece piece in currentGridInhabitants(pos)) {
        if (piece.hasType(MatchPiece.NON_TILE_TYPE)) {
          continue;  
        }
        MatchTile tile = piece as MatchTile;
        if (tile != null) {
          Vector2 target = actualMatchActual - (Vector2)tile.transform.localPosition;
          tile.spriteTarget = target;
          tile.dieByMatch();
        }
      }
    }
  }
  
  /// <summary>
  /// Tests a square a quarter of a cell wide (1/8 cell on each side) around the cell centre in
  /// world space; the x scale is used for both axes.
  /// </summary>
  protected bool gridPosOverlapsErrorWindow(Vector2 gridPos) {
    Vector2 pos = toWorldCoord(gridPos);
    float spaceSize = CELL_SIZE * transform.localScale.x;
    Vector2 topLeft = new Vector2(pos.x - spaceSize/8f, pos.y - spaceSize/8f);
    Vector2 botRight = new Vector2(pos.x + spaceSize/8f, pos.y + spaceSize/8f);
    return Physics2D.OverlapArea(topLeft, botRight, LayerMask.GetMask("Error"));
  }
  
  protected bool mousePosOverlapsErrorWindow(Vector2 mousePos) {
    return Physics2D.OverlapPoint(mousePos, LayerMask.GetMask("Error"));
  }

  /// <summary>
  /// Picks the tile with the greatest lastMoveTime; because the comparison is &gt;=, a tie goes to
  /// the later cell in the run. Every cell of the run must hold a tile.
  /// </summary>
  protected Vector2 mostRecentTile(Match match) {
    MatchPiece lastMatchPiece = null;
    float lastTime = 0f;
    foreach (Vector2 point in match.tiles) {
      MatchPiece target = getTile(point);
      float nextTime = target.lastMoveTime;
      if (lastMatchPiece == null || nextTime >= lastTime) {
        lastTime = nextTime;
        lastMatchPiece = target;
      }
    }
    return lastMatchPiece.gridPos;
  }

  /// <summary>
  /// The new piece takes the next free depth slot in that cell, alongside the matched tile that is
  /// dying there.
  /// </summary>
  protected void spawnInMostRecentTile(Match match, GameObject spawnPrefab) {
    Vector2 point = mostRecentTile(match);
    Vector2 actualSpot = toActualCoord(point);
    GameObject tileObj = Instantiate(spawnPrefab) as GameObject;
    tileObj.transform.parent = transform;
    tileObj.transform.localScale = Vector3.one;
    MatchPiece tile = tileObj.GetComponent<MatchPiece>();
    tile.x = actualSpot.x;
    tile.y = actualSpot.y;
    tile.init();
    addToCurrentGrid(tile);
  }
  
  protected void flyTextInMostRecentTile(Match match, GameObject flyTextPrefab, GameObject target, string text) {
    Vector2 point = mostRecentTile(match);
    Vector2 actualSpot = toActualCoord(point);
    // The fly text is not parented to the grid, so its start point is converted to world space
    // first.
    Vector2 startPoint = (Vector2)transform.TransformPoint(actualSpot);
    GameObject flyTextObj = Instantiate(flyTextPrefab) as GameObject;
    FlyText flyText = flyTextObj.GetComponent<FlyText>();
    flyTextObj.transform.position = new Vector3(startPoint.x, startPoint.y, flyTextObj.transform.position.z);
    flyText.target = target;
    flyText.setText( text );
  }
  
  /// <summary>
  /// The turnPerformed flag stops a second run in the same turn. The piece claims the first free
  /// depth slot of its in-grid target; more than GRID_DEPTH claims on one cell throw.
  /// cantPlaceNextPoint is true when a slot was found.
  /// </summary>
  public void performPieceTurn(MatchPiece piece) {
    if (!piece.turnPerformed) {
      piece.turnPerformed = true;
      piece.performTurn();
      if (inGrid(piece.nextPoint)) {
        bool cantPlaceNextPoint = false;
        int x = (int) piece.nextPoint.x;
        int y = (int) piece.nextPoint.y;
        for (int i = 0; i < GRID_DEPTH; i++) {
          if (_claimedGrid[x,y,i] == null) {
            cantPlaceNextPoint = true;
            _claimedGrid[x,y,i] = piece;
            break;
          }
        }
        if (!cantPlaceNextPoint) {
          throw new UnityException("Claimed Grid Grid Depth Exceeded!");
        }
      }
    }
  }

  public void performTurnMovement(MatchPiece piece) {
    // Only pieces whose target differs from their current cell are sent moving, at their own
    // speed, toward the target's centre.
    if (piece.nextPoint != piece.gridPos) {
      float speed = piece.moveSpeed;
      Vector2 actualPoint = toActualCoord(piece.nextPoint);
      piece.moveToPoint(actualPoint, speed);
    }
  }
  
  /// <summary>
  /// Clears the index and refills it in _matchPieces order, storing each piece's depth slot and
  /// resetting gridPos and nextPoint to the cell under it. Pieces outside the grid, such as new
  /// tiles above the top row, get positions but are not indexed.
  /// </summary>
  public void constructCurrentGrid() {
    for (int x = 0; x < _gridWidth; x++) {
      for (int y = 0; y < _gridHeight; y++) {
        for (int i = 0; i < GRID_DEPTH; i++) {
          _currentGrid[x,y,i] = null;
        }
      }
    }
    foreach (MatchPiece piece in _matchPieces) {
      Vector2 pos = toGridCoord(piece.x, piece.y);
      piece.gridPos = pos;
      piece.nextPoint = pos;
      if (inGrid(pos)) {
        bool cantFit = false;
        int x = (int) pos.x;
        int y = (int) pos.y;
        for (int i = 0; i < GRID_DEPTH; i++) {
          if (_currentGrid[x,y,i] == null) {
            cantFit = true;
            piece.gridDepth = i;
            _currentGrid[x,y,i] = piece;
            break;
          }
        }
        if (!cantFit) {
          throw new UnityException("Current Grid Grid Depth Exceeded!");
        }
      }
    }
  }
  
  /// <summary>
  /// Same placement as constructCurrentGrid for a single piece; cantFit is true when a slot was
  /// found.
  /// </summary>
  public void addToCurrentGrid(MatchPiece piece) {
    Vector2 pos = toGridCoord(piece.x, piece.y);
    piece.gridPos = pos;
    piece.nextPoint = pos;
    if (inGrid(pos)) {
      bool cantFit = false;
      int x = (int) pos.x;
      int y = (int) pos.y;
      for (int i = 0; i < GRID_DEPTH; i++) {
        if (_currentGrid[x,y,i] == null) {
          cantFit = true;
          piece.gridDepth = i;
          _currentGrid[x,y,i] = piece;
          break;
        }
      }
      if (!cantFit) {
        throw new UnityException("Current Grid Grid Depth Exceeded!");
      }
    }
  }

  /// <summary>
  /// Looks only in the cell recorded in gridPos and clears the first slot holding this piece; if
  /// the piece is not there, nothing changes.
  /// </summary>
  public void removeFromCurrentGrid(MatchPiece piece) {
    int x = (int) piece.gridPos.x;
    int y = (int) piece.gridPos.y;
    for (int i = 0; i < GRID_DEPTH; i++) {
      if (_currentGrid[x,y,i] == piece) {
        _currentGrid[x,y,i] = null;
        break;
      }
    }
  }
  
  /// <summary>
  /// Indexes pieces by nextPoint instead of their current cell, with the same depth limit and
  /// exception.
  /// </summary>
  public void constructNextGrid() {
    for (int x = 0; x < _gridWidth; x++) {
      for (int y = 0; y < _gridHeight; y++) {
        for (int i = 0; i < GRID_DEPTH; i++) {
          _nextGrid[x,y,i] = null;
        }
      }
    }
    foreach (MatchPiece piece in _matchPieces) {
      Vector2 pos = piece.nextPoint;
      if (inGrid(pos)) {
        bool cantFit = false;
        int x = (int) pos.x;
        int y = (int) pos.y;
        for (int i = 0; i < GRID_DEPTH; i++) {
          if (_nextGrid[x,y,i] == null) {
            cantFit = true;
            _nextGrid[x,y,i] = piece;
            break;
          }
        }
        if (!cantFit) {
          throw new UnityException("Current Grid Grid Depth Exceeded!");
        }
      }
    }
  }
  
  public void constructClaimedGrid() {
    for (int x = 0; x < _gridWidth; x++) {
      for (int y = 0; y < _gridHeight; y++) {
        for (int i = 0; i < GRID_DEPTH; i++) {
          _claimedGrid[x,y,i] = null;
        }
      }
    }
  }
  
  /// <summary>
  /// Returns the first tile-type piece by depth slot, living or not; getLivingTile below also skips
  /// pieces that are not alive.
  /// </summary>
  public MatchTile getTile(Vector2 point) {
    foreach (MatchPiece piece in currentGridInhabitants(point)) {
      if (piece.hasType(MatchPiece.TILE_TYPE)) {
        return piece as MatchTile;
      }
    }
    return null;
  }

  public MatchTile getLivingTile(Vector2 point) {
    foreach (MatchPiece piece in currentGridInhabitants(point)) {
      if (piece.hasType(MatchPiece.TILE_TYPE) && piece.alive) {
        return piece as MatchTile;
      }
    }
    return null;
  }
  
  public MatchTile getTile(Vector2 point, MatchPiece[,,] grid) {
    foreach (MatchPiece piece in currentGridInhabitants(point, grid)) {
      if (piece.hasType(MatchPiece.TILE_TYPE)) {
        return piece as MatchTile;
      }
    }
    return null;
  }
  
  /// <summary>
  /// A lazy iterator: bounds are checked against the given grid's own dimensions, and empty slots
  /// are skipped.
  /// </summary>
  public IEnumerable<MatchPiece> currentGridInhabitants(Vector2 point, MatchPiece[,,] grid) {
    if (inGrid(point, grid)) {
      int x = (int)point.x;
      int y = (int)point.y;
      for (int i = 0; i < GRID_DEPTH; i++) {
        if (grid[x,y,i] != null) {
          yield return grid[x,y,i];
        }
      }
    } else {
      yield break;
    }
  }

  public IEnumerable<MatchPiece> currentGridInhabitants(Vector2 point) {
    if (inGrid(point)) {
      int x = (int)point.x;
      int y = (int)point.y;
      for (int i = 0; i < GRID_DEPTH; i++) {
        if (_currentGrid[x,y,i] != null) {
          yield return _currentGrid[x,y,i];
        }
      }
    } else {
      yield break;
    }
  }
  
  public IEnumerable<MatchPiece> claimedGridInhabitants(Vector2 point) {
    if (inGrid(point)) {
      int x = (int)point.x;
      int y = (int)point.y;
      for (int i = 0; i < GRID_DEPTH; i++) {
        if (_claimedGrid[x,y,i] != null) {
          yield return _claimedGrid[x,y,i];
        }
      }
    } else {
      yield break;
    }
  }
  
  /// <summary>
  /// Works on floats, so a fractional point such as (6.5, 0) passes for width 7 and is then
  /// truncated to cell 6 when indexing.
  /// </summary>
  public bool inGrid(Vector2 point) {
    return point.x >= 0 && point.x < _gridWidth && point.y >= 0 && point.y < _gridHeight;
  }
  
  public bool inGrid(Vector2 point, MatchPiece[,,] grid) {
    return point.x >= 0 && point.x < grid.GetLength(0) && point.y >= 0 && point.y < grid.GetLength(1);
  }
  
  /// <summary>
  /// Floors local coordinates into cells. x = 7.4 gives floor(2.47) = 2, and x = -0.1 gives -1,
  /// which is outside the grid.
  /// </summary>
  public Vector2 toGridCoord(float x, float y) {
    return new Vector2(Mathf.Floor(x/CELL_SIZE),
                       Mathf.Floor(y/CELL_SIZE));
  }
  
  /// <summary>
  /// Centre of a cell in local space; cell (2,1) gives (7.5, 4.5).
  /// </summary>
  public Vector2 toActualCoord(Vector2 point) {
    return new Vector2(point.x*CELL_SIZE + CELL_SIZE/2f,
                       point.y*CELL_SIZE + CELL_SIZE/2f);
  }
  
  public Vector2 toWorldCoord(Vector2 gridPos) {
    Vector2 actualPos = toActualCoord(gridPos);
    return (Vector2)transform.TransformPoint(actualPos);
  }

  /// <summary>
  /// Removal is deferred to the RUN/TEXT update, after its loops over _matchPieces.
  /// </summary>
  public void removeFromGame(MatchPiece item) {
    _piecesToRemove.Add(item);
  }
  
  public void sleep(float time) {
    StartCoroutine( doSleep(time) );
  }
  
  /// <summary>
  /// Stops game time for the given number of real seconds, then sets the time scale to 1 rather
  /// than to its earlier value. With overlapping sleeps, the first one to end restarts time.
  /// </summary>
  protected IEnumerator doSleep(float time) {
    Time.timeScale = 0;
    float startTime = Time.realtimeSinceStartup;
    while (Time.realtimeSinceStartup - startTime < time) {
      yield return 0;
    }
    Time.timeScale = 1;
  }
  
  public Vector2 mouseGridPos() {
    Vector3 mouseposition = InputCamera.main.ScreenToWorldPoint(InputMan.mousePosition);
    // Uses the inverse transform, so rotation is taken into account, unlike the manual
    // subtract-and-divide conversion in Update.
    Vector3 worldPoint = transform.InverseTransformPoint(mouseposition);
    return toGridCoord(worldPoint.x, worldPoint.y);
  }
  
  /// <summary>
  /// Same scan as in Update but over any grid, returning true at the first run of three or more.
  /// </summary>
  protected bool isMatchInGrid(MatchPiece[,,] grid) {
    int gridWidth = grid.GetLength(0);
    int gridHeight = grid.GetLength(1);
    for (int y = 0; y < gridHeight; y++) {
      for (int x = 0; x < gridWidth; x++) {
        MatchTile tile = getTile(new Vector2(x,y), grid);
        if (tile == null) {
          continue;
        }
        MatchTile.MatchType type = tile.matchType;
        int matchCount = x+1;
        for (; matchCount < gridWidth; matchCount++) {
          MatchTile nextTile = getTile(new Vector2(matchCount,y), grid);
          if (nextTile == null) {
            break;
          }
          if (nextTile.matchType != type) {
            break;
          }
        }
        if (matchCount - x >= 3) {
          return true;
        }
      }
    }
    for (int x = 0; x < gridWidth; x++) {
      for (int y = 0; y < gridHeight; y++) {
        MatchTile tile = getTile(new Vector2(x,y), grid);
        if (tile == null) {
          continue;
        }
        
        MatchTile.MatchType type = tile.matchType;
        int matchCount = y+1;
        for (; matchCount < gridHeight; matchCount++) {
          MatchTile nextTile = getTile(new Vector2(x,matchCount), grid);
          if (nextTile == null) {
            break;
          }
          if (nextTile.matchType != type) {
            break;
          }
        }
        if (matchCount - y >= 3) {
          return true;
        }
      }
    }
    return false;
  }
  
  /// <summary>
  /// Saves the current state for textWindowClosed to restore. Opening a second window before
  /// closing the first overwrites the saved state with TEXT_STATE, so closing then returns to
  /// TEXT_STATE.
  /// </summary>
  public void activateTextWindow(string filename, string title) {
    _lastState = _currentState;
    _currentState = GameState.TEXT_STATE;
    textWindow.activateFile(gameObject, filename, title);
  }
  
  public void textWindowClosed() {
    _currentState = _lastState;
  }
  
  protected GameState _lastState;
  
  public void activateChatWindow(string filename, string title) {
    _lastState = _currentState;
    _currentState = GameState.TEXT_STATE;
    chatWindow.activateFile(gameObject, filename, title);
  }
  
  /// <summary>
  /// Restores the saved state, then fires the close event once and clears it.
  /// </summary>
  public void chatWindowClosed() {
    _currentState = _lastState;
    if (_chatWindowCloseEvent != null) {
      _chatWindowCloseEvent();
      _chatWindowCloseEvent = null;
    }
  }
  
  public void flash(float time) {
    StartCoroutine( doFlash(time) );
  }

  /// <summary>
  /// Alpha rises linearly to 1 at the midpoint and falls back to 0. For 0.4 seconds, alpha is 0.5
  /// at 0.1 s and 1 at 0.2 s. Real time is used, so the flash still plays during sleep's frozen
  /// time scale.
  /// </summary>
  protected IEnumerator doFlash(float totalFlashTime) {
    float startTime = Time.realtimeSinceStartup;
    float t = Time.realtimeSinceStartup - startTime;
    while (t < totalFlashTime) {
      Color oldColor = whiteFlash.renderer.material.color;
      float alpha;
      if (t <= totalFlashTime/2) {
        alpha = 2f/totalFlashTime * t;
      } else {
        alpha = 1f - 2f/totalFlashTime * (t - totalFlashTime/2f);
      }
      whiteFlash.renderer.material.color = new Color(oldColor.r, oldColor.g, oldColor.b, alpha);
      yield return 0;
      t = Time.realtimeSinceStartup - startTime;
    }
    Color color = whiteFlash.renderer.material.color;
    whiteFlash.renderer.material.color = new Color(color.r, color.g, color.b, 0);
  }
  
  public void playLastMessage() {
    if (_currentState == GameState.RUN_STATE && playerCanMove) {
      playClickSound();
      if (Tutorial.instance != null) {
        Tutorial.instance.playLastMessage();
      }
    }
  }

  /// <summary>
  /// Each node links to the node it was reached from, so the path can be rebuilt backwards from the
  /// goal.
  /// </summary>
  protected class PathNode {
    public Vector2 point;
    public PathNode lastNode;
    
    public PathNode(Vector2 point, PathNode lastNode) {
      this.point = point;
      this.lastNode = lastNode;
    }
  }
  
  /// <summary>
  /// Breadth-first search from startPos over in-grid cells that allowedFunc accepts; the start cell
  /// itself is never tested. The result lists the cells from start to end inclusive, or is null if
  /// the end cannot be reached. With open cells, (0,0) to (0,2) returns (0,0), (0,1), (0,2), and a
  /// start equal to the end returns that single point.
  /// </summary>
  public Vector2[] pathToPoint(Vector2 startPos, Vector2 endPoint, CanEnterFunc allowedFunc) {
    HashSet<Vector2> visited = new HashSet<Vector2>();
    Queue<PathNode> queue = new Queue<PathNode>();
    PathNode startNode = new PathNode(startPos, null);
    queue.Enqueue(startNode);
    while (queue.Count > 0) {
      PathNode node = queue.Dequeue();
      Vector2 point = node.point;
      visited.Add(point);
      if (point == endPoint) {
        List<Vector2> path = new List<Vector2>();
        do {
          path.Add(node.point);
          node = node.lastNode;
        } while (node != null);
        path.Reverse();
        return path.ToArray();
      }
      foreach (MatchPiece.Dir dir in MatchPiece.allDirs) {
        Vector2 newPoint = MatchPiece.pointFromDir(point, dir);
        if (!inGrid(newPoint) || visited.Contains(newPoint)) {
          continue;
        }
        if (allowedFunc(newPoint)) {
          queue.Enqueue(new PathNode(newPoint, node));
        }
      }
    }
    return null;
  }
}
