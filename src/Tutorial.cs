using UnityEngine;

/// <summary>
/// Base for per-level scripted hooks. Every event method is an empty virtual, so a subclass
/// overrides only the events it reacts to.
/// </summary>
public class Tutorial : MonoBehaviour
{
	protected static Tutorial _instance = null;
	public static Tutorial instance
	{
		get { return _instance; }
	}

	public bool lateUpdateDuringBattle;

	protected string _lastMessage;

	/// <summary>
	/// The last Tutorial to wake becomes the shared instance; an earlier one is silently replaced.
	/// </summary>
	public virtual void Awake()
	{
		_instance = this;
	}
	public virtual void Start()
	{
		
	}
	public virtual void Update()
	{
		
	}
	public virtual void LateUpdate()
	{
		
	}
	/// <summary>
	/// Clears the shared instance only if it still points here, so a newer tutorial is not unset by
	/// an old one.
	/// </summary>
	public virtual void destroy()
	{
		if (_instance == this)
			_instance = null;
	}

	/// <summary>
	/// Called when GameState is up.
	/// </summary>
	public virtual void onGameState()
	{
		
	}

	/// <summary>
	/// Called when a new level loads.
	/// </summary>
	public virtual void onNewLevelLoad()
	{

	}

	/// <summary>
	/// Called when a player turn starts, after level generation.
	/// </summary>
	public virtual void onPlayerTurnStart()
	{

	}

	/// <summary>
	/// Called when a board piece is dug up and does nothing.
	/// </summary>
	public virtual void onDigUpNothing()
	{

	}

	/// <summary>
	/// Called when a mine is triggered.
	/// </summary>
	public virtual void onMine()
	{

	}

	/// <summary>
	/// Called when an enemy is at a distance of 2 from the player.
	/// </summary>
	public virtual void onEnemyApproachClose()
	{

	}

	/// <summary>
	/// Called when an enemy moves close and runs away during battle.
	/// </summary>
	public virtual void onEnemySneakAttackEnd()
	{

	}

	/// <summary>
	/// Called when an filled external node is activated.
	/// </summary>
	public virtual void onComputerTileActivated()
	{

	}

	/// <summary>
	/// Called when a compass tile on the match3 board is activated.
	/// </summary>
	public virtual void onCompassTileActivated()
	{

	}

	/// <summary>
	/// Called when an empty external node is activated.
	/// </summary>
	public virtual void onNothingActivated()
	{

	}

	/// <summary>
	/// Called when at least one enemy has been discovered during battle.
	/// </summary>
	public virtual void onEnemyDiscovered()
	{

	}

	/// <summary>
	/// Called when the first attack goes through
	/// </summary>
	public virtual void onEnemyAttack()
	{

	}

	/// <summary>
	/// Called when two tiles on the match3 board are swapped.
	/// </summary>
	public virtual void onTilesSwapped()
	{

	}

	/// <summary>
	/// Called when the first match happens on the match3 board.
	/// </summary>
	public virtual void onMatchMade()
	{

	}
	
	/// <summary>
	/// Called when the cycle button is used successfully.
	/// </summary>
	public virtual void onCycleUsed()
	{
		
	}

	/// <summary>
	/// Called when a bomb is activated.
	/// </summary>
	public virtual void onActivateBomb()
	{

	}

	/// <summary>
	/// Called when a bomb detonates.
	/// </summary>
	public virtual void onFinishExplosion()
	{

	}

	/// <summary>
	/// Called when a player runs out of energy.
	/// </summary>
	public virtual void onOutOfEnergy()
	{

	}

	/// <summary>
	/// Called when a battle finishes.
	/// </summary>
	public virtual void onBattleFinished()
	{

	}

	/// <summary>
	/// Called when the battle scene is entered.
	/// </summary>
	public virtual void enteredBattleScene()
	{

	}

	/// <summary>
	/// Called when the battle scene is left.
	/// </summary>
	public virtual void leavingBattleScene()
	{

	}

	/// <summary>
	/// Called when the current level rebuilds fresh from within a level.
	/// </summary>
	public virtual void onRebuildLevel()
	{

	}

	/// <summary>
	/// Called when a buried piece is dug up regardless of content.
	/// </summary>
	public virtual void bunDugUp()
	{

	}

	/// <summary>
	/// Called when a bomb is placed onto an enemy.
	/// </summary>
	public virtual void onBombPlacedOnEnemy()
	{

	}

	/// <summary>
	/// Called when the level is exited
	/// </summary>
	public virtual void onLevelExit()
	{

	}

	/// <summary>
	/// Called when the network is abandoned
	/// </summary>
	public virtual void onLeaveNetwork()
	{

	}

	/// <summary>
	/// Play the most recent dialogue again.
	/// </summary>
	public virtual void playLastMessage()
	{
		// Replays are ignored outside the run state, so a repeat click cannot open a chat over an
		// item or battle screen.
		if (DungeonGridManager.dungInstance.currentState != GridManager.GameState.RUN_STATE)
			return;
		GridManager.instance.playClickSound();
		DungeonGridManager.dungInstance.dungChatWindow.activateFile(_lastMessage, "TUT.CHAT");
	}

	/// <summary>
	/// Plays a dialogue once per save: the file name is the key used to record it as seen.
	/// </summary>
	protected virtual void chatIfNotSeen(string filename, string title)
	{
		if (PersistentHubManager.instance.haveSeenTutorial(filename))
			return;
		// A live MatchManager means a battle is on screen, so the chat goes to the battle window
		// instead of the dungeon one.
		if (MatchManager.instance != null)
		{
			MatchManager.instance.activateChatWindow(filename, title);
			PersistentHubManager.instance.tutotrialSeen(filename);
		}
		else
		{
			DungeonGridManager.dungInstance.dungChatWindow.activateFile(filename, title);
			PersistentHubManager.instance.tutotrialSeen(filename);
		}
	}

	/// <summary>
	/// Always plays, even if seen before, but still records the file as seen so later chatIfNotSeen
	/// calls skip it.
	/// </summary>
	protected virtual void chat(string filename, string title)
	{
		if (MatchManager.instance != null)
		{
			MatchManager.instance.activateChatWindow(filename, title);
			PersistentHubManager.instance.tutotrialSeen(filename);
		}
		else
		{
			DungeonGridManager.dungInstance.dungChatWindow.activateFile(filename, title);
			PersistentHubManager.instance.tutotrialSeen(filename);
		}
	}
}
