/*
 * Runs the player's turn on the network map, including starting missions and handling their
 * results. Each turn does one of three things: it resolves a finished mission, or it starts a
 * mission when the player stands on an enemy node or beside a live network enemy, or it reads a
 * click on a neighbouring node. Such a click opens the prepare window or moves the player for a
 * price. missionFinished only flags the result, and the next performOurTurn runs the success or
 * fail delegate. The static instance property holds the instance whose Start ran last.
 */
using UnityEngine;

public class NetworkPlayer : Player {

	/// <summary>
	/// Signature of the no-argument handlers that run when a mission ends.
	/// </summary>
	protected delegate void MissionResult();

	protected static NetworkPlayer _instance = null;
	public static NetworkPlayer instance {get{return _instance;}}
	
	
	/// <summary>
	/// The cell the player stood on before its last click move. A failed mission sends the player
	/// back here.
	/// </summary>
	protected Vector2 _lastPos;
	/// <summary>
	/// True from entering a mission until missionFinished; performOurTurn does nothing while it is
	/// set.
	/// </summary>
	protected bool _waitingOnMission = false;
	protected bool _justFinishedMission = false;
	protected bool _currentMissionSuccess = false;
	protected int _missionBudget = 0;
	protected NetworkNode _missionNode;
	protected LevelGenerationSettings _levelSettings;
	protected int _missionTreasureLeft;
	protected NetworkEnemy _missionEnemy;
	
	/// <summary>
	/// Chosen when a mission starts: defaultMissionComplete for a node invasion,
	/// duelMissionComplete for a fight with a network enemy. The fail handler stays
	/// defaultMissionFailed.
	/// </summary>
	protected MissionResult _missionSuccessCallback;
	protected MissionResult _missionFailCallback;

	/// <summary>
	/// Missions the finished.
	/// </summary>
	/// <param name="missionSuccess">If set to <c>true</c> mission success.</param>
	public void missionFinished(bool missionSuccess)
	{
		// Only records the result; the handlers run on the player's next performOurTurn.
		_waitingOnMission = false;
		_justFinishedMission = true;
		_currentMissionSuccess = missionSuccess;
	}
	
	public int missionBudget {get{return _missionBudget;}}

	public NetworkNode missionNode {get{return _missionNode;}}
	
	public LevelGenerationSettings levelSettings { get {return _levelSettings;}}
	
	/// <summary>
	/// Seeded from the node or enemy settings when a mission starts. It is copied back to the node
	/// afterwards unless the mission was a duel.
	/// </summary>
	public int missionTreasureLeft 
	{
		get 
		{
			return _missionTreasureLeft;
		}
		set 
		{
			_missionTreasureLeft = value;
		}
	}
	
	/// <summary>
	/// Defaults the mission complete.
	/// </summary>
	protected void defaultMissionComplete()
	{
		// Claims the node the player stands on, which is the node the mission was entered from,
		// then ends the turn.
		NetworkNode node = GridManager.instance.currentNode(_gridPos) as NetworkNode;
		
		node.owner = NetworkNode.Ownership.Player;
		
		endTurn();
	}

	/// <summary>
	/// Defaults the mission failed.
	/// </summary>
	protected void defaultMissionFailed()
	{
		// Replaces the pending move with the remembered cell, and the turn ends at the next sync.
		_nextPoint = _lastPos;
		
		_endTurnNextSync = true;
	}

	/// <summary>
	/// Duels the mission complete.
	/// </summary>
	protected void duelMissionComplete()
	{
		_missionEnemy.die();
		NetworkNode node = GridManager.instance.currentNode(_gridPos) as NetworkNode;
		node.owner = NetworkNode.Ownership.Player;
		
		node.setProgress(Color.white, 0);
	}

	/// <summary>
	/// Called once per frame after initialized frame.
	/// </summary>
	public override void Start()
	{
		// The handlers must exist before the first turn, because performOurTurn may call them.
		_missionSuccessCallback = new MissionResult( defaultMissionComplete);
		_missionFailCallback = new MissionResult(defaultMissionFailed);
		_instance = this;
		base.Start();
	}

	/// <summary>
	/// Performs the our turn.
	/// </summary>
	public override void performOurTurn()
	{
		// Does nothing outside RUN_STATE or while a mission is still running.
		if (GridManager.instance.currentState != GridManager.GameState.RUN_STATE || _waitingOnMission)
		{
			return;
		}
		
		if (_justFinishedMission)
		{
			// Treasure left from a node mission is written back to the node; at zero the treasure
			// pieces there are removed.
			bool duelMission = _missionSuccessCallback == new MissionResult(duelMissionComplete);
			if (!duelMission)
			{
				_missionNode.levelSettings.numTreasure = _missionTreasureLeft;
			}
			
			// A negative remainder is stored as 0 as well.
			if (!duelMission && _missionNode.levelSettings.numTreasure <= 0)
			{
				_missionNode.levelSettings.numTreasure = 0;
				foreach (var item in GridManager.instance.currentGridInhabitants(_missionNode.gridPos))
				{
					if (item.hasType(TREASURE_TYPE))
					{
						item.die();
					}
				}
			}
			
			if (_currentMissionSuccess)
			{
				_missionSuccessCallback();
			}
			else
			{
				_missionFailCallback();
			}
			// Cleared so that the next turn takes the normal branch below.
			_justFinishedMission = false;
			
		}
		
		else
		{
			
			NetworkNode currentNode = GridManager.instance.currentNode(_gridPos) as NetworkNode;
			
			
			bool hasTreasure = false;
			if (currentNode.owner == NetworkNode.Ownership.Player)
			{
				foreach (GridPiece item in GridManager.instance.currentGridInhabitants(_gridPos))
				{
					if (item.hasType(TREASURE_TYPE))
					{
						hasTreasure = true;
						break;
					}
				}
			}
			// The bank button shows only on a player-owned node that holds a treasure piece.
			NetworkGridManager.netInstance.bankButton.SetActive(hasTreasure);
			
			if (currentNode.owner == NetworkNode.Ownership.Enemy)
			{
				_waitingOnMission = true;
				// Reset because an earlier duel may have replaced the success handler.
				_missionSuccessCallback = new MissionResult(defaultMissionComplete);
				_currentMissionSuccess = false;
				_justFinishedMission = false;
				_missionTreasureLeft = currentNode.levelSettings.numTreasure;
				currentNode.enterMission();
			}
			else
			{
				NetworkEnemy enemy = null;
				// If several live network enemies share the cell, the loop keeps the last one.
				foreach (GridPiece item in GridManager.instance.currentGridInhabitants(_gridPos))
				{
					if (item.alive && item.hasType(GridPiece.NETWORK_ENEMY_TYPE))
					{
						enemy = item as NetworkEnemy;
					}
				}
				
				if (enemy != null)
				{
					_waitingOnMission = true;
					_missionEnemy = enemy;
					_missionSuccessCallback = new MissionResult(duelMissionComplete);
					_currentMissionSuccess = false;
					_justFinishedMission = false;
					_missionTreasureLeft = enemy.levelSettings.numTreasure;
					enemy.enterMission();
				}
				else 
				{
					// Recorded before any click move, so defaultMissionFailed can send the player
					// back here.
					_lastPos = _gridPos;
					
					Vector2 mouseGridPos = GridManager.instance.mouseGridPos();
					
					foreach (GridPiece item in GridManager.instance.currentGridInhabitants(_gridPos))
					{
						// An enemy that is not a thief ends the turn without any other action.
						if (item.hasType(ENEMY_TYPE) && !(item.hasType(THIEF_TYPE)))
						{
							endTurn();
							return;
						}
					}
					
					// A clue takes priority over money, and either one ends click handling for
					// this call.
					if (currentNode.hasClue)
					{
						currentNode.activateClue();
					}
					else if (currentNode.hasMoney)
					{
						currentNode.activateMoney();
					}
					else if (!_locked)
					{
						// _locked, set below when the prepare window opens, stops clicks from
						// being handled.
						if (GridManager.instance.inGrid(mouseGridPos) && currentNode != null)
						{
							
							if (currentNode.isNeighboringPos(mouseGridPos))
							{
								// The hovered node is the first NODE_TYPE piece on the cell under
								// the mouse.
								foreach (GridPiece item in GridManager.instance.currentGridInhabitants(mouseGridPos))
								{
									
									if (item.hasType(NODE_TYPE))
									{
										ComputerNode.hoverNode = item.GetComponent<ComputerNode>();
										break;
									}
								}
								
								if (InputMan.mouseUp)
								{
									NetworkNode targetNode = ComputerNode.hoverNode as NetworkNode;
									
									NetworkEnemy enemy2 = enemyInSpace(mouseGridPos);
									
									
									
									// Clicking an enemy node only opens the prepare window for it;
									// the move itself waits for startInvasion.
									if (targetNode.owner == NetworkNode.Ownership.Enemy)
									{
										NetworkGridManager grid = (GridManager.instance as NetworkGridManager);
										float x = ComputerNode.hoverNode.transform.position.x;
										float y = ComputerNode.hoverNode.transform.position.y + 11.5f;
										
										_missionNode = ComputerNode.hoverNode as NetworkNode;
										
										_levelSettings = _missionNode.levelSettings;
										
										_missionNode.setupMissionPrepareWindow();
										
										grid.prepareWindow.setPosition(x, y);
										
										_locked = true;
										grid.prepareWindow.gameObject.SetActive(true);
									}
									else if (targetNode.owner == NetworkNode.Ownership.Player && enemy2 != null)
									{
										NetworkGridManager grid = (GridManager.instance as NetworkGridManager);
										float x = targetNode.transform.position.x;
										float y = targetNode.transform.position.y + 11.5f;
										
										_missionNode = targetNode;
										
										enemy2.setupMissionPrepareWindow();
										
										_levelSettings = enemy2.levelSettings;
										
										grid.prepareWindow.setPosition(x, y);
										
										_locked = true;
										grid.prepareWindow.gameObject.SetActive(true);
									}
									else
									{
										// Any other neighbouring node is a plain move, charged by
										// the target's security level.
										audio.PlayOneShot(walkSound);
										GlobalAudio.instance.audio.PlayOneShot(clickSound, .5f);
										
										currentNode.deactivateDistText();
										
										_nextPoint = (Vector2)mouseGridPos;
										changeMoney(-ComputerNode.securityLevelToPrice(ComputerNode.hoverNode.securityLevel));
										if (endTurnOnMove)
										{
											_endTurnNextSync = true;
										}
									}
								}
							}
							else
							{
								ComputerNode.hoverNode = null;
							}
						}
						else
						{
							ComputerNode.hoverNode = null;
						}
					}
					
					
				}
				
			}
		}
		
	}

	/// <summary>
	/// Enemies the in space.
	/// </summary>
	/// <returns>The in space.</returns>
	/// <param name="point">Point.</param>
	protected NetworkEnemy enemyInSpace(Vector2 point)
	{
		// Returns the first live network enemy at the point, or null.
		foreach (var item in GridManager.instance.currentGridInhabitants(point))
		{
			if (item.alive && item.hasType(NETWORK_ENEMY_TYPE))
			{
				return item as NetworkEnemy;
			}
		}
		return null;
	}

	/// <summary>
	/// Starts the invasion.
	/// </summary>
	/// <param name="price">Price.</param>
	public void startInvasion(int price)
	{		
		audio.PlayOneShot(walkSound);
		GlobalAudio.instance.audio.PlayOneShot(clickSound, .5f);
		
		ComputerNode currentNode = GridManager.instance.currentNode(_gridPos);
		currentNode.deactivateDistText();
		
		// Commits the invasion: the player heads for the hovered node and pays the chosen price,
		// which also becomes the mission budget.
		_nextPoint = ComputerNode.hoverNode.gridPos;
		
		_missionBudget = price;
		changeMoney(-price);
	}
}
