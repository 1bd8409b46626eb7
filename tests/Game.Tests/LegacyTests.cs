using UnityEngine;
using System.Collections.Generic;
using Xunit;

/// <summary>
/// The legacy prototype: main menu, mission hub and its missions with their programs, the
/// network map with its invasions, duels and bank, and the title and trailer sequences.
/// </summary>
public class LegacyTests : GameTest
{
	static readonly Vector3 offGrid = new Vector3(-10000f, -10000f, 0f);

	public LegacyTests()
	{
		Random.seed = 7;
		GridManager.levelNum = 1;
		GridManager.missionType = 0;
		GridManager.totalProfit = 0;
		MainMenu.started = false;
		Scenes.register();
	}

	// ---- main menu, hub and missions ----

	[Fact]
	public void tutorialFragMissionIsWonWhenItsEnemyIsGone()
	{
		// The first load shows the intro: the menu waits until a click has put it away, with the
		// menu music on.
		EngineHost.loadScene("MainMenuScene");
		frames(2);
		MainMenu menu = single<MainMenu>();
		menu.SendMessage("startButtonPressed");
		frames(1);
		Assert.Equal("MainMenuScene", Application.loadedLevelName);
		Assert.True(menu.introClick.renderer.enabled);
		click(Vector3.zero);
		frames(40);
		Assert.True(GlobalMusic.instance.audio.isPlaying);
		menu.SendMessage("startButtonPressed");
		frames(1);
		Assert.Equal("HubScene", Application.loadedLevelName);

		Hub hub = single<Hub>();
		hub.SendMessage("tutorialPressed");
		frames(70);
		hub.SendMessage("tutorialOkayPressed");
		frames(1);
		Assert.Equal("PlayScene", Application.loadedLevelName);
		Assert.Equal(1, GridManager.levelNum);
		Assert.Equal(0, GridManager.missionType);

		GridManager grid = GridManager.instance;
		Assert.Equal("VIRUS.EXE holds $100 of ours.\n\nP.S. Our intel tells us that VIRUS.EXE tends to remain in one node unless scanned or engaged.", readText(grid));
		Assert.Equal(4, grid.gridWidth);
		Assert.Equal(3, grid.gridHeight);
		Assert.Equal(GridManager.GameState.RUN_STATE, grid.currentState);
		Transform bar = grid.statusBar.transform;
		Assert.Equal(2, bar.childCount);
		Assert.Equal("TARGET:", bar.GetChild(0).GetComponent<tk2dTextMesh>().text);
		Assert.Same(grid.enemy.spriteRender.sprite, bar.GetChild(1).GetComponentInChildren<SpriteRenderer>().sprite);

		fragAllEnemies(grid);
		string win = readText(grid);
		Assert.Equal(GridManager.GameState.WIN_STATE, grid.currentState);
		Assert.Equal(string.Format("VIRUS.EXE is gone. You keep ${0}.", grid.money), win);
		Assert.Equal(grid.money, GridManager.totalProfit);
		Assert.Equal("$" + grid.money, grid.moneyText.committedText);

		grid.SendMessage("nextButtonPressed");
		frames(1);
		Assert.Equal("PlayScene", Application.loadedLevelName);
		Assert.Equal(2, GridManager.levelNum);
		Assert.NotSame(grid, GridManager.instance);
		frames(1);
		Assert.Equal(5, GridManager.instance.gridHeight);
		noErrors();
	}

	[Fact]
	public void hubButtonsActOnlyInTheirStateAndStartTheirMission()
	{
		EngineHost.loadScene("HubScene");
		frames(1);
		Hub hub = single<Hub>();

		// An info panel up: mission buttons are ignored; the quit prompt returns to the panel.
		hub.SendMessage("fragInfoPressed");
		hub.SendMessage("fragMissionPressed");
		hub.SendMessage("quitButtonPressed");
		Assert.True(hub.quitConfirm.activeSelf);
		hub.SendMessage("treasureMissionPressed");
		hub.SendMessage("quitNoPressed");
		Assert.False(hub.quitConfirm.activeSelf);
		frames(70);
		Assert.Equal(0f, hub.fragInfo.transform.position.y, 3);
		hub.SendMessage("fragInfoBackPressed");
		frames(70);
		Assert.Equal(-48f, hub.fragInfo.transform.position.y, 3);
		Assert.Equal("HubScene", Application.loadedLevelName);

		hub.SendMessage("quitButtonPressed");
		hub.SendMessage("quitYesPressed");
		frames(1);
		Assert.Equal("MainMenuScene", Application.loadedLevelName);

		// The menu's instructions hold off the start button until they have slid back.
		click(Vector3.zero);
		frames(40);
		MainMenu menu = single<MainMenu>();
		menu.SendMessage("instructionsClicked");
		menu.SendMessage("startButtonPressed");
		menu.SendMessage("backClicked");
		frames(1);
		menu.SendMessage("startButtonPressed");
		frames(40);
		Assert.Equal("MainMenuScene", Application.loadedLevelName);
		menu.SendMessage("startButtonPressed");
		frames(1);
		Assert.Equal("HubScene", Application.loadedLevelName);

		// The trap mission: level 5 of kind 3, running once its intro is read.
		single<Hub>().SendMessage("trapMissionPressed");
		frames(1);
		Assert.Equal("PlayScene", Application.loadedLevelName);
		Assert.Equal(5, GridManager.levelNum);
		Assert.Equal(Mission.TRAP_MISSION, GridManager.missionType);
		GridManager grid = GridManager.instance;
		Assert.StartsWith("VIRUS.EXE holds $", readText(grid));
		Assert.IsType<TrapMission>(grid.mission);
		Assert.Equal(GridManager.GameState.RUN_STATE, grid.currentState);
		noErrors();
	}

	[Fact]
	public void cluesAndMoneyFoundOnNodesFillInTheirTexts()
	{
		GridManager grid = startPlayScene(1);
		readText(grid);
		waitForPlayer(grid);
		ComputerNode clue = findNode(grid, delegate(ComputerNode node) { return node.hasClue; });
		ComputerNode cash = findNode(grid, delegate(ComputerNode node) { return node.hasMoney; });
		Assert.EndsWith("?^CFFFFFFFF", clue.distText.text);
		Assert.EndsWith("$^CFFFFFFFF", cash.distText.text);

		// What the player's step onto each node runs: the grid waits while the text is up.
		clue.activateClue();
		Assert.Equal(GridManager.GameState.TEXT_STATE, grid.currentState);
		Vector2 player = grid.player.gridPos;
		Vector2 enemy = grid.enemy.gridPos;
		List<string> clues = new List<string>();
		if (enemy.x != player.x)
			clues.Add("VIRUS.EXE was seen " + (enemy.x < player.x ? "LEFT" : "RIGHT") + " of here.");
		if (enemy.y != player.y)
			clues.Add("VIRUS.EXE was seen " + (enemy.y < player.y ? "DOWN" : "UP") + " of here.");
		Assert.Contains(readText(grid), clues);
		Assert.Equal(GridManager.GameState.RUN_STATE, grid.currentState);
		Assert.False(clue.hasClue);

		cash.activateMoney();
		int found = grid.money - 100;
		Assert.InRange(found, 10, 30);
		Assert.Equal(string.Format("Found ${0} dropped by VIRUS.EXE.", found), readText(grid));
		Assert.Equal(GridManager.GameState.RUN_STATE, grid.currentState);
		Assert.False(cash.hasMoney);
		noErrors();
	}

	[Fact]
	public void treasureClueNamesDirectionLinksAndEdge()
	{
		GridManager grid = startPlayScene(5, Mission.TREASURE_MISSION);
		Assert.StartsWith("VIRUS.EXE and VIRUS.EXE hold $", readText(grid));

		// A clue read while standing on the data says it is NEAR, on its node's links and edge.
		Vector2 data = grid.treasure.gridPos;
		walk(grid, grid.treasure, true);
		findNode(grid, delegate(ComputerNode node) { return node.hasClue; }).activateClue();
		List<string> edges = new List<string>();
		if (data.x == 0 || data.x == grid.gridWidth - 1)
			edges.Add(data.x == 0 ? "LEFT EDGE" : "RIGHT EDGE");
		if (data.y == 0 || data.y == grid.gridHeight - 1)
			edges.Add(data.y == 0 ? "BOTTOM EDGE" : "TOP EDGE");
		if (edges.Count == 0)
			edges.Add("CENTER");
		int links = new List<Vector2>(grid.currentNode(data).allNeighbors()).Count;
		Assert.Contains(readText(grid), edges.ConvertAll(delegate(string edge) {
			return string.Format("The data is NEAR you, on a node of {0} links by the {1}.", links, edge);
		}));
		noErrors();
	}

	[Fact]
	public void brokeFragMissionIsLostAndEndsTheRun()
	{
		GridManager.totalProfit = 70;
		GridManager grid = startPlayScene(3);
		grid.missionTypes[Mission.FRAG_MISSION].GetComponent<FragMission>().neededMoney = 1000;
		readText(grid);
		Assert.Equal("Only $70 left. VIRUS.EXE got away.", readText(grid));
		Assert.Equal(GridManager.GameState.LOSE_STATE, grid.currentState);

		grid.SendMessage("nextButtonPressed");
		frames(1);
		Assert.Equal("MainMenuScene", Application.loadedLevelName);
		Assert.Equal(1, GridManager.levelNum);
		Assert.Equal(0, GridManager.totalProfit);
		noErrors();
	}

	[Fact]
	public void treasureMissionIsWonBySiphoningTheDataSwappedOntoADataNode()
	{
		GridManager grid = startPlayScene(5, Mission.TREASURE_MISSION);
		readText(grid);
		Treasure data = grid.treasure;
		Assert.False(data.isVisible);
		walk(grid, data, true);
		int money = grid.money;

		// The swap puts a data node with the same links in place of the plain one under the player.
		ComputerNode plain = grid.currentNode(data.gridPos);
		List<Vector2> links = new List<Vector2>(plain.allNeighbors());
		click(single<SwapProgram>().transform.position);
		frames(1);
		ComputerNode swapped = grid.currentNode(data.gridPos);
		Assert.IsType<TreasureComputerNode>(swapped);
		Assert.Equal(links, new List<Vector2>(swapped.allNeighbors()));
		Assert.True(plain == null);
		Assert.Equal(money - 10, grid.money);

		// The siphon shows the data and wins the mission.
		click(single<DigProgram>().transform.position);
		Assert.Equal(GridManager.GameState.WIN_STATE, grid.currentState);
		Assert.True(swapped.siphoned);
		Assert.Equal(string.Format("The data is ours. You keep ${0}.", money - 20), readText(grid));
		Assert.Equal(money - 20, GridManager.totalProfit);
		noErrors();
	}

	[Fact]
	public void stakeoutFromTheHubIsWonByFraggingTheThiefAndLostWithAVault()
	{
		EngineHost.loadScene("HubScene");
		frames(1);
		click(new Vector3(-16f, -5f, 0f));
		frames(1);
		Assert.Equal("PlayScene", Application.loadedLevelName);
		GridManager grid = GridManager.instance;
		Assert.Equal(string.Format("VIRUS.EXE is after our vaults. Frag them with ${0}.", grid.money), readText(grid));
		Assert.IsType<StakeoutMission>(grid.mission);
		Assert.Single(grid.treasures);
		Assert.Equal(4, EngineHost.findAll<GridPiece>().FindAll(delegate(GridPiece piece) { return piece is Probe; }).Count);

		// Staking out passes the turn where the player stands. Beside the thief, the player stakes
		// out while the thief is on the vault, which a frag would take with it.
		Enemy thief = grid.enemy;
		waitForPlayer(grid);
		do
		{
			Vector2 at = grid.player.gridPos;
			click(single<StakeoutProgram>().transform.position);
			Assert.True(grid.player.endTurnNextSync);
			waitForPlayer(grid);
			Assert.Equal(at, grid.player.gridPos);
			walk(grid, thief, false);
		} while (thief.gridPos == grid.treasure.gridPos);
		fragAllEnemies(grid);
		Assert.Equal(string.Format("VIRUS.EXE is gone. You keep ${0}.", grid.money), readText(grid));
		Assert.Equal(GridManager.GameState.WIN_STATE, grid.currentState);

		// A vault fragged with its node is lost, and the mission with it.
		grid = startPlayScene(4, Mission.STAKEOUT_MISSION);
		readText(grid);
		Treasure vault = grid.treasure;
		walk(grid, vault, false);
		click(single<FragProgram>().transform.position);
		click(grid.toWorldPos(vault.gridPos));
		Assert.Equal(string.Format("A vault is gone. ${0} left.", grid.money), readText(grid));
		Assert.Equal(GridManager.GameState.LOSE_STATE, grid.currentState);
		noErrors();
	}

	[Fact]
	public void scanShowsNeighbourDistancesAndProbeDropsAPieceForTheirCost()
	{
		GridManager grid = startPlayScene(4);
		Assert.EndsWith("P.S. A psychological profile of VIRUS.EXE tells us that when not scanned or engaged they prefer to move in one direction, turning clockwise when they can no longer move.", readText(grid));
		Assert.IsType<HorizontalEnemy>(grid.enemy);
		FragMission mission = (FragMission)grid.mission;

		// The enemy walks its row a node a turn and gives the turn back.
		waitForPlayer(grid);
		Vector2 enemyAt = grid.enemy.gridPos;
		click(grid.toWorldPos(new List<Vector2>(grid.currentNode(grid.player.gridPos).allNeighbors())[0]));
		waitForPlayer(grid);
		Assert.Equal(enemyAt.y, grid.enemy.gridPos.y);
		Assert.InRange(Mathf.Abs(grid.enemy.gridPos.x - enemyAt.x), 0f, 1f);

		int money = grid.money;
		ComputerNode here = grid.currentNode(grid.player.gridPos);
		click(mission.scanButton.transform.position);
		for (int i = 0; i < 600 && grid.player.locked; i++)
			frames(1);
		Assert.Equal(money - 10, grid.money);
		foreach (Vector2 cell in here.allNeighbors())
		{
			ComputerNode node = grid.currentNode(cell);
			Assert.True(node.distText.gameObject.activeSelf);
			Assert.EndsWith(grid.distToPiece(cell, grid.enemy) + "^CFFFFFFFF", node.distText.committedText);
		}

		click(mission.probeButton.transform.position);
		Assert.Equal(money - 20, grid.money);
		frames(1);
		// A second press on the same node is refused and costs nothing.
		click(mission.probeButton.transform.position);
		frames(1);
		Assert.Equal(money - 20, grid.money);
		Assert.Single(grid.currentGridInhabitants(grid.player.gridPos), delegate(GridPiece piece) { return piece is Probe; });
		noErrors();
	}

	[Fact]
	public void trapProgramsLinkAndSeverNodesAndRaiseOneFirewallForTheirCost()
	{
		GridManager grid = startPlayScene(5, Mission.TRAP_MISSION);
		readText(grid);
		waitForPlayer(grid);
		int money = grid.money;
		ComputerNode here = grid.currentNode(grid.player.gridPos);
		ComputerNode other = null;
		foreach (ComputerNode node in EngineHost.findAll<ComputerNode>())
		{
			if (Vector2.Distance(node.gridPos, here.gridPos) < 2f && node != here && !here.isNeighboringPos(node.gridPos))
				other = node;
		}
		Assert.NotNull(other);

		// Connect links an unlinked node beside the player both ways; sever cuts the link again.
		Program[] programs = new Program[] { single<ConnectProgram>(), single<DisconnectProgram>() };
		for (int i = 0; i < programs.Length; i++)
		{
			click(programs[i].transform.position);
			Assert.True(programs[i].selected);
			click(grid.toWorldPos(other.gridPos));
			Assert.Equal(i == 0, here.isNeighboringPos(other.gridPos));
			Assert.Equal(i == 0, other.isNeighboringPos(here.gridPos));
			Assert.Equal(money - 10 * (i + 1), grid.money);
		}

		// A firewall goes up on the player's node, one to a node.
		FirewallProgram firewall = single<FirewallProgram>();
		click(firewall.transform.position);
		click(firewall.transform.position);
		Assert.Equal(money - 30, grid.money);
		frames(1);
		Assert.Single(grid.currentGridInhabitants(grid.player.gridPos), delegate(GridPiece piece) { return piece is Firewall; });
		noErrors();
	}

	// ---- the network map ----

	[Fact]
	public void networkNodeIsInvadedWonAndBanked()
	{
		EngineHost.loadScene("HubScene");
		single<Hub>().SendMessage("networkPressed");
		frames(5);
		Assert.Equal("NetworkScene", Application.loadedLevelName);
		NetworkGridManager grid = NetworkGridManager.netInstance;
		NetworkPlayer player = NetworkPlayer.instance;
		NetworkNode home = (NetworkNode)grid.currentNode(player.gridPos);
		NetworkTreasure bank = bankOn(grid, home);
		Assert.Equal(GridManager.GameState.RUN_STATE, grid.currentState);
		Assert.Equal(NetworkNode.Ownership.Player, home.owner);
		Assert.True(grid.bankButton.activeSelf);
		Assert.Equal("$0", home.distText.committedText);

		// The bank button opens the bank at the player's node: $5 a press moves from the player's
		// money and back; OK puts the window away and lets the player move again.
		click(grid.bankButton.transform.position);
		BankingWindow banking = grid.bankingWindow;
		Assert.Same(bank, banking.bank);
		Assert.True(banking.gameObject.activeSelf);
		Assert.True(player.locked);
		for (int i = 0; i < 21; i++)
			banking.SendMessage("addInvestmentButtonPressed");
		banking.SendMessage("minusInvestmentButtonPressed");
		frames(1);
		float rate = bank.interestPerTreasure * home.levelSettings.numTreasure;
		Assert.Equal(400, grid.money);
		Assert.Equal("$100", banking.investmentText.committedText);
		Assert.Equal(string.Format("^C3ede00ffBank\n^Cd8b257ffInterest: {0}%", (rate * 100).ToString("f3")), banking.interestRateText.committedText);
		banking.SendMessage("okayButtonPressed");
		Assert.False(banking.gameObject.activeSelf);
		Assert.False(player.locked);

		// Invading an enemy neighbour: the prepare window asks at least 30; the investment is paid.
		// (The seed's map keeps the network enemy away from the player's node, or it would walk in
		// while the player is away.)
		Assert.False(grid.currentNode(single<NetworkEnemy>().gridPos).isNeighboringPos(home.gridPos));
		NetworkNode target = invasionTarget(grid, home);
		click(grid.toWorldPos(target.gridPos));
		MissionPrepareWindow window = grid.prepareWindow;
		Assert.True(window.gameObject.activeSelf);
		Assert.True(player.locked);
		frames(1);
		Assert.Equal("$30", window.investmentText.committedText);
		for (int i = 0; i < 4; i++)
			window.SendMessage("addInvestmentButtonPressed");
		window.SendMessage("invadeButtonPressed");
		Assert.False(window.gameObject.activeSelf);
		Assert.Equal(350, grid.money);
		for (int i = 0; i < 120 && Application.loadedLevelName != "MissionScene"; i++)
			frames(1);
		Assert.Equal("MissionScene", Application.loadedLevelName);

		GridManager mission = GridManager.instance;
		Assert.Equal("Invading ENEMY 1 with $50.\n\nP.S. A psychological profile of ENEMY 1 tells us that when not scanned or engaged they prefer to move in one direction, turning clockwise when they can no longer move.", readText(mission));
		fragAllEnemies(mission);
		Assert.StartsWith("Node taken from ENEMY 1, $", readText(mission));
		mission.SendMessage("endMissionButtonPressed");
		frames(1);
		Assert.Equal("NetworkScene", Application.loadedLevelName);
		Assert.Same(grid, GridManager.instance);

		// Back on the map: the node is the player's, and the bank grew for the turn that ended.
		waitForPlayer(grid);
		Assert.Equal(NetworkNode.Ownership.Player, target.owner);
		Assert.Equal(target.playerColor, target.screenSprite.GetComponent<SpriteRenderer>().color);
		Assert.Equal(100f * (1 + rate), bank.moneyInvested, 3);

		// A move to a node of the player's own costs its price.
		click(grid.toWorldPos(home.gridPos));
		waitForPlayer(grid);
		Assert.Equal(home.gridPos, player.gridPos);
		Assert.Equal(345, grid.money);
		Assert.Equal(100f * (1 + rate) * (1 + rate), bank.moneyInvested, 3);
		Assert.Equal("$" + (int)bank.moneyInvested, home.distText.committedText);

		grid.SendMessage("quitButtonPressed");
		frames(1);
		Assert.Equal("HubScene", Application.loadedLevelName);
		Assert.True(NetworkLoader.existingNetwork == null);
		noErrors();
	}

	[Fact]
	public void mapWindowsKeepTheMoneyWithinTheirLimits()
	{
		NetworkGridManager grid = startNetwork();
		NetworkPlayer player = NetworkPlayer.instance;
		NetworkNode home = (NetworkNode)grid.currentNode(player.gridPos);
		MissionPrepareWindow window = grid.prepareWindow;

		// A plain enemy node: from 30 up to the player's money; cancel lets the player move again.
		NetworkNode target = invasionTarget(grid, home);
		click(grid.toWorldPos(target.gridPos));
		window.SendMessage("minusInvestmentButtonPressed");
		frames(1);
		Assert.Equal("$30", window.investmentText.committedText);
		for (int i = 0; i < 100; i++)
			window.SendMessage("addInvestmentButtonPressed");
		frames(1);
		Assert.Equal("$500", window.investmentText.committedText);
		Assert.Equal(string.Format("^C3ede00ffSize:({0},{1})\n^Ce73f36ffEnemies:", target.levelSettings.gridWidth, target.levelSettings.gridHeight), window.statusText.committedText);
		window.SendMessage("cancelButtonPressed");
		Assert.False(window.gameObject.activeSelf);
		Assert.False(player.locked);

		// A node holding data asks only 10; a node the network enemy stands on can't be invaded.
		NetworkNode data = null;
		foreach (NetworkTreasure treasure in EngineHost.findAll<NetworkTreasure>())
		{
			if (treasure.gridPos != home.gridPos)
				data = (NetworkNode)grid.currentNode(treasure.gridPos);
		}
		data.setupMissionPrepareWindow();
		Assert.Equal(10, window.minInvestment);
		Assert.True(window.invasionControls.activeSelf);
		Assert.Equal(string.Format("^Cd8b257ffData: {0}, ^C3ede00ffSize:({1},{2})\n^Ce73f36ffEnemies:", data.levelSettings.numTreasure, data.levelSettings.gridWidth, data.levelSettings.gridHeight), window.statusText.committedText);

		NetworkNode hot = (NetworkNode)grid.currentNode(single<NetworkEnemy>().gridPos);
		hot.setupMissionPrepareWindow();
		window.gameObject.SetActive(true);
		Assert.Equal("^Ce73f36ffNetwork is hot!\nCan't Invade!", window.statusText.committedText);
		Assert.False(window.invasionControls.activeSelf);
		Assert.False(window.firstEnemySprite.enabled);
		window.SendMessage("invadeButtonPressed");
		Assert.True(window.gameObject.activeSelf);
		Assert.Same(grid.nothingSound, GlobalAudio.instance.audio.lastOneShot);
		Assert.Equal(500, grid.money);

		// The bank moves $5 a press and never takes either side below nothing.
		BankingWindow banking = grid.bankingWindow;
		grid.SendMessage("bankButtonPressed");
		banking.SendMessage("minusInvestmentButtonPressed");
		for (int i = 0; i < 101; i++)
			banking.SendMessage("addInvestmentButtonPressed");
		Assert.Equal(0, grid.money);
		Assert.Equal(500f, banking.bank.moneyInvested);
		noErrors();
	}

	[Fact]
	public void abortedInvasionSendsThePlayerBackAndKeepsTheNodeEnemyHeld()
	{
		NetworkGridManager grid = startNetwork();
		NetworkPlayer player = NetworkPlayer.instance;
		NetworkNode home = (NetworkNode)grid.currentNode(player.gridPos);
		NetworkNode target = invasionTarget(grid, home);
		invade(grid, target, 0);
		GridManager mission = GridManager.instance;
		readText(mission);
		mission.SendMessage("abortButtonPressed");
		frames(1);
		Assert.Equal("NetworkScene", Application.loadedLevelName);

		waitForPlayer(grid);
		Assert.Equal(home.gridPos, player.gridPos);
		Assert.Equal(NetworkNode.Ownership.Enemy, target.owner);
		Assert.Equal(target.enemyColor, target.screenSprite.GetComponent<SpriteRenderer>().color);
		Assert.Equal(470, grid.money);
		click(grid.toWorldPos(target.gridPos));
		Assert.True(grid.prepareWindow.gameObject.activeSelf);
		noErrors();
	}

	[Fact]
	public void networkEnemyOnAPlayerNodeIsDuelledAndDiesWithTheDuelWon()
	{
		// A map where a node links the player's node to the enemy's.
		Random.seed = 4;
		NetworkGridManager grid = startNetwork();
		NetworkPlayer player = NetworkPlayer.instance;
		NetworkEnemy enemy = single<NetworkEnemy>();
		NetworkNode home = (NetworkNode)grid.currentNode(player.gridPos);
		NetworkNode between = null;
		foreach (Vector2 cell in home.allNeighbors())
		{
			if (grid.currentNode(cell).isNeighboringPos(enemy.gridPos))
				between = (NetworkNode)grid.currentNode(cell);
		}
		Assert.NotNull(between);

		// Taking the node beside the sleeping enemy wakes it; once the player is home again it
		// steps onto that node to take it over.
		invade(grid, between, 20);
		readText(GridManager.instance);
		fragAllEnemies(GridManager.instance);
		Assert.StartsWith("Node taken from ENEMY 1, $", readText(GridManager.instance));
		GridManager.instance.SendMessage("endMissionButtonPressed");
		frames(1);
		waitForPlayer(grid);
		click(grid.toWorldPos(home.gridPos));
		waitForPlayer(grid);
		Assert.Equal(between.gridPos, enemy.gridPos);

		// Invading it there is a duel: a frag mission of its own enemy, won back on the map.
		invade(grid, between, 20);
		Assert.Equal(Mission.DUEL_MISSION, GridManager.missionType);
		GridManager duel = GridManager.instance;
		Assert.StartsWith("Invading ENEMY 1 with $130.", readText(duel));
		Assert.IsType<FragMission>(duel.mission);
		fragAllEnemies(duel);
		Assert.StartsWith("Node taken from ENEMY 1, $", readText(duel));
		duel.SendMessage("endMissionButtonPressed");
		frames(1);
		Assert.Equal("NetworkScene", Application.loadedLevelName);
		waitForPlayer(grid);
		Assert.False(enemy.alive);
		Assert.Equal(between.gridPos, player.gridPos);
		Assert.Equal(NetworkNode.Ownership.Player, between.owner);

		// The map plays on without it, and it leaves the turn order.
		click(grid.toWorldPos(home.gridPos));
		waitForPlayer(grid);
		Assert.True(enemy == null);
		Assert.Empty(grid.enemies);
		Assert.Equal(home.gridPos, player.gridPos);
		noErrors();
	}

	// ---- title and trailer sequences ----

	[Fact]
	public void titleSequenceStepsThroughItsTextsOnSpace()
	{
		EngineHost.loadScene("Title");
		frames(1);
		Visualizer title = single<Visualizer>();
		Assert.NotEmpty(EngineHost.findAll<FallingTileObject>());
		frames(20, 0.1f);
		Assert.False(title.titleText.activeSelf);

		// Glitch out, a second, glitch in: the title; three seconds on, the date; then the website.
		EngineHost.pressKey(KeyCode.Space);
		Assert.InRange(secondsUntil(delegate { return title.titleText.activeSelf; }), 1.4f, 1.7f);
		Assert.InRange(secondsUntil(delegate { return title.releaseDateText.activeSelf; }), 3.4f, 3.7f);
		Assert.False(title.titleText.activeSelf);
		Assert.InRange(secondsUntil(delegate { return title.websiteText.activeSelf; }), 3.4f, 3.7f);
		Assert.False(title.releaseDateText.activeSelf);

		// The sequence runs once: Space again changes nothing.
		EngineHost.pressKey(KeyCode.Space);
		frames(30, 0.1f);
		Assert.True(title.websiteText.activeSelf);
		Assert.False(title.titleText.activeSelf);
		Assert.False(GlobalAudio.instance.glitchAudioSource.isPlaying);
		noErrors();
	}

	[Fact]
	public void trailerTransitionSlidesItsWindowInOnSpace()
	{
		EngineHost.loadScene("Trailer");
		frames(10, 0.1f);
		TransitionSequence trailer = single<TransitionSequence>();
		Assert.Equal(-48f, trailer.transitionWindow.transform.position.y);

		EngineHost.pressKey(KeyCode.Space);
		frames(6, 0.1f);
		Assert.InRange(trailer.transitionWindow.transform.position.y, -47.9f, -0.1f);
		Assert.False(GlobalAudio.instance.glitchAudioSource.isPlaying);
		frames(10, 0.1f);
		Assert.Equal(0f, trailer.transitionWindow.transform.position.y);
		Assert.True(GlobalAudio.instance.glitchAudioSource.isPlaying);
		noErrors();
	}

	// ---- helpers: scenes ----

	static void noErrors()
	{
		Assert.True(EngineHost.errors.Count == 0, string.Join("\n", EngineHost.errors));
	}

	/// <summary>
	/// The one active component of the type, as the scene holds it.
	/// </summary>
	static T single<T>() where T : Component
	{
		List<T> all = EngineHost.findAll<T>();
		Assert.Single(all);
		return all[0];
	}

	/// <summary>
	/// Game time, in frames of a tenth of a second, until the condition holds.
	/// </summary>
	static float secondsUntil(System.Func<bool> condition)
	{
		for (int i = 1; i <= 100; i++)
		{
			frames(1, 0.1f);
			if (condition())
				return i * 0.1f;
		}
		return float.PositiveInfinity;
	}

	/// <summary>
	/// The play scene loaded at a level of a mission kind (frag unless given), as the hub loads it.
	/// </summary>
	static GridManager startPlayScene(int level, int missionType = Mission.FRAG_MISSION)
	{
		GridManager.levelNum = level;
		GridManager.missionType = missionType;
		EngineHost.loadScene("PlayScene");
		return GridManager.instance;
	}

	static NetworkGridManager startNetwork()
	{
		EngineHost.loadScene("NetworkScene");
		frames(5);
		return NetworkGridManager.netInstance;
	}

	static NetworkTreasure bankOn(GridManager grid, ComputerNode node)
	{
		foreach (GridPiece piece in grid.currentGridInhabitants(node.gridPos))
		{
			if (piece is NetworkTreasure)
				return (NetworkTreasure)piece;
		}
		return null;
	}

	/// <summary>
	/// An enemy node linked to the player's, holding no bank or enemy; one whose mission (as its
	/// prepare window shows) has a single enemy where there is one.
	/// </summary>
	static NetworkNode invasionTarget(GridManager grid, ComputerNode home)
	{
		NetworkNode target = null;
		foreach (Vector2 cell in home.allNeighbors())
		{
			NetworkNode node = (NetworkNode)grid.currentNode(cell);
			bool empty = true;
			foreach (GridPiece piece in grid.currentGridInhabitants(cell))
				empty &= piece == node;
			if (empty && node.owner == NetworkNode.Ownership.Enemy && (target == null || !node.levelSettings.usesSecondEnemy))
				target = node;
		}
		Assert.NotNull(target);
		return target;
	}

	/// <summary>
	/// Clicks the node and invades it with the least investment and the presses of $5 more, until
	/// the mission scene is up.
	/// </summary>
	static void invade(NetworkGridManager grid, NetworkNode node, int presses)
	{
		click(grid.toWorldPos(node.gridPos));
		for (int i = 0; i < presses; i++)
			grid.prepareWindow.SendMessage("addInvestmentButtonPressed");
		grid.prepareWindow.SendMessage("invadeButtonPressed");
		for (int i = 0; i < 120 && Application.loadedLevelName != "MissionScene"; i++)
			frames(1);
		Assert.Equal("MissionScene", Application.loadedLevelName);
	}

	// ---- helpers: playing a grid ----

	/// <summary>
	/// Frames until the text window is up, then the clicks that show the whole page and close it;
	/// returns the page the player read.
	/// </summary>
	static string readText(GridManager grid)
	{
		TextWindow window = grid.textWindow;
		for (int i = 0; i < 300 && !window.isUp; i++)
			frames(1);
		Assert.True(window.isUp);
		frames(1);
		click(offGrid);
		frames(1);
		string text = window.bodyText.GetComponent<tk2dTextMesh>().committedText;
		click(offGrid);
		Assert.False(window.isUp);
		return text;
	}

	/// <summary>
	/// Frames until the player can act: its own turn in a running grid, nothing under way. Texts
	/// that come up meanwhile (clues and money found on the way) are read.
	/// </summary>
	static void waitForPlayer(GridManager grid)
	{
		for (int i = 0; i < 600; i++)
		{
			frames(1);
			Player player = grid.player;
			if (grid.textWindow != null && grid.textWindow.isUp)
				readText(grid);
			else if (grid.currentState == GridManager.GameState.RUN_STATE && player.isOurTurn && !player.endTurnNextSync && player.isTurnReady())
				return;
		}
		Assert.Fail("the player's turn never came");
	}

	static ComputerNode findNode(GridManager grid, System.Predicate<ComputerNode> test)
	{
		for (int x = 0; x < grid.gridWidth; x++)
		{
			for (int y = 0; y < grid.gridHeight; y++)
			{
				ComputerNode node = grid.currentNode(new Vector2(x, y));
				if (node != null && test(node))
					return node;
			}
		}
		return null;
	}

	/// <summary>
	/// Clicks the player one node a turn along the shortest walk that keeps off the enemies, until it
	/// stands on the piece's cell, or next to it unless onto is set; a piece that moves is followed.
	/// </summary>
	static void walk(GridManager grid, GridPiece piece, bool onto)
	{
		waitForPlayer(grid);
		while (onto ? grid.player.gridPos != piece.gridPos : !grid.currentNode(grid.player.gridPos).isNeighboringPos(piece.gridPos))
		{
			Vector2[] path = grid.findAStarPath(grid.player.gridPos, piece.gridPos, delegate(Vector2 step) {
				return grid.enemies.Exists(delegate(GridPiece enemy) { return enemy.gridPos == step; }) ? 1000 : 1;
			});
			click(grid.toWorldPos(path[1]));
			Assert.Equal(path[1], grid.player.nextPoint);
			waitForPlayer(grid);
		}
	}

	/// <summary>
	/// Walks next to each enemy (after it, where it moves) and frags its node with the frag
	/// program, until none is left.
	/// </summary>
	static void fragAllEnemies(GridManager grid)
	{
		FragProgram frag = single<FragProgram>();
		while (grid.enemies.Count > 0)
		{
			GridPiece enemy = grid.enemies[0];
			walk(grid, enemy, false);
			frag.SendMessage("programClicked");
			Assert.True(frag.selected);
			click(grid.toWorldPos(enemy.gridPos));
			Assert.False(enemy.alive);
			for (int i = 0; i < 120 && grid.enemies.Contains(enemy); i++)
				frames(1);
		}
	}
}
