/*
 * Drives the save-slot screen and the desktop hub from start to finish. The tests load the host's
 * scenes, click at world positions and step frames, then check text meshes, window positions, hub
 * states and PlayerPrefs keys. The constructor resets static hub flags before each test. restart
 * rebuilds the host on the same PlayerPrefs file, so a later openHub reads what an earlier save
 * wrote. Slot data sits under keys that start with the slot number and a dash, while the run
 * snapshot uses middleOfDungeon keys with no prefix. The contents and showing helpers turn banks,
 * program lists and hub parts into strings for comparison.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// The save-slot screen and the desktop hub, built by the host's scenes (Scenes.login, Scenes.hub):
/// slots, the slot save and the run snapshot, folders, the password file, the archive, password
/// locks, the banks and the quit menu.
/// </summary>
public class HubTests : GameTest
{
	/// <summary>
	/// The slot most tests use. Its PlayerPrefs keys read "2-...", and Login shows it at
	/// slotTexts[1], because slot texts count from zero while slots count from one.
	/// </summary>
	const int slot = 2;

	/// <summary>
	/// xUnit builds a new instance for each test, so this runs before every test. It resets static
	/// flags a previous test may have changed; one test sets startWithSecretsFolderOpen to true.
	/// </summary>
	public HubTests()
	{
		PersistentHubManager.shouldSave = true;
		PersistentHubManager.loadButNotSave = false;
		// Resetting this here stops a leftover value from opening SECRETS in a later test's hub.
		HubManager.startWithSecretsFolderOpen = false;
		// Scenes are registered after the flags are set, and registered again in restart after the
		// host reset.
		Scenes.register();
	}

	/// <summary>
	/// The next run of the game: a fresh world reading the same PlayerPrefs file.
	/// </summary>
	void restart()
	{
		// The path is saved before reset and restored after it, together with resourcesRoot, so
		// the new world loads the same resources and reads the keys the previous run stored.
		string prefs = EngineHost.playerPrefsFile;
		EngineHost.reset();
		EngineHost.resourcesRoot = _resources;
		EngineHost.playerPrefsFile = prefs;
		Scenes.register();
	}

	/// <summary>
	/// The hub for a slot, loaded as Login leaves it, after its first frames.
	/// </summary>
	static PersistentHubManager openHub(int saveIndex)
	{
		// indexToSave is static and is set before the Hub scene loads, as Login would set it.
		// Three frames let the scene's start-up run before the instance is read.
		PersistentHubManager.indexToSave = saveIndex;
		EngineHost.loadScene("Hub");
		frames(3);
		return PersistentHubManager.instance;
	}

	/// <summary>
	/// Login, then a click on a slot and the glitch into the hub.
	/// </summary>
	static void pickSlot(int saveIndex)
	{
		// This goes through the real Login flow. One frame lets Login build its slot texts, and
		// slot n is at slotTexts[n - 1].
		EngineHost.loadScene("Login");
		frames(1);
		click(EngineHost.findAll<Login>()[0].slotTexts[saveIndex - 1].transform.position);
		// Thirty frames, after the click's own two, let the glitch finish and the Hub scene load,
		// which the quit tests rely on.
		frames(30);
	}

	/// <summary>
	/// A click, then a few frames.
	/// </summary>
	static new void click(Vector3 world)
	{
		GameTest.click(world);
		frames(2);
	}

	/// <summary>
	/// Clicks at the position of the icon's transform.
	/// </summary>
	static void click(GameObject icon)
	{
		click(icon.transform.position);
	}

	/// <summary>
	/// A part of the hub scene by its path under HubManager, e.g. "FolderWindow/Docs/GAMES".
	/// </summary>
	static GameObject part(string path)
	{
		// Transform.Find walks a slash-separated path of child names. It returns null when no
		// child matches, so a missing part throws here.
		return HubManager.instance.transform.Find(path).gameObject;
	}

	static string showing(string path)
	{
		// Reads the first text mesh found in the part or its children.
		return part(path).GetComponentInChildren<tk2dTextMesh>().committedText;
	}

	static InventoryItem newItem(string itemID, int quantity)
	{
		// Instantiate copies the database entry, so the test changes its own item rather than the
		// entry, and then sets the stack size.
		InventoryItem item = (Object.Instantiate(ItemDatabase.getItem(itemID)) as GameObject).GetComponent<InventoryItem>();
		item.quantity = quantity;
		return item;
	}

	static GameObject newProgram(string programID)
	{
		// Returns the whole GameObject, because the program inventory and program bank take
		// GameObjects. The tests read the Program component back for its programID.
		return Object.Instantiate(ItemDatabase.getItem(programID)) as GameObject;
	}

	/// <summary>
	/// "id-quantity" for each item in slot order.
	/// </summary>
	static string contents(ItemBank bank)
	{
		// For example, a pentagram stack of 3 and one apebadge give "pentagram-3,apebadge-1".
		// Quantities are always written here, unlike the saved PlayerPrefs strings, which leave
		// out a quantity of one.
		return string.Join(",", bank.allItems().Select(item => item.itemID + "-" + item.quantity));
	}

	static string contents(IEnumerable<GameObject> programs)
	{
		// Programs have no quantity, so only the IDs are joined. An empty list gives "".
		return string.Join(",", programs.Select(program => program.GetComponent<Program>().programID));
	}

	// ---- Login ----

	[Fact]
	public void pickingANewSlotStartsItAndOpensTheHub()
	{
		EngineHost.loadScene("Login");
		frames(1);
		Login login = EngineHost.findAll<Login>()[0];
		// No keys are set for slot 2, so it is offered as a new game.
		Assert.Equal("slot 2: new game", login.slotTexts[1].committedText);

		click(login.slotTexts[1].transform.position);
		// Ten frames after the click, twelve counting the click's own two, the scene is still
		// Login while the glitch sound plays. The Hub scene is loaded within the next thirty.
		frames(10);
		Assert.Equal("Login", Application.loadedLevelName);
		Assert.True(GlobalAudio.instance.glitchAudioPlaying());
		frames(30);

		Assert.Equal("Hub", Application.loadedLevelName);
		Assert.False(GlobalAudio.instance.glitchAudioPlaying());
		// Starting the slot marks it started and makes it the slot the hub saves to. Only slot 2
		// gains save data.
		Assert.Equal(1, PlayerPrefs.GetInt("2-startedGame"));
		Assert.Equal(2, PersistentHubManager.indexToSave);
		Assert.True(SaveData.doesDataExist(2));
		Assert.False(SaveData.doesDataExist(1));
		Assert.Equal("DOCS", showing("DOCS"));
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void loginDeletesOneSlotSwitchesSoundAndFullscreenAndContinuesAStartedSlot()
	{
		// These are all the per-slot keys, written below with the "1-" prefix. After deletion,
		// every key but startedGame must be gone and startedGame must read 0, so Skip(1) relies on
		// startedGame staying first.
		string[] slotKeys = { "startedGame", "unlockedRetreat", "scanPuzzleSolved", "permanentItems", "tradedItems",
			"completedDungeons", "unlockedFiles", "enemiesMet", "tutorialsSeen", "passwordsSeen", "sequenceTriggers",
			"inventory", "itemBank", "programInventory", "programBank", "numTimesSeenVirus" };
		foreach (string key in slotKeys)
			PlayerPrefs.SetString("1-" + key, "x");
		PlayerPrefs.SetInt("1-startedGame", 1);
		PlayerPrefs.SetInt("3-startedGame", 1);
		PlayerPrefs.SetString("3-completedDungeons", "ApeNet");
		// This run snapshot points at slot 1, so deleting slot 1 must clear it, while slot 3's
		// completed dungeon must survive.
		PlayerPrefs.SetInt("inMiddleOfDungeon", 1);
		PlayerPrefs.SetInt("saveIndexOfMiddleOfDungeon", 1);
		EngineHost.loadScene("Login");
		frames(1);
		Login login = EngineHost.findAll<Login>()[0];
		// startedGame set to 1 makes the slot read "continue". No muted or fullscreen key is set
		// in this test, and both labels read on.
		Assert.Equal("slot 1: continue", login.slotTexts[0].committedText);
		Assert.Equal("sound: on", login.muteText.committedText);
		Assert.Equal("fullscreen: on", login.fullscreenText.committedText);

		// In delete mode, the next slot click deletes that slot instead of starting it, and the
		// title returns to "select a slot".
		click(login.transform.Find("delete").position);
		Assert.Equal("delete which slot?", login.titleText.committedText);
		click(login.slotTexts[0].transform.position);

		Assert.Equal("select a slot", login.titleText.committedText);
		Assert.Equal("slot 1: new game", login.slotTexts[0].committedText);
		Assert.Equal(0, PlayerPrefs.GetInt("1-startedGame"));
		foreach (string key in slotKeys.Skip(1))
			Assert.False(PlayerPrefs.HasKey("1-" + key), key);
		Assert.False(SaveData.inMiddleOfDungeon());
		Assert.Equal("ApeNet", PlayerPrefs.GetString("3-completedDungeons"));

		// Each toggle writes its PlayerPrefs flag and updates its label. Muting also sets the
		// listener volume to zero.
		click(login.muteText.transform.position);
		click(login.fullscreenText.transform.position);
		Assert.Equal(1, PlayerPrefs.GetInt("muted"));
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal("sound: off", login.muteText.committedText);
		Assert.Equal(0, PlayerPrefs.GetInt("tryToLaunchFullscreen"));
		Assert.Equal("fullscreen: off", login.fullscreenText.committedText);

		// Slot 3 continues with its existing data: the hub reads ApeNet as completed from the
		// stored string.
		click(login.slotTexts[2].transform.position);
		frames(30);
		Assert.Equal("Hub", Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("3-startedGame"));
		Assert.True(PersistentHubManager.instance.isDungeonCompleted("ApeNet"));
		Assert.Empty(EngineHost.errors);
	}

	// ---- saving and loading ----

	[Fact]
	public void returningToTheHubShowsTheBannerSavesTheSlotAndCanOpenTheSecrets()
	{
		// The network itself is not played here: its scene loads empty.
		EngineHost.registerScene("DungeonCrawl", null);
		PersistentHubManager hub = openHub(slot);
		Assert.Equal("", PlayerPrefs.GetString(slot + "-completedDungeons"));
		// Leaves for the network scene, which is registered empty above. Assert.Same below checks
		// that the same hub object is still in place after the round trip.
		HubManager.instance.loadDungeonScene();
		frames(1);
		Assert.Equal("DungeonCrawl", Application.loadedLevelName);
		// These lines set what a finished run leaves behind: the completed dungeon, the banner
		// title and text, and the flag to open SECRETS.
		hub.levelName = "ApeNet";
		hub.dungeonCompleted();
		hub.returningFromNetwork = true;
		hub.returnTitle = "VICTORY!";
		hub.returnText = "Leaving\nNetwork...";
		HubManager.startWithSecretsFolderOpen = true;

		// The hub is reloaded asynchronously, as a return from the network is. Two frames later
		// the same persistent instance is current.
		Application.LoadLevelAsync("Hub");
		frames(2);

		Assert.Same(hub, PersistentHubManager.instance);
		// The completed dungeon is in the slot's saved string on return, although the check before
		// leaving read an empty string.
		Assert.Equal("ApeNet", PlayerPrefs.GetString(slot + "-completedDungeons"));
		HubManager manager = HubManager.instance;
		Assert.Equal("VICTORY!", manager.transitionLoadingText.committedText);
		Assert.Equal("Leaving\nNetwork...", manager.transitionAlertText.committedText);
		// The banner and the SECRETS folder are both at y 0 on arrival. Sixty frames later the
		// banner has moved to -48, the same y a closed folder window returns to.
		Assert.Equal(0f, manager.transitionWindow.transform.position.y);
		Assert.Equal(0f, manager.folderWindow.transform.position.y);
		Assert.Equal("SECRETS", manager.folderWindow.titleText.committedText);
		Assert.Equal(HubManager.HubState.Folder, manager.currentState);
		// The flag is cleared once used, so it affects only one hub load.
		Assert.False(HubManager.startWithSecretsFolderOpen);
		frames(60);
		Assert.Equal(-48f, manager.transitionWindow.transform.position.y);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void aSlotSavedByTheHubLoadsBackWhole()
	{
		PersistentHubManager hub = openHub(slot);
		hub.levelName = "ApeNet";
		hub.dungeonCompleted();
		hub.fileUnlockedDontSave("secrets1");
		hub.passwordLearned(1);
		hub.seenSequenceTrigger("rarFileUnlocked");
		hub.tutotrialSeen("tutorial/tutorial1intro");
		// A tutorial name containing a comma and a backslash must come back as one name after
		// reload, and "a" must not match any piece of it.
		hub.tutotrialSeen("a,b\\c");
		hub.enemyMet("rat");
		hub.numTimesSeenVirus = 2;
		hub.receivedPermanentItem("apebadge");
		hub.receivedPermanentItem("ratbadge");
		hub.receivedPermanentItem("eggbadge");
		// The traded eggbadge is still counted among received items, which makes five received in
		// all after reload.
		hub.tradedPermanentItem("eggbadge");
		hub.receivedPermanentItem("eggprogram");
		hub.receivedPermanentItem("retreatprogram");
		hub.inventory.addItem(newItem("pentagram", 3));
		hub.inventory.addItem(newItem("apebadge", 1));
		hub.itemBank.addItem(newItem("pentagram", 2));
		hub.itemBank.addItem(newItem("apebomb", 1));
		hub.programInventory.addItem(newProgram("chatprogram"));
		GameObject eggProgram = newProgram("eggprogram");
		// This flag is off for the banked eggprogram. After reload exactly one eggprogram object
		// exists, and retreatprogram, received but never held, is not instantiated.
		eggProgram.GetComponent<Program>().addToProgramInventory = false;
		hub.programBank.addItem(eggProgram);
		// ratbadge is received but held nowhere, as when a run lost it.
		hub.saveGame();
		// A quantity of one is saved without its suffix, so apebadge appears bare.
		Assert.Equal("pentagram-3,apebadge", PlayerPrefs.GetString(slot + "-inventory"));

		// restart replaces the world, so everything asserted next comes back from PlayerPrefs.
		restart();
		hub = openHub(slot);

		Assert.True(hub.isDungeonCompleted("ApeNet"));
		Assert.True(hub.isFileUnlocked("secrets1"));
		Assert.True(hub.isPasswordLearned(1));
		Assert.False(hub.isPasswordLearned(0));
		Assert.True(hub.hasSeenSequenceTrigger("rarFileUnlocked"));
		Assert.True(hub.haveSeenTutorial("tutorial/tutorial1intro"));
		Assert.True(hub.haveSeenTutorial("a,b\\c"));
		Assert.False(hub.haveSeenTutorial("a"));
		Assert.True(hub.haveMetEnemy("rat"));
		Assert.Equal(2, hub.numTimesSeenVirus);
		Assert.True(hub.isPermanentItemTraded("eggbadge"));
		Assert.Equal(5, hub.permanentItemsReceived.Count);
		// ratbadge was received but held nowhere when saved, yet it reappears in the inventory
		// with quantity 1. The banked eggprogram is not added a second time.
		Assert.Equal("pentagram-3,apebadge-1,ratbadge-1", contents(hub.inventory));
		Assert.Equal("pentagram-2,apebomb-1", contents(hub.itemBank));
		Assert.Equal("chatprogram", contents(hub.programInventory.allItems()));
		Assert.Equal("eggprogram", contents(hub.programBank.allItems()));
		frames(2);
		Assert.Equal(1, EngineHost.findAll<Program>().Count(p => p.programID == "eggprogram"));
		Assert.DoesNotContain(EngineHost.findAll<Program>(), p => p.programID == "retreatprogram");
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void anEmptySlotStaysEmptyThroughSaveAndLoad()
	{
		// Saving an untouched slot, reloading it and saving again must leave every listed key as
		// the empty string and load nothing.
		openHub(slot).saveGame();
		restart();
		PersistentHubManager hub = openHub(slot);
		hub.saveGame();

		foreach (string key in new string[] { "inventory", "itemBank", "programInventory", "programBank", "completedDungeons", "unlockedFiles", "sequenceTriggers", "permanentItems" })
			Assert.Equal("", PlayerPrefs.GetString(slot + "-" + key));
		Assert.Empty(hub.inventory.allItems());
		Assert.Empty(hub.itemBank.allItems());
		Assert.Empty(hub.programInventory.allItems());
		Assert.Empty(hub.programBank.allItems());
		// An empty completed-dungeons string does not count as a dungeon named "".
		Assert.False(hub.isDungeonCompleted(""));
		Assert.Empty(hub.permanentItemsReceived);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void theRunSnapshotResumesTheRunOfItsOwnSlot()
	{
		// The lookup is set on the hub prefab before loading, so the loaded hub finds "ApeNet" at
		// index 1 of each array: the second sprite, palette 2 and the bgobj prefab.
		LevelLookup lookup = Scenes.hubPrefab().GetComponent<LevelLookup>();
		lookup.levelNames = new string[] { "EggNet", "ApeNet" };
		lookup.bgSprites = new Sprite[] { new Sprite(), new Sprite() };
		lookup.bgMusic = new AudioClip[] { new AudioClip(), new AudioClip() };
		lookup.paletteIndices = new int[] { 1, 2 };
		lookup.bgPrefabsToLoad = new string[] { "", "Levels/Apenet/bgobj" };
		PlayerPrefs.SetString("3-completedDungeons", "EggNet");
		PlayerPrefs.SetString("3-inventory", "apebomb");
		// The snapshot names slot 3 although the hub is opened for slot 1. The hub switches
		// indexToSave to 3 and goes straight to the network scene.
		PlayerPrefs.SetInt("inMiddleOfDungeon", 1);
		PlayerPrefs.SetInt("saveIndexOfMiddleOfDungeon", 3);
		// This comma-separated level list becomes levelNameSet. Level index 1 resumes at the
		// second entry, ape_boss_level.
		PlayerPrefs.SetString("middleOfDungeonLevelsName", "Levels/Apenet/apenet_blood_hallway,Levels/Apenet/ape_boss_level");
		PlayerPrefs.SetInt("middleOfDungeonLevelIndex", 1);
		PlayerPrefs.SetString("middleOfDungeonLevelName", "ApeNet");
		PlayerPrefs.SetString("middleOfDungeonInventory", "pentagram-2");
		// Empty bank strings resume as empty banks.
		PlayerPrefs.SetString("middleOfDungeonItemBank", "");
		PlayerPrefs.SetString("middleOfDungeonProgramInventory", "chatprogram");
		PlayerPrefs.SetString("middleOfDungeonProgramBank", "");
		PlayerPrefs.SetString("middleOfDungeonSequenceTriggers", "unlockedRetreat");
		PlayerPrefs.SetString("middleOfDungeonFollowingEnemies", "");
		EngineHost.registerScene("DungeonCrawl", null);

		PersistentHubManager hub = openHub(1);

		Assert.Equal("DungeonCrawl", Application.loadedLevelName);
		Assert.Equal(3, PersistentHubManager.indexToSave);
		Assert.Equal(new string[] { "Levels/Apenet/apenet_blood_hallway", "Levels/Apenet/ape_boss_level" }, hub.levelNameSet);
		Assert.Null(hub.levelSet);
		Assert.Equal(1, GridManager.levelNum);
		Assert.Equal("ApeNet", hub.levelName);
		Assert.Same(lookup.bgSprites[1], hub.levelBgSprite);
		Assert.Equal(2, hub.levelPaletteIndex);
		Assert.Equal("Levels/Apenet/bgobj", hub.levelBgPrefabToLoad);
		Assert.False(hub.levelProcBg);
		Assert.True(hub.isDungeonCompleted("EggNet"));
		// unlockedRetreat among the snapshot's sequence triggers sets hasUnlockedRetreat.
		Assert.True(hub.hasUnlockedRetreat);
		// The run's inventory replaces the slot's saved "apebomb", while the completed dungeons
		// still come from the slot.
		Assert.Equal("pentagram-2", contents(hub.inventory));
		Assert.Equal("chatprogram", contents(hub.programInventory.allItems()));
		Assert.Empty(hub.levelFollowingEnemies);
		Assert.Empty(EngineHost.errors);
	}

	// ---- desktop ----

	[Fact]
	public void foldersGoBackThroughTheirHistoryAndTheMazeReturnsToItsEntrance()
	{
		openHub(slot);
		FolderWindow window = HubManager.instance.folderWindow;
		// The 31-character title is set to check how long titles are shown: the window shows ".."
		// plus the last 24 characters, 26 in all.
		part("FolderWindow/Docs/GAMES").GetComponent<HubFolderButton>().title = "C:/USERS/PLAYER/DOCUMENTS/GAMES";

		click(part("DOCS"));
		// Thirty frames let the folder window reach y 0.
		frames(30);
		Assert.Equal(0f, window.transform.position.y);
		Assert.Equal("DOCS", window.titleText.committedText);
		Assert.Equal(HubManager.HubState.Folder, HubManager.instance.currentState);
		click(part("FolderWindow/Docs/GAMES"));
		Assert.Equal("..S/PLAYER/DOCUMENTS/GAMES", window.titleText.committedText);
		click(part("FolderWindow/Games/WOODS"));
		Assert.Equal("WOODS", window.titleText.committedText);
		Assert.True(GlobalAudio.instance.isWoodsMusicPlaying());
		// DEEPER swaps the Woods folder for DeepWoods.
		click(part("FolderWindow/Woods/DEEPER"));
		Assert.True(part("FolderWindow/DeepWoods").activeSelf);
		Assert.False(part("FolderWindow/Woods").activeSelf);

		// EXIT leaves the maze for GAMES, the folder the woods were entered from, and the woods
		// music is paused rather than stopped.
		click(part("FolderWindow/DeepWoods/EXIT"));
		Assert.Equal("..S/PLAYER/DOCUMENTS/GAMES", window.titleText.committedText);
		Assert.True(part("FolderWindow/Games").activeSelf);
		Assert.True(GlobalAudio.instance.isWoodsMusicPaused());
		// ".." steps back one level, to DOCS.
		click(part("FolderWindow/Games/.."));
		Assert.Equal("DOCS", window.titleText.committedText);
		Assert.True(part("FolderWindow/Docs").activeSelf);

		// Closing slides the window back to -48 and returns the hub to Normal.
		click(window.closeButton.gameObject);
		frames(30);
		Assert.Equal(-48f, window.transform.position.y);
		Assert.Equal(HubManager.HubState.Normal, HubManager.instance.currentState);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void thePasswordFileListsLearnedAndUnknownLevelsPageByPage()
	{
		// Twenty-four passwords are placed on the prefab and two are learned, which is enough to
		// fill more than one page.
		string[] passwords = new string[24];
		for (int i = 0; i < passwords.Length; i++)
			passwords[i] = "password" + i;
		Scenes.hubPrefab().GetComponent<PersistentHubManager>().passwords = passwords;
		PersistentHubManager hub = openHub(slot);
		hub.passwordLearned(2);
		hub.passwordLearned(17);

		click(part("PSWD.TXT"));
		HubTextWindow textWindow = HubManager.instance.textWindow;
		tk2dTextMesh body = textWindow.bodyText.GetComponent<tk2dTextMesh>();
		tk2dTextMesh more = textWindow.moreText.GetComponent<tk2dTextMesh>();
		Assert.Equal("PSWD.TXT", textWindow.titleText.committedText);
		Assert.Equal(HubManager.HubState.Text, HubManager.instance.currentState);
		// 1200 frames let the body text finish appearing before its lines are read.
		frames(1200);

		string highlight = GlobalFuncs.ColorToStr(textWindow.bodyText.highlightColor);
		string white = GlobalFuncs.ColorToStr(Color.white);
		// The first page has 20 lines. Unknown levels show nine question marks between the
		// highlight and white colour codes, learned levels show their password, and the level 3
		// line ends with an asterisk.
		string[] lines = body.committedText.Split('\n');
		Assert.Equal(20, lines.Length);
		Assert.Equal("level 0 password: " + highlight + "?????????" + white, lines[2]);
		Assert.Equal("level 2 password: " + highlight + "password2" + white, lines[4]);
		Assert.Equal("level 3 password: " + highlight + "?????????" + white + "*", lines[5]);
		// A colour code can begin a line, as the white code before level 4 shows, so each line is
		// compared whole.
		Assert.Equal(white + "level 4 password: " + highlight + "?????????", lines[7]);
		Assert.Equal("<more--click>", more.committedText);
		Assert.True(more.gameObject.activeSelf);

		// After two clicks the body holds a page of seven lines that begins with carried-over
		// colour codes before level 17, and the footer reads end of file.
		click(Vector3.zero);
		click(Vector3.zero);
		lines = body.committedText.Split('\n');
		Assert.Equal(7, lines.Length);
		Assert.Equal(highlight + white + "level 17 password: " + highlight + "password17", lines[0]);
		Assert.Equal("<end of file>", more.committedText);

		// A click on the end of the file closes the window and returns the hub to Normal.
		click(Vector3.zero);
		Assert.Equal(HubManager.HubState.Normal, HubManager.instance.currentState);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void theArchiveRevealsItsFilesAndStaysOpenAfterTheSave()
	{
		// With secrets1 unlocked in advance, SECRETS opens without the password lock.
		PlayerPrefs.SetString(slot + "-unlockedFiles", "secrets1");
		openHub(slot);
		click(part("SECRETS"));
		frames(30);
		Assert.Equal("SECRETS", HubManager.instance.folderWindow.titleText.committedText);

		// The archive reveals its files in turn: NOTES at once and LOG 24 frames later. Thirty
		// frames after that the archive icon is hidden, the hub is back in Folder and
		// rarFileUnlocked is saved.
		click(part("FolderWindow/Secrets/ARCHIVE.RAR"));
		Assert.Equal(HubManager.HubState.Rar, HubManager.instance.currentState);
		Assert.True(part("FolderWindow/Secrets/NOTES.TXT").activeSelf);
		Assert.False(part("FolderWindow/Secrets/LOG.TXT").activeSelf);
		frames(24);
		Assert.True(part("FolderWindow/Secrets/LOG.TXT").activeSelf);
		frames(30);
		Assert.False(part("FolderWindow/Secrets/ARCHIVE.RAR").activeSelf);
		Assert.Equal(HubManager.HubState.Folder, HubManager.instance.currentState);
		Assert.Equal("rarFileUnlocked", PlayerPrefs.GetString(slot + "-sequenceTriggers"));

		// After a reload the archive stays opened, with both files shown and the icon hidden.
		restart();
		openHub(slot);
		click(part("SECRETS"));
		Assert.False(part("FolderWindow/Secrets/ARCHIVE.RAR").activeSelf);
		Assert.True(part("FolderWindow/Secrets/NOTES.TXT").activeSelf);
		Assert.True(part("FolderWindow/Secrets/LOG.TXT").activeSelf);
		Assert.Empty(EngineHost.errors);
	}

	// ---- password locks ----

	[Fact]
	public void aLearnedPasswordIsTypedAndOpensTheLock()
	{
		PersistentHubManager hub = openHub(slot);
		// Password 1 is learned, which matches this lock's security level of 1.
		hub.passwordLearned(1);
		HubPasswordWindow passwordWindow = HubManager.instance.passwordWindow;

		click(part("SECRETS"));
		Assert.True(passwordWindow.gameObject.activeSelf);
		Assert.Equal(HubManager.HubState.Password, HubManager.instance.currentState);
		Assert.Equal("security level: 1", passwordWindow.securityLevelText.committedText);
		Assert.Equal(PasswordLock.getColor(1), passwordWindow.lockIcon.color);
		// After 100 frames the password has been entered and checked; 80 more frames and the
		// window has closed.
		frames(100);
		Assert.Equal("password1", passwordWindow.passwordEntryText.committedText);
		Assert.True(passwordWindow.checkMark.activeSelf);
		Assert.False(passwordWindow.xMark.activeSelf);
		frames(80);

		Assert.False(passwordWindow.gameObject.activeSelf);
		Assert.Equal(HubManager.HubState.Normal, HubManager.instance.currentState);
		// The unlock is written to PlayerPrefs without any call to saveGame, and the next click
		// opens the folder.
		Assert.Equal("secrets1", PlayerPrefs.GetString(slot + "-unlockedFiles"));
		click(part("SECRETS"));
		Assert.Equal(HubManager.HubState.Folder, HubManager.instance.currentState);
		Assert.Equal("SECRETS", HubManager.instance.folderWindow.titleText.committedText);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void anUnknownPasswordTypesAFakeAndTheLockStaysShut()
	{
		openHub(slot);
		HubPasswordWindow passwordWindow = HubManager.instance.passwordWindow;

		click(part("SECRETS"));
		frames(100);
		// With password 1 unknown, the window enters "guessword" and shows the cross.
		Assert.Equal("guessword", passwordWindow.passwordEntryText.committedText);
		Assert.True(passwordWindow.xMark.activeSelf);
		Assert.False(passwordWindow.checkMark.activeSelf);
		frames(80);

		Assert.False(passwordWindow.gameObject.activeSelf);
		Assert.Equal(HubManager.HubState.Normal, HubManager.instance.currentState);
		// The lock stays locked and nothing is saved, so a second click brings the password window
		// back instead of the folder.
		Assert.True(part("SECRETS/Lock").GetComponent<PasswordLock>().locked);
		Assert.Equal("", PlayerPrefs.GetString(slot + "-unlockedFiles"));
		click(part("SECRETS"));
		Assert.True(passwordWindow.gameObject.activeSelf);
		Assert.False(HubManager.instance.folderWindow.isUp);
		Assert.Empty(EngineHost.errors);
	}

	// ---- banks ----

	[Fact]
	public void anItemStacksByIdWhenMovedFromTheInventoryToTheBank()
	{
		// A saved entry without a quantity, apebomb here, loads as one.
		PlayerPrefs.SetString(slot + "-inventory", "pentagram-2,apebomb");
		PlayerPrefs.SetString(slot + "-itemBank", "pentagram-3");
		PersistentHubManager hub = openHub(slot);
		// The stack object is kept so the test can check it is destroyed after merging.
		InventoryItem pentagram = hub.inventory._slots[0].item;

		click(part("BANK"));
		frames(30);
		// With the bank open, the item bank is at y 5 and the inventory at -11.375. Closed, they
		// sit at -43 and -59.375, 48 lower each.
		Assert.Equal(5f, hub.itemBank.transform.position.y);
		Assert.Equal(-11.375f, hub.inventory.transform.position.y);
		Assert.Equal(HubManager.HubState.Bank, HubManager.instance.currentState);
		click(pentagram.transform.position);

		Assert.Equal("apebomb-1", contents(hub.inventory));
		Assert.Equal("pentagram-5", contents(hub.itemBank));
		// Unity's overloaded == reports a destroyed object as null, so the moved stack was merged
		// into the bank's stack and destroyed.
		Assert.True(pentagram == null);
		// A stack shows its count after an "x", and the inventory slot left empty hides its count.
		Assert.Equal("x5", hub.itemBank._slots[0].quantityText.committedText);
		Assert.False(hub.inventory._slots[0].quantityText.gameObject.activeSelf);

		click(hub.itemBank.transform.Find("close").gameObject);
		frames(30);
		Assert.Equal(-43f, hub.itemBank.transform.position.y);
		Assert.Equal(-59.375f, hub.inventory.transform.position.y);
		Assert.Equal(HubManager.HubState.Normal, HubManager.instance.currentState);
		hub.saveGame();
		Assert.Equal("apebomb", PlayerPrefs.GetString(slot + "-inventory"));
		Assert.Equal("pentagram-5", PlayerPrefs.GetString(slot + "-itemBank"));
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void aFullBankTakesOnlyItemsItAlreadyHolds()
	{
		PlayerPrefs.SetString(slot + "-inventory", "pentagram,ratbadge");
		// Four bank stacks make the bank full. The pentagram, not already banked, stays put when
		// clicked, while the ratbadge joins its banked stack: 2 + 1 = 3.
		PlayerPrefs.SetString(slot + "-itemBank", "apebomb,apebadge,eggbadge,ratbadge-2");
		PersistentHubManager hub = openHub(slot);
		click(part("BANK"));
		frames(30);

		click(hub.inventory._slots[0].item.transform.position);
		Assert.Equal("pentagram-1,ratbadge-1", contents(hub.inventory));
		click(hub.inventory._slots[1].item.transform.position);
		Assert.Equal("pentagram-1", contents(hub.inventory));
		Assert.Equal("apebomb-1,apebadge-1,eggbadge-1,ratbadge-3", contents(hub.itemBank));
		// Taking apebomb out of the bank adds it after pentagram in the inventory.
		click(hub.itemBank._slots[0].item.transform.position);
		Assert.Equal("pentagram-1,apebomb-1", contents(hub.inventory));
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void aProgramMovesBetweenTheProgramInventoryAndTheBank()
	{
		PlayerPrefs.SetString(slot + "-programInventory", "chatprogram");
		PlayerPrefs.SetString(slot + "-programBank", "eggprogram");
		PersistentHubManager hub = openHub(slot);
		// The program inventory stays hidden until the program bank is opened.
		Assert.False(hub.programInventory.gameObject.activeSelf);

		click(part("PROGRAMS"));
		frames(30);
		// Open, the program bank is at x -24.25; closed, it is at -48.
		Assert.Equal(-24.25f, hub.programBank.transform.position.x);
		Assert.True(hub.programInventory.gameObject.activeSelf);
		Assert.True(HubManager.instance.inventoryBackQuad.activeSelf);
		GameObject chat = hub.programInventory._slots[0].program;
		click(chat);
		Assert.Equal("", contents(hub.programInventory.allItems()));
		// A program moved into the bank goes after the ones already there.
		Assert.Equal("eggprogram,chatprogram", contents(hub.programBank.allItems()));
		click(hub.programBank._slots[0].program);
		Assert.Equal("eggprogram", contents(hub.programInventory.allItems()));
		Assert.Equal("chatprogram", contents(hub.programBank.allItems()));

		click(hub.programBank.transform.Find("close").gameObject);
		frames(30);
		Assert.Equal(-48f, hub.programBank.transform.position.x);
		Assert.False(hub.programInventory.gameObject.activeSelf);
		Assert.Equal(HubManager.HubState.Normal, HubManager.instance.currentState);
		hub.saveGame();
		Assert.Equal("eggprogram", PlayerPrefs.GetString(slot + "-programInventory"));
		Assert.Equal("chatprogram", PlayerPrefs.GetString(slot + "-programBank"));

		// With every bank slot filled, a program clicked in the inventory stays where it is.
		click(part("PROGRAMS"));
		frames(30);
		// Three more chatprograms join the banked one and fill four slots, so eggprogram then
		// stays in the inventory.
		for (int i = 0; i < 3; i++)
			hub.programBank.addItem(newProgram("chatprogram"));
		click(hub.programInventory._slots[0].program);
		Assert.Equal("eggprogram", contents(hub.programInventory.allItems()));
		Assert.Equal("chatprogram,chatprogram,chatprogram,chatprogram", contents(hub.programBank.allItems()));
		Assert.Empty(EngineHost.errors);
	}

	// ---- quitting ----

	[Fact]
	public void resetFromTheQuitMenuSavesAndReturnsToLogin()
	{
		// Enters through Login, so the hub is reached the way a player reaches it.
		pickSlot(slot);
		PersistentHubManager.instance.seenSequenceTrigger("rarFileUnlocked");

		click(part("QUIT"));
		Assert.True(part("QuitMenu").activeSelf);
		// The game is locked while the quit menu is open.
		Assert.True(PersistentHubManager.instance.gameLocked);
		click(part("QuitMenu/reset"));
		// Reset saves before leaving, so the trigger seen after entry is already stored.
		Assert.Equal("rarFileUnlocked", PlayerPrefs.GetString(slot + "-sequenceTriggers"));
		frames(60);

		Assert.Equal("Login", Application.loadedLevelName);
		// No hub survives into Login, so picking the slot again builds a new hub that loads the
		// saved trigger.
		Assert.True(HubLoader.existingHub == null);
		Assert.Equal("slot 2: continue", EngineHost.findAll<Login>()[0].slotTexts[1].committedText);
		click(EngineHost.findAll<Login>()[0].slotTexts[1].transform.position);
		frames(30);
		Assert.True(PersistentHubManager.instance.hasSeenSequenceTrigger("rarFileUnlocked"));
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void quitWindowsOpenOnlyWhenTheHubIsReadyAndNoPutsTheStateBack()
	{
		PersistentHubManager hub = openHub(slot);
		click(part("BANK"));
		frames(30);
		// QUIT opens nothing while the bank is open.
		click(part("QUIT"));
		Assert.False(part("QuitMenu").activeSelf);
		click(hub.itemBank.transform.Find("close").gameObject);

		click(part("DOCS"));
		frames(30);
		// The confirm window stays shut both while a folder is open and while the quit menu is
		// open.
		hub.maybeOpenQuitConfirm();
		Assert.False(hub.quitConfirmWindow.activeSelf);
		click(part("QUIT"));
		Assert.Equal(HubManager.HubState.Transition, HubManager.instance.currentState);
		hub.maybeOpenQuitConfirm();
		Assert.False(hub.quitConfirmWindow.activeSelf);
		// No puts back the state the menu was opened from, Folder here, and unlocks the game.
		click(part("QuitMenu/no"));
		Assert.False(part("QuitMenu").activeSelf);
		Assert.Equal(HubManager.HubState.Folder, HubManager.instance.currentState);
		Assert.False(hub.gameLocked);

		click(HubManager.instance.folderWindow.closeButton.gameObject);
		click(part("PSWD.TXT"));
		click(Vector3.zero);
		// With the password file open in Text, the confirm window opens, switching the hub to
		// Transition and locking the game. Its no puts Text back.
		hub.maybeOpenQuitConfirm();
		Assert.True(hub.quitConfirmWindow.activeSelf);
		Assert.Equal(HubManager.HubState.Transition, HubManager.instance.currentState);
		Assert.True(hub.gameLocked);
		click(hub.quitConfirmWindow.transform.Find("no").gameObject);
		Assert.False(hub.quitConfirmWindow.activeSelf);
		Assert.True(HubManager.instance.textWindow.isUp);
		Assert.Equal(HubManager.HubState.Text, HubManager.instance.currentState);
		Assert.False(hub.gameLocked);
		// This click closes the file and returns the hub to Normal.
		click(Vector3.zero);
		Assert.Equal(HubManager.HubState.Normal, HubManager.instance.currentState);

		hub.seenSequenceTrigger("rarFileUnlocked");
		click(part("QUIT"));
		// Shutdown saves first; sixty frames later the host has a quit request.
		click(part("QuitMenu/shutdown"));
		Assert.Equal("rarFileUnlocked", PlayerPrefs.GetString(slot + "-sequenceTriggers"));
		frames(60);
		Assert.True(EngineHost.quitRequested);
		Assert.Empty(EngineHost.errors);
	}
}
