using UnityEngine;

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
	/// Registers the scenes below under the names the game loads them by.
	/// </summary>
	public static void register()
	{
		EngineHost.registerScene("Login", login);
		EngineHost.registerScene("Hub", hub);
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
	/// PSWD.TXT, the locked SECRETS folder (with an archive), the banks and quit. Hidden windows wait
	/// at y -48, as the game slides them.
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
		GameObject body = child(textWindow.transform, "Body", -18f, 8f, true);
		body.AddComponent<tk2dTextMesh>();
		body.AddComponent<AudioSource>();
		manager.textWindow.bodyText = body.AddComponent<BasicScrollingText>();
		manager.textWindow.bodyText.typeSound = new AudioClip();
		manager.textWindow.bodyText.scrollInterval = 0.01f;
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
		button(root.transform, "QUIT", 22f, -14f, root, "maybeQuitPressed");
	}

	static GameObject _hubPrefab;

	/// <summary>
	/// The hub prefab, made once: PersistentHubManager with the lookups, the quit-confirm window,
	/// the inventory and item bank (four slots each) and the program inventory and bank, placed
	/// where the banks slide from. Passwords are placeholders, one a security level.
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
		manager.passwords = new string[] { "password0", "password1", "password2", "password3", "password4" };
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
}
