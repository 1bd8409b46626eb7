/*
 * An enemy that registers itself as a following enemy and deactivates on its first Start. On a
 * later Start it joins the grid and queues a chat for its next turn. Its walk moves one step
 * toward the player.
 */
using UnityEngine;

public class ZenigataDungeonEnemy : DungeonEnemy {
	public bool alreadyInitialized;
	protected int _introNum;
	public string[] introChatFiles;
	protected bool _chatNextTurn;
	public string finalChatFile = "zennet/zenigatafinalintro";

	// Use this for initialization
	public override void Start () {
		// _startedThisFrame blocks repeat Start calls. It is reset after first-time setup so the
		// reactivated object runs Start again.
		if(_startedThisFrame)
			return;
		
		_startedThisFrame = true;
		_gridPos = GridManager.instance.toGridCoord(x, y);
		_nextPoint = _gridPos;
		initType();
		
		if(invincible) {
			_spriteRender.material.SetFloat("_Invincible", 1);
		}
		
		if(enemyNames == null || enemyNames.Length == 0) {
			_enemyName = GlobalFuncs.getRandom<string>(PersistentHubManager.instance.genericEnemyNames);
		}
		else {
			_enemyName = GlobalFuncs.getRandom<string>(enemyNames);
		}
		_canonicalSprite = _spriteRender.sprite;
		
		_battleSettings = new BattleSettings();
		_battleSettings.enemyPrefabs = matchEnemyPrefabs;
		_battleSettings.firstEnemyName = _enemyName;
		
		if(!alreadyInitialized) {
			DungeonGridManager.dungInstance.addFollowingEnemy(this);
			gameObject.SetActive(false);
			
			alreadyInitialized = true;
			_startedThisFrame = false;
		}
		else {
			GridManager.instance.addPiece(this);
			if(DungeonGridManager.dungInstance.mission.GetComponent<ZenCatTutorial>() != null
			|| (introChatFiles != null && getIntroNum() < introChatFiles.Length)) {
				_chatNextTurn = true;
			}
		}
	}
	
	public override void performTurn () {
		base.performTurn();
		if(_chatNextTurn) {
			DungeonEnemy.currentEnemySprite = _canonicalSprite;
			DungeonEnemy.currentEnemyName = _enemyName;
			if(DungeonGridManager.dungInstance.mission.GetComponent<ZenCatTutorial>() != null) {
				onDefeatedFunction = "bossDefeated";
				DungeonGridManager.dungInstance.dungChatWindow.activateFile(finalChatFile, _enemyName.ToUpper() + ".CHAT");
			}
			else {
				DungeonGridManager.dungInstance.dungChatWindow.activateFile(introChatFiles[getIntroNum()], _enemyName.ToUpper() + ".CHAT");
			}
			_chatNextTurn = false;
		}
	}
	
	/// <summary>
	/// Maps the level to an intro index: levels 1, 2 and 3 give 0, 1 and 2, and level 4 reuses 2.
	/// </summary>
	protected int getIntroNum() {
		if(GridManager.levelNum == 4)
			return 2;
		
		return GridManager.levelNum - 1;
	}
	
	protected override void walk() {
		Vector2 walkToDest = _gridPos;
		int dist = GridManager.instance.distToPiece(_gridPos, GridManager.instance.player);
		ComputerNode currNode = GridManager.instance.currentNode(_gridPos);
		// Any wall-free neighbour that is closer to the player than the current cell replaces the
		// destination, so the last such neighbour in allNeighbors order wins. With none, the enemy
		// stays put but still ends its turn.
		foreach(Vector2 n in currNode.allNeighbors()) {
			if(containsWall(n)) {
				continue;
			}
			
			int neighborDist = GridManager.instance.distToPiece(n, GridManager.instance.player);
			if(neighborDist < dist) {
				walkToDest = n;
			}
		}
		
		_nextPoint = walkToDest;
		if(_nextPoint != _gridPos) {
			walkTo(_nextPoint);
		}
		
		_endTurnNextSync = true;
	}
}
