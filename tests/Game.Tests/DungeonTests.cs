/*
 * Drives the game's Hub and DungeonCrawl scenes through the host engine, frame by frame, and
 * checks the grid manager, the hub object and the saved PlayerPrefs. The constructor fixes the
 * hub's save slot and loads Hub. Each test registers its zones with Scenes, and enterNetwork hands
 * the hub a level set and loads DungeonCrawl. Clicks, program messages and fixed frame counts then
 * advance play. `_hub` is captured once the Hub scene is up, while `grid` is read through the
 * static on every use, so it always follows the current dungeon instance. The helpers wait fixed
 * frame counts, so an assertion only holds if those counts cover the animation it follows.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Xunit;

/// <summary>
/// The dungeon crawl and what runs in it: entering a network, zones, turns, digging and exits,
/// programs, the store, NPC chats, investments and fees, the run's snapshot, quitting mid-run,
/// tutorials and event files and the badge hall.
/// Each test plays the host's Hub and DungeonCrawl scenes, with zones of its own registered under
/// the names a level set gives.
/// </summary>
public class DungeonTests : GameTest
{
	/// <summary>
	/// Resource names the zones are registered under and that enterNetwork passes as the level set.
	/// A loaded zone's mission is named after its name with "(Clone)" appended, as the assertions
	/// on grid.mission.name show.
	/// </summary>
	const string ZONE_A = "Levels/Test/zone_a";
	const string ZONE_B = "Levels/Test/zone_b";

	/// <summary>
	/// Set by setUp once Hub has loaded. The resume test calls setUp again after a host reset,
	/// which replaces it.
	/// </summary>
	PersistentHubManager _hub;
	/// <summary>
	/// Plain prefabs built in setUp and handed to the pieces as their explosion, zap or ice prefabs
	/// and as their money or health fly-text prefab.
	/// </summary>
	GameObject _blank, _flyText;

	public DungeonTests()
	{
		// Slot 2: the snapshot records it as saveIndexOfMiddleOfDungeon, and the slot's own keys
		// carry the "2-" prefix, as in "2-inventory" and "2-tutorialsSeen".
		PersistentHubManager.indexToSave = 2;
		// These statics are set before setUp loads Hub, so they are already in place when the hub
		// object is made during that load.
		PersistentHubManager.shouldSave = true;
		PersistentHubManager.loadButNotSave = false;
		setUp();
	}

	/// <summary>
	/// The host's scenes, and the Hub scene loaded as the game opens it: HubLoader makes the hub
	/// object from the hub prefab (its Awake loads the slot, or resumes the run in the snapshot).
	/// </summary>
	void setUp()
	{
		// The prefabs are made before the scenes are registered and loaded, so the tests can hand
		// them to pieces once play starts.
		_blank = Scenes.blankPrefab();
		_flyText = Scenes.flyTextPrefab();
		Scenes.register();
		// HubLoader only creates the hub object while this load runs, so
		// PersistentHubManager.instance is read one frame later.
		Application.LoadLevel("Hub");
		frames(1);
		_hub = PersistentHubManager.instance;
	}

	DungeonGridManager grid
	{
		// Read afresh on each access, so that after a reload, a resume or a new run it names the
		// dungeon that is live now.
		get { return DungeonGridManager.dungInstance; }
	}

	// ---- the jobs ----

	[Fact]
	public void enteringANetworkHandsTheLevelSetToTheGridAndWritesTheRunSnapshot()
	{
		// Zone A starts the player at (0,2); the assertions on gridPos and on the snapshot's
		// PlayerX/PlayerY (0 and 2) follow from this.
		Scenes.zone(ZONE_A, new Vector2(0, 2));
		Scenes.zone(ZONE_B, new Vector2(0, 0));
		enterNetwork("TestNet", ZONE_A, ZONE_B);

		Assert.Equal("DungeonCrawl", Application.loadedLevelName);
		// The grid keeps the names in the order given, and levelNum 0 selects the first of them.
		Assert.Equal(new string[] { ZONE_A, ZONE_B }, grid.missionTemplateNames);
		Assert.Equal(0, GridManager.levelNum);
		Assert.Equal(ZONE_A + "(Clone)", grid.mission.name);
		Assert.Equal("TestNet", grid.battleWindowText.committedText);
		Assert.Equal("Invading\nNetwork...", grid.battleAlertText.committedText);
		Assert.Equal(GridManager.GameState.RUN_STATE, grid.currentState);
		// A fresh run starts at $100 and 6 of 6 HP, and the snapshot below records the same 100
		// and 6.
		Assert.Equal("$100", grid.moneyPulseText.GetComponent<tk2dTextMesh>().committedText);
		Assert.Equal("HP:6/6", grid.healthText.GetComponent<tk2dTextMesh>().committedText);
		Assert.Equal(new Vector2(0, 2), grid.player.gridPos);

		// The snapshot is written on entry: flag 1, slot 2, the level names joined with a comma,
		// the zone index, money, health, seed and the player's cell.
		Assert.Equal(1, PlayerPrefs.GetInt("inMiddleOfDungeon"));
		Assert.Equal(2, PlayerPrefs.GetInt("saveIndexOfMiddleOfDungeon"));
		Assert.Equal(ZONE_A + "," + ZONE_B, PlayerPrefs.GetString("middleOfDungeonLevelsName"));
		Assert.Equal(0, PlayerPrefs.GetInt("middleOfDungeonLevelIndex"));
		Assert.Equal(100, PlayerPrefs.GetInt("middleOfDungeonMoney"));
		Assert.Equal(6, PlayerPrefs.GetInt("middleOfDungeonHealth"));
		Assert.Equal(grid.currentLevelSeed, PlayerPrefs.GetInt("middleOfDungeonSeed"));
		Assert.Equal(0, PlayerPrefs.GetInt("middleOfDungeonPlayerX"));
		Assert.Equal(2, PlayerPrefs.GetInt("middleOfDungeonPlayerY"));
		// Each test ends by checking that the host logged no errors along the way.
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void theDesktopsNetworkIsPlayedFromItsIconThroughTheStoreAndABattleBackToTheDesktop()
	{
		// The point of the desktop network icon; the test later checks that this network,
		// "Localnet", is completed. The 150 frames cover the move into DungeonCrawl.
		click(new Vector3(22f, 2f, 0f));
		frames(150);
		Assert.Equal("DungeonCrawl", Application.loadedLevelName);

		// Up the left column to the buried store; of its two offers the heal is refused at full HP.
		clickCell(new Vector2(0, 1));
		frames(40);
		clickCell(new Vector2(0, 2));
		frames(40);
		// The login dig on the store's cell opens the store, which puts the grid in STORE_STATE.
		dig(90);
		Assert.Equal(GridManager.GameState.STORE_STATE, grid.currentState);
		click(new Vector3(-4f, 5f, 0f));
		click(new Vector3(4f, 5f, 0f));
		click(new Vector3(0f, -1f, 0f));
		// After the clicks on both offers, the bomb is the only item held.
		Assert.Equal(new string[] { "bloodbomb" }, heldItems());

		// Onto the enemy: the battle, where the bomb goes on the bug's cell and is tapped.
		clickCell(new Vector2(1, 2));
		frames(40);
		clickCell(new Vector2(2, 2));
		frames(200);
		// Stepping onto the enemy loads the Hack3 battle scene, whose MatchManager is read right
		// after.
		Assert.Equal("Hack3", Application.loadedLevelName);
		MatchManager battle = MatchManager.instance;
		click(new Vector3(-20f, 15f, 0f));
		frames(60);
		// The item button opens the battle's items. The first inventory item, the bomb, is picked
		// and placed on cell (2,3), and a second tap on that cell sets it off.
		click(battle.itemOpenButton.transform.position);
		frames(40);
		click(new List<InventoryItem>(_hub.inventory.allItems())[0].transform.position);
		click(battle.toWorldCoord(new Vector2(2, 3)));
		frames(120);
		click(battle.toWorldCoord(new Vector2(2, 3)));
		frames(120);
		Assert.Equal("Battle Finished", battle.battleAlertText.committedText);
		// The win window's button shows once the shaken board has settled.
		for (int i = 0; i < 1800 && !battle.winOkayButton.activeSelf; i++)
			frames(1);
		click(battle.winOkayButton.transform.position);
		frames(150);
		Assert.Equal("DungeonCrawl", Application.loadedLevelName);

		// The exit in the top row, then the second zone's in its corner.
		clickCell(new Vector2(1, 2));
		frames(40);
		dig(200);
		// Digging the exit in the top row moves the run to the network's second zone.
		Assert.Equal(Scenes.LOCALNET_ZONE_2 + "(Clone)", grid.mission.name);
		clickCell(new Vector2(1, 1));
		frames(40);
		clickCell(new Vector2(2, 2));
		frames(40);
		dig(270);
		// Digging the second zone's exit ends the network: the test is back in Hub with the
		// victory title, and the network is marked completed.
		Assert.Equal("Hub", Application.loadedLevelName);
		Assert.Equal("VICTORY!", HubManager.instance.transitionLoadingText.committedText);
		Assert.True(_hub.isDungeonCompleted("Localnet"));
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void aNetworkOfZonePrefabsIsNotSnapshottedAndPlaysOnIntoItsSecondZone()
	{
		// The zones go to the icon below as GameObjects instead of names. Zone A also gets an exit
		// at (1,0).
		DungeonMission first = Scenes.zone(ZONE_A, new Vector2(0, 0));
		Scenes.place<DungeonExit>(first, new Vector2(1, 0), 0f);
		DungeonMission second = Scenes.zone(ZONE_B, new Vector2(0, 0));
		// The icon is a child of the hub scene's HubManager. Its 3x3 sprite gives the click below
		// something to hit, and the SelranexButton sends buttonPressed to the icon itself, where
		// DungeonAccessButton receives it.
		GameObject icon = child(HubManager.instance.gameObject, "PrefabNet");
		icon.transform.position = new Vector3(0f, -14f, 0f);
		icon.AddComponent<SpriteRenderer>().sprite = new Sprite(3f, 3f);
		SelranexButton button = icon.AddComponent<SelranexButton>();
		button.targetObject = icon;
		button.messageName = "buttonPressed";
		DungeonAccessButton access = icon.AddComponent<DungeonAccessButton>();
		access.dungeonName = "PrefabNet";
		access.dungeonLevels = new GameObject[] { first.gameObject, second.gameObject };
		// One frame so the added components start before the icon is clicked.
		frames(1);

		click(icon.transform.position);
		frames(150);
		Assert.Equal("DungeonCrawl", Application.loadedLevelName);
		// Entered from GameObjects, so the hub holds no level name set. The snapshot flag checked
		// below stays 0.
		Assert.Null(_hub.levelNameSet);
		clickCell(new Vector2(1, 0));
		frames(40);
		dig(200);

		// levelNum 1 and the second prefab's clone show that the exit led on into zone B, not back
		// to the hub.
		Assert.Equal(1, GridManager.levelNum);
		Assert.Equal(ZONE_B + "(Clone)", grid.mission.name);
		Assert.Equal(GridManager.GameState.RUN_STATE, grid.currentState);
		Assert.Equal(0, PlayerPrefs.GetInt("inMiddleOfDungeon"));
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void aCrawlWalksDigsTheExitIntoTheNextZoneAndTheLastExitCompletesTheNetwork()
	{
		DungeonMission first = Scenes.zone(ZONE_A, new Vector2(0, 0));
		Scenes.place<DungeonExit>(first, new Vector2(1, 1), 0f);
		// An enemy at (2,2), so that the move below has an enemy turn to record.
		Scenes.place<DungeonEnemy>(first, new Vector2(2, 2), 1f).explosionPrefab = _blank;
		Scenes.place<DungeonExit>(Scenes.zone(ZONE_B, new Vector2(0, 0)), new Vector2(1, 0), 0f);
		own("pentagram");
		own("apebadge");
		enterNetwork("TestNet", ZONE_A, ZONE_B);

		// One move: the player's turn ends when it lands, the enemy takes its turn, then the player.
		clickCell(new Vector2(1, 1));
		// A turn is appended only when it differs from the last one recorded. Over 40 frames this
		// yields the sequence of distinct turns, and the assertion expects it to be player, enemy,
		// player.
		List<GridManager.Turn> turns = new List<GridManager.Turn>();
		for (int i = 0; i < 40; i++)
		{
			frames(1);
			if (turns.Count == 0 || turns[turns.Count - 1] != grid.currentTurn)
				turns.Add(grid.currentTurn);
		}
		Assert.Equal(new GridManager.Turn[] { GridManager.Turn.PlayerTurn, GridManager.Turn.EnemyTurn, GridManager.Turn.PlayerTurn }, turns);
		Assert.Equal(new Vector2(1, 1), grid.player.gridPos);
		// The starting $100 less $5 once the move has landed.
		Assert.Equal(95, grid.money);

		// The exit dig costs $10, from 95 to 85, and loads zone B with the player at its start,
		// (0,0). The snapshot is rewritten with index 1 and $85.
		dig(120);
		Assert.Equal(85, grid.money);
		Assert.Equal(1, GridManager.levelNum);
		Assert.Equal("Loading Next Zone...", grid.battleWindowText.committedText);
		Assert.Equal("Next Zone", grid.battleAlertText.committedText);
		Assert.Equal(ZONE_B + "(Clone)", grid.mission.name);
		Assert.Equal(new Vector2(0, 0), grid.player.gridPos);
		Assert.Equal(1, PlayerPrefs.GetInt("middleOfDungeonLevelIndex"));
		Assert.Equal(85, PlayerPrefs.GetInt("middleOfDungeonMoney"));

		frames(30);
		clickCell(new Vector2(1, 0));
		frames(30);
		// Captured before the last dig, while the crawl's grid is still at hand, because the dig
		// ends in the Hub scene.
		tk2dTextMesh leavingText = grid.leavingNetworkText;
		dig(320);
		Assert.Equal("Hub", Application.loadedLevelName);
		Assert.True(_hub.isDungeonCompleted("TestNet"));
		Assert.True(_hub.returningFromNetwork);
		Assert.Equal("VICTORY!", _hub.returnTitle);
		Assert.Equal("Leaving\nNetwork...", _hub.returnText);
		Assert.Equal("following packet crumbs...\nsaving backups...\ndeleting unauthorized items...\nwriting progress to disk...\nwasting time...\nreturning to desktop...\n", leavingText.committedText);
		Assert.Equal(0, PlayerPrefs.GetInt("inMiddleOfDungeon"));
		// The inventory is parented back under the hub object on the way out of the dungeon.
		Assert.Equal(_hub.transform, _hub.inventory.transform.parent);
		// The pentagram owned before entry is no longer held, while the apebadge is.
		Assert.Equal(new string[] { "apebadge" }, heldItems());
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void theSavedSeedRebuildsTheSameZoneWhenTheRunResumes()
	{
		// Generated from the seed, so the layout and the seed captured just below describe what a
		// resume has to rebuild.
		randomZone();
		enterNetwork("TestNet", ZONE_A);
		string layout = layoutOf();
		int seed = grid.currentLevelSeed;
		// Money and health as the run has left them, in the snapshot as loadNextLevel writes it.
		grid.money = 55;
		grid.health = 3;
		// Writes the snapshot with $55 and 3 HP, values a run could leave, in place of the entry
		// values.
		_hub.saveMiddleOfDungeon();

		// The game is closed mid-run and launched again: the hub finds the snapshot and resumes.
		EngineHost.reset();
		EngineHost.resourcesRoot = _resources;
		EngineHost.playerPrefsFile = Path.Combine(_root, "prefs.txt");
		setUp();
		// The zone is registered again after the reset. Without an enterNetwork call, the hub's
		// own resume must bring up DungeonCrawl within the 45 frames.
		randomZone();
		frames(45);
		Assert.Equal("DungeonCrawl", Application.loadedLevelName);
		Assert.Equal(seed, grid.currentLevelSeed);
		Assert.Equal(layout, layoutOf());
		Assert.Equal("$55", grid.moneyPulseText.GetComponent<tk2dTextMesh>().committedText);
		Assert.Equal("HP:3/6", grid.healthText.GetComponent<tk2dTextMesh>().committedText);
		Assert.Equal(55, grid.money);
		Assert.Equal(3, grid.health);
		Assert.Empty(EngineHost.errors);

		// A new run of the network seeds afresh.
		grid.maybeQuitPressed();
		grid.confirmWindow.SendMessage("yesButtonPressed");
		frames(240);
		Assert.Equal("Hub", Application.loadedLevelName);
		enterNetwork("TestNet", ZONE_A);
		Assert.NotEqual(layout, layoutOf());
	}

	[Fact]
	public void theQuitConfirmOpensOnlyOnTheReadyTurnNoGivesTheTurnBackAndYesSavesAndLoadsLogin()
	{
		DungeonMission first = Scenes.zone(ZONE_A, new Vector2(0, 0));
		Scenes.place<DungeonExit>(first, new Vector2(1, 1), 0f);
		Scenes.place<DungeonEnemy>(first, new Vector2(2, 2), 1f);
		Scenes.zone(ZONE_B, new Vector2(0, 0));
		own("pentagram");
		enterNetwork("TestNet", ZONE_A, ZONE_B);

		// The quit button: refused while the move lands and on the enemies' turn, then it opens.
		clickCell(new Vector2(1, 1));
		Assert.False(quitOpens());
		frames(15);
		Assert.Equal(GridManager.Turn.EnemyTurn, grid.currentTurn);
		Assert.False(quitOpens());
		frames(1);
		Assert.True(quitOpens());
		Assert.Equal(new Vector2(1, 1), grid.player.gridPos);
		// With the window open the grid sits in TEXT_STATE and the hub's gameLocked is set.
		Assert.Equal(GridManager.GameState.TEXT_STATE, grid.currentState);
		Assert.True(_hub.gameLocked);

		// "no" shuts the window; the grid's state and the game come back at the end of the frame.
		_hub.SendMessage("quitNoPressed");
		Assert.False(_hub.quitConfirmWindow.activeSelf);
		Assert.Equal(GridManager.GameState.TEXT_STATE, grid.currentState);
		frames(1);
		Assert.Equal(GridManager.GameState.RUN_STATE, grid.currentState);
		Assert.False(_hub.gameLocked);

		// Refused while the next zone loads, behind its window and in the glitch; open once it is up.
		dig(45);
		Assert.Equal(GridManager.GameState.TRANSITION_STATE, grid.currentState);
		Assert.False(quitOpens());
		frames(50);
		Assert.True(GlobalAudio.instance.glitchAudioPlaying());
		Assert.False(quitOpens());
		frames(40);
		Assert.Equal(ZONE_B + "(Clone)", grid.mission.name);
		Assert.True(quitOpens());

		// "yes" saves the slot, shuts the screen down and loads Login, where the hub and the dungeon end.
		_hub.SendMessage("quitYesPressed");
		// The slot is saved at once on yes: slot 2's inventory key holds the one owned item.
		Assert.Equal("pentagram", PlayerPrefs.GetString("2-inventory"));
		frames(120);
		Assert.Equal("Login", Application.loadedLevelName);
		// After Login loads, no hub or dungeon object remains.
		Assert.Empty(EngineHost.findAll<PersistentHubManager>());
		Assert.Empty(EngineHost.findAll<DungeonGridManager>());
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void aTreasurePaysAMineCostsHealthAndHealthAtZeroLoses()
	{
		DungeonMission first = Scenes.zone(ZONE_A, new Vector2(0, 0));
		// A treasure on the starting cell and mines at (1,0) and (2,0), in the order the test
		// walks them.
		DungeonTreasure treasure = Scenes.place<DungeonTreasure>(first, new Vector2(0, 0), 0f);
		treasure.zapPrefab = _blank;
		treasure.moneyGainFlyTextPrefab = _flyText;
		Scenes.place<Mine>(first, new Vector2(1, 0), 0f).zapPrefab = _blank;
		Scenes.place<Mine>(first, new Vector2(2, 0), 0f).zapPrefab = _blank;
		enterNetwork("TestNet", ZONE_A);

		dig(60);
		// $100, less $10 for the dig, plus the treasure's $50, makes $140. The fly text shows
		// "+$50" right away, and the money text reads $140 after 60 frames.
		Assert.Equal(100 - 10 + 50, grid.money);
		Assert.Equal("+$50", EngineHost.findAll<FlyText>()[0].GetComponent<tk2dTextMesh>().committedText);
		frames(60);
		Assert.Equal("$140", grid.moneyText.committedText);

		clickCell(new Vector2(1, 0));
		frames(30);
		dig(60);
		// A mine costs 1 HP here, 6 to 5, and play carries on in RUN_STATE.
		Assert.Equal(5, grid.health);
		Assert.Equal("HP:5/6", grid.healthText.GetComponent<tk2dTextMesh>().committedText);
		Assert.Equal(GridManager.GameState.RUN_STATE, grid.currentState);

		// Health as a battle can leave it, then the last mine.
		grid.health = 1;
		clickCell(new Vector2(2, 0));
		frames(30);
		dig(60);
		// At 1 HP the next mine takes health to 0, which puts the grid in LOSE_STATE. After 600
		// frames the lose window sits at y = 7.
		Assert.Equal(0, grid.health);
		Assert.Equal(GridManager.GameState.LOSE_STATE, grid.currentState);
		frames(600);
		Assert.Equal(7f, grid.loseWindow.transform.position.y);
		Assert.Empty(EngineHost.errors);

		// Retry starts the network again at its first zone, with the hub's storages kept.
		grid.SendMessage("retryButtonPressed");
		frames(45);
		Assert.Equal(6, grid.health);
		Assert.Equal(100, grid.money);
		Assert.Equal(GridManager.GameState.RUN_STATE, grid.currentState);
		Assert.True(_hub.inventory != null && _hub.programInventory != null);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void programsChargeTheirPriceAndDoTheirWorkAndATooDearOneDoesNothing()
	{
		Scenes.place<DungeonEnemy>(Scenes.zone(ZONE_A, new Vector2(0, 0)), new Vector2(2, 2), 1f);
		StepProgram step = give<StepProgram>();
		step.cost = 20;
		// The program's button and its cancel button are the same child object.
		step.warpButton = step.warpCancelButton = child(step.gameObject, "Buttons");
		step.smallExplosionPrefab = _blank;
		IceProgram ice = give<IceProgram>();
		ice.cost = 30;
		ice.iceButton = ice.iceCancelButton = child(ice.gameObject, "Buttons");
		ice.iceAnimPrefab = ice.enemyIcePrefab = EngineHost.newPrefab("Ice");
		ice.iceAnimPrefab.AddComponent<Animator>();
		WarpProgram warp = give<WarpProgram>();
		warp.cost = 30;
		warp.warpButton = warp.warpCancelButton = child(warp.gameObject, "Buttons");
		warp.smallExplosionPrefab = _blank;
		enterNetwork("TestNet", ZONE_A);
		DungeonEnemy enemy = EngineHost.findAll<DungeonEnemy>()[0];

		// A dig on an empty cell costs $10 (100 to 90), marks the node siphoned and shows one of
		// the dig program's nothing phrases.
		dig(30);
		Assert.Equal(90, grid.money);
		Assert.True(grid.currentNode(new Vector2(0, 0)).siphoned);
		Assert.Contains(EngineHost.findAll<FlyText>()[0].GetComponent<tk2dTextMesh>().committedText, grid.digProgram.nothingPhrases);

		// Pressing a program selects it and locks the player until its target cell is clicked. The
		// step to (1,1) costs its $20, leaving 70, and unlocks the player.
		press(step);
		Assert.True(step.selected);
		Assert.True(grid.player.locked);
		clickCell(new Vector2(1, 1));
		frames(40);
		Assert.Equal(new Vector2(1, 1), grid.player.gridPos);
		Assert.Equal(70, grid.money);
		Assert.False(grid.player.locked);

		// Ice costs $30 (70 to 40). The frozen enemy shows stunned, a stun counter of 2 and alpha
		// 0.5.
		press(ice);
		clickCell(new Vector2(2, 2));
		frames(5);
		Assert.True(enemy.stunned);
		Assert.Equal(2, enemy.stunCounter);
		Assert.Equal(0.5f, enemy.alpha);
		Assert.Equal(40, grid.money);

		// The warp to (2,0) costs $30 (40 to 10).
		press(warp);
		clickCell(new Vector2(2, 0));
		frames(40);
		Assert.Equal(new Vector2(2, 0), grid.player.gridPos);
		Assert.Equal(10, grid.money);

		// With $10 against a $30 price, a press of warp does not select it, lock the player or
		// charge anything.
		press(warp);
		Assert.False(warp.selected);
		Assert.False(grid.player.locked);
		Assert.Equal(10, grid.money);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void theStoreSellsForMoneyIntoTheInventoryAndRefusesWithItsLines()
	{
		DungeonStore store = Scenes.place<DungeonStore>(Scenes.zone(ZONE_A, new Vector2(0, 0)), new Vector2(0, 0), 0f);
		StoreWindow window = part<StoreWindow>(store.gameObject, "StoreWindow");
		store.storeWindow = window;
		window.storeObj = store;
		window.shopKeeperText = text(window.gameObject, "Shopkeeper");
		// Four offer spots for the four offer prefabs below.
		window.storeItemLocations = new Vector3[] { new Vector3(-6f, 0f, 0f), new Vector3(-2f, 0f, 0f), new Vector3(2f, 0f, 0f), new Vector3(6f, 0f, 0f) };
		GameObject heal = EngineHost.newPrefab("Heal");
		HealStoreItem healOffer = heal.AddComponent<HealStoreItem>();
		healOffer.costText = text(heal, "Cost");
		healOffer.healthGainFlyTextPrefab = _flyText;
		window.storeItemPrefabs = new GameObject[] { storeItem("pentagram", 20), storeItem("eggbadge", 80), storeItem("apebomb", 30), heal };
		// Three of the inventory's four slots taken: the pentagram fills the last.
		own("apebadge");
		own("ratbadge");
		own("squidbadge");
		enterNetwork("TestNet", ZONE_A);

		// Opening the store takes the dig's $10 (100 to 90), and its window sits at y = 5.
		dig(60);
		Assert.Equal(GridManager.GameState.STORE_STATE, grid.currentState);
		Assert.Equal(5f, EngineHost.findAll<StoreWindow>()[0].transform.position.y);
		Assert.Equal(90, grid.money);

		// The $20 pentagram leaves $70 and takes the fourth inventory slot.
		buy("pentagram");
		Assert.Equal(70, grid.money);
		Assert.Equal(new string[] { "apebadge", "ratbadge", "squidbadge", "pentagram" }, heldItems());
		// Each refusal has its own line: the $80 badge is more than the $70 held; the $30 bomb is
		// affordable, but all four slots are full; the heal is offered at full health. None of
		// them changes the money or the items.
		buy("eggbadge");
		Assert.Equal("Not enough cash, mac!", EngineHost.findAll<StoreWindow>()[0].shopKeeperText.committedText);
		buy("apebomb");
		Assert.Equal("Ya got no room, bud!", EngineHost.findAll<StoreWindow>()[0].shopKeeperText.committedText);
		buy("instantheal");
		Assert.Equal("You're all full, friend!", EngineHost.findAll<StoreWindow>()[0].shopKeeperText.committedText);
		Assert.Equal(70, grid.money);
		Assert.Equal(new string[] { "apebadge", "ratbadge", "squidbadge", "pentagram" }, heldItems());
		// After 200 frames the shopkeeper goes back to the idle line.
		frames(200);
		Assert.Equal("Buy somethin' will ya!", EngineHost.findAll<StoreWindow>()[0].shopKeeperText.committedText);

		EngineHost.findAll<StoreWindow>()[0].SendMessage("storeClosedButtonPressed");
		Assert.Equal(GridManager.GameState.RUN_STATE, grid.currentState);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void talkingToAnNpcOpensItsChatAndAdvancesPostByPost()
	{
		// The NPC sits beside the start cell, so the move to (1,0) puts it next to the player.
		BasicNPC npc = Scenes.place<BasicNPC>(Scenes.zone(ZONE_A, new Vector2(0, 0)), new Vector2(1, 0), 1f);
		npc.npcName = "Bob";
		npc.npcChatFilename = "npc/bob";
		writeResource("npc/bob.xml", "<chat><post name=\"Bob\" posts=\"12\" since=\"2001\">Hello there.</post>"
			+ "<post name=\"Al\">Hi Bob.</post><post name=\"Bob\">Bye now.</post></chat>");
		enterNetwork("TestNet", ZONE_A);
		// The dig program's label reads "login" on an empty cell and "talk" next to an NPC.
		Assert.Equal("login", grid.digProgram.programText.committedText);
		clickCell(new Vector2(1, 0));
		frames(40);
		Assert.Equal("talk", grid.digProgram.programText.committedText);

		dig(30);
		// The chat title is the NPC's name in capitals with ".CHAT", and the first post's posts
		// and since attributes fill chatbox1.
		DungeonChatWindow chat = grid.dungChatWindow;
		Assert.Equal(GridManager.GameState.TEXT_STATE, grid.currentState);
		Assert.Equal("BOB.CHAT", chat.titleText.committedText);
		Assert.Equal(new string[] { "Bob", "12", "2001" }, new string[] { chat.chatbox1.userNameText.committedText, chat.chatbox1.postsText.committedText, chat.chatbox1.sinceText.committedText });
		// $95 here, with nothing spent on the talk itself.
		Assert.Equal(95, grid.money);
		clickAside();
		Assert.Equal("Al", chat.chatbox2.userNameText.committedText);
		Assert.Equal("12", chat.chatbox2.postsText.committedText);
		// The close button is enabled only on the last post. A click after that post closes the
		// chat and returns the grid to RUN_STATE.
		Assert.False(chat.closeButton.enabled);
		clickAside();
		Assert.Equal("Bob", chat.chatbox1.userNameText.committedText);
		Assert.Equal("Bye now.", chat.chatbox1.bodyText.GetComponent<tk2dTextMesh>().committedText);
		Assert.True(chat.closeButton.enabled);
		clickAside();
		Assert.False(chat.isUp);
		Assert.Equal(GridManager.GameState.RUN_STATE, grid.currentState);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void aMoneyDemandingNpcTakesTheMoneyOnlyOnYes()
	{
		MoneyDemandingNPC npc = Scenes.place<MoneyDemandingNPC>(Scenes.zone(ZONE_A, new Vector2(0, 0)), new Vector2(0, 0), 1f);
		npc.npcName = "Toll";
		npc.npcChatFilename = "npc/toll";
		npc.onMoneyGiveChatFile = "npc/thanks";
		// $100 with takeAllMoney off, so the demand is for exactly this amount.
		npc.moneyDamanded = 100;
		npc.takeAllMoney = false;
		npc.explosionPrefab = _blank;
		writeResource("npc/toll.xml", "<chat><post name=\"Toll\">Pay COST_VALUE to pass.</post></chat>");
		writeResource("npc/thanks.xml", "<chat><post name=\"Toll\">Much obliged.</post></chat>");
		enterNetwork("TestNet", ZONE_A);

		dig(60);
		// COST_VALUE in the chat file is replaced with the demand as "$100".
		Assert.Equal("Pay $100 to pass.", grid.dungChatWindow.chatbox1.bodyText.GetComponent<tk2dTextMesh>().committedText);
		clickAside();
		Assert.Equal("Give $100?", grid.confirmWindow.promptText.committedText);
		Assert.True(grid.confirmWindow.gameObject.activeSelf);
		// "no" closes the confirm after a frame and keeps the money. The same demand can be dug up
		// again.
		grid.confirmWindow.SendMessage("noButtonPressed");
		frames(1);
		Assert.False(grid.confirmWindow.gameObject.activeSelf);
		Assert.Equal(GridManager.GameState.RUN_STATE, grid.currentState);
		Assert.Equal(100, grid.money);

		dig(60);
		clickAside();
		// "yes" takes the $100 (100 to 0) and plays the thanks file. After its last post and 90
		// frames, the NPC is gone.
		grid.confirmWindow.SendMessage("yesButtonPressed");
		frames(30);
		Assert.Equal(0, grid.money);
		Assert.Equal("Much obliged.", grid.dungChatWindow.chatbox1.bodyText.GetComponent<tk2dTextMesh>().committedText);
		clickAside();
		frames(90);
		Assert.Empty(EngineHost.findAll<MoneyDemandingNPC>());
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void anInvestmentStepsWithinItsBoundsAndBuysCyclesForTheBattle()
	{
		enterNetwork("RatNet", Scenes.RATNET_BOSS);
		RatDungeonBoss boss = EngineHost.findAll<RatDungeonBoss>()[0];
		// Two moves reach the boss's cell, where the dig program reads "talk" and the dig opens
		// Gekko's chat. The investment window comes up after its post.
		clickCell(new Vector2(0, 1));
		frames(40);
		clickCell(new Vector2(1, 1));
		frames(40);
		Assert.Equal("talk", grid.digProgram.programText.committedText);
		dig(60);
		Assert.Equal("GEKKO.CHAT", grid.dungChatWindow.titleText.committedText);
		clickAside();
		InvestmentWindow investment = EngineHost.findAll<InvestmentWindow>()[0];
		Assert.True(investment.isUp);
		Assert.Equal(20, investment.moneyToInvest);

		// The amount steps by $20 between the $20 minimum and the $90 the player has.
		click(investment.transform.Find("-").position);
		Assert.Equal(20, investment.moneyToInvest);
		for (int i = 0; i < 5; i++)
			click(investment.transform.Find("+").position);
		Assert.Equal(80, investment.moneyToInvest);
		// One "-" from 80 gives 60, which is 3 cycles at $20 each, as the description text shows.
		click(investment.transform.Find("-").position);
		frames(1);
		Assert.Equal("Purchasing 3 Cycles for the battle", investment.descriptionText.text);
		Assert.Equal("$60", investment.moneyText.text);

		// "ok" takes the $60 (90 to 30), sets the boss's first match enemy prefab to 3 player
		// actions and starts loading the battle.
		click(investment.transform.Find("ok").position);
		Assert.Equal(30, grid.money);
		Assert.Equal(3, boss.matchEnemyPrefabs[0].GetComponent<MatchEnemy>().playerActions);
		Assert.Equal("Loading Battle...", grid.battleWindowText.committedText);
		Assert.Equal("An Enemy\nApproaches!", grid.battleAlertText.committedText);
		frames(120);
		Assert.Equal("Hack3", Application.loadedLevelName);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void rebuildingTheRatZoneChargesAGrowingFeeAndTooLittleMoneyLoses()
	{
		((GameObject)Resources.Load(Scenes.RATNET_BOSS)).GetComponent<RatTutorial>().neededMoney = 45;
		Program egg = own("eggprogram").GetComponent<Program>();
		enterNetwork("RatNet", Scenes.RATNET_BOSS);

		// The first rebuild fee, $20, is taken when the chat is clicked past (100 to 80). The
		// second is $40 and is likewise taken only after the click (80 to 40). The fee then stands
		// at 120.
		press(egg);
		frames(60);
		Assert.Equal("Rebuilding my zone? That will be $20.", chatText());
		clickAside();
		Assert.Equal(80, grid.money);
		press(egg);
		frames(60);
		Assert.Equal("Again? The fee has gone up: $40.", chatText());
		Assert.Equal(80, grid.money);
		clickAside();
		Assert.Equal(40, grid.money);
		Assert.Equal(120, RatTutorial.resetFee);

		Assert.Equal("@GEKKO.CHAT", grid.dungChatWindow.titleText.committedText);
		frames(60);
		// $40 is under the $45 needed, so the next post ends the run in LOSE_STATE.
		Assert.Equal("You're under $45. No money, no network. Out you go.", chatText());
		clickAside();
		Assert.Equal(GridManager.GameState.LOSE_STATE, grid.currentState);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void theChatProgramAsksForTheZonesHintAndTheRetreatProgramOnlyUnlocksTheRetreat()
	{
		Program chat = own("chatprogram").GetComponent<Program>();
		own("retreatprogram");
		// Owning the retreat program sets hasUnlockedRetreat on the hub, but no RetreatProgram
		// object exists.
		Assert.True(_hub.hasUnlockedRetreat);
		Assert.Empty(EngineHost.findAll<RetreatProgram>());
		Scenes.zone(ZONE_A, new Vector2(0, 0));
		enterNetwork("RatNet", Scenes.RATNET_BOSS);

		press(chat);
		// In the Rat boss zone the chat program opens a hint chat at no cost, with the money
		// staying at $100.
		frames(90);
		Assert.Equal("@CHEWY.CHAT", grid.dungChatWindow.titleText.committedText);
		Assert.Equal("Gekko sells cycles. Buy a few, and bring a bomb to the battle.", chatText());
		Assert.Equal(100, grid.money);
		clickAside();

		// Elsewhere there is nothing to tell.
		grid.maybeQuitPressed();
		grid.confirmWindow.SendMessage("yesButtonPressed");
		frames(240);
		enterNetwork("TestNet", ZONE_A);
		press(chat);
		frames(90);
		// In a zone with no hint, the program shows the fallback line instead.
		Assert.Equal("Looks like you've got this one. No hints needed here.", chatText());
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void anEventFilesStepsRunInOrderAndGiveTheirItemAndProgramOncePerSave()
	{
		// Entering the vault runs its event file at once: a chat in TEXT_STATE, then the item-get
		// window in ITEM_STATE.
		enterNetwork("RatNet", Scenes.RATNET_VAULT);
		Assert.Equal("@GEKKO.CHAT", grid.dungChatWindow.titleText.committedText);
		Assert.Equal(GridManager.GameState.TEXT_STATE, grid.currentState);
		clickAside();
		clickAside();
		Assert.Equal("PROGRAM UNLOCKED!", grid.itemGetWindow.titleText.committedText);
		Assert.Equal(GridManager.GameState.ITEM_STATE, grid.currentState);
		// An important find can't be closed for its first seconds.
		clickAside();
		Assert.True(grid.itemGetWindow.isUp);
		frames(200);
		clickAside();
		Assert.Equal("ITEM GET!", grid.itemGetWindow.titleText.committedText);
		// The chat program is in the first program slot before the trigger is recorded. The
		// trigger "openedGekkosVault" is set only once the last window has closed.
		Assert.Equal("chatprogram", grid.programInventory._slots[0].program.GetComponent<Program>().programID);
		Assert.False(_hub.hasSeenSequenceTrigger("openedGekkosVault"));
		frames(220);
		clickAside();
		Assert.True(_hub.hasSeenSequenceTrigger("openedGekkosVault"));
		// Closing the last window also unlocks the file "secrets1" and shows the exit, which is
		// active and visible.
		Assert.True(_hub.isFileUnlocked("secrets1"));
		Assert.True(grid.exit.gameObject.activeSelf);
		Assert.True(grid.exit.alpha > 0f);
		Assert.Equal(GridManager.GameState.RUN_STATE, grid.currentState);
		Assert.Equal(new string[] { "ratbadge" }, heldItems());
		Assert.True(_hub.isPermanentItemReceived("ratbadge") && _hub.isPermanentItemReceived("chatprogram"));

		// The next run: nothing is given again.
		grid.maybeQuitPressed();
		grid.confirmWindow.SendMessage("yesButtonPressed");
		frames(240);
		enterNetwork("RatNet", Scenes.RATNET_VAULT);
		clickAside();
		clickAside();
		Assert.Equal("NOTHING GET!", grid.itemGetWindow.titleText.committedText);
		frames(220);
		clickAside();
		Assert.Equal("NOTHING GET!", grid.itemGetWindow.titleText.committedText);
		frames(220);
		clickAside();
		Assert.Equal(GridManager.GameState.RUN_STATE, grid.currentState);
		Assert.Equal(new string[] { "ratbadge" }, heldItems());
		Assert.Single(EngineHost.findAll<Program>().FindAll(p => p.programID == "chatprogram"));
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void aSeenTutorialDoesNotPlayAgainOnTheNextVisit()
	{
		enterNetwork("RatNet", Scenes.RATNET_ENTRY);
		DungeonTextWindow window = grid.dungTextWindow;
		Assert.Equal("FWD:FORUM", window.titleText.committedText);
		Assert.Equal(GridManager.GameState.TEXT_STATE, grid.currentState);
		clickAside();
		clickAside();
		// The last page of the tutorial text shows "<end of file>". One more click returns the
		// grid to RUN_STATE.
		Assert.Equal("<end of file>", window.moreText.GetComponent<tk2dTextMesh>().committedText);
		Assert.StartsWith("FWD: welcome to Ratnet\n", window.bodyText.GetComponent<tk2dTextMesh>().committedText);
		clickAside();
		Assert.Equal(GridManager.GameState.RUN_STATE, grid.currentState);

		// What lies under the player is an item: it comes up into the inventory.
		dig(60);
		Assert.Equal("ITEM GET!", grid.itemGetWindow.titleText.committedText);
		clickAside();
		Assert.Equal(new string[] { "eggbadge" }, heldItems());

		grid.maybeQuitPressed();
		grid.confirmWindow.SendMessage("yesButtonPressed");
		frames(240);
		Assert.Equal("Hub", Application.loadedLevelName);
		// Quitting mid-run returns with "SO IT GOES", and the slot's tutorialsSeen key holds
		// "town/townintro".
		Assert.Equal("SO IT GOES", _hub.returnTitle);
		Assert.Contains("town/townintro", PlayerPrefs.GetString("2-tutorialsSeen"));

		// On the second visit the tutorial is skipped: the grid goes straight to RUN_STATE with no
		// text window up.
		enterNetwork("RatNet", Scenes.RATNET_ENTRY);
		Assert.Equal(GridManager.GameState.RUN_STATE, grid.currentState);
		Assert.False(grid.dungTextWindow.isUp);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void theBadgeHallsEventPlaysAndEachBadgeHangsOnlyOnItsCellUntilAllFourRevealTheExit()
	{
		string[] badges = { "apebadge", "eggbadge", "ratbadge", "squidbadge" };
		foreach (string badge in badges)
			own(badge);
		// Three of the four owned badges are marked as permanently received; eggbadge is not.
		foreach (string given in new string[] { "apebadge", "ratbadge", "squidbadge" })
			_hub.receivedPermanentItem(given);
		enterNetwork("Badgehall", Scenes.BADGE_HALL, Scenes.WITCH_ROOM);
		Assert.Equal("@CHEWY.CHAT", grid.dungChatWindow.titleText.committedText);
		clickAside();
		clickAside();
		// The hall's opening chat records "zenchatfinal", and the exit stays hidden until every
		// badge hangs.
		Assert.True(_hub.hasSeenSequenceTrigger("zenchatfinal"));
		Assert.Equal(GridManager.GameState.RUN_STATE, grid.currentState);
		Assert.False(grid.exit.gameObject.activeSelf);

		// Off its cell a badge hangs nowhere.
		grid.itemButtonPressed();
		frames(30);
		click(_hub.inventory._slots[0].item.transform.position);
		frames(2);
		Assert.Equal(GridManager.GameState.ITEM_STATE, grid.currentState);
		grid.itemCancelButtonPressed();
		frames(30);

		// Badge i sits in inventory slot i and is used on BADGE_CELLS[i]. On its cell the use
		// returns to RUN_STATE, and the PlacedBadge count rises to i + 1.
		for (int i = 0; i < badges.Length; i++)
		{
			Assert.False(grid.exit.gameObject.activeSelf);
			clickCell(Scenes.BADGE_CELLS[i]);
			frames(40);
			grid.itemButtonPressed();
			frames(30);
			click(_hub.inventory._slots[i].item.transform.position);
			frames(2);
			Assert.Equal(GridManager.GameState.RUN_STATE, grid.currentState);
			Assert.Equal(i + 1, EngineHost.findAll<GridPiece>().FindAll(p => p.name.StartsWith("PlacedBadge")).Count);
		}
		// Once all four hang, and after 40 frames, the exit is active and visible.
		frames(40);
		Assert.True(grid.exit.gameObject.activeSelf);
		Assert.True(grid.exit.alpha > 0f);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void theWitchsChatClearsTheRunAndGlitchesIntoTheCredits()
	{
		enterNetwork("Badgehall", Scenes.WITCH_ROOM);
		// The snapshot flag is 1 on entry and 0 once the witch's chat has played.
		Assert.Equal(1, PlayerPrefs.GetInt("inMiddleOfDungeon"));
		clickCell(new Vector2(1, 1));
		frames(40);
		Assert.Equal("WITCH.CHAT", grid.dungChatWindow.titleText.committedText);
		clickAside();
		clickAside();
		Assert.Equal(0, PlayerPrefs.GetInt("inMiddleOfDungeon"));
		frames(300);
		Assert.Equal("Credits", Application.loadedLevelName);
		Assert.Empty(EngineHost.findAll<DungeonGridManager>());
		// After Credits loads, no dungeon object remains, and the hub's program bank sits at x =
		// -64.
		Assert.Equal(-64f, _hub.programBank.transform.position.x);
		Assert.Empty(EngineHost.errors);
	}

	// ---- driving the game ----

	/// <summary>
	/// The quit button of a scene sends maybeOpenQuitConfirm to the hub object: true when the quit
	/// confirm window came up.
	/// </summary>
	bool quitOpens()
	{
		// The call itself opens the window or refuses, so reading activeSelf right after it tells
		// which happened.
		_hub.maybeOpenQuitConfirm();
		return _hub.quitConfirmWindow.activeSelf;
	}

	void clickCell(Vector2 cell)
	{
		// A click at the cell's world position, as the grid maps it.
		click(grid.toWorldPos(cell));
	}

	/// <summary>
	/// A program's icon in the program inventory sends programClicked when clicked.
	/// </summary>
	static void press(Component program)
	{
		// Sent directly, with one frame for the program to react.
		program.SendMessage("programClicked");
		frames(1);
	}

	/// <summary>
	/// A click beside the grid, where windows take any click, then time for what it starts.
	/// </summary>
	static void clickAside()
	{
		// The click lands off the grid, so it never selects a cell. The 40 frames give the window
		// time to advance or close.
		click(new Vector3(-28f, 20f, 0f));
		frames(40);
	}

	void buy(string itemID)
	{
		// Find returns the first offer with that itemID. With no match it returns null, and the
		// SendMessage throws.
		EngineHost.findAll<StoreItem>().Find(offer => offer.itemID == itemID).SendMessage("buyItemPressed");
		frames(2);
	}

	List<string> heldItems()
	{
		// The IDs in the order allItems gives them, which is what the assertions on held items
		// compare against.
		List<string> ids = new List<string>();
		foreach (InventoryItem item in _hub.inventory.allItems())
			ids.Add(item.itemID);
		return ids;
	}

	/// <summary>
	/// The login program's button, then the frames for what comes up to finish.
	/// </summary>
	void dig(int framesAfter)
	{
		grid.digProgram.SendMessage("programClicked");
		frames(framesAfter);
	}

	/// <summary>
	/// The zone's links node by node, then its buried pieces and the player's cell.
	/// </summary>
	string layoutOf()
	{
		// One '1' or '0' per direction for each node, x by x and then y by y, followed by each
		// buried piece's type and cell and the player's cell. Equal strings mean the same zone was
		// built.
		System.Text.StringBuilder layout = new System.Text.StringBuilder();
		for (int x = 0; x < grid.gridWidth; x++)
		{
			for (int y = 0; y < grid.gridHeight; y++)
			{
				foreach (GridPiece.Dir dir in GridPiece.allDirs)
					layout.Append(grid.currentNode(new Vector2(x, y)).exitDir(dir) ? '1' : '0');
			}
		}
		foreach (BuriedPiece buried in EngineHost.findAll<BuriedPiece>())
			layout.Append(buried.GetType().Name + buried.gridPos);
		return layout.Append(grid.player.gridPos).ToString();
	}

	// ---- building the hub, the dungeon and the zones ----

	/// <summary>
	/// The level set a desktop icon hands to the hub object, then the DungeonCrawl scene loaded and
	/// run until the player can move.
	/// </summary>
	void enterNetwork(string networkName, params string[] levelNames)
	{
		// The names and the network name are set before the load, and 45 frames let the crawl
		// reach a movable state.
		_hub.levelNameSet = levelNames;
		_hub.levelName = networkName;
		Application.LoadLevel("DungeonCrawl");
		frames(45);
	}

	/// <summary>
	/// A 4x4 zone generated from the seed: links, player side, exit and three buried treasures.
	/// </summary>
	void randomZone()
	{
		DungeonMission mission = Scenes.zone(ZONE_A, Vector2.zero, false);
		// Fixed at 4x4, so the seed is the only thing that varies the layout from one run to the
		// next.
		mission.minWidth = mission.maxWidth = mission.minHeight = mission.maxHeight = 4;
		mission._sparsity = 0.5f;
		mission.buriedPrefabs = new GameObject[] { treasurePrefab() };
		// One buried prefab type, the treasure, placed three times.
		mission.buriedNums = new int[] { 3 };
	}

	/// <summary>
	/// A program the player owns: made in the hub, where it puts itself in the program inventory.
	/// </summary>
	T give<T>() where T : Component
	{
		GameObject obj = EngineHost.newPrefab(typeof(T).Name);
		// The prefab gets an AudioSource and the program component. The instantiated copy is the
		// one that joins the program inventory during the frame that follows.
		obj.AddComponent<AudioSource>();
		obj.AddComponent<T>();
		GameObject copy = (GameObject)Object.Instantiate(obj);
		frames(1);
		// Returns the copy's component, not the prefab's, so settings made by the caller apply to
		// the program in play.
		return copy.GetComponent<T>();
	}

	/// <summary>
	/// An item or program of the item table that the player owns: made in the hub from the host's
	/// prefab, where it puts itself in the inventory.
	/// </summary>
	GameObject own(string itemID)
	{
		// Instantiates the item table's prefab for the ID. One frame lets it place itself in the
		// inventory.
		GameObject obj = (GameObject)Object.Instantiate(ItemDatabase.getItem(itemID));
		frames(1);
		return obj;
	}

	string chatText()
	{
		// Only chatbox1's body, which is the box the tests read after each new post.
		return grid.dungChatWindow.chatbox1.bodyText.GetComponent<tk2dTextMesh>().committedText;
	}

	GameObject storeItem(string itemID, int cost)
	{
		GameObject offer = EngineHost.newPrefab("Offer");
		StoreItem storeItem = offer.AddComponent<StoreItem>();
		storeItem.cost = cost;
		storeItem.costText = text(offer, "Cost");
		// The offer spawns the item table's prefab for the ID when bought, at the given cost.
		storeItem.itemToSpawn = ItemDatabase.getItem(itemID);
		return offer;
	}

	GameObject treasurePrefab()
	{
		GameObject obj = EngineHost.newPrefab("Treasure");
		// A treasure piece on a fresh prefab, given the shared zap and fly-text prefabs like the
		// placed treasures.
		DungeonTreasure treasure = Scenes.piece<DungeonTreasure>(obj, 0f);
		treasure.zapPrefab = _blank;
		treasure.moneyGainFlyTextPrefab = _flyText;
		return obj;
	}

	static T part<T>(GameObject parent, string name) where T : Component
	{
		// Adds the component to the named child of the parent and returns it.
		return child(parent, name).AddComponent<T>();
	}
}
