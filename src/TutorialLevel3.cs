/*
 * Drives the third tutorial's one-time hints. A level intro and after-battle message go through
 * the dungeon chat window, while in-battle hints go through MatchManager's chat window, and each
 * hint guards itself with its own flag. Swap, match and bomb events only set state, which
 * onCycleUsed and onFinishExplosion read later to pick a message. Entering and leaving battle
 * moves the repeat button between this object and MatchManager.
 */
using UnityEngine;

public class TutorialLevel3 : Tutorial 
{
	/// <summary>
	/// The button that replays the last message, moved into and out of the battle scene.
	/// </summary>
	public Transform repeatButton;

	protected bool _battleIntro;
	protected bool _computerTileActivated;
	protected bool _enemyDiscovered;
	protected bool _enemyAttacked;
	protected bool _firstSwap;
	protected bool _firstMatch;
	/// <summary>
	/// Counts every match, and onCycleUsed reads it for the too-many-matches hint.
	/// </summary>
	protected int _numMatches;
	protected bool _firstSwapMentioned;
	protected bool _tooManyMatchesMentioned;
	protected bool _nothingActivatedMentioned;
	protected bool _bombActivated;
	protected bool _explosionFinished;
	protected bool _compassActivated;
	protected bool _outOfEnergy;
	/// <summary>
	/// Set only between enteredBattleScene and leavingBattleScene, and playLastMessage uses it to
	/// choose what to replay.
	/// </summary>
	protected bool _inBattle;

	public override void onNewLevelLoad()
	{
		_lastMessage = "tutorial/tutorial3intro";
		DungeonGridManager.dungInstance.dungChatWindow.activateFile("tutorial/tutorial3intro", "TUT.CHAT");
	}
	
	public override void onEnemyApproachClose()
	{
		if (!_battleIntro)
		{
			MatchManager.instance.activateChatWindow("tutorial/tutorial3battleintro", "TUT.CHAT");
			_battleIntro = true;
		}
	}

	public override void onComputerTileActivated()
	{
		// Requires actions left, so a node opened on the last action gives no hint.
		if (!_computerTileActivated &&
		    MatchManager.instance.actions > 0)
		{
			MatchManager.instance.activateChatWindow("tutorial/tutorial3battlenode", "TUT.CHAT");
			_computerTileActivated = true;
		}
	}

	public override void onEnemyDiscovered()
	{
		if (!_enemyDiscovered)
		{
			MatchManager.instance.activateChatWindow("tutorial/tutorial3battlediscovered", "TUT.CHAT");
			_enemyDiscovered = true;
			// Also records the hint as seen in the persistent hub under its own key.
			PersistentHubManager.instance.tutotrialSeen("discovered");
		}
	}

	public override void onEnemyAttack()
	{
		if (!_enemyAttacked)
		{
			MatchManager.instance.activateChatWindow("tutorial/tutorial3battleattack", "TUT.CHAT");
			_enemyAttacked = true;
			PersistentHubManager.instance.tutotrialSeen("attack");
		}
	}

	public override void onTilesSwapped()
	{
		_firstSwap = true;
	}

	public override void onMatchMade()
	{
		_firstMatch = true;
		_numMatches++;
	}

	public override void onCycleUsed()
	{
		// No hint is given once actions are used up, and none after both cycle hints have been
		// shown.
		if (MatchManager.instance.actions == 0)
			return;
		
		if (_firstSwapMentioned &&
		    _tooManyMatchesMentioned)
			return;

		if (_firstSwap &&
		    !_firstSwapMentioned)
		{
			bool _dangerDown = false;
			// If any piece on the enemy's tile cannot overlap with it, the swap hint is put off.
			// Clearing _firstSwap makes a later swap retry it.
			foreach (MatchPiece p in MatchManager.instance.currentGridInhabitants(MatchManager.instance.enemy.gridPos))
			{
				if (!MatchManager.instance.enemy.canOverlapWithClaimer(p))
				{
					_dangerDown = true;
				}
			}
			if (_dangerDown)
			{
				_firstSwap = false;
			}
			else
			{
				_firstSwapMentioned = true;
				MatchManager.instance.activateChatWindow("tutorial/tutorial3afterswap", "TUT.CHAT");
			}

		}
		else if (_numMatches > 4 && !_bombActivated && !_tooManyMatchesMentioned)
		{
			_tooManyMatchesMentioned = true;
			MatchManager.instance.activateChatWindow("tutorial/tutorial3toomanymatches", "TUT.CHAT");
		}
	}

	public override void onNothingActivated()
	{
		if (!_nothingActivatedMentioned &&
		    MatchManager.instance.actions > 0)
		{
			_nothingActivatedMentioned = true;
			MatchManager.instance.activateChatWindow("tutorial/tutorial3blankactivation", "TUT.CHAT");
		}
	}

	public override void onActivateBomb()
	{
		_bombActivated = true;
	}
	
	public override void onFinishExplosion()
	{
		// The bomb-missed hint needs at least two actions left and a living enemy.
		if (_bombActivated &&
		    !_explosionFinished &&
		    MatchManager.instance.actions > 1 &&
		    MatchManager.instance.enemy != null &&
		    MatchManager.instance.enemy.alive)
		{
			MatchManager.instance.activateChatWindow("tutorial/tutorial3battlebombmissed", "TUT.CHAT");
			_explosionFinished = true;
		}
		else if (MatchManager.instance.actions <= 1 && _bombActivated && !_explosionFinished)
		{
			_bombActivated = false;
		}
	}

	public override void onCompassTileActivated()
	{
		if (!_compassActivated &&
		    MatchManager.instance.actions > 0)
		{
			MatchManager.instance.activateChatWindow("tutorial/tutorial3battlecompass", "TUT.CHAT");
			_compassActivated = true;
		}
	}

	public override void onOutOfEnergy()
	{
		if (!_outOfEnergy)
		{
			MatchManager.instance.activateChatWindow("tutorial/tutorial3battleenergy", "TUT.CHAT");
			_outOfEnergy = true;
			PersistentHubManager.instance.tutotrialSeen("outofenergy");
		}
	}

	public override void onBattleFinished()
	{
		_lastMessage = "tutorial/tutorial3afterbattle";
		DungeonGridManager.dungInstance.dungChatWindow.activateFile("tutorial/tutorial3afterbattle", "TUT.CHAT");
	}

	public override void enteredBattleScene()
	{
		_inBattle = true;
		// Detaching the button from this object lets its presses go to MatchManager for the
		// battle, and it is then shown.
		repeatButton.transform.parent = null;
		repeatButton.GetComponent<tk2dButton>().targetObject = MatchManager.instance.gameObject;
		repeatButton.gameObject.SetActive(true);
	}

	public override void leavingBattleScene()
	{
		_inBattle = false;
		// Reparents the button and points it back here. It stays active.
		repeatButton.transform.parent = transform;
		repeatButton.GetComponent<tk2dButton>().targetObject = gameObject;
	}

	public override void playLastMessage()
	{
		// Battle hints never set _lastMessage, so during battle the battle intro replays instead.
		if (_inBattle)
			MatchManager.instance.activateChatWindow("tutorial/tutorial3battleintro", "TUT.CHAT");
		else
			base.playLastMessage();
	}
}
