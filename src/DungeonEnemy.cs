/*
 * Base dungeon enemy that starts a battle when the player collides with it, and runs optional text
 * and callbacks around its death. onCollide stores the enemy's sprite and a randomly chosen name
 * in static fields. It then starts the battle at once, or first shows an intro text and starts the
 * battle from the chat-close event. die may likewise defer actualDie behind a death text.
 * actualDie has the grid wait for this piece's destruction when a defeat text or function is set,
 * so onPieceDestroy can run them afterwards.
 */
using UnityEngine;

public class DungeonEnemy : Enemy {
	public AudioClip battleMusic;
	public string introTextFile;
	public string introTextTitle;
	public bool alwaysSayIntro;
	
	//enemy name IDS are used by the persistent data manager
	public string enemyID;
	
	/// <summary>
	/// Static so the battle can read the sprite and name of whichever enemy collided last; each
	/// collision overwrites them.
	/// </summary>
	public static Sprite currentEnemySprite;
	public static string currentEnemyName;
	
	//pick a random one from enemyNames
	protected string _enemyName;
	public string[] enemyNames;
	
	public bool neverOnExit;
	
	public string onDeathTextFile;
	
	public bool invincible;
	
	/// <summary>
	/// Copied into the battle settings in Start as the enemies used for the match.
	/// </summary>
	public GameObject[] matchEnemyPrefabs;
	
	protected Sprite _canonicalSprite;
	
	protected BattleSettings _battleSettings;
	public BattleSettings battleSettings {
		get { return _battleSettings; }
	}
	
	
	public string onDefeatedFunction;
	public string onDefeatedTextFile;
	public string onDefeatedTextName;

	public override void die () {
		
		if (_alive) {
			// The death text shows when a file is named and it is either unseen or alwaysSayIntro
			// is set; marking it seen makes later deaths skip it, and the real death then runs
			// when the chat window closes.
			if ((!PersistentHubManager.instance.haveSeenTutorial(onDeathTextFile) || alwaysSayIntro) && onDeathTextFile != null && onDeathTextFile != string.Empty) {
				DungeonGridManager.dungInstance.chatWindowCloseEvent = actualDie;
				DungeonGridManager.dungInstance.dungChatWindow.activateFile(onDeathTextFile, introTextTitle);
				PersistentHubManager.instance.tutotrialSeen(onDeathTextFile);
			} else {
				actualDie();
			}
		}
		
	}
	
	public void actualDie() {
		base.die ();
		
		// Waits for destruction only when something must follow it, because onPieceDestroy does
		// nothing while _alive is still true.
		if ((onDefeatedTextFile != null && onDefeatedTextFile != string.Empty) || (onDefeatedFunction != null && onDefeatedFunction != string.Empty)) {
			GridManager.instance.waitForPieceDestroy(this);	
		}
	}
	
	public override void Start () {
		base.Start ();
		
		if (invincible) {
			_spriteRender.material.SetFloat("_Invincible", 1f);
		}
		
		// With no names set on this enemy, a name is drawn from the hub's shared generic list.
		if (enemyNames == null || enemyNames.Length == 0) {
			_enemyName = GlobalFuncs.getRandom(PersistentHubManager.instance.genericEnemyNames);
		} else {
			_enemyName = GlobalFuncs.getRandom(enemyNames);
		}
		
		// Captured in Start so the battle shows the starting sprite even if the renderer's sprite
		// changes later.
		_canonicalSprite = _spriteRender.sprite;
		
		_battleSettings = new BattleSettings();
		_battleSettings.enemyPrefabs = matchEnemyPrefabs;
		_battleSettings.firstEnemyName = _enemyName;
		
	}
	
	public override bool scanRetreat () {
		return false;
	}
	public override void onScan () {
	}
	public override void onCollide (Player player) {
		if (GridManager.instance.currentState != GridManager.GameState.RUN_STATE) {
			return;
		}
		player.followingPath = false;
		currentEnemySprite = _canonicalSprite;
		currentEnemyName = _enemyName;
		// The intro is skipped when none is set, or when it was seen and alwaysSayIntro is off;
		// otherwise it is marked seen and the battle waits for the chat window to close.
		if (introTextFile == null || introTextFile == string.Empty || (!alwaysSayIntro && PersistentHubManager.instance.haveSeenTutorial(introTextFile))) {
			startBattle();
		} else {
			PersistentHubManager.instance.tutotrialSeen(introTextFile);
			DungeonGridManager.dungInstance.chatWindowCloseEvent = startBattle;
			DungeonGridManager.dungInstance.dungChatWindow.activateFile(introTextFile, introTextTitle);
		}
	}
	
	public void startBattle () {
		DungeonGridManager.dungInstance.enterBattle(this, _battleSettings);
	}
	
	public override void onPieceDestroy () {
		if (_alive) {
			return;
		}
		if (Tutorial.instance != null) {
			Tutorial.instance.onBattleFinished();
		}
		
		// With a defeat text, the function is queued to run when that text window closes; with no
		// text, the function is sent at once.
		if (onDefeatedTextFile != null && onDefeatedTextFile != string.Empty) {
			DungeonGridManager.dungInstance.dungTextWindow.delayActivateFile (onDefeatedTextFile, onDefeatedTextName, 0.5f);
			if (onDefeatedFunction != null && onDefeatedFunction != string.Empty) {
				DungeonGridManager.dungInstance.textWindowCloseEvent = DungeonGridManager.dungInstance.sendSelfMessage(onDefeatedFunction);
			}
		} else if (onDefeatedFunction != null && onDefeatedFunction != string.Empty) {
			DungeonGridManager.dungInstance.SendMessage(onDefeatedFunction);
		}
	}
	
	protected override bool shouldAppear() {
		return true;
	}
	
	
	public virtual void onPeacefulBattleEnd () {
		
	}
	
	public virtual void onPlayerRanAway () {
		
	}
	
	protected GridManager.GameState _lastGameState;
}
