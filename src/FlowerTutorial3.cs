/*
 * Drives battle tutorial dialogue. Tile hooks record whether any tile or a bomb was used.
 * onEnemyAttack and onFinishExplosion read those flags to choose between a no-click warning, the
 * next attack line or a missed-bomb message. Entering battle detaches the repeat button and points
 * it at MatchManager, and leaving reattaches it here. playLastMessage then serves battle or
 * dungeon help depending on _inBattle.
 */
using UnityEngine;

public class FlowerTutorial3 : Tutorial
{
	public string[] enemyAttackFiles = new string[] { "flower/flower3enemyattack1", "flower/flower3enemyattack2", "flower/flower3enemyattack3" };
	public string[] enemyRetreatFiles = new string[] { "flower/flower3enemyretreat1", "flower/flower3enemyretreat2", "flower/flower3enemyretreat3" };
	public string[] battleHelpFiles = new string[] { "flower/flower3battlehelp", "flower/flower3battlehelp2" };

	protected int _enemyAttackDialogueIndex;
	protected int _enemyRetreatDiaglogueIndex;
	protected int _battleHelpDialogueIndex;
	
	protected bool _battleIntro;
	/// <summary>
	/// Never cleared in this class, so the no-click warning stops for good after the first tile
	/// activation.
	/// </summary>
	protected bool _anyTileActivated;
	/// <summary>
	/// Set by onActivateBomb and cleared after every explosion, so the miss message always refers
	/// to the latest bomb.
	/// </summary>
	protected bool _bombTileActivated;
	protected bool _clueTileActivated;
	protected bool _explosionFinished;

	protected bool _inBattle;
	public Transform repeatButton;

	public override void onNewLevelLoad() {
		chat("flower/flower3intro2", "@RADSTRO.CHAT");
	}
	
	public override void onGameState() {
		chat("flower/flower3intro2", "@RADSTRO.CHAT");
	}
	
	public override void onEnemyApproachClose() {
		if(!_battleIntro) {
			chat("flower/flower3battleintro", "SELF.CHAT");
			_battleIntro = true;
		}
	}

	public override void onEnemyAttack() {
		if(!_anyTileActivated) {
			MatchManager.instance.activateChatWindow("flower/flower3battlenoclick", "@RADSTRO.CHAT");
		}else {
			string toUse = enemyAttackFiles[_enemyAttackDialogueIndex];
			_enemyAttackDialogueIndex = (_enemyAttackDialogueIndex + 1) % enemyAttackFiles.Length;
			MatchManager.instance.activateChatWindow(toUse, "@RADSTRO.CHAT");
		}
	}

	public override void onEnemyDiscovered() {
		// Retreat lines play only while health is above 1, and each file played is recorded as
		// seen.
		if(MatchManager.instance.health > 1)
		{
			string toUse = enemyRetreatFiles[_enemyRetreatDiaglogueIndex];
			_enemyRetreatDiaglogueIndex = (_enemyRetreatDiaglogueIndex + 1) %enemyRetreatFiles.Length;
			MatchManager.instance.activateChatWindow(toUse, "@RADSTRO.CHAT");
			PersistentHubManager.instance.tutotrialSeen(toUse);
		}
	}
	
	public override void onComputerTileActivated() {
		_anyTileActivated = true;
		_clueTileActivated = true;
	}
	
	public override void onCompassTileActivated() {
		_anyTileActivated = true;
		_clueTileActivated = true;
	}

	public override void onActivateBomb() {
		_anyTileActivated = true;
		_bombTileActivated = true;

	}
	
	public override void onFinishExplosion() {
		if(_bombTileActivated && MatchManager.instance.actions > 1 && MatchManager.instance.enemy != null && MatchManager.instance.enemy.alive) {
			MatchManager.instance.activateChatWindow("flower/flower3battlemissed", "@RADSTRO.CHAT");
		}
		_bombTileActivated = false;
	}

	public override void onBattleFinished() {
	}

	public override void enteredBattleScene() {
		_inBattle = true;
		// Unparented, given MatchManager as its target so presses reach battle code, and made
		// active.
		repeatButton.transform.parent = null;
		repeatButton.GetComponent<tk2dButton>().targetObject = MatchManager.instance.gameObject;
		repeatButton.gameObject.SetActive(true);
	}

	public override void leavingBattleScene() {
		_inBattle = false;
		repeatButton.transform.parent = transform;
		repeatButton.GetComponent<tk2dButton>().targetObject = gameObject;
	}

	public override void onOutOfEnergy() {
		MatchManager.instance.activateChatWindow("flower/flower3noenergy", "@RADSTRO.CHAT");
		PersistentHubManager.instance.tutotrialSeen("flower/flower3noenergy");
	}

	public override void playLastMessage()
	{
		// In battle, help is ignored while the player cannot move, and the help files rotate.
		// Outside battle it needs RUN_STATE and always opens the same file.
		if(_inBattle) {
			if(!MatchManager.instance.playerCanMove)
				return;
		
			MatchManager.instance.playClickSound();
			string toUse = battleHelpFiles[_battleHelpDialogueIndex];
			_battleHelpDialogueIndex = (_battleHelpDialogueIndex + 1) % battleHelpFiles.Length;
			MatchManager.instance.activateChatWindow(toUse, "HELP.CHAT");
		}else {
			if(DungeonGridManager.dungInstance.currentState != GridManager.GameState.RUN_STATE)
				return;
			GridManager.instance.playClickSound();
			DungeonGridManager.dungInstance.dungChatWindow.activateFile("flower/flowerenemyhelp", "HELP.CHAT");
		}
	}
}
