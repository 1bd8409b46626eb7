/*
 * Scripts the first tutorial level's chat hints from dungeon events: an intro on game state, a
 * message after the first step, and two one-time hints when a dig finds nothing. Each message also
 * becomes _lastMessage, so the inherited playLastMessage replays it.
 */
using UnityEngine;

public class TutorialLevel1 : Tutorial 
{
	/// <summary>
	/// Counts onPlayerTurnStart calls, and the dig hints stay silent until the first turn has
	/// started.
	/// </summary>
	protected int _playerTurn;
	protected bool _triedWrongLogin;
	protected bool _triedEmptyLogin;
	
	void Start()
	{
		
	}

	public override void onGameState()
	{
		_lastMessage = "tutorial/tutorial1intro";
		DungeonGridManager.dungInstance.dungChatWindow.activateFile("tutorial/tutorial1intro", "TUT.CHAT");
	}

	public override void onPlayerTurnStart()
	{
		// The check runs before the increment, so the message plays on the second turn start:
		// calls see 0, then 1.
		if (_playerTurn == 1)
		{
			_lastMessage = "tutorial/tutorial1afterstep";
			DungeonGridManager.dungInstance.dungChatWindow.activateFile("tutorial/tutorial1afterstep", "TUT.CHAT");
		}
		_playerTurn++;
	}

	/// <summary>
	/// A single neighbour scan decides between the two hints, so one call shows at most one
	/// message. An exit buried next to the player's node gives the wrong-dig hint, and none gives
	/// the empty-dig hint. Each shows only once.
	/// </summary>
	public override void onDigUpNothing()
	{
		if (!_triedWrongLogin &&
		    _playerTurn > 0)
		{
			Vector2 playerPos = GridManager.instance.player.gridPos;

			bool _nodeExists = false;
			ComputerNode parentNode = GridManager.instance.currentNode(playerPos);
			// Stops at the first neighbour holding a buried piece of exit type.
			foreach (Vector2 nbr in parentNode.allNeighbors())
			{
				BuriedPiece bp = GridManager.instance.getBuried(nbr);
				if (bp != null && bp.hasType(GridPiece.EXIT_TYPE))
				{
					_nodeExists = true;
					break;
				}
			}
			if (_nodeExists)
			{
				_lastMessage = "tutorial/tutorial1onwrongdig";
				DungeonGridManager.dungInstance.dungChatWindow.activateFile("tutorial/tutorial1onwrongdig", "TUT.CHAT");
				_triedWrongLogin = true;
			}
		}
		if (!_triedEmptyLogin &&
		    _playerTurn > 0)
		{
			Vector2 playerPos = GridManager.instance.player.gridPos;

			bool _nodeExists = false;
			ComputerNode parentNode = GridManager.instance.currentNode(playerPos);
			foreach (Vector2 nbr in parentNode.allNeighbors())
			{
				BuriedPiece bp = GridManager.instance.getBuried(nbr);
				if (bp != null && bp.hasType(GridPiece.EXIT_TYPE))
				{
					_nodeExists = true;
					break;
				}
			}
			if (!_nodeExists)
			{
				_lastMessage = "tutorial/tutorial1onemptydig";
				DungeonGridManager.dungInstance.dungChatWindow.activateFile("tutorial/tutorial1onemptydig", "TUT.CHAT");
				_triedEmptyLogin = true;
			}
		}
	}
}
