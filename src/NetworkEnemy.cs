/*
 * Network-map enemy that sleeps until a neighbouring node is player-owned, then wakes and spends
 * turns taking over the player-owned node it stands on. Progress grows each turn until it reaches
 * turnsToTakeover, and then the node becomes enemy-owned. When its own node is not player-owned,
 * it picks a random neighbouring player node that the player neither occupies nor has claimed, and
 * ends its turn at the next sync. It can also fill the mission preparation window from locally
 * built level settings and start a duel mission.
 */
using UnityEngine;
using System.Collections.Generic;

public class NetworkEnemy : GridPiece {
	
	protected bool _sleeping = true;
	
	public Sprite sleepingSprite;
	public Sprite notSleepingSprite;
	
	public int turnsToTakeover = 4;
	protected int _currentTakeoverTurn;
	
	public Color factionColor;
	
	/// <summary>
	/// Set after a next point is chosen, so the following performTurn ends the turn instead of
	/// acting. beginTurn clears it.
	/// </summary>
	protected bool _endTurnNextSync = false;
	
	public GameObject[] enemyPrefabs;
	protected GameObject _ourEnemyPrefab;
	
	public GameObject explosionPrefab;
	
	protected LevelGenerationSettings _levelSettings;
	public LevelGenerationSettings levelSettings {
		get { return _levelSettings; }
	}
	
	/// <summary>
	/// The _alive guard stops a repeated die call from spawning a second explosion.
	/// </summary>
	public override void die() {
		if(_alive) {
			base.die();
			Instantiate(explosionPrefab, _spriteRender.transform.position, Quaternion.identity);
		}
	}
	
	public override void Start () {
		_type = NETWORK_ENEMY_TYPE;
		// The prefab is picked once, before base registration, and later becomes the first enemy
		// in the local level settings.
		_ourEnemyPrefab = GlobalFuncs.getRandom<GameObject>(enemyPrefabs);
		base.Start ();
	}
	
	public override void beginTurn() {
		base.beginTurn();
		_endTurnNextSync = false;
	}
	
	public override void performTurn() {
		if(_endTurnNextSync) {
			endTurn();
			return;
		}
		
		// The sleep state is updated here, before base.performTurn runs performOurTurn while the
		// turn is still ours.
		if(_sleeping) {
			foreach(Vector2 pos in GridManager.instance.currentNode(_gridPos).allNeighbors()) {
				NetworkNode ourNode = GridManager.instance.currentNode(pos) as NetworkNode;
				if(ourNode.owner == NetworkNode.Ownership.Player) {
					_sleeping = false;
					_spriteRender.sprite = notSleepingSprite;
					endTurn();
				}
			}
		}
		else {
			bool foundFreePoint = false;
			// The enemy stays awake while its own node or any neighbouring node is player-owned.
			if((GridManager.instance.currentNode(_gridPos) as NetworkNode).owner == NetworkNode.Ownership.Player) {
				foundFreePoint = true;
			}
			foreach(Vector2 pos in GridManager.instance.currentNode(_gridPos).allNeighbors()) {
				NetworkNode ourNode = GridManager.instance.currentNode(pos) as NetworkNode;
				if(ourNode.owner == NetworkNode.Ownership.Player) {
					foundFreePoint = true;
				}
			}
			if(!foundFreePoint) {
				_sleeping = true;
				_spriteRender.sprite = sleepingSprite;
				endTurn();
			}
		}
		
		base.performTurn();
	}
	
	public override void performOurTurn() {
		if(_sleeping) {
			endTurn();
			return;
		}
		
		NetworkNode currentNode = GridManager.instance.currentNode(_gridPos) as NetworkNode;
		if(currentNode.owner == NetworkNode.Ownership.Player) {
			_currentTakeoverTurn++;
			// Example: with turnsToTakeover 4, turns one to four show progress 0.25, 0.5, 0.75 and
			// 1.0. On the fourth turn the node becomes enemy-owned and its progress display resets
			// to 0.
			float progress = (float)_currentTakeoverTurn / (float)turnsToTakeover;
			currentNode.setProgress(factionColor, progress);
			if(progress >= 1.0f) {
				currentNode.owner = NetworkNode.Ownership.Enemy;
				currentNode.setProgress(factionColor, 0.0f);
				currentNode.generateLocalNetworkSettings();
			}
			endTurn();
			return;
		}
		
		List<Vector2> freeNodes = new List<Vector2>();
		foreach(Vector2 pos in currentNode.allNeighbors()) {
			NetworkNode neighborNode = GridManager.instance.currentNode(pos) as NetworkNode;
			// Neighbours that the player occupies or has claimed are skipped.
			if(neighborNode.owner == NetworkNode.Ownership.Player && !containsPlayer(pos)) {
				freeNodes.Add(pos);
			}
		}
		if(freeNodes.Count > 0) {
			// Only the next point is recorded. The takeover counter restarts so the new node
			// begins from zero.
			_nextPoint = GlobalFuncs.getRandom<Vector2>(freeNodes);
			_endTurnNextSync = true;
			_currentTakeoverTurn = 0;
		}
		else {
			endTurn();
		}
	}
	
	protected void generateLocalNetworkSettings() {
		NetworkNode currentNode = GridManager.instance.currentNode(_gridPos) as NetworkNode;
		_levelSettings = new LevelGenerationSettings();
		_levelSettings.gridWidth = currentNode.levelSettings.gridWidth;
		_levelSettings.gridHeight = currentNode.levelSettings.gridHeight;
		_levelSettings.firstEnemyPrefab = _ourEnemyPrefab;
		// The grid size is copied from the current node's settings, and sparsity is fixed at 0.3.
		_levelSettings.sparsity = 0.3f;
	}
	
	public virtual void setupMissionPrepareWindow() {
		generateLocalNetworkSettings();
		MissionPrepareWindow prepareWindow = NetworkGridManager.netInstance.prepareWindow;
		prepareWindow.setCanMission(true);
		string size_string = string.Format("^C3ede00ffSize:({0},{1})\n^Ce73f36ffEnemies:", _levelSettings.gridWidth, _levelSettings.gridHeight);
		prepareWindow.minInvestment = 30;
		prepareWindow.statusText.text = size_string;
		prepareWindow.statusText.Commit();
		// Enemy sprites come from the first child of each prefab. The second sprite is hidden when
		// the settings do not use a second enemy.
		prepareWindow.firstEnemySprite.sprite = _levelSettings.firstEnemyPrefab.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite;
		prepareWindow.firstEnemySprite.renderer.enabled = true;
		if(_levelSettings.usesSecondEnemy) {
			prepareWindow.secondEnemySprite.sprite = _levelSettings.secondEnemyPrefab.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite;
			prepareWindow.secondEnemySprite.renderer.enabled = true;
		}
		else {
			prepareWindow.secondEnemySprite.renderer.enabled = false;
		}
	}
	
	/// <summary>
	/// Checks both the pieces in the cell and the pieces that have claimed it, so a player who is
	/// moving in also counts.
	/// </summary>
	protected bool containsPlayer(Vector2 point) {
		foreach(GridPiece pointInhabitant in GridManager.instance.currentGridInhabitants(point)) {
			if(pointInhabitant.hasType(PLAYER_TYPE)) {
				return true;
			}
		}
		foreach(GridPiece pointClaimer in GridManager.instance.claimedGridInhabitants(point)) {
			if(pointClaimer.hasType(PLAYER_TYPE)) {
				return true;
			}
		}
		return false;
	}
	
	
	public virtual void enterMission()
	{
		// The static level number and mission type are set before the scene switch.
		GridManager.levelNum = 5;
		GridManager.missionType = Mission.DUEL_MISSION;
		NetworkLoader.instance.switchToLocalScene();
	}
}
