/*
 * Runs the hub screen through one HubState value that each action checks or sets. Opening either
 * bank needs the Normal state, and opening the quit menu needs Normal or Folder, so clicks made
 * during a transition or an open window are ignored. Entering a dungeon is a chain of named
 * callbacks: an iTween slide, then a glitch camera effect, then a scene load through HubLoader.
 * Reset and shutdown share a _quitting latch and save first. Each then waits for a shutdown effect
 * and a 0.3 second Invoke before it acts.
 */
using UnityEngine;

public class HubManager : MonoBehaviour {
  //This script should hold all the components of the gui together, and manage the state that the Hub is currently in
  public enum HubState {
    Normal,
    Text,
    Transition,
    Bank,
    Password,
    Folder,
    Rar,
  }


  public const bool trailerMode = false;
  public Transform secretsFolder;
  public string secretsTitle;
  /// <summary>
  /// Because it is static, the flag outlives a scene reload. Start clears it as soon as it reads
  /// it, so each setting opens the secrets folder once.
  /// </summary>
  public static bool startWithSecretsFolderOpen = false;

  public GameObject inventoryBackQuad;
  public AudioClip clickSound;
  public void playClickSound() {
    GlobalAudio.instance.audio.PlayOneShot(clickSound);
  }

  public AudioClip dialupSound;

  public GameObject transitionWindow;
  public tk2dTextMesh transitionLoadingText;
  public tk2dTextMesh transitionAlertText;
  public HubTextWindow textWindow;
  public HubPasswordWindow passwordWindow;
  protected HubState _currentState;
  public HubState currentState {
    get { return _currentState; }
    set { _currentState = value; }
  }
  public Transform currentFolder;

  public delegate void BasicEvent();
  /// <summary>
  /// These are one-shot callbacks. The matching close handler runs the callback and then clears it.
  /// </summary>
  protected BasicEvent _textWindowCloseEvent;
  public BasicEvent textWindowCloseEvent {
    get { return _textWindowCloseEvent; }
    set { _textWindowCloseEvent = value; }
  }
  protected BasicEvent _chatWindowCloseEvent;
  public BasicEvent chatWindowCloseEvent {
    get { return _chatWindowCloseEvent; }
    set { _chatWindowCloseEvent = value; }
  }

	public GameObject quitMenu;
  public FolderWindow folderWindow;

  //End demo
  protected bool _endDemoTextOnUpdate = false;

	protected static HubManager _instance = null;
  public static HubManager instance {
    get {
      return _instance;
    }
  }
	
	void Awake () {
    _instance = this;
	}

  void Start() {
    // This reverses the entry slide. enterDungeon leaves the transition window at y 0, so on
    // return it is placed at y 0 and moved down to -48.
    if(PersistentHubManager.instance.returningFromNetwork) {
      transitionLoadingText.text = PersistentHubManager.instance.returnTitle;
      transitionLoadingText.Commit();
      transitionAlertText.text = PersistentHubManager.instance.returnText;
      transitionAlertText.Commit();
      transitionWindow.transform.position = new Vector3(transitionWindow.transform.position.x, 0, transitionWindow.transform.position.z);
      iTween.MoveTo(transitionWindow, iTween.Hash("y", -48, "time", 0.75f, "delay", 0.1f));
    }
    if(GlobalAudio.instance.glitchAudioPlaying()) {
      // The glitch-out plays only when saving is off or the save is not in the middle of a
      // dungeon.
      if(!PersistentHubManager.shouldSave || !SaveData.inMiddleOfDungeon())
        Camera.main.GetComponent<GlitchCameraEffect>().glitchOut(0.3f);
    }
    if(startWithSecretsFolderOpen) {
      startWithSecretsFolderOpen = false;
      folderWindow.activateFolderImmediately(secretsFolder, secretsTitle);
    }
  }

  void Update() {
    if(_endDemoTextOnUpdate) {
      _endDemoTextOnUpdate = false;
			// The callback is stored before the file opens. Closing END_DEMO.TXT then reaches
			// maybeOpenQuitConfirm through onTextWindowClose.
			textWindowCloseEvent = new BasicEvent(PersistentHubManager.instance.maybeOpenQuitConfirm);
			textWindow.activateFile("demoover", "END_DEMO.TXT");
    }
  }
	
  public void enterDungeon(string dungeonName) {
    GlobalAudio.instance.stopWoodsMusic();
    _currentState = HubState.Transition;
    transitionLoadingText.text = dungeonName;
    transitionLoadingText.Commit();
    transitionAlertText.text = "Invading\nNetwork...";
    transitionAlertText.Commit();
    // iTween finds the oncomplete method by its string name on gameObject. Renaming
    // startLoadDungeonScene would break the chain without a compile error.
    iTween.MoveTo(transitionWindow, iTween.Hash("y", 0, "time", 0.75f, "oncompletetarget", gameObject, "oncomplete", "startLoadDungeonScene"));
  }

  public void startLoadDungeonScene() {
    // The method name "loadDungeonScene" is handed to the glitch effect as a string, so it must
    // match the method below.
    Camera.main.GetComponent<GlitchCameraEffect>().glitchIn(0.2f, gameObject, "loadDungeonScene");
  }

  public void loadDungeonScene() {
    HubLoader.instance.switchToLocalScene("DungeonCrawl");
  }

  //pass off control to bank, program bank, etc.
  public void openBankWindow() {
    // In any state other than Normal, the click is dropped without a sound.
    if(_currentState != HubState.Normal)
      return;
    playClickSound();
    _currentState = HubState.Bank;
    PersistentHubManager.instance.activateBank(gameObject);
  }

  public void openProgramBankWindow() {
    if(_currentState != HubState.Normal)
      return;
    playClickSound();
    // The quad is shown here and hidden only in onProgramBankClosed, so these two calls must stay
    // paired.
    inventoryBackQuad.SetActive(true);
    _currentState = HubState.Bank;
    PersistentHubManager.instance.activateProgramBankFromHub(gameObject);
  }

  public void onBankClosed() {
    _currentState = HubState.Normal;
	}

  public void onProgramBankClosed() {
    _currentState = HubState.Normal;
    inventoryBackQuad.SetActive(false);
    PersistentHubManager.instance.programInventory.gameObject.SetActive(false);
    if(HexList.instance != null) {
      HexList.instance.setTextAlpha(1);
    }
  }

  public void onTextWindowClose() {
    // The callback runs before the field is cleared. If the callback registers a new callback,
    // that new one is wiped at once.
    if(_textWindowCloseEvent != null) {
      _textWindowCloseEvent();
      _textWindowCloseEvent = null;
    }
  }
  
  public void onChatWindowClose() {
    if(_chatWindowCloseEvent != null) {
      _chatWindowCloseEvent();
      _chatWindowCloseEvent = null;
    }
  }

  /// <summary>
  /// Holds Normal or Folder, so quitNoPressed can return to whichever state the quit menu was
  /// opened from.
  /// </summary>
  protected HubState _lastState;
	public void maybeQuitPressed() {
		if(_currentState != HubState.Normal && _currentState != HubState.Folder)
			return;

    playClickSound();

		_lastState = _currentState;
    _currentState = HubState.Transition;
    // The lock is cleared only by quitNoPressed. Reset and shutdown leave the game locked.
    PersistentHubManager.instance.gameLocked = true;

    quitMenu.SetActive(true);
	}

  /// <summary>
  /// Nothing in this class resets this flag. Once reset or shutdown starts, all three quit-menu
  /// buttons ignore further presses.
  /// </summary>
  protected bool _quitting = false;
  public void resetPressed() {
    if(_quitting)
      return;
    _quitting = true;
    PersistentHubManager.instance.saveGame();
    GlobalAudio.instance.audio.PlayOneShot(clickSound);
    // The effect calls waitToFinishReset when it ends. That method waits a further 0.3 s before
    // finishReset hands off to PersistentHubManager.
    Camera.main.GetComponent<ShutdownCameraEffect>().startShutdown(0.5f, gameObject, "waitToFinishReset");
  }

  public void waitToFinishReset() {
    Invoke("finishReset", 0.3f);
  }

  public void finishReset() {
    PersistentHubManager.instance.finishReset();
  }
	
	public void quitNoPressed() {
    if(_quitting)
      return;
		_currentState = _lastState;
    
    GlobalAudio.instance.audio.PlayOneShot(clickSound);
		quitMenu.SetActive(false);
    PersistentHubManager.instance.gameLocked = false;
	}
	
	public void shutdownPressed() {
    if(_quitting)
      return;
    _quitting = true;
    PersistentHubManager.instance.saveGame();
    GlobalAudio.instance.audio.PlayOneShot(clickSound);
    // This follows the same chain as reset, but it ends in Application.Quit.
    Camera.main.GetComponent<ShutdownCameraEffect>().startShutdown(0.5f, gameObject, "waitToFinishShutdown");
	}
  
  public void waitToFinishShutdown() {
    Invoke("finishShutdown", 0.3f);
  }

  public void finishShutdown() {
		Application.Quit();
  }
}
