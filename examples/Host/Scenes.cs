using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The scenes the host can set up, as Unity would load them from the project: each object a scene
/// or prefab would hold, with blank placeholders for art and sound.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// What every scene has: the one audio object (kept through loads once made) and a main camera
	/// with the game's camera effects.
	/// </summary>
	public static void globals()
	{
		if (GlobalAudio.instance == null)
		{
			GameObject audio = EngineHost.newPrefab("GlobalAudio");
			audio.AddComponent<AudioSource>();
			GlobalAudio globalAudio = audio.AddComponent<GlobalAudio>();
			globalAudio.dungeonMusicSource = channel(audio, "DungeonMusic");
			globalAudio.battleMusicSource = channel(audio, "BattleMusic");
			globalAudio.woodsMusicSource = channel(audio, "WoodsMusic");
			globalAudio.glitchAudioSource = channel(audio, "GlitchAudio");
			globalAudio.glitchAudioSource.clip = new AudioClip();
			globalAudio.glitchAudioSource.loop = true;
			globalAudio.nodeAudioSource = channel(audio, "NodeAudio");
			Object.Instantiate(audio);
		}
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 0f, -10f);
		camera.AddComponent<Camera>();
		camera.AddComponent<ScreenShake>();
		camera.AddComponent<GlitchCameraEffect>();
		camera.AddComponent<ShutdownCameraEffect>();
	}

	/// <summary>
	/// Registers the scenes below under the names the game loads them by, the item table's prefabs
	/// under its paths, and the desktop networks' zones under the level names their icons list.
	/// </summary>
	public static void register()
	{
		EngineHost.registerScene("Login", login);
		EngineHost.registerScene("Hub", hub);
		EngineHost.registerScene("DungeonCrawl", dungeonCrawl);
		EngineHost.registerScene("Hack3", battle);
		EngineHost.registerScene("Credits", globals);
		items();
		localnet();
		ratnet();
		badgehall();
		registerLegacy();
	}

	/// <summary>
	/// The save-slot screen: a button a slot, delete, sound and fullscreen.
	/// </summary>
	public static void login()
	{
		globals();
		Camera.main.orthographicSize = 20f;
		GameObject root = new GameObject("Login");
		Login login = root.AddComponent<Login>();
		login.clickSound = new AudioClip();
		login.titleText = text(root.transform, "", 0f, 15f);
		login.slotTexts = new tk2dTextMesh[3];
		for (int i = 0; i < 3; i++)
			login.slotTexts[i] = label(button(root.transform, "", 0f, 8f - 6f * i, root, "pickSlot" + (i + 1)));
		button(root.transform, "delete", 0f, -12f, root, "deletePressed");
		login.muteText = label(button(root.transform, "", -16f, -12f, root, "mutePressed"));
		login.fullscreenText = label(button(root.transform, "", 16f, -12f, root, "fullscreenPressed"));
	}

	/// <summary>
	/// The desktop: HubLoader with the hub prefab, and HubManager with its windows (transition, text,
	/// password, folder, quit menu) and icons: the DOCS folder (with a subfolder and a small maze),
	/// PSWD.TXT, the locked SECRETS folder (with an archive), the banks, the LOCALNET, RATNET and
	/// BADGEHALL networks and quit. Hidden windows wait at y -48, as the game slides them.
	/// </summary>
	public static void hub()
	{
		globals();
		Camera.main.orthographicSize = 20f;
		new GameObject("HubLoader").AddComponent<HubLoader>().hubPrefab = hubPrefab();

		GameObject root = new GameObject("HubManager");
		HubManager manager = root.AddComponent<HubManager>();
		manager.clickSound = new AudioClip();
		manager.dialupSound = new AudioClip();
		manager.inventoryBackQuad = child(root.transform, "InventoryBackQuad", 0f, 0f, false);

		manager.transitionWindow = child(root.transform, "TransitionWindow", 0f, -48f, true);
		manager.transitionLoadingText = text(manager.transitionWindow.transform, "", 0f, 2f);
		manager.transitionAlertText = text(manager.transitionWindow.transform, "", 0f, -2f);

		GameObject textWindow = child(root.transform, "TextWindow", 0f, -48f, true);
		manager.textWindow = textWindow.AddComponent<HubTextWindow>();
		manager.textWindow.isUp = false;
		manager.textWindow.clickSound = new AudioClip();
		manager.textWindow.closeButton = closeButton(textWindow, out manager.textWindow.closeButtonSprite);
		manager.textWindow.titleText = text(textWindow.transform, "", 0f, 10f);
		manager.textWindow.bodyText = scrollingText(textWindow.transform, -18f, 8f);
		manager.textWindow.moreText = text(textWindow.transform, "", 0f, -10f).gameObject;
		manager.textWindow.moreText.SetActive(false);

		GameObject passwordWindow = child(root.transform, "PasswordWindow", 0f, 0f, false);
		passwordWindow.AddComponent<AudioSource>();
		manager.passwordWindow = passwordWindow.AddComponent<HubPasswordWindow>();
		manager.passwordWindow.typeSound = new AudioClip();
		manager.passwordWindow.lockIcon = sprite(passwordWindow.transform, "LockIcon", 0f, 4f);
		manager.passwordWindow.securityLevelText = text(passwordWindow.transform, "", 0f, 1f);
		manager.passwordWindow.passwordEntryText = text(passwordWindow.transform, "", 0f, -2f);
		manager.passwordWindow.checkMark = child(passwordWindow.transform, "CheckMark", 6f, -2f, false);
		manager.passwordWindow.xMark = child(passwordWindow.transform, "XMark", 6f, -2f, false);

		manager.quitMenu = child(root.transform, "QuitMenu", 0f, 0f, false);
		text(manager.quitMenu.transform, "quit?", 0f, -4f);
		button(manager.quitMenu.transform, "reset", -8f, -10f, root, "resetPressed");
		button(manager.quitMenu.transform, "shutdown", 0f, -10f, root, "shutdownPressed");
		button(manager.quitMenu.transform, "no", 8f, -10f, root, "quitNoPressed");

		GameObject folderWindow = child(root.transform, "FolderWindow", 0f, -48f, true);
		manager.folderWindow = folderWindow.AddComponent<FolderWindow>();
		manager.folderWindow.clickSound = new AudioClip();
		manager.folderWindow.woodsMusicClip = new AudioClip();
		manager.folderWindow.closeButton = closeButton(folderWindow, out manager.folderWindow.closeButtonSprite);
		manager.folderWindow.titleText = text(folderWindow.transform, "", 0f, 10f);
		Transform docs = folder(folderWindow, "Docs");
		Transform games = folder(folderWindow, "Games");
		Transform woods = folder(folderWindow, "Woods");
		Transform deepWoods = folder(folderWindow, "DeepWoods");
		Transform secrets = folder(folderWindow, "Secrets");
		folderIcon(docs, "GAMES", -12f, 4f, games, "buttonPressed");
		folderIcon(games, "WOODS", -12f, 4f, woods, "enterMazeButtonPressed");
		button(games, "..", 12f, 4f, folderWindow, "activateLastFolder");
		folderIcon(woods, "DEEPER", -12f, 4f, deepWoods, "buttonPressed");
		button(woods, "..", 12f, 4f, folderWindow, "activateLastFolderAndLeaveMaze");
		button(deepWoods, "EXIT", -12f, 4f, folderWindow, "returnToMazeEntrance");
		RarFileButton archive = button(secrets, "ARCHIVE.RAR", -12f, 4f, null, "unlockRarFile").AddComponent<RarFileButton>();
		archive.appearSound = new AudioClip();
		archive.appearPrefab = EngineHost.newPrefab("Appear");
		archive.appearPrefab.AddComponent<ScaleOutAndDestroy>();
		archive.filesToUnlock = new GameObject[] { icon(secrets, "NOTES.TXT", -4f, 4f), icon(secrets, "LOG.TXT", 4f, 4f) };
		foreach (GameObject file in archive.filesToUnlock)
			file.SetActive(false);
		manager.secretsFolder = secrets;
		manager.secretsTitle = "SECRETS";

		folderIcon(root.transform, "DOCS", -22f, 14f, docs, "buttonPressed");
		button(root.transform, "PSWD.TXT", -22f, 8f, null, "buttonPressed").AddComponent<PasswordFileButton>();
		GameObject secretsIcon = folderIcon(root.transform, "SECRETS", -22f, 2f, secrets, "buttonPressed");
		PasswordLock secretsLock = child(secretsIcon.transform, "Lock", 0f, 0f, true).AddComponent<PasswordLock>();
		secretsLock.securityLevel = 1;
		secretsLock.lockName = "secrets1";
		button(root.transform, "BANK", 22f, 14f, root, "openBankWindow");
		button(root.transform, "PROGRAMS", 22f, 8f, root, "openProgramBankWindow");
		network(root.transform, "LOCALNET", 2f, "Localnet", LOCALNET_ZONE_1, LOCALNET_ZONE_2);
		network(root.transform, "RATNET", -4f, "RatNet", RATNET_ENTRY, RATNET_GATE, RATNET_BOSS, RATNET_VAULT, RATNET_ARCHIVE);
		network(root.transform, "BADGEHALL", -10f, "Badgehall", BADGE_HALL, WITCH_ROOM);
		button(root.transform, "QUIT", 22f, -14f, root, "maybeQuitPressed");
	}

	/// <summary>
	/// A network's icon on the right of the desktop: its name, its zones by level name, and the
	/// mark it shows once the network is done.
	/// </summary>
	static void network(Transform desktop, string label, float y, string name, params string[] levelNames)
	{
		DungeonAccessButtonResourceLoad network = button(desktop, label, 22f, y, null, "buttonPressed").AddComponent<DungeonAccessButtonResourceLoad>();
		network.dungeonName = name;
		network.dungeonLevelNames = levelNames;
		network.bgMusic = new AudioClip();
		network.dungeonCheckMark = text(network.transform, "(done)", 0f, -2f).gameObject;
		network.dungeonCheckMark.SetActive(false);
	}

	static GameObject _hubPrefab;

	/// <summary>
	/// The hub prefab, made once: PersistentHubManager with the lookups, the quit-confirm window,
	/// the inventory and item bank (four slots each) and the program inventory and bank, placed
	/// where the banks slide from. Passwords are placeholders, one a security level (0 to 9).
	/// </summary>
	public static GameObject hubPrefab()
	{
		if (_hubPrefab != null)
			return _hubPrefab;
		GameObject hub = EngineHost.newPrefab("Hub");
		_hubPrefab = hub;
		PersistentHubManager manager = hub.AddComponent<PersistentHubManager>();
		hub.AddComponent<LevelLookup>().levelNames = new string[0];
		hub.AddComponent<FollowingEnemyLookup>().followingEnemyPrefabs = new GameObject[0];
		manager.clickSound = new AudioClip();
		manager.pixelSnapSpriteMaterial = new Material();
		manager.nodePaletteMaterials = new Material[] { new Material() };
		manager.windowPaletteMaterials = new Material[] { new Material() };
		manager.nodeNormalLineMaterials = new Material[] { new Material() };
		manager.nodeAnimLineMaterials = new Material[] { new Material() };
		manager.nodeScreenMaterials = new Material[] { new Material() };
		manager.genericEnemyNames = new string[] { "enemy" };
		manager.passwords = new string[10];
		for (int i = 0; i < manager.passwords.Length; i++)
			manager.passwords[i] = "password" + i;
		manager.fakePasswords1 = new string[] { "guess" };
		manager.fakePasswords2 = new string[] { "word" };

		manager.quitConfirmWindow = child(hub.transform, "QuitConfirmWindow", 0f, 0f, false);
		text(manager.quitConfirmWindow.transform, "quit?", 0f, -4f);
		button(manager.quitConfirmWindow.transform, "yes", -8f, -10f, hub, "quitYesPressed");
		button(manager.quitConfirmWindow.transform, "shutdown", 0f, -10f, hub, "shutdownYesPressed");
		button(manager.quitConfirmWindow.transform, "no", 8f, -10f, hub, "quitNoPressed");

		manager.inventory = child(hub.transform, "Inventory", 0f, -59.375f, true).AddComponent<Inventory>();
		manager.inventory._slots = itemSlots(manager.inventory.transform);
		manager.itemBank = child(hub.transform, "ItemBank", 0f, -43f, true).AddComponent<ItemBank>();
		manager.itemBank._slots = itemSlots(manager.itemBank.transform);
		button(manager.itemBank.transform, "close", 10f, 0f, hub, "bankCloseButtonPressed");

		manager.programInventory = child(hub.transform, "ProgramInventory", -8f, -16f, false).AddComponent<ProgramInventory>();
		manager.programInventory._slots = programSlots(manager.programInventory.transform, 3);
		manager.programInventory.programHoverWindow = child(manager.programInventory.transform, "HoverWindow", 6.75f, 0f, false).transform;
		manager.programInventory.programHoverText = text(manager.programInventory.programHoverWindow, "", 0f, 0f);
		manager.programBank = child(hub.transform, "ProgramBank", -48f, 0f, true).AddComponent<ProgramBank>();
		manager.programBank._slots = programSlots(manager.programBank.transform, 4);
		button(manager.programBank.transform, "close", 0f, -10f, hub, "progBankCloseButtonPressed");
		return hub;
	}

	// ---- a network: the dungeon, its zones and the battle ----

	public const string LOCALNET_ZONE_1 = "Levels/Localnet/zone_1";
	public const string LOCALNET_ZONE_2 = "Levels/Localnet/zone_2";

	/// <summary>
	/// A network's zones: DungeonLoader with the dungeon prefab, and the quit button that asks the
	/// hub object for its quit confirm.
	/// </summary>
	public static void dungeonCrawl()
	{
		globals();
		Camera.main.orthographicSize = 24f;
		GameObject root = new GameObject("DungeonLoader");
		root.AddComponent<DungeonLoader>().dungeonPrefab = dungeonPrefab();
		button(root.transform, "QUIT", 26f, -20f, PersistentHubManager.instance.gameObject, "maybeOpenQuitConfirm");
	}

	/// <summary>
	/// The dungeon prefab, made once: the grid manager with its HUD left of the map (money, health,
	/// the login program, the item buttons), its windows (battle transition, lose, leaving, confirm,
	/// chat, text) and its prefabs.
	/// </summary>
	public static GameObject dungeonPrefab()
	{
		return prefab("Dungeon", delegate(GameObject root) {
			GameObject gridObj = child(root.transform, "Grid", 0f, 0f, true);
			gridObj.AddComponent<AudioSource>();
			DungeonGridManager g = gridObj.AddComponent<DungeonGridManager>();
			g.battleMusic = new AudioClip();
			g.battleTransitionSound = new AudioClip(1f);
			g.moneyText = text(root.transform, "", -22f, 20f);
			g.moneyPulseText = g.moneyText.gameObject.AddComponent<PulseText>();
			g.healthText = text(root.transform, "", -22f, 17f).gameObject.AddComponent<PulseText>();
			g.moveMoneyText = text(root.transform, "", -22f, 14f);
			g.securityIncreaseText = text(root.transform, "", -22f, 11f).gameObject.AddComponent<GlitchText>();
			g.statusBar = child(root.transform, "StatusBar", -22f, 8f, true).AddComponent<StatusBar>();
			g.ballZapPrefab = blankPrefab();
			g.whiteFlash = sprite(root.transform, "WhiteFlash", 0f, 0f).gameObject;
			g.whiteFlash.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);

			GameObject dig = button(root.transform, "login", -22f, 2f, null, "programClicked");
			dig.AddComponent<AudioSource>();
			g.digProgram = dig.AddComponent<DungeonDigProgram>();
			g.digProgram.cost = 10;
			g.digProgram.addToProgramInventory = false;
			g.digProgram.programText = label(dig);
			g.digProgram.dustPrefab = blankPrefab();
			g.digProgram.flyTextPrefab = flyTextPrefab();
			g.itemOpenButton = button(root.transform, "items", -22f, -4f, gridObj, "itemButtonPressed");
			g.itemCloseButton = button(root.transform, "close", -22f, -4f, gridObj, "itemCancelButtonPressed");
			g.itemCloseButton.SetActive(false);
			g.inventoryWindow = child(root.transform, "SceneInventory", 0f, 0f, true).AddComponent<Inventory>();
			g.inventoryWindow._slots = new InventorySlot[0];

			g.battleTransitionWindow = child(root.transform, "BattleTransition", 0f, -48f, true);
			g.battleWindowText = text(g.battleTransitionWindow.transform, "", 0f, 2f);
			g.battleAlertText = text(g.battleTransitionWindow.transform, "", 0f, -2f);
			g.loseWindow = child(root.transform, "LoseWindow", 0f, -48f, true);
			button(g.loseWindow.transform, "retry", -6f, -2f, gridObj, "retryButtonPressed");
			button(g.loseWindow.transform, "leave", 6f, -2f, gridObj, "quitButtonPressed");
			g.leavingNetworkWindow = child(root.transform, "Leaving", 0f, 0f, false);
			g.leavingNetworkText = text(g.leavingNetworkWindow.transform, "", -10f, 8f);

			GameObject confirm = child(root.transform, "Confirm", 0f, 0f, false);
			g.confirmWindow = confirm.AddComponent<ConfirmWindow>();
			g.confirmWindow.promptText = text(confirm.transform, "", 0f, 2f);
			button(confirm.transform, "yes", -6f, -4f, confirm, "yesButtonPressed");
			button(confirm.transform, "no", 6f, -4f, confirm, "noButtonPressed");

			GameObject chat = child(root.transform, "ChatWindow", 0f, -48f, true);
			g.dungChatWindow = chat.AddComponent<DungeonChatWindow>();
			g.dungChatWindow.spriteNames = new string[0];
			g.dungChatWindow.sprites = new Sprite[0];
			g.dungChatWindow.inactiveSprite = new Sprite();
			g.dungChatWindow.normalSprite = new Sprite();
			g.dungChatWindow.closeButtonSprite = sprite(chat.transform, "Close", 17f, 10f);
			g.dungChatWindow.closeButton = g.dungChatWindow.closeButtonSprite.gameObject.AddComponent<SelranexButton>();
			g.dungChatWindow.closeButton.targetObject = chat;
			g.dungChatWindow.closeButton.messageName = "closeButtonPressed";
			g.dungChatWindow.titleText = text(chat.transform, "", 0f, 10f);
			g.dungChatWindow.chatbox1 = chatbox(chat.transform, "Box1");
			g.dungChatWindow.chatbox2 = chatbox(chat.transform, "Box2");

			GameObject textWindow = child(root.transform, "TextWindow", 0f, -48f, true);
			g.dungTextWindow = textWindow.AddComponent<DungeonTextWindow>();
			g.dungTextWindow.isUp = false;
			g.dungTextWindow.closeButton = closeButton(textWindow, out g.dungTextWindow.closeButtonSprite);
			g.dungTextWindow.titleText = text(textWindow.transform, "", 0f, 10f);
			g.dungTextWindow.bodyText = scrollingText(textWindow.transform, -18f, 8f);
			g.dungTextWindow.moreText = text(textWindow.transform, "", 0f, -10f).gameObject;

			GameObject itemGet = child(root.transform, "ItemGetWindow", 0f, -48f, true);
			itemGet.AddComponent<SpriteRenderer>();
			ItemGetWindow window = itemGet.AddComponent<ItemGetWindow>();
			blanks(window);
			g.itemGetWindow = window;
			window.titleText = text(itemGet.transform, "", 0f, 10f);
			window.getText = text(itemGet.transform, "", 0f, 7f);
			window.itemGetObjs = child(itemGet.transform, "Item", 0f, 0f, true);
			window.itemSprite = sprite(window.itemGetObjs.transform, "Picture", -12f, 2f);
			window.quantityText = text(window.itemGetObjs.transform, "", -12f, -1f);
			window.descriptionText = text(window.itemGetObjs.transform, "", -8f, 3f);
			window.programGetObjs = child(itemGet.transform, "Program", 0f, 0f, false);
			window.programSprite = sprite(window.programGetObjs.transform, "Picture", -12f, 2f);
			window.programNameText = text(window.programGetObjs.transform, "", -12f, -1f);
			window.programDescriptionText = text(window.programGetObjs.transform, "", -8f, 3f);
			window.closeButton = closeButton(itemGet, out window.closeButtonSprite);
			window.closeButtonSpriteFlash = sprite(itemGet.transform, "CloseFlash", 17f, 10f);
		});
	}

	/// <summary>
	/// A chat post's box: who wrote it (name, posts, member since, avatar) and the text.
	/// </summary>
	static Chatbox chatbox(Transform window, string name)
	{
		Chatbox box = child(window, name, 0f, 0f, true).AddComponent<Chatbox>();
		box.userNameText = text(box.transform, "", -16f, 2f);
		box.postsText = text(box.transform, "", -16f, 0f);
		box.sinceText = text(box.transform, "", -16f, -2f);
		box.userSprite = sprite(box.transform, "Avatar", -12f, 0f);
		box.bodyText = scrollingText(box.transform, -8f, 2f);
		return box;
	}

	/// <summary>
	/// A window's body text, typed out a character at a time with its sound.
	/// </summary>
	static BasicScrollingText scrollingText(Transform window, float x, float y)
	{
		GameObject body = text(window, "", x, y).gameObject;
		body.AddComponent<AudioSource>();
		BasicScrollingText scroll = body.AddComponent<BasicScrollingText>();
		scroll.typeSound = new AudioClip();
		scroll.scrollInterval = 0.01f;
		return scroll;
	}

	/// <summary>
	/// A dungeon node with its links, screen, alert sprite, border and the nine symbols (k icons for
	/// k buried neighbours).
	/// </summary>
	static GameObject nodePrefab()
	{
		return prefab("Node", delegate(GameObject node) {
			node.AddComponent<SpriteRenderer>().sprite = new Sprite();
			node.AddComponent<Animator>();
			DungeonComputerNode n = node.AddComponent<DungeonComputerNode>();
			n.normalSprite = n.yellowSprite = n.greenSprite = n.brightWarpSprite = new Sprite();
			links(n);
			n.distText = text(node.transform, "", 0f, 0f);
			n.screenSprite = sprite(node.transform, "Screen", 0f, 0f).gameObject;
			n.defconSprite = sprite(node.transform, "Defcon", 0f, 0f).gameObject;
			n.selectedSpriteAnim = sprite(node.transform, "Selected", 0f, 0f).gameObject.AddComponent<Animator>();
			n.dataTransferPrefab = n.smilingFacePrefab = n.zapPrefab = n.explosionPrefab = blankPrefab();
			NodeSymbols[] symbols = new NodeSymbols[9];
			for (int k = 0; k < 9; k++)
			{
				symbols[k] = child(node.transform, "Symbol" + k, 0f, 0f, false).AddComponent<NodeSymbols>();
				symbols[k].dataInPrefab = blankPrefab();
				for (int i = 0; i < k; i++)
					sprite(symbols[k].transform, "Icon", 0f, 0f).gameObject.AddComponent<NodeSymbol>();
			}
			n.zeroSymbol = symbols[0];
			n.oneSymbol = symbols[1];
			n.twoSymbol = symbols[2];
			n.threeSymbol = symbols[3];
			n.fourSymbol = symbols[4];
			n.fiveSymbol = symbols[5];
			n.sixSymbol = symbols[6];
			n.sevenSymbol = symbols[7];
			n.eightSymbol = symbols[8];
		});
	}

	/// <summary>
	/// A node's eight links, up first and on clockwise, each a line sprite with its animations.
	/// </summary>
	static void links(ComputerNode node)
	{
		GameObject[] lines = new GameObject[8];
		for (int i = 0; i < 8; i++)
		{
			lines[i] = sprite(node.transform, "Line" + i, 0f, 0f).gameObject;
			lines[i].AddComponent<Animator>();
		}
		node.upLine = lines[0];
		node.upRightLine = lines[1];
		node.rightLine = lines[2];
		node.downRightLine = lines[3];
		node.downLine = lines[4];
		node.downLeftLine = lines[5];
		node.leftLine = lines[6];
		node.upLeftLine = lines[7];
	}

	/// <summary>
	/// A zone prefab registered under its level name: a 3x3 network with every link, built by a
	/// DungeonMission whose designed objects (added with place) and player cell are fixed, or, not
	/// designed, generated from the seed.
	/// </summary>
	public static DungeonMission zone(string name, Vector2 playerCell, bool designed = true)
	{
		GameObject zoneObj = EngineHost.newPrefab(name);
		DungeonMission mission = zoneObj.AddComponent<DungeonMission>();
		mission.minWidth = mission.maxWidth = mission.minHeight = mission.maxHeight = 3;
		mission.minEnemies = mission.maxEnemies = 0;
		mission.numHighSecurity = 0;
		mission.numViruses = 0;
		mission.spawnStore = false;
		mission.ratVirusAllowed = false;
		mission._sparsity = 1f;
		mission.nodePrefab = nodePrefab();
		mission.playerPrefab = prefab("Player", delegate(GameObject player) {
			player.AddComponent<AudioSource>();
			player.AddComponent<Player>();
			sprite(player.transform, "Body", 0f, 0f).gameObject.AddComponent<Animator>();
		});
		mission.exitPrefab = prefab("Exit", delegate(GameObject exit) { piece<DungeonExit>(exit, 0f); });
		mission.enemyNames = new string[] { "GRUB" };
		mission.cluefiles = new string[0];
		mission.tilePrefabs = mission.lowEnergyTilePrefabs = mission.highCycleTilePrefabs = mission.startBattleTiles = new GameObject[0];
		mission.mustSpawnEnemies = mission.maybeSpawnEnemies = mission.buriedPrefabs = new GameObject[0];
		mission.buriedNums = new int[0];
		if (designed)
		{
			DesignedObjectGenerator generator = zoneObj.AddComponent<DesignedObjectGenerator>();
			generator.objectsParent = child(zoneObj.transform, "Objects", 0f, 0f, true).transform;
			generator.playerSpawnPos = playerCell;
		}
		EngineHost.registerPrefab(name, zoneObj);
		return mission;
	}

	/// <summary>
	/// A designed piece of the zone on the given cell; buried pieces come with alpha 0 (hidden).
	/// </summary>
	public static T place<T>(DungeonMission zone, Vector2 cell, float alpha) where T : GridPiece
	{
		float half = GridManager.CELL_SIZE / 2f;
		Transform objects = zone.GetComponent<DesignedObjectGenerator>().objectsParent;
		return piece<T>(child(objects, typeof(T).Name, cell.x * GridManager.CELL_SIZE + half, cell.y * GridManager.CELL_SIZE + half, true), alpha);
	}

	public static T piece<T>(GameObject obj, float alpha) where T : GridPiece
	{
		obj.AddComponent<AudioSource>();
		SpriteRenderer body = obj.AddComponent<SpriteRenderer>();
		body.sprite = new Sprite();
		body.color = new Color(1f, 1f, 1f, alpha);
		return obj.AddComponent<T>();
	}

	/// <summary>
	/// The desktop network's two zones. Zone 1: the player in the lower left corner, a buried
	/// treasure beside it, an NPC that talks in the lower right, a buried store in the upper left, an
	/// enemy in the upper right whose bug hides at battle cell (2,3), where the store's bomb gets it,
	/// and the exit buried in the middle of the top row; zone 2: the exit buried in the upper right.
	/// </summary>
	static void localnet()
	{
		DungeonMission first = zone(LOCALNET_ZONE_1, new Vector2(0, 0));
		first.tilePrefabs = tilesWithoutBombs();
		treasure(first, new Vector2(1, 0));
		BasicNPC npc = place<BasicNPC>(first, new Vector2(2, 0), 1f);
		npc.npcName = "Ada";
		npc.npcChatFilename = "Levels/Localnet/ada";
		store(place<DungeonStore>(first, new Vector2(0, 2), 0f));
		DungeonEnemy enemy = place<DungeonEnemy>(first, new Vector2(2, 2), 1f);
		enemy.enemyNames = new string[] { "BITBUG" };
		enemy.explosionPrefab = blankPrefab();
		GameObject bug = matchEnemyPrefab<GlitchEnemy>(4);
		bug.GetComponent<GlitchEnemy>().onRetreatChat = "Levels/Localnet/bugretreat";
		enemy.matchEnemyPrefabs = new GameObject[] { bug };
		place<DungeonExit>(first, new Vector2(1, 2), 0f);
		place<DungeonExit>(zone(LOCALNET_ZONE_2, new Vector2(0, 0)), new Vector2(2, 2), 0f);
	}

	/// <summary>
	/// A battle's tiles with no bombs among them, so that only a bomb the player brings can merge
	/// into none and stays where it is put.
	/// </summary>
	static GameObject[] tilesWithoutBombs()
	{
		return new GameObject[] { tilePrefab(MatchTile.MatchType.Research), tilePrefab(MatchTile.MatchType.Neighbor),
			tilePrefab(MatchTile.MatchType.Treasure), tilePrefab(MatchTile.MatchType.Battery), tilePrefab(MatchTile.MatchType.Computer) };
	}

	/// <summary>
	/// The store's window under the store, waiting below the screen, with its offers: an instant
	/// heal and a blood bomb.
	/// </summary>
	static void store(DungeonStore store)
	{
		GameObject windowObj = child(store.transform, "StoreWindow", 0f, 0f, true);
		StoreWindow window = windowObj.AddComponent<StoreWindow>();
		store.storeWindow = window;
		store.storeWindowStartPos = new Vector3(0f, -43f, 0f);
		window.storeObj = store;
		window.shopKeeperText = text(windowObj.transform, window.basicText, 0f, 8f);
		window.storeItemLocations = new Vector3[] { new Vector3(-4f, 0f, 0f), new Vector3(4f, 0f, 0f) };
		HealStoreItem heal = offer<HealStoreItem>("heal");
		heal.healthGainFlyTextPrefab = flyTextPrefab();
		StoreItem bomb = offer<StoreItem>("bomb");
		BloodBomb item = item<BloodBomb>("bloodbomb");
		item.tilePrefab = tilePrefab(MatchTile.MatchType.Frag);
		bomb.itemToSpawn = item.gameObject;
		window.storeItemPrefabs = new GameObject[] { heal.transform.parent.gameObject, bomb.transform.parent.gameObject };
		button(windowObj.transform, "leave", 0f, -6f, windowObj, "storeClosedButtonPressed");
	}

	/// <summary>
	/// A store offer: a button with its name that buys it, and its price below.
	/// </summary>
	static T offer<T>(string name) where T : StoreItem
	{
		GameObject offerButton = button(EngineHost.newPrefab("Offer").transform, name, 0f, 0f, null, "buyItemPressed");
		T item = offerButton.AddComponent<T>();
		item.costText = text(offerButton.transform, "", 0f, -1f);
		return item;
	}

	// ---- what the player owns, and the networks that give it ----

	static readonly string[] BADGES = { "apebadge", "eggbadge", "ratbadge", "squidbadge" };

	/// <summary>
	/// The cells of the badge hall where the badges hang, in the order of BADGES.
	/// </summary>
	public static readonly Vector2[] BADGE_CELLS = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(2, 0), new Vector2(2, 1) };

	/// <summary>
	/// The item table's prefabs under the paths of its Prefab column: the ape bomb, the pentagram,
	/// the four badges, each hung on its own cell of the badge hall, and the chat, egg and retreat
	/// programs. Retreat only unlocks the battle's retreat, so it takes no slot.
	/// </summary>
	static void items()
	{
		ApeBombInventoryItem apeBomb = item<ApeBombInventoryItem>("apebomb");
		apeBomb.usesQuantity = true;
		apeBomb.tilePrefab = tilePrefab(MatchTile.MatchType.ApeBomb);
		EngineHost.registerPrefab("Items/apebomb", apeBomb.gameObject);
		PentagramInventoryItem pentagram = item<PentagramInventoryItem>("pentagram");
		pentagram.usesQuantity = true;
		pentagram.tilePrefab = tilePrefab(MatchTile.MatchType.Pentagram);
		EngineHost.registerPrefab("Items/pentagram", pentagram.gameObject);
		for (int i = 0; i < BADGES.Length; i++)
		{
			BadgeInventoryItem badge = item<BadgeInventoryItem>(BADGES[i]);
			badge.isPermanent = true;
			badge.gridPosToUse = BADGE_CELLS[i];
			badge.badgePlacedPrefab = prefab("PlacedBadge", delegate(GameObject placed) { piece<GridPiece>(placed, 1f); });
			badge.ballZapPrefab = blankPrefab();
			EngineHost.registerPrefab("Items/" + BADGES[i], badge.gameObject);
		}
		program<ChatProgram>("chatprogram");
		program<EggProgram>("eggprogram");
		RetreatProgram retreat = program<RetreatProgram>("retreatprogram");
		retreat.addToProgramInventory = false;
		retreat.snapWhenReceived = false;
	}

	/// <summary>
	/// An item's prefab: its picture with its ID written on it, and the collider the inventory's
	/// pick finds.
	/// </summary>
	static T item<T>(string itemID) where T : InventoryItem
	{
		GameObject obj = EngineHost.newPrefab(itemID);
		obj.AddComponent<SpriteRenderer>().sprite = new Sprite(2f, 2f);
		obj.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
		text(obj.transform, itemID, 0f, 0f);
		T item = obj.AddComponent<T>();
		blanks(item);
		item.itemID = itemID;
		return item;
	}

	/// <summary>
	/// A program's prefab, registered under Programs/: an icon with its name that sends
	/// programClicked when clicked, at the table's cost (0).
	/// </summary>
	static T program<T>(string programID) where T : Program
	{
		GameObject obj = EngineHost.newPrefab(programID);
		obj.AddComponent<SpriteRenderer>().sprite = new Sprite(2f, 2f);
		obj.AddComponent<AudioSource>();
		T program = obj.AddComponent<T>();
		program.programID = programID;
		program.cost = 0;
		program.programText = text(obj.transform, programID, 0f, 0f);
		SelranexButton button = obj.AddComponent<SelranexButton>();
		button.targetObject = obj;
		button.messageName = "programClicked";
		button.targetScale = 1.1f;
		EngineHost.registerPrefab("Programs/" + programID, obj);
		return program;
	}

	public const string RATNET_ENTRY = "Levels/Ratnet/ratnet_entry";
	public const string RATNET_GATE = "Levels/Ratnet/ratnet_gate";
	public const string RATNET_BOSS = "Levels/Ratnet/rat_boss_level";
	public const string RATNET_VAULT = "Levels/Ratnet/ratnet_vault";
	public const string RATNET_ARCHIVE = "Levels/Ratnet/ratnet_archive";

	/// <summary>
	/// The rat network's five zones, the player starting in the lower left of each. The entry: the
	/// forum's intro text, shown once, and along the bottom row the egg badge buried under the
	/// player, a treasure and the exit. The gate: Gekko's event gives the egg program and the ape
	/// badge and opens the exit beside the player. The boss zone: rebuilds cost a fee, a treasure
	/// lies under the player, a store above it, and Gekko in the middle sells the battle's cycles;
	/// beating him opens the exit on his right. The vault
	/// gives the chat program and the rat badge and unlocks the desktop's secrets; the archive gives
	/// the retreat program and the squid badge. Each opens its exit beside the player.
	/// </summary>
	static void ratnet()
	{
		DungeonMission entry = zone(RATNET_ENTRY, new Vector2(0, 0));
		entry.gameObject.AddComponent<TownIntro>();
		BuriedItem eggBadge = place<BuriedItem>(entry, new Vector2(0, 0), 0f);
		typeof(BuriedItem).GetField("_itemToSpawn", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(eggBadge, Resources.Load("Items/eggbadge"));
		eggBadge.zapPrefab = blankPrefab();
		eggBadge.cashSound = new AudioClip();
		treasure(entry, new Vector2(1, 0));
		place<DungeonExit>(entry, new Vector2(2, 0), 0f);

		ratnetEvent(RATNET_GATE, "Levels/Ratnet/intro_event", "apebadge", "eggprogram");

		DungeonMission boss = zone(RATNET_BOSS, new Vector2(0, 0));
		boss.tilePrefabs = tilesWithoutBombs();
		RatTutorial fees = boss.gameObject.AddComponent<RatTutorial>();
		blanks(fees);
		fees.moneyGainFlyTextPrefab = flyTextPrefab();
		GameObject investment = child(boss.transform, "InvestmentWindow", 6f, -48f, true);
		fees.investmentWindow = investment.AddComponent<InvestmentWindow>();
		fees.investmentWindow.titleText = text(investment.transform, "INVEST", 0f, 6f);
		fees.investmentWindow.descriptionText = text(investment.transform, "", 0f, 3f);
		fees.investmentWindow.moneyText = text(investment.transform, "", 0f, -9f);
		button(investment.transform, "-", -5f, -9f, investment, "minusButtonPressed");
		button(investment.transform, "+", 5f, -9f, investment, "plusButtonPressed");
		button(investment.transform, "ok", -3f, -13f, investment, "okayButtonPressed");
		button(investment.transform, "cancel", 3f, -13f, investment, "cancelButtonPressed");
		treasure(boss, new Vector2(0, 0));
		store(place<DungeonStore>(boss, new Vector2(0, 1), 0f));
		RatDungeonBoss gekko = place<RatDungeonBoss>(boss, new Vector2(1, 1), 1f);
		gekko.cashSound = new AudioClip();
		gekko.npcName = "Gekko";
		gekko.enemyNames = new string[] { "GEKKO" };
		gekko.npcChatFilename = "Levels/Ratnet/ratboss";
		gekko.moneyGainFlyTextPrefab = flyTextPrefab();
		gekko.explosionPrefab = blankPrefab();
		gekko.onDefeatedFunction = "bossDefeated";
		GameObject rat = matchEnemyPrefab<GlitchEnemy>(1);
		rat.GetComponent<GlitchEnemy>().onRetreatChat = "Levels/Ratnet/ratretreat";
		gekko.matchEnemyPrefabs = new GameObject[] { rat };
		place<DungeonExit>(boss, new Vector2(2, 1), 0f).gameObject.SetActive(false);

		ratnetEvent(RATNET_VAULT, "Levels/Ratnet/rat_outro_event", "ratbadge", "chatprogram");
		ratnetEvent(RATNET_ARCHIVE, "Levels/Ratnet/archive_event", "squidbadge", "retreatprogram");
	}

	/// <summary>
	/// A zone whose event file plays when it loads and gives the item and the program of those IDs;
	/// its exit, beside the player, stays hidden until the event opens it.
	/// </summary>
	static void ratnetEvent(string name, string eventFile, string itemID, string programID)
	{
		DungeonMission mission = zone(name, new Vector2(0, 0));
		EventSequence sequence = mission.gameObject.AddComponent<EventSequence>();
		blanks(sequence);
		sequence.eventSequenceFile = eventFile;
		sequence.itemToGive = Resources.Load("Items/" + itemID) as GameObject;
		sequence.programToGive = Resources.Load("Programs/" + programID) as GameObject;
		place<DungeonExit>(mission, new Vector2(1, 0), 0f).gameObject.SetActive(false);
	}

	static void treasure(DungeonMission zone, Vector2 cell)
	{
		DungeonTreasure treasure = place<DungeonTreasure>(zone, cell, 0f);
		treasure.zapPrefab = blankPrefab();
		treasure.moneyGainFlyTextPrefab = flyTextPrefab();
	}

	public const string BADGE_HALL = "Levels/Endgame/badge_hall";
	public const string WITCH_ROOM = "Levels/Endgame/witch_room";

	/// <summary>
	/// The badge hall: the player starts in the middle of the left column, each badge hangs on its
	/// cell (BADGE_CELLS, along the wall from the lower left), and the special exit in the upper
	/// right opens once all four hang. Its event plays on arrival when the ape, rat and squid badges have been given. Then the
	/// witch's room, where the witch waits above the player.
	/// </summary>
	static void badgehall()
	{
		DungeonMission hall = zone(BADGE_HALL, new Vector2(0, 1));
		BadgeHall badges = hall.gameObject.AddComponent<BadgeHall>();
		EventSequence sequence = hall.gameObject.AddComponent<EventSequence>();
		blanks(sequence);
		sequence.requiresManualTrigger = true;
		sequence.eventSequenceFile = "Levels/Endgame/badge_hall_event";
		badges.specialExit = place<DungeonExit>(hall, new Vector2(2, 2), 0f).gameObject;
		badges.specialExit.SetActive(false);

		DungeonMission room = zone(WITCH_ROOM, new Vector2(1, 0));
		GlitchWitch witch = place<GlitchWitch>(room, new Vector2(1, 1), 1f);
		witch.npcName = "Witch";
		witch.enemyNames = new string[] { "WITCH" };
		witch.npcChatFilename = "Levels/Endgame/witch";
		witch.explosionPrefab = blankPrefab();
	}

	/// <summary>
	/// The battle (Hack3): the match manager (the board: what it places by cell sits under it) with
	/// its prefabs, the HUD and windows left of the board, and the retreat button on its right.
	/// Hidden windows wait at y -48, as the game slides them.
	/// </summary>
	public static void battle()
	{
		globals();
		Camera.main.orthographicSize = 20f;
		GameObject board = new GameObject("MatchManager");
		board.AddComponent<AudioSource>();
		MatchManager m = board.AddComponent<MatchManager>();
		blanks(m);
		m.explosionSource = child(board.transform, "ExplosionSound", 0f, 0f, true).AddComponent<AudioSource>();
		m.litSource = child(board.transform, "LitSound", 0f, 0f, true).AddComponent<AudioSource>();
		m.rumbleSource = child(board.transform, "RumbleSound", 0f, 0f, true).AddComponent<AudioSource>();
		List<GameObject> tiles = new List<GameObject>();
		foreach (MatchTile.MatchType type in new MatchTile.MatchType[] { MatchTile.MatchType.Research, MatchTile.MatchType.Neighbor,
			MatchTile.MatchType.Garbage, MatchTile.MatchType.Treasure, MatchTile.MatchType.Battery, MatchTile.MatchType.Computer,
			MatchTile.MatchType.Ice, MatchTile.MatchType.Frag, MatchTile.MatchType.BigFrag, MatchTile.MatchType.BiggestFrag,
			MatchTile.MatchType.ChargedBattery, MatchTile.MatchType.ApeBomb })
			tiles.Add(tilePrefab(type));
		m.everyTilePrefab = tiles.ToArray();
		m.tilePrefabs = m.lowEnergyTilePrefabs = m.highCycleTilePrefabs = tiles.GetRange(0, 6).ToArray();
		m.bigFragTilePrefab = tilePrefab(MatchTile.MatchType.BigFrag);
		m.biggestFragTilePrefab = tilePrefab(MatchTile.MatchType.BiggestFrag);
		m.ballZapPrefab = blankPrefab();
		m.energyGainFlyTextPrefab = m.moneyGainFlyTextPrefab = m.actionGainFlyTextPrefab = flyTextPrefab();
		m.energyGainFlySpritePrefab = m.moneyGainFlySpritePrefab = m.actionGainFlySpritePrefab = prefab("FlySprite", delegate(GameObject fly) {
			fly.AddComponent<SpriteRenderer>().sprite = new Sprite();
			fly.AddComponent<FlySprite>();
		});
		m.heldTileDropShadow = sprite(board.transform, "DropShadow", 0f, 0f);
		m.targetReticle = sprite(board.transform, "Reticle", 0f, 0f);
		m.targetReticle.gameObject.SetActive(false);
		m.resourcesText = text(board.transform, "", 0f, 0f).gameObject.AddComponent<PulseText>();
		m.localRedPulse = sprite(board.transform, "RedPulse", 0f, 0f).gameObject.AddComponent<PulseSprite>();
		m.inventoryWindow = child(board.transform, "SceneInventory", 0f, 0f, true).AddComponent<Inventory>();
		m.inventoryWindow._slots = new InventorySlot[0];

		Transform hud = new GameObject("HUD").transform;
		m.healthText = text(hud, "", -20f, 16f).gameObject.AddComponent<PulseText>();
		m.energyText = text(hud, "", -20f, 13f).gameObject.AddComponent<PulseText>();
		m.moneyText = text(hud, "", -20f, 10f).gameObject.AddComponent<PulseText>();
		m.actionsText = text(hud, "", -20f, 6f).gameObject.AddComponent<PulseText>();
		m.bigActionsTextParent = sprite(hud, "BigCycles", -12f, 7f).gameObject.AddComponent<RadialExpandSprite>();
		m.bigActionsText = text(m.bigActionsTextParent.transform, "", 0f, 0f).gameObject.AddComponent<GlitchText>();
		m.currentEnemyWindow = child(hud, "CurrentEnemy", -20f, 1f, true).transform;
		m.nextEnemyWindow = child(hud, "NextEnemy", -14f, 1f, true).transform;
		m.enemyHealthText = text(hud, "", -20f, -2f);
		m.itemOpenButton = button(hud, "items", -20f, -8f, board, "itemButtonPressed");
		m.itemCloseButton = button(hud, "close", -20f, -8f, board, "itemCancelButtonPressed");
		m.itemCloseButton.SetActive(false);
		m.hoverItem = sprite(hud, "HoverItem", 0f, 0f);
		m.tooltip = child(hud, "Tooltip", -16f, -14f, true);
		m.tooltipText = text(m.tooltip.transform, "", 0f, 0f);
		m.smallTooltip = child(hud, "SmallTooltip", -16f, -14f, true);
		m.smallTooltipText = text(m.smallTooltip.transform, "", 0f, 0f);
		m.whiteFlash = sprite(hud, "WhiteFlash", 0f, 0f).gameObject;
		m.enemyStatusWindow = child(hud, "EnemyStatus", -16f, -18f, false);
		m.enemyNameText = text(m.enemyStatusWindow.transform, "", 0f, 1f);
		m.enemyDefeatedText = text(m.enemyStatusWindow.transform, "", 0f, -1f);
		m.enemyPortraitSprite = sprite(m.enemyStatusWindow.transform, "Portrait", -6f, 0f);

		m.loseWindow = child(hud, "LoseWindow", 0f, -48f, true);
		button(m.loseWindow.transform, "retry", -6f, -2f, board, "retryButtonPressed");
		button(m.loseWindow.transform, "leave", 6f, -2f, board, "dangButtonPressed");
		m.winWindow = child(hud, "WinWindow", 0f, -48f, true);
		m.winOkayButton = button(m.winWindow.transform, "ok", 0f, -2f, board, "winButtonPressed");
		m.winOkayButton.SetActive(false);
		m.battleTransitionWindow = child(hud, "BattleTransition", 0f, -48f, true);
		m.battleWindowText = text(m.battleTransitionWindow.transform, "", 0f, 2f);
		m.battleAlertText = text(m.battleTransitionWindow.transform, "", 0f, -2f);
		m.leavingNetworkWindow = child(hud, "Leaving", 0f, -48f, false);
		m.leavingNetworkText = text(m.leavingNetworkWindow.transform, "", -10f, 8f);
		GameObject approach = child(hud, "ApproachWindow", 0f, -48f, true);
		m.enemyApproachWindow = approach.AddComponent<EnemyApproachWindow>();
		blanks(m.enemyApproachWindow);
		m.enemyApproachWindow.nameText = text(approach.transform, "", 0f, 4f);
		m.enemyApproachWindow.behaviorText = text(approach.transform, "", 0f, 0f);
		m.enemyApproachWindow.enemySprite = sprite(approach.transform, "Picture", -8f, 4f);
		m.enemyNames = new string[] { "GRUB" };
		m.enemyDefeatPhrases = new string[] { "Argh!" };
		m.enemyTauntPhrases = new string[] { "Gotcha!" };
		m.enemyUnhurtPhrases = new string[] { "Ha!" };

		new GameObject("TileDatabase").AddComponent<TileDatabase>();

		GameObject retreatObj = button(hud, "retreat", 22f, -6f, null, "retreatButtonPressed");
		RetreatButton retreat = retreatObj.AddComponent<RetreatButton>();
		retreat.energySymbolPrefab = m.energyGainFlySpritePrefab;
		retreat.retreatButtonText = label(retreatObj);
		retreat.barSprite = sprite(retreatObj.transform, "Bar", 0f, -2f);
	}

	/// <summary>
	/// A battle tile of the given type, made once, with its sprite on a child where the tile slides
	/// it; bombs explode when tapped, a big one over its 3x3 block; trash burns beside ice.
	/// </summary>
	public static GameObject tilePrefab(MatchTile.MatchType type)
	{
		return prefab(type + "Tile", delegate(GameObject tileObj) {
			MatchTile tile;
			if (type == MatchTile.MatchType.Frag || type == MatchTile.MatchType.BigFrag || type == MatchTile.MatchType.BiggestFrag
				|| type == MatchTile.MatchType.ApeBomb)
			{
				MatchFragTile frag = type == MatchTile.MatchType.BigFrag ? tileObj.AddComponent<MatchBigFragTile>()
					: type == MatchTile.MatchType.BiggestFrag ? tileObj.AddComponent<MatchBiggestFragTile>() : tileObj.AddComponent<MatchFragTile>();
				frag.explosionPrefab = explosionPrefab();
				tile = frag;
			}
			else if (type == MatchTile.MatchType.Garbage)
			{
				MatchTrashTile trash = tileObj.AddComponent<MatchTrashTile>();
				trash.litSound = new AudioClip();
				trash.flamePrefab = prefab("Flame", delegate(GameObject flame) {
					sprite(flame.transform, "Sprite", 0f, 0f);
					flame.AddComponent<MatchFlame>();
					flame.AddComponent<ClipEnd>();
				});
				tile = trash;
			}
			else
				tile = tileObj.AddComponent<MatchTile>();
			tile.matchType = type;
			tile.tileID = type.ToString().ToLower();
			tile.flyTextPrefab = tile.nothingFlyTextPrefab = flyTextPrefab();
			tile.clickMeTextPrefab = blankPrefab();
			tile.useDatabaseDescription = true;
			sprite(tileObj.transform, "Sprite", 0f, 0f);
		});
	}

	/// <summary>
	/// A bomb's blast: it takes what shares its cell and ends when its clip does.
	/// </summary>
	static GameObject explosionPrefab()
	{
		return prefab("Explosion", delegate(GameObject explosion) {
			sprite(explosion.transform, "Sprite", 0f, 0f);
			explosion.AddComponent<MatchExplosion>();
			explosion.AddComponent<ClipEnd>();
		});
	}

	/// <summary>
	/// A battle enemy that stays put, gives the player the cycles a round (1 after an ambush) and
	/// hits for 1 when they run out; its picture sits in the status bar.
	/// </summary>
	public static GameObject matchEnemyPrefab<T>(int cycles) where T : MatchEnemy
	{
		GameObject status = EngineHost.newPrefab("EnemyStatus");
		status.AddComponent<EnemyStatusSprite>().shakeObj = sprite(status.transform, "Picture", 0f, 0f).transform;
		GameObject prefab = EngineHost.newPrefab("Enemy");
		prefab.AddComponent<AudioSource>();
		prefab.AddComponent<SpriteRenderer>().sprite = new Sprite();
		MatchEnemy enemy = prefab.AddComponent<T>();
		blanks(enemy);
		enemy.playerActions = cycles;
		enemy.playerSneakAttackActions = 1;
		enemy.statusBarSpritePrefab = status;
		enemy.explosionPrefab = blankPrefab();
		return prefab;
	}

	/// <summary>
	/// A blank clip or sprite in each of the component's sound and picture fields, as a scene gives
	/// each its own.
	/// </summary>
	public static void blanks(Component component)
	{
		foreach (FieldInfo field in component.GetType().GetFields())
		{
			if (field.FieldType == typeof(AudioClip))
				field.SetValue(component, new AudioClip());
			else if (field.FieldType == typeof(Sprite))
				field.SetValue(component, new Sprite());
		}
	}

	public static GameObject blankPrefab()
	{
		return prefab("Blank", delegate { });
	}

	public static GameObject flyTextPrefab()
	{
		return prefab("FlyText", delegate(GameObject fly) {
			fly.AddComponent<tk2dTextMesh>();
			fly.AddComponent<FlyText>();
		});
	}

	static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

	/// <summary>
	/// The prefab kept under that key, made once (and again once EngineHost.reset has destroyed it).
	/// </summary>
	static GameObject cached(string key, System.Func<GameObject> make)
	{
		GameObject made;
		if (!_prefabs.TryGetValue(key, out made) || made == null)
		{
			made = make();
			_prefabs[key] = made;
		}
		return made;
	}

	/// <summary>
	/// The prefab of that name, built once by build.
	/// </summary>
	static GameObject prefab(string name, System.Action<GameObject> build)
	{
		return cached(name, delegate {
			GameObject made = EngineHost.newPrefab(name);
			build(made);
			return made;
		});
	}

	static InventorySlot[] itemSlots(Transform parent)
	{
		InventorySlot[] slots = new InventorySlot[4];
		for (int i = 0; i < slots.Length; i++)
		{
			GameObject slot = child(parent, "Slot" + i, -6f + 4f * i, 0f, true);
			slots[i] = slot.AddComponent<InventorySlot>();
			slots[i].quantityText = text(slot.transform, "", 1f, -1f);
			slots[i].quantityText.gameObject.SetActive(false);
		}
		return slots;
	}

	static ProgramInventorySlot[] programSlots(Transform parent, int count)
	{
		ProgramInventorySlot[] slots = new ProgramInventorySlot[count];
		for (int i = 0; i < count; i++)
			slots[i] = child(parent, "Slot" + i, 0f, 6f - 4f * i, true).AddComponent<ProgramInventorySlot>();
		return slots;
	}

	/// <summary>
	/// A child at a local position; parented before anything is added, so that a prefab's parts
	/// get no messages.
	/// </summary>
	static GameObject child(Transform parent, string name, float x, float y, bool active)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0f);
		go.SetActive(active);
		return go;
	}

	static tk2dTextMesh text(Transform parent, string shown, float x, float y)
	{
		tk2dTextMesh mesh = child(parent, "Text", x, y, true).AddComponent<tk2dTextMesh>();
		mesh.text = shown;
		mesh.Commit();
		return mesh;
	}

	static SpriteRenderer sprite(Transform parent, string name, float x, float y)
	{
		SpriteRenderer renderer = child(parent, name, x, y, true).AddComponent<SpriteRenderer>();
		renderer.sprite = new Sprite(3f, 3f);
		return renderer;
	}

	/// <summary>
	/// An icon: a blank 3 by 3 sprite with its name written on it.
	/// </summary>
	static GameObject icon(Transform parent, string name, float x, float y)
	{
		GameObject go = sprite(parent, name, x, y).gameObject;
		text(go.transform, name, 0f, 0f);
		return go;
	}

	/// <summary>
	/// An icon that sends message to target (null: the icon itself) when clicked.
	/// </summary>
	static GameObject button(Transform parent, string name, float x, float y, GameObject target, string message)
	{
		GameObject go = icon(parent, name, x, y);
		SelranexButton button = go.AddComponent<SelranexButton>();
		button.targetObject = target ?? go;
		button.messageName = message;
		button.targetScale = 1.1f;
		return go;
	}

	static tk2dTextMesh label(GameObject button)
	{
		return button.GetComponentInChildren<tk2dTextMesh>();
	}

	static GameObject folderIcon(Transform parent, string name, float x, float y, Transform folder, string message)
	{
		GameObject go = button(parent, name, x, y, null, message);
		HubFolderButton folderButton = go.AddComponent<HubFolderButton>();
		folderButton.folder = folder;
		folderButton.title = name;
		return go;
	}

	static Transform folder(GameObject window, string name)
	{
		GameObject go = child(window.transform, name, 0f, 0f, false);
		go.tag = "Folder";
		return go.transform;
	}

	/// <summary>
	/// A window's close button at its top right: 2D Toolkit's button sending closeButtonPressed.
	/// </summary>
	static tk2dButton closeButton(GameObject window, out tk2dSprite buttonSprite)
	{
		GameObject go = child(window.transform, "CloseButton", 17f, 10f, true);
		go.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
		buttonSprite = go.AddComponent<tk2dSprite>();
		tk2dButton button = go.AddComponent<tk2dButton>();
		button.targetObject = window;
		button.messageName = "closeButtonPressed";
		return button;
	}

	static AudioSource channel(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child.AddComponent<AudioSource>();
	}

	// ---- the older flow ----

	/// <summary>
	/// The older flow, which the current game no longer loads: MainMenuScene, HubScene and the
	/// missions of PlayScene; the network map (NetworkScene) and its missions (MissionScene); and
	/// the title and trailer sequences.
	/// </summary>
	static void registerLegacy()
	{
		EngineHost.registerScene("MainMenuScene", mainMenuScene);
		EngineHost.registerScene("HubScene", hubScene);
		EngineHost.registerScene("PlayScene", playScene);
		EngineHost.registerScene("NetworkScene", networkScene);
		EngineHost.registerScene("MissionScene", missionScene);
		EngineHost.registerScene("Title", titleScene);
		EngineHost.registerScene("Trailer", trailerScene);
	}

	/// <summary>
	/// The main menu with the menu music, start and instructions; the instructions panel waits at
	/// y -48. On the first load the intro window covers it: its text (blank, as the scene's text is
	/// not in src) scrolls, then its click prompt shows.
	/// </summary>
	public static void mainMenuScene()
	{
		globals();
		Camera.main.orthographicSize = 20f;
		GameObject music = new GameObject("GlobalMusic");
		music.AddComponent<AudioSource>();
		music.AddComponent<GlobalMusic>();
		GameObject root = new GameObject("MainMenu");
		MainMenu menu = root.AddComponent<MainMenu>();
		menu.clickSound = new AudioClip();
		menu.music = new AudioClip();
		menu.introWindow = child(root.transform, "IntroWindow", 0f, 0f, true);
		GameObject intro = text(menu.introWindow.transform, "", 0f, 4f).gameObject;
		intro.AddComponent<AudioSource>();
		menu.introScroll = intro.AddComponent<ScrollingText>();
		menu.introScroll.typeSound = new AudioClip();
		menu.introScroll.fullString = "";
		menu.introClick = sprite(menu.introWindow.transform, "Click", 0f, -8f).gameObject;
		menu.introClick.renderer.enabled = false;
		text(root.transform, "MAIN MENU", 0f, 12f);
		button(root.transform, "START", 0f, 4f, root, "startButtonPressed");
		button(root.transform, "INSTRUCTIONS", 0f, -4f, root, "instructionsClicked");
		menu.instructions = child(root.transform, "Instructions", 0f, -48f, true);
		text(menu.instructions.transform, "HOW TO PLAY", 0f, 10f);
		button(menu.instructions.transform, "BACK", 0f, -10f, root, "backClicked");
	}

	/// <summary>
	/// The mission hub: tutorial, frag, treasure, stakeout, trap and network buttons, info panels
	/// that slide up from y -48 with their buttons, and quit with its prompt.
	/// </summary>
	public static void hubScene()
	{
		globals();
		Camera.main.orthographicSize = 20f;
		GameObject root = new GameObject("Hub");
		Hub hub = root.AddComponent<Hub>();
		hub.clickSound = new AudioClip();
		text(root.transform, "MISSIONS", 0f, 16f);
		hub.missionButtons = child(root.transform, "MissionButtons", 0f, 0f, true);
		Transform missions = hub.missionButtons.transform;
		button(missions, "TUTORIAL", -16f, 10f, root, "tutorialPressed");
		button(missions, "FRAG", -16f, 5f, root, "fragMissionPressed");
		button(missions, "?", -8f, 5f, root, "fragInfoPressed");
		button(missions, "TREASURE", -16f, 0f, root, "treasureMissionPressed");
		button(missions, "?", -8f, 0f, root, "treasureInfoPressed");
		button(missions, "STAKEOUT", -16f, -5f, root, "stakeoutMissionPressed");
		button(missions, "?", -8f, -5f, root, "stakeoutInfoPressed");
		button(missions, "TRAP", -16f, -10f, root, "trapMissionPressed");
		button(missions, "NETWORK", -16f, -15f, root, "networkPressed");
		hub.tutorialInfo = infoPanel(root, "TUTORIAL: frag the one enemy", "OK", "tutorialOkayPressed");
		hub.fragInfo = infoPanel(root, "FRAG: frag every enemy", "BACK", "fragInfoBackPressed");
		hub.treasureInfo = infoPanel(root, "TREASURE: find the data", "BACK", "treasureInfoBackPressed");
		hub.stakeoutInfo = infoPanel(root, "STAKEOUT: frag the thief, keep the vaults", "BACK", "stakeoutInfoBackPressed");

		button(root.transform, "QUIT", 20f, -16f, root, "quitButtonPressed");
		hub.quitConfirm = child(root.transform, "QuitConfirm", 0f, 0f, false);
		text(hub.quitConfirm.transform, "quit?", 8f, -12f);
		button(hub.quitConfirm.transform, "YES", 4f, -16f, root, "quitYesPressed");
		button(hub.quitConfirm.transform, "NO", 12f, -16f, root, "quitNoPressed");
	}

	/// <summary>
	/// A hub info panel, waiting at y -48 until the hub slides it up, with its one button.
	/// </summary>
	static GameObject infoPanel(GameObject hub, string about, string label, string message)
	{
		GameObject panel = child(hub.transform, "Info", 0f, -48f, true);
		text(panel.transform, about, 6f, 4f);
		button(panel.transform, label, 6f, -4f, hub, message);
		return panel;
	}

	/// <summary>
	/// A mission of the hub: the grid with the end button (next) and the menu's quit.
	/// </summary>
	public static void playScene()
	{
		gridScene("NEXT", "nextButtonPressed", "QUIT", "quitButtonPressed");
	}

	/// <summary>
	/// A mission of the network map: as the hub's, ended back on the map (done) or aborted from the
	/// menu.
	/// </summary>
	public static void missionScene()
	{
		gridScene("DONE", "endMissionButtonPressed", "ABORT", "abortButtonPressed");
	}

	/// <summary>
	/// The grid with the mission prefabs (frag, treasure, stakeout, trap; the duel a frag mission),
	/// the text window, status bar, money texts, the frag program and, on the left, the menu and end
	/// buttons. The menu waits at y -48.
	/// </summary>
	static void gridScene(string endLabel, string endMessage, string leaveLabel, string leaveMessage)
	{
		globals();
		Camera.main.orthographicSize = 20f;
		GameObject root = new GameObject("Grid");
		GridManager grid = root.AddComponent<GridManager>();
		grid.missionTypes = new GameObject[] { fragMissionPrefab(), treasureMissionPrefab(), stakeoutMissionPrefab(), trapMissionPrefab(), null, fragMissionPrefab() };
		grid.clickSound = new AudioClip();
		grid.nothingSound = new AudioClip();
		grid.textWindow = missionTextWindow();
		grid.statusBar = new GameObject("StatusBar").AddComponent<StatusBar>();
		grid.statusBar.transform.position = new Vector3(-6f, 17f, 0f);
		grid.moneyText = text(null, "", -20f, 14f);
		grid.moveMoneyText = text(root.transform, "", 0f, 0f);

		FragProgram frag = gridProgram<FragProgram>(null, "FRAG", -20f, 6f, true);
		frag.startFragSound = new AudioClip();
		frag.explosionSound = new AudioClip();
		frag.fragButton = frag.transform.Find("FRAG").gameObject;
		frag.fragCancelButton = cancelButton(frag);

		button(null, "MENU", -20f, -6f, root, "menuButtonPressed");
		button(null, endLabel, -20f, -12f, root, endMessage);
		grid.menu = child(null, "Menu", 0f, -48f, true);
		text(grid.menu.transform, "PAUSED", 0f, 6f);
		button(grid.menu.transform, "RESUME", -5f, 0f, root, "resumeButtonPressed");
		button(grid.menu.transform, leaveLabel, 5f, 0f, root, leaveMessage);
	}

	/// <summary>
	/// A program of the grid's left side, $10 a use: its cost text above its button, which sends
	/// programClicked, and an AudioSource for its sounds.
	/// </summary>
	static T gridProgram<T>(Transform parent, string name, float x, float y, bool active) where T : Program
	{
		GameObject go = child(parent, typeof(T).Name, x, y, active);
		go.AddComponent<AudioSource>();
		text(go.transform, "", 0f, 3f);
		T program = go.AddComponent<T>();
		program.addToProgramInventory = false;
		program.cost = 10;
		button(go.transform, name, 0f, 0f, go, "programClicked");
		return program;
	}

	/// <summary>
	/// The cancel button of a program that picks a target, over its button and shown while it is
	/// selected.
	/// </summary>
	static GameObject cancelButton(Program program)
	{
		GameObject cancel = button(program.transform, "CANCEL", 0f, 0f, program.gameObject, "programClicked");
		cancel.SetActive(false);
		return cancel;
	}

	/// <summary>
	/// The mission's text window, down at y -48 until a text comes up.
	/// </summary>
	static TextWindow missionTextWindow()
	{
		GameObject windowObj = child(null, "TextWindow", 0f, -48f, true);
		TextWindow window = windowObj.AddComponent<TextWindow>();
		window.isUp = false;
		window.clickSound = new AudioClip();
		window.closeButton = closeButton(windowObj, out window.closeButtonSprite);
		window.bodyText = scrollingText(windowObj.transform, -18f, 8f);
		window.moreText = text(windowObj.transform, "", 0f, -10f).gameObject;
		window.moreText.SetActive(false);
		return window;
	}

	/// <summary>
	/// A grid piece prefab: its sprite on the first child, an AudioSource for its sounds.
	/// </summary>
	static T gridPiecePrefab<T>(string name) where T : GridPiece
	{
		GameObject prefab = EngineHost.newPrefab(name);
		child(prefab.transform, "Sprite", 0f, 0f, true).AddComponent<SpriteRenderer>().sprite = new Sprite();
		prefab.AddComponent<AudioSource>();
		return prefab.AddComponent<T>();
	}

	/// <summary>
	/// A node prefab: its links, distance text and screen (both hidden), sprites and
	/// money texts.
	/// </summary>
	static T computerNodePrefab<T>(string name) where T : ComputerNode
	{
		GameObject prefab = EngineHost.newPrefab(name);
		prefab.AddComponent<SpriteRenderer>();
		T node = prefab.AddComponent<T>();
		links(node);
		node.distText = child(prefab.transform, "DistText", 0f, 0f, false).AddComponent<tk2dTextMesh>();
		node.screenSprite = child(prefab.transform, "Screen", 0f, 0f, false);
		node.screenSprite.AddComponent<SpriteRenderer>();
		node.normalSprite = new Sprite();
		node.yellowSprite = new Sprite();
		node.greenSprite = new Sprite();
		node.redSprite = new Sprite();
		node.brightRedSprite = new Sprite();
		node.brightWarpSprite = new Sprite();
		node.explosionPrefab = blankPrefab();
		node.moneyfiles = new string[] { "money1" };
		return node;
	}

	/// <summary>
	/// An enemy kind of the missions, made once, with its status bar sprite.
	/// </summary>
	static GameObject legacyEnemyPrefab<T>() where T : Enemy
	{
		return cached(typeof(T).Name, delegate {
			T enemy = gridPiecePrefab<T>(typeof(T).Name);
			enemy.enemyCost = 20;
			enemy.explosionPrefab = blankPrefab();
			enemy.statusBarSpritePrefab = EngineHost.newPrefab("EnemyStatus");
			child(enemy.statusBarSpritePrefab.transform, "Sprite", 0f, 0f, true).AddComponent<SpriteRenderer>();
			enemy.statusBarSpritePrefab.AddComponent<EnemyStatusSprite>().shakeObj = enemy.statusBarSpritePrefab.transform;
			return enemy.gameObject;
		});
	}

	/// <summary>
	/// A mission prefab with what every mission reads: its nodes, player and enemies, enemy names
	/// and clue files. Each enemy class is in the slot of its behaviour: the plain Enemy stays put
	/// unless scanned or engaged (none of the classes is aggressive, so that slot has it too),
	/// ClockwiseEnemy turns clockwise and HorizontalEnemy sets off left or right at random.
	/// </summary>
	static T legacyMissionPrefab<T>(params string[] cluefiles) where T : Mission
	{
		T mission = EngineHost.newPrefab(typeof(T).Name).AddComponent<T>();
		mission.nodePrefab = computerNodePrefab<ComputerNode>("Node").gameObject;
		mission.playerPrefab = gridPiecePrefab<Player>("Player").gameObject;
		mission.stationaryEnemyPrefab = legacyEnemyPrefab<Enemy>();
		mission.aggresiveEnemyPrefab = legacyEnemyPrefab<Enemy>();
		mission.clockwiseEnemyPrefab = legacyEnemyPrefab<ClockwiseEnemy>();
		mission.randomEnemyPrefab = legacyEnemyPrefab<HorizontalEnemy>();
		mission.enemyNames = new string[] { "VIRUS.EXE" };
		mission.cluefiles = cluefiles;
		return mission;
	}

	static GameObject statusTextPrefab(string shown)
	{
		GameObject prefab = EngineHost.newPrefab("Text");
		prefab.AddComponent<tk2dTextMesh>().text = shown;
		return prefab;
	}

	/// <summary>
	/// A frag mission (or the trap mission, a frag mission) with the scan, warp and probe programs
	/// that later levels show. The warp lands on the dungeon's nodes only, so it finds no target on
	/// these.
	/// </summary>
	static GameObject fragMission<T>() where T : FragMission
	{
		T mission = legacyMissionPrefab<T>("clue1");
		mission.introFiles = new string[] { "intro1" };
		mission.duoIntroFiles = new string[] { "duo1" };
		mission.neededMoney = 5;
		mission.targetText = statusTextPrefab("TARGET:");
		mission.scanButton = gridProgram<ScanProgram>(mission.transform, "SCAN", -13f, 6f, false).gameObject;
		WarpProgram warp = gridProgram<WarpProgram>(mission.transform, "WARP", -20f, 0f, false);
		warp.warpButton = warp.transform.Find("WARP").gameObject;
		warp.warpCancelButton = cancelButton(warp);
		warp.smallExplosionPrefab = blankPrefab();
		mission.warpButton = warp.gameObject;
		ProbeProgram probe = gridProgram<ProbeProgram>(mission.transform, "PROBE", -13f, 0f, false);
		probe.probePrefab = probePrefab();
		mission.probeButton = probe.gameObject;
		return mission.gameObject;
	}

	/// <summary>
	/// The piece a probe program drops (and the stakeout mission lays out).
	/// </summary>
	static GameObject probePrefab()
	{
		return cached("Probe", delegate { return gridPiecePrefab<Probe>("Probe").gameObject; });
	}

	static GameObject fragMissionPrefab()
	{
		return cached("FragMission", fragMission<FragMission>);
	}

	static GameObject trapMissionPrefab()
	{
		return cached("TrapMission", trapMission);
	}

	/// <summary>
	/// The trap mission: a frag mission with the programs that trap an enemy, connect and sever
	/// (links) and the firewall.
	/// </summary>
	static GameObject trapMission()
	{
		GameObject mission = fragMission<TrapMission>();
		ConnectProgram connect = gridProgram<ConnectProgram>(mission.transform, "CONNECT", -13f, -6f, true);
		connect.connectButton = connect.transform.Find("CONNECT").gameObject;
		connect.connectCancelButton = cancelButton(connect);
		connect.connectText = label(connect.gameObject);
		DisconnectProgram sever = gridProgram<DisconnectProgram>(mission.transform, "SEVER", -13f, -12f, true);
		sever.disconnectButton = sever.transform.Find("SEVER").gameObject;
		sever.disconnectCancelButton = cancelButton(sever);
		sever.disconnectText = label(sever.gameObject);
		FirewallProgram firewall = gridProgram<FirewallProgram>(mission.transform, "FIREWALL", -13f, 12f, true);
		firewall.firewallPrefab = gridPiecePrefab<Firewall>("Firewall").gameObject;
		return mission;
	}

	static GameObject treasureMissionPrefab()
	{
		return cached("TreasureHuntMission", treasureMission);
	}

	/// <summary>
	/// The treasure mission, with the programs that find its data: the siphon (DigProgram) and the
	/// swap between a plain node and a data node.
	/// </summary>
	static GameObject treasureMission()
	{
		TreasureHuntMission mission = legacyMissionPrefab<TreasureHuntMission>("treasureclue1", "treasureclue1", "treasureclue1");
		mission.introFiles = new string[] { "intro1" };
		mission.duoIntroFiles = new string[] { "duo1" };
		mission.neededMoney = 5;
		mission.targetText = statusTextPrefab("");
		// The data is hidden (its sprite clear) until its node is siphoned.
		Treasure treasure = gridPiecePrefab<Treasure>("Treasure");
		treasure.GetComponentInChildren<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
		treasure.statusBarSpritePrefab = treasureStatusPrefab();
		mission.treasurePrefab = treasure.gameObject;
		gridProgram<DigProgram>(mission.transform, "SIPHON", -13f, 6f, true);
		SwapProgram swap = gridProgram<SwapProgram>(mission.transform, "SWAP", -13f, 0f, true);
		swap.normalNodePrefab = mission.nodePrefab;
		ComputerNode dataNode = computerNodePrefab<TreasureComputerNode>("DataNode");
		dataNode.nodeType = ComputerNode.NodeType.Treasure;
		swap.treasureNodePrefab = dataNode.gameObject;
		return mission.gameObject;
	}

	static GameObject treasureStatusPrefab()
	{
		return prefab("TreasureStatus", delegate(GameObject status) {
			child(status.transform, "Sprite", 0f, 0f, true).AddComponent<SpriteRenderer>();
		});
	}

	static GameObject stakeoutMissionPrefab()
	{
		return cached("StakeoutMission", stakeoutMission);
	}

	/// <summary>
	/// The stakeout mission: a thief (a clockwise enemy) among vaults and probes, the steps text, and
	/// the stakeout program, which waits a turn. A vault's sprite is on its root, where the mission
	/// colours it.
	/// </summary>
	static GameObject stakeoutMission()
	{
		StakeoutMission mission = legacyMissionPrefab<StakeoutMission>("stakeoutclue1");
		mission.introFiles = new string[] { "stakeout1" };
		mission.neededMoney = 5;
		mission.targetText = statusTextPrefab("");
		mission.thiefPrefab = legacyEnemyPrefab<ClockwiseEnemy>();
		mission.probePrefab = probePrefab();
		mission.stepsText = text(mission.transform, "", -20f, 0f);
		GameObject vault = EngineHost.newPrefab("Vault");
		vault.AddComponent<SpriteRenderer>().sprite = new Sprite();
		vault.AddComponent<Treasure>().statusBarSpritePrefab = treasureStatusPrefab();
		mission.treasurePrefab = vault;
		gridProgram<StakeoutProgram>(mission.transform, "STAKEOUT", -13f, 6f, true);
		return mission.gameObject;
	}

	/// <summary>
	/// The network map: NetworkLoader with the network prefab, which it keeps through the mission
	/// scenes.
	/// </summary>
	public static void networkScene()
	{
		globals();
		Camera.main.orthographicSize = 20f;
		new GameObject("NetworkLoader").AddComponent<NetworkLoader>().networkPrefab = cached("Network", networkPrefab);
	}

	/// <summary>
	/// The network: its grid with the network mission (enemy-held nodes, the player,
	/// banks and an enemy), the money, bank and quit on the left, and the prepare and banking
	/// windows, which the map places over a node.
	/// </summary>
	static GameObject networkPrefab()
	{
		GameObject network = EngineHost.newPrefab("Network");
		GameObject gridObj = child(network.transform, "NetworkGrid", 0f, 0f, true);
		NetworkGridManager grid = gridObj.AddComponent<NetworkGridManager>();
		grid.clickSound = new AudioClip();
		grid.nothingSound = new AudioClip();
		grid.moneyText = text(network.transform, "", -20f, 14f);
		grid.moveMoneyText = text(gridObj.transform, "", 0f, 0f);
		grid.bankButton = button(network.transform, "BANK", -20f, 2f, gridObj, "bankButtonPressed");
		button(network.transform, "QUIT", -20f, -14f, gridObj, "quitButtonPressed");

		GameObject prepare = child(network.transform, "PrepareWindow", 0f, 0f, false);
		grid.prepareWindow = prepare.AddComponent<MissionPrepareWindow>();
		grid.prepareWindow.statusText = text(prepare.transform, "", -6f, 7.5f);
		grid.prepareWindow.firstEnemySprite = sprite(prepare.transform, "FirstEnemy", 2f, 5f);
		grid.prepareWindow.secondEnemySprite = sprite(prepare.transform, "SecondEnemy", 5f, 5f);
		grid.prepareWindow.investmentText = text(prepare.transform, "", 0f, 1f);
		grid.prepareWindow.invasionControls = child(prepare.transform, "InvasionControls", 0f, 0f, true);
		button(grid.prepareWindow.invasionControls.transform, "-", -6f, 1f, prepare, "minusInvestmentButtonPressed");
		button(grid.prepareWindow.invasionControls.transform, "+", 6f, 1f, prepare, "addInvestmentButtonPressed");
		button(grid.prepareWindow.invasionControls.transform, "INVADE", -5f, -4f, prepare, "invadeButtonPressed");
		button(prepare.transform, "CANCEL", 5f, -4f, prepare, "cancelButtonPressed");

		GameObject banking = child(network.transform, "BankingWindow", 0f, 0f, false);
		grid.bankingWindow = banking.AddComponent<BankingWindow>();
		grid.bankingWindow.interestRateText = text(banking.transform, "", -6f, 5f);
		grid.bankingWindow.investmentText = text(banking.transform, "", 0f, 1f);
		button(banking.transform, "-", -6f, 1f, banking, "minusInvestmentButtonPressed");
		button(banking.transform, "+", 6f, 1f, banking, "addInvestmentButtonPressed");
		button(banking.transform, "OK", 0f, -4f, banking, "okayButtonPressed");

		NetworkMission mission = EngineHost.newPrefab("NetworkMission").AddComponent<NetworkMission>();
		NetworkNode node = computerNodePrefab<NetworkNode>("NetworkNode");
		node.owner = NetworkNode.Ownership.Enemy;
		node.playerColor = new Color(0f, 1f, 0f);
		node.enemyColor = new Color(1f, 0f, 0f);
		node.tvStatic = child(node.transform, "Static", 0f, 0f, true);
		node.stationaryEnemyPrefab = legacyEnemyPrefab<Enemy>();
		node.aggresiveEnemyPrefab = legacyEnemyPrefab<Enemy>();
		node.clockwiseEnemyPrefab = legacyEnemyPrefab<ClockwiseEnemy>();
		node.randomEnemyPrefab = legacyEnemyPrefab<HorizontalEnemy>();
		mission.nodePrefab = node.gameObject;
		mission.playerPrefab = gridPiecePrefab<NetworkPlayer>("NetworkPlayer").gameObject;
		mission.treasurePrefab = gridPiecePrefab<NetworkTreasure>("Bank").gameObject;
		NetworkEnemy enemy = gridPiecePrefab<NetworkEnemy>("NetworkEnemy");
		enemy.enemyPrefabs = new GameObject[] { legacyEnemyPrefab<Enemy>() };
		enemy.explosionPrefab = blankPrefab();
		mission.networkEnemyPrefab = enemy.gameObject;
		grid.missionTypes = new GameObject[] { mission.gameObject };
		return network;
	}

	/// <summary>
	/// The title sequence: tiles falling over the screen until Space glitches in the title, the
	/// release date and the website, one after another.
	/// </summary>
	public static void titleScene()
	{
		globals();
		Camera.main.gameObject.AddComponent<VizCameraResize>();
		GameObject tile = EngineHost.newPrefab("FallingTile");
		tile.AddComponent<SpriteRenderer>();
		tile.AddComponent<FallingTileObject>();
		Visualizer title = new GameObject("Visualizer").AddComponent<Visualizer>();
		title.availableSprites = new Sprite[] { new Sprite(), new Sprite() };
		title.fallingTilePrefab = tile;
		title.titleText = text(title.transform, "TITLE", 0f, 0f).gameObject;
		title.releaseDateText = text(title.transform, "RELEASE DATE", 0f, 0f).gameObject;
		title.websiteText = text(title.transform, "WEBSITE", 0f, 0f).gameObject;
		title.titleText.SetActive(false);
		title.releaseDateText.SetActive(false);
		title.websiteText.SetActive(false);
	}

	/// <summary>
	/// The trailer's transition: Space glitches out and slides the window up from y -48.
	/// </summary>
	public static void trailerScene()
	{
		globals();
		Camera.main.orthographicSize = 20f;
		TransitionSequence trailer = new GameObject("TransitionSequence").AddComponent<TransitionSequence>();
		trailer.transitionWindow = child(trailer.transform, "TransitionWindow", 0f, -48f, true);
		text(trailer.transitionWindow.transform, "TRANSITION", 0f, 0f);
	}
}
