using UnityEngine;
using System.Collections.Generic;
using Xunit;

/// <summary>
/// The match-3 battle and the items used in it. Each test builds the hub object, the
/// dungeon the battle comes from as far as the battle reads it, and loads the host's Hack3 scene
/// with the host's tile and enemy prefabs, then plays the board with the mouse. Boards are written top row first, a letter a tile (see tileTypes).
/// </summary>
public class BattleTests : GameTest
{
	/// <summary>
	/// The dungeon a battle is entered from, after its Start has built the zone: what the battle
	/// reads of it (zone, health, money, energy cap and a board left by an earlier battle) is set
	/// here, since the zone's own building belongs to the dungeon.
	/// </summary>
	class Dungeon : DungeonGridManager
	{
		public DungeonMission zone;
		public int startHealth, startMoney, startMaxEnergy;
		public MatchTile.MatchType[,] leftBoard;

		public override void Awake()
		{
			base.Awake();
			_mission = zone;
			_health = startHealth;
			_money = startMoney;
			_maxEnergy = startMaxEnergy;
			_battleGrid = leftBoard;
		}
	}

	/// <summary>
	/// R, N and G have no reward; T pays money, B energy, C cycles; I (ice) keeps enemies out; F is a
	/// bomb, Y a big one and X the biggest; K is a charged battery.
	/// </summary>
	static readonly Dictionary<char, MatchTile.MatchType> tileTypes = new Dictionary<char, MatchTile.MatchType>
	{
		{ 'R', MatchTile.MatchType.Research }, { 'N', MatchTile.MatchType.Neighbor }, { 'G', MatchTile.MatchType.Garbage },
		{ 'T', MatchTile.MatchType.Treasure }, { 'B', MatchTile.MatchType.Battery }, { 'C', MatchTile.MatchType.Computer },
		{ 'I', MatchTile.MatchType.Ice }, { 'F', MatchTile.MatchType.Frag }, { 'Y', MatchTile.MatchType.BigFrag },
		{ 'X', MatchTile.MatchType.BiggestFrag }, { 'K', MatchTile.MatchType.ChargedBattery },
	};

	/// <summary>
	/// Diagonal stripes of R, N and G (no line anywhere, and no swap of two neighbours in a row makes
	/// one) with three treasures: dragging (2,1) down onto (2,0) lines them up along the bottom.
	/// </summary>
	static readonly string[] stripes =
	{
		"GRNGRNG",
		"NGRNGRN",
		"RNGRNGR",
		"GRNGRNG",
		"NGTNGRN",
		"TTGRNGR",
	};

	/// <summary>
	/// Stripes with four set-ups, each lined up by dragging a tile one cell: biggest bombs X ((2,4)
	/// up), nodes C ((6,4) down), bombs F ((6,1) down) and four treasures T ((2,1) down).
	/// </summary>
	static readonly string[] rewards =
	{
		"XXNGRNG",
		"NGXNGRC",
		"RNGRCCR",
		"GRNGRNG",
		"NGTNGRF",
		"TTGTFFR",
	};

	/// <summary>
	/// A checkerboard of ice and bombs: the enemy can only hide under a bomb, and no bomb touches
	/// another.
	/// </summary>
	static readonly string[] minefield =
	{
		"IFIFIFI",
		"FIFIFIF",
		"IFIFIFI",
		"FIFIFIF",
		"IFIFIFI",
		"FIFIFIF",
	};

	GameObject[] _missionTiles;
	GameObject[] _startTiles;

	// What the run brings into the battle; a test changes these before enterBattle.
	int _health = 6, _money = 100, _maxEnergy = 8, _enemyCycles = 4, _nextEnemyCycles;
	bool _retreatUnlocked, _ambush;

	PersistentHubManager _hub;
	GameObject _dungeonRoot;
	Dungeon _dungeon;
	int _enemyTurns;

	public BattleTests()
	{
		PersistentHubManager.indexToSave = 0;
		PersistentHubManager.shouldSave = true;
		PersistentHubManager.loadButNotSave = false;
		_missionTiles = prefabs("RNG");
	}

	// ---- the jobs ----

	[Fact]
	public void aBattleStartsOnAFreshBoardWithNoLineAndTheEnemyIntroduced()
	{
		_missionTiles = prefabs("RNGTB");
		_startTiles = prefabs("K");
		enterBattle(null);

		Assert.Equal("BITBUG", _battle.enemyApproachWindow.nameText.committedText);
		Assert.Equal("Stays where it is.\n\nAttacks when your cycles run out.", _battle.enemyApproachWindow.behaviorText.committedText);
		closeApproachWindow();

		string board = string.Join("\n", rows());
		Assert.DoesNotContain(' ', board);
		Assert.Empty(lines());
		Assert.Equal(1, board.Split('K').Length - 1);
		Assert.Equal("An Enemy\nApproaches!", _battle.battleAlertText.committedText);
		Assert.Equal("HP:6/6", shown(_battle.healthText));
		Assert.Equal("e:8/8", shown(_battle.energyText));
		Assert.Equal("$100", shown(_battle.moneyText));
		Assert.Equal("cycles\n4/4", shown(_battle.actionsText));
		Assert.Equal("x1", _battle.enemyHealthText.committedText);
		Assert.Equal(MatchManager.GameState.RUN_STATE, _battle.currentState);
		Assert.True(_battle.isOurTurn);
		// The board is saved at once, so a resumed run rebuilds this same board.
		Assert.Equal(1, PlayerPrefs.GetInt("inMiddleOfDungeon"));
		Assert.Equal(42, PlayerPrefs.GetString("middleOfDungeonBattleGrid").Split(',').Length);
		// Without the retreat unlock the scene's retreat button takes itself away.
		Assert.Empty(EngineHost.findAll<RetreatButton>());
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void aSwapThatMakesALineClearsItPaysAndTheSettledMoveCostsACycle()
	{
		enterBattle(stripes);
		closeApproachWindow();
		MatchTile above = _battle.getTile(new Vector2(0, 1));

		drag(new Vector2(2, 1), new Vector2(2, 0), 1f);
		settle();

		Assert.Equal(110, _dungeon.money);
		Assert.Equal("$110", shown(_battle.moneyText));
		Assert.DoesNotContain("T", string.Join("", rows()));
		Assert.DoesNotContain(' ', string.Join("", rows()));
		Assert.Same(above, _battle.getTile(new Vector2(0, 0)));
		Assert.Equal(1, _enemyTurns);
		Assert.Equal(3, _battle.actions);
		Assert.Equal("cycles\n3/4", shown(_battle.actionsText));
		Assert.True(_battle.isOurTurn);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void destroyingTheLastEnemyWinsAndTheWinButtonReturnsToTheMap()
	{
		enterBattle(minefield);
		closeApproachWindow();
		Vector2 hideout = _battle.enemy.gridPos;
		Assert.Equal(MatchTile.MatchType.Frag, _battle.getTile(hideout).matchType);

		click(world(hideout));
		play(3f);

		Assert.Null(_battle.enemy);
		Assert.Equal(MatchManager.GameState.TEXT_STATE, _battle.currentState);
		Assert.Equal("Battle Finished", _battle.battleAlertText.committedText);
		Assert.Equal("Battle Finished", _dungeon.battleAlertText.committedText);
		Assert.Equal(0f, _battle.winWindow.transform.position.y, 3);
		Assert.True(_hub.haveSeenTutorial("battleComplete"));
		// The blast shakes up the board; the win window's button shows once it has settled.
		for (int i = 0; i < 60 && !_battle.winOkayButton.activeSelf; i++)
			play(0.5f);
		Assert.True(_battle.winOkayButton.activeSelf);

		_battle.SendMessage("winButtonPressed");
		play(1.5f);

		Assert.Equal("DungeonCrawl", Application.loadedLevelName);
		Assert.Equal(7, _dungeon.battleGrid.GetLength(0));
		Assert.Same(_dungeonRoot.transform, _hub.inventory.transform.parent);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void healthAtZeroLosesAndLeavingTakesThePlayerBackToTheDesktop()
	{
		TileReplaceInventoryItem disposable, permanent;
		loseBattle(out disposable, out permanent);

		Assert.Equal("Ambushed!", _battle.battleAlertText.committedText);
		Assert.Equal(0, _battle.health);
		Assert.Equal(MatchManager.GameState.LOSE_STATE, _battle.currentState);
		Assert.Equal(7f, _battle.loseWindow.transform.position.y, 3);
		Assert.Equal("HP:0/6", shown(_battle.healthText));

		tk2dTextMesh leaving = _battle.leavingNetworkText;
		_battle.SendMessage("dangButtonPressed");
		play(4f);

		Assert.Equal("Hub", Application.loadedLevelName);
		Assert.Equal("SO IT GOES", _hub.returnTitle);
		Assert.Equal("Oh Well...", _hub.returnText);
		Assert.True(_hub.returningFromNetwork);
		Assert.Equal("following packet crumbs...\nsaving backups...\ndeleting unauthorized items...\nwriting progress to disk...\n"
			+ "wasting time...\nreturning to desktop...\n", leaving.committedText);
		Assert.True(disposable == null);
		Assert.Equal(new InventoryItem[] { permanent }, new List<InventoryItem>(_hub.inventory.allItems()).ToArray());
		Assert.Equal(0, PlayerPrefs.GetInt("inMiddleOfDungeon"));
		Assert.True(DungeonGridManager.dungInstance == null);
		Assert.Same(_hub.transform, _hub.inventory.transform.parent);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void retreatIsChargedWithEnergyFirstAndThenRetreatsToTheMap()
	{
		_retreatUnlocked = true;
		_maxEnergy = 16;
		enterBattle(stripes);
		closeApproachWindow();
		RetreatButton retreat = EngineHost.findAll<RetreatButton>()[0];
		Assert.Equal("retreat:\n0/16", retreat.retreatButtonText.committedText);

		retreat.SendMessage("retreatButtonPressed");
		settle();

		Assert.Equal("retreat", retreat.retreatButtonText.committedText);
		Assert.Equal(0, _battle.energy);
		Assert.Equal(3, _battle.actions);
		Assert.Equal(1, _enemyTurns);
		Assert.Equal("Hack3", Application.loadedLevelName);

		retreat.SendMessage("retreatButtonPressed");
		play(1.5f);

		Assert.Equal("DungeonCrawl", Application.loadedLevelName);
		Assert.Equal("Retreating!", _dungeon.battleAlertText.committedText);
		Assert.Equal(MatchTile.MatchType.Treasure, _dungeon.battleGrid[0, 0]);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void anItemPlacedOnTheBoardDoesItsWorkAndUsesItsQuantityWhileCancellingLeavesIt()
	{
		enterBattle(stripes);
		closeApproachWindow();
		TileReplaceInventoryItem item = give<TileReplaceInventoryItem>("treasuremaker");
		give<TileReplaceInventoryItem>("treasuremaker");
		item.usesQuantity = true;
		item.tilePrefab = tile('T');
		play(0.1f);
		InventorySlot slot = item.ourSlot;
		Vector2 target = new Vector2(3, 3);

		_battle.SendMessage("itemButtonPressed");
		play(0.5f);
		click(item.transform.position);
		Assert.Equal(MatchManager.GameState.PLACE_ITEM_STATE, _battle.currentState);
		Assert.True(_battle.targetReticle.gameObject.activeSelf);
		_battle.SendMessage("itemCancelButtonPressed");
		play(0.5f);

		Assert.Equal(MatchManager.GameState.ITEM_STATE, _battle.currentState);
		Assert.False(_battle.targetReticle.gameObject.activeSelf);
		Assert.Equal("x2", slot.quantityText.committedText);
		Assert.Equal(MatchTile.MatchType.Research, _battle.getTile(target).matchType);

		click(item.transform.position);
		click(world(target));
		settle();

		Assert.Equal(MatchTile.MatchType.Treasure, _battle.getTile(target).matchType);
		Assert.Equal("x1", slot.quantityText.committedText);
		Assert.Equal(MatchManager.GameState.RUN_STATE, _battle.currentState);
		Assert.Equal(3, _battle.actions);

		_battle.SendMessage("itemButtonPressed");
		play(0.5f);
		click(item.transform.position);
		click(world(new Vector2(5, 5)));
		settle();

		Assert.Equal(MatchTile.MatchType.Treasure, _battle.getTile(new Vector2(5, 5)).matchType);
		Assert.Null(slot.item);
		Assert.False(slot.quantityText.gameObject.activeSelf);
		Assert.True(item == null);
		Assert.Empty(EngineHost.errors);
	}

	// ---- the rules these jobs rest on ----

	[Fact]
	public void whenTheCyclesRunOutTheEnemyHitsOnceAndTheCyclesComeBack()
	{
		_ambush = true;
		enterBattle(stripes);
		closeApproachWindow();

		drag(new Vector2(4, 4), new Vector2(5, 4), 1f);
		settle();

		Assert.Equal("Gotcha!", _battle.enemyDefeatedText.committedText);
		Assert.Equal(5, _battle.health);
		Assert.Equal("HP:5/6", shown(_battle.healthText));
		Assert.Equal("cycles\n4/4", shown(_battle.actionsText));
		Assert.False(_battle.enemyStatusWindow.activeSelf);
		Assert.Equal(MatchManager.GameState.RUN_STATE, _battle.currentState);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void retryingALostBattleReloadsTheZoneAndHandsTheHubItsStoragesBack()
	{
		TileReplaceInventoryItem disposable, permanent;
		loseBattle(out disposable, out permanent);

		_battle.SendMessage("retryButtonPressed");
		frames(2);

		Assert.Equal("DungeonCrawl", Application.loadedLevelName);
		Assert.True(DungeonGridManager.dungInstance == null);
		Assert.True(_hub.inventory != null && _hub.programInventory != null);
		Assert.Same(_hub.transform, _hub.inventory.transform.parent);
		Assert.Same(_hub.transform, _hub.programInventory.transform.parent);
		Assert.Equal(new InventoryItem[] { disposable, permanent }, new List<InventoryItem>(_hub.inventory.allItems()).ToArray());
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void aDragShortOfHalfACellOrOffTheBoardSwapsNothingWhileAFullSwapWithoutALineStands()
	{
		enterBattle(stripes);
		closeApproachWindow();
		string before = string.Join("\n", rows());

		drag(new Vector2(4, 4), new Vector2(5, 4), 0.4f);
		play(1f);
		drag(new Vector2(0, 3), new Vector2(-1, 3), 1f);
		play(1f);

		Assert.Equal(before, string.Join("\n", rows()));
		Assert.Equal(4, _battle.actions);
		Assert.Equal(0, _enemyTurns);

		drag(new Vector2(4, 4), new Vector2(5, 4), 1f);
		settle();

		Assert.Equal("NGRNRGN", rows()[1]);
		Assert.Equal(3, _battle.actions);
		Assert.Equal(1, _enemyTurns);

		// A tap on a plain tile finds nothing; holding one still shows what it is.
		click(world(new Vector2(3, 3)));
		Assert.Contains(EngineHost.findAll<FlyText>()[0].GetComponent<tk2dTextMesh>().committedText, new string[] { "Nothing", "Nada", "Empty", "Zilch" });
		EngineHost.setMouse(Camera.main.WorldToScreenPoint(world(new Vector2(0, 0))), true);
		frames(60);
		Assert.True(_battle.smallTooltip.activeSelf);
		Assert.Equal("Match 3 for +$10, +$5 for each extra.", _battle.smallTooltipText.committedText);
		EngineHost.setMouse(Camera.main.WorldToScreenPoint(world(new Vector2(0, 0))), false);
		play(1f);

		Assert.Equal(3, _battle.actions);
		Assert.Equal(1, _enemyTurns);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void onlyTheLastEnemyOfTheSequenceWinsTheNextComesOnWithItsOwnCycles()
	{
		_nextEnemyCycles = 3;
		enterBattle(stripes);
		closeApproachWindow();
		BloodBomb bomb = give<BloodBomb>("bloodbomb");
		bomb.tilePrefab = tile('F');
		play(0.1f);

		bombEnemy(bomb);
		for (int i = 0; i < 40 && !_battle.enemyApproachWindow.isUp; i++)
			play(0.5f);

		Assert.Equal("GRUB", _battle.enemyApproachWindow.nameText.committedText);
		Assert.Equal(1, _battle.enemySequenceIndex);
		Assert.Equal("An Enemy\nApproaches!", _battle.battleAlertText.committedText);
		closeApproachWindow();
		Assert.Equal("cycles\n3/3", shown(_battle.actionsText));

		bombEnemy(bomb);
		play(2f);

		Assert.Equal("Battle Finished", _battle.battleAlertText.committedText);
		Assert.Equal(4, _battle.health);
		Assert.Equal(4, _dungeon.health);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void aBiggestBombLineCostsTwoHPANodeLinePaysACycleABombLineMergesWhereTheMoveEndedAndFourTreasuresPayMore()
	{
		enterBattle(rewards);
		closeApproachWindow();

		drag(new Vector2(2, 4), new Vector2(2, 5), 1f);
		settle();

		Assert.Equal(4, _battle.health);
		Assert.Equal("HP:4/6", shown(_battle.healthText));
		Assert.Equal(3, _battle.actions);
		_enemyTurns = 0;

		drag(new Vector2(6, 4), new Vector2(6, 3), 1f);
		settle();

		Assert.Equal(3, _battle.actions);
		Assert.Equal(1, _enemyTurns);

		drag(new Vector2(6, 1), new Vector2(6, 0), 1f);
		settle();

		Assert.Equal(MatchTile.MatchType.BigFrag, _battle.getTile(new Vector2(6, 0)).matchType);
		Assert.Equal(2, _battle.actions);

		drag(new Vector2(2, 1), new Vector2(2, 0), 1f);
		settle();

		Assert.Equal(115, _dungeon.money);
		Assert.Equal("$115", shown(_battle.moneyText));
		Assert.Equal(1, _battle.actions);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void anItemThePlayerCannotPayForIsRefused()
	{
		_money = 50;
		_health = 1;
		enterBattle(stripes);
		closeApproachWindow();
		ApeBombInventoryItem apeBomb = give<ApeBombInventoryItem>("apebomb");
		apeBomb.tilePrefab = tile('F');
		BloodBomb bloodBomb = give<BloodBomb>("bloodbomb");
		bloodBomb.tilePrefab = tile('F');
		play(0.1f);
		Vector2 target = new Vector2(3, 3);

		_battle.SendMessage("itemButtonPressed");
		play(0.5f);
		click(apeBomb.transform.position);
		click(world(target));
		play(0.5f);

		Assert.Equal(50, _dungeon.money);
		Assert.Equal(MatchTile.MatchType.Research, _battle.getTile(target).matchType);
		Assert.Equal(MatchManager.GameState.PLACE_ITEM_STATE, _battle.currentState);

		_battle.SendMessage("itemCancelButtonPressed");
		play(0.5f);
		click(bloodBomb.transform.position);
		click(world(target));
		play(0.5f);

		Assert.Equal(1, _battle.health);
		Assert.Equal(MatchTile.MatchType.Research, _battle.getTile(target).matchType);
		Assert.Equal(MatchManager.GameState.PLACE_ITEM_STATE, _battle.currentState);
		Assert.True(apeBomb.inSlot && bloodBomb.inSlot);
		Assert.Equal(4, _battle.actions);
		Assert.Empty(EngineHost.errors);
	}

	// ---- entering the battle ----

	/// <summary>
	/// An ambush at 1 HP with two items in the inventory: the one cycle is spent on a swap, the
	/// enemy hits and the battle is lost.
	/// </summary>
	void loseBattle(out TileReplaceInventoryItem disposable, out TileReplaceInventoryItem permanent)
	{
		_health = 1;
		_ambush = true;
		enterBattle(stripes);
		closeApproachWindow();
		Assert.Equal("cycles\n1/4", shown(_battle.actionsText));
		disposable = give<TileReplaceInventoryItem>("treasuremaker");
		permanent = give<TileReplaceInventoryItem>("keepsake");
		permanent.isPermanent = true;

		drag(new Vector2(4, 4), new Vector2(5, 4), 1f);
		play(10f);
	}

	MatchManager _battle
	{
		get { return MatchManager.instance; }
	}

	/// <summary>
	/// The hub object as the Hub scene keeps it, the dungeon (a left board, or null for a fresh one)
	/// entering battle with its enemies, then the dungeon put away and Hack3 loaded, as the dungeon's
	/// switch to the battle scene does; runs until the enemy's approach window is up.
	/// </summary>
	void enterBattle(string[] board)
	{
		Scenes.globals();
		_hub = ((GameObject)Object.Instantiate(Scenes.hubPrefab())).GetComponent<PersistentHubManager>();
		Object.DontDestroyOnLoad(_hub.gameObject);
		_hub.hasUnlockedRetreat = _retreatUnlocked;

		DungeonMission zone = EngineHost.newPrefab("Zone").AddComponent<DungeonMission>();
		zone.tilePrefabs = _missionTiles;
		zone.startBattleTiles = _startTiles;

		_dungeonRoot = new GameObject("Dungeon");
		_dungeonRoot.SetActive(false);
		Object.DontDestroyOnLoad(_dungeonRoot);
		GameObject gridObj = child(_dungeonRoot, "Grid");
		gridObj.AddComponent<AudioSource>();
		_dungeon = gridObj.AddComponent<Dungeon>();
		Scenes.blanks(_dungeon);
		_dungeon.zone = zone;
		_dungeon.startHealth = _health;
		_dungeon.startMoney = _money;
		_dungeon.startMaxEnergy = _maxEnergy;
		_dungeon.leftBoard = board == null ? null : types(board);
		_dungeon.inventoryWindow = child(_dungeonRoot, "SceneInventory").AddComponent<Inventory>();
		_dungeon.inventoryWindow._slots = new InventorySlot[0];
		_dungeon.battleTransitionWindow = child(_dungeonRoot, "BattleTransition");
		_dungeon.battleWindowText = text(_dungeon.battleTransitionWindow, "Title");
		_dungeon.battleAlertText = text(_dungeon.battleTransitionWindow, "Alert");
		GameObject pieces = child(_dungeonRoot, "Pieces");
		pieces.SetActive(false);
		_dungeon.player = child(pieces, "Player").AddComponent<Player>();
		DungeonEnemy enemy = child(pieces, "Enemy").AddComponent<DungeonEnemy>();
		_dungeonRoot.SetActive(true);

		BattleSettings settings = new BattleSettings();
		settings.enemyPrefabs = _nextEnemyCycles == 0 ? new GameObject[] { Scenes.matchEnemyPrefab<MatchEnemy>(_enemyCycles) }
			: new GameObject[] { Scenes.matchEnemyPrefab<MatchEnemy>(_enemyCycles), Scenes.matchEnemyPrefab<MatchEnemy>(_nextEnemyCycles) };
		settings.firstEnemyName = "BITBUG";
		settings.enemySneakAttack = _ambush;
		_dungeon.enterBattle(enemy, settings);
		_dungeonRoot.SetActive(false);
		EngineHost.registerScene("Hack3", Scenes.battle);
		Application.LoadLevel("Hack3");
		play(1f);
	}

	/// <summary>
	/// Any release closes the approach window once it has slid in; the battle then runs.
	/// </summary>
	void closeApproachWindow()
	{
		Assert.True(_battle.enemyApproachWindow.isUp);
		play(0.6f);
		click(new Vector3(-20f, 15f, 0f));
		play(0.5f);
		_enemyTurns = 0;
	}

	// ---- the prefabs ----

	GameObject[] prefabs(string letters)
	{
		GameObject[] result = new GameObject[letters.Length];
		for (int i = 0; i < letters.Length; i++)
			result[i] = tile(letters[i]);
		return result;
	}

	static GameObject tile(char letter)
	{
		return Scenes.tilePrefab(tileTypes[letter]);
	}

	/// <summary>
	/// A copy of an item prefab (a picture with a collider), as a reward gives one: on its first
	/// frame it puts itself into the inventory the dungeon lends the battle.
	/// </summary>
	T give<T>(string itemID) where T : InventoryItem
	{
		GameObject prefab = EngineHost.newPrefab(itemID);
		prefab.AddComponent<SpriteRenderer>().sprite = new Sprite();
		prefab.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
		prefab.AddComponent<T>().itemID = itemID;
		return ((GameObject)Object.Instantiate(prefab)).GetComponent<T>();
	}

	// ---- playing ----

	/// <summary>
	/// Frames at 60 a second, counting the times the turn passes to the enemies.
	/// </summary>
	void play(float seconds)
	{
		bool ourTurn = _battle == null || _battle.isOurTurn;
		for (float t = 0f; t < seconds; t += 1f / 60f)
		{
			frames(1);
			if (_battle != null && ourTurn && !_battle.isOurTurn)
				_enemyTurns++;
			ourTurn = _battle == null || _battle.isOurTurn;
		}
	}

	/// <summary>
	/// Places the blood bomb (1 HP) on the enemy's hideout, and once the turn is back taps it.
	/// </summary>
	void bombEnemy(BloodBomb bomb)
	{
		Vector2 hideout = _battle.enemy.gridPos;
		_battle.SendMessage("itemButtonPressed");
		play(0.5f);
		click(bomb.transform.position);
		click(world(hideout));
		settle();
		click(world(hideout));
	}

	/// <summary>
	/// Plays on until the player may move again on a quiet board: no tile moving or dying, no line
	/// left and the enemies' turn over.
	/// </summary>
	void settle()
	{
		play(0.5f);
		for (int i = 0; i < 300 && !(_battle.playerCanMove && _battle.currentState == MatchManager.GameState.RUN_STATE
			&& lines().Count == 0 && EngineHost.findAll<MatchTile>().TrueForAll(tile => tile.alive && tile.isTurnReady())); i++)
			play(0.1f);
	}

	Vector3 world(Vector2 cell)
	{
		return _battle.toWorldCoord(cell);
	}

	/// <summary>
	/// Presses on the tile in cell from, drags the given share of the way to cell to, as the host's
	/// drag does, and lets go there.
	/// </summary>
	void drag(Vector2 from, Vector2 to, float share)
	{
		Host.drag(world(from), world(from + (to - from) * share));
	}

	// ---- reading the board ----

	/// <summary>
	/// The board as the player sees it, top row first, a letter a tile and a space for an empty cell.
	/// </summary>
	string[] rows()
	{
		string[] result = new string[_battle.gridHeight];
		for (int y = 0; y < _battle.gridHeight; y++)
		{
			char[] row = new char[_battle.gridWidth];
			for (int x = 0; x < _battle.gridWidth; x++)
			{
				MatchTile tile = _battle.getTile(new Vector2(x, y));
				row[x] = ' ';
				foreach (KeyValuePair<char, MatchTile.MatchType> type in tileTypes)
				{
					if (tile != null && tile.matchType == type.Value)
						row[x] = type.Key;
				}
			}
			result[_battle.gridHeight - 1 - y] = new string(row);
		}
		return result;
	}

	/// <summary>
	/// Every run of three or more like tiles in a row or a column, as "row 2: TTT" or "column 0: RRR".
	/// </summary>
	List<string> lines()
	{
		List<string> found = new List<string>();
		string[] board = rows();
		for (int y = 0; y < board.Length; y++)
			runs("row " + y, board[y], found);
		for (int x = 0; x < board[0].Length; x++)
		{
			string column = "";
			foreach (string row in board)
				column += row[x];
			runs("column " + x, column, found);
		}
		return found;
	}

	static void runs(string name, string cells, List<string> found)
	{
		for (int i = 0; i + 2 < cells.Length; i++)
		{
			if (cells[i] != ' ' && cells[i] == cells[i + 1] && cells[i] == cells[i + 2])
				found.Add(name + ": " + cells.Substring(i, 3));
		}
	}

	static MatchTile.MatchType[,] types(string[] board)
	{
		MatchTile.MatchType[,] grid = new MatchTile.MatchType[board[0].Length, board.Length];
		for (int y = 0; y < board.Length; y++)
		{
			for (int x = 0; x < board[0].Length; x++)
				grid[x, board.Length - 1 - y] = tileTypes[board[y][x]];
		}
		return grid;
	}

	static string shown(Component hudText)
	{
		return hudText.GetComponent<tk2dTextMesh>().committedText;
	}
}
