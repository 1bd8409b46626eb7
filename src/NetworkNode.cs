/*
 * Represents one node of the network map, owned by the player or an enemy, and builds the random
 * level settings used by missions launched from it. Settings are generated once, by whichever of
 * InitAfterGrid and setupMissionPrepareWindow runs first, and depend on whether a treasure piece
 * sits on the node's cell. setupMissionPrepareWindow fills the shared prepare window from those
 * settings. enterMission sets static mission values on GridManager before switching scenes.
 */
using UnityEngine;

public class NetworkNode : ComputerNode
{
	/// <summary>
	/// Ownership.
	/// </summary>
	public enum Ownership
	{
		Player, Enemy
	}

	/// <summary>
	/// NetworkPlayer reads this, and writes numTreasure back into it after a node mission ends. It
	/// stays null until generateLocalNetworkSettings runs.
	/// </summary>
	public LevelGenerationSettings levelSettings { get { return _levelSettings; } }

	public GameObject tvStatic;
	/// <summary>
	/// Decides the screen tint in Update, the neighbour check in performTurn, and whether
	/// NetworkPlayer starts a mission when it arrives here.
	/// </summary>
	public Ownership owner;
	public Color enemyColor;
	public Color playerColor;

	public GameObject stationaryEnemyPrefab;
	public GameObject aggresiveEnemyPrefab;
	public GameObject clockwiseEnemyPrefab;
	public GameObject randomEnemyPrefab;

	protected LevelGenerationSettings _levelSettings;
	/// <summary>
	/// Set once settings exist, so whichever of InitAfterGrid and setupMissionPrepareWindow runs
	/// second does not reroll them.
	/// </summary>
	protected bool _prepared = false;
	/// <summary>
	/// Fraction of a treasure level's cells that hold treasure; see
	/// generateLocalNetworkSettingsTreasure.
	/// </summary>
	protected float _treasureNumDensity = 0.3f;

	public override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// Inits the after grid.
	/// </summary>
	//called immediately after grid is initialized
	public override void InitAfterGrid()
	{
		if (!_prepared)
		{
			generateLocalNetworkSettings();
		}
	}

	/// <summary>
	/// Sets the progress.
	/// </summary>
	/// <param name="color">Color.</param>
	/// <param name="progress">Progress.</param>
	public virtual void setProgress(Color color, float progress)
	{
		screenSprite.renderer.material.SetFloat("_Progress", progress);
		screenSprite.renderer.material.SetColor("_FillColor", color);
	}
	
	public virtual void generateLocalNetworkSettings()
	{
		// Builds a fresh object on each call, so any numTreasure that NetworkPlayer wrote into the
		// old one is lost if this runs again.
		_levelSettings = new LevelGenerationSettings();
		
		if (containsTreasure())
		{
			generateLocalNetworkSettingsTreasure();
		}
		else
		{
			generateLocalNetworkSettingsNormal();
		}
		
		_prepared = true;
	}

	/// <summary>
	/// Generates the local network settings normal.
	/// </summary>
	protected virtual void generateLocalNetworkSettingsNormal()
	{
		_levelSettings.sparsity = 0.5f;

		// About one call in four takes the two-enemy layout. Unity's integer Random.Range excludes
		// its upper bound, so Range(3,7) gives a width of 3 to 6.
		if (Random.value <= .25f)
		{
			_levelSettings.gridWidth = Random.Range(3,7);
			_levelSettings.gridHeight = Random.Range(4,6);
			_levelSettings.numClues = Random.Range(1,4);
			_levelSettings.numMoney = Random.Range(4,6);

			_levelSettings.firstEnemyPrefab = GlobalFuncs.getRandom(new GameObject[]{stationaryEnemyPrefab, aggresiveEnemyPrefab, clockwiseEnemyPrefab, randomEnemyPrefab});
			_levelSettings.secondEnemyPrefab = GlobalFuncs.getRandom(new GameObject[]{stationaryEnemyPrefab, aggresiveEnemyPrefab, clockwiseEnemyPrefab, randomEnemyPrefab});
			_levelSettings.usesSecondEnemy = true;
		}
		else
		{
			// Otherwise one enemy type is drawn first, and the grid size, clues and money are
			// picked to suit it. Fields a branch leaves unset keep the values a new
			// LevelGenerationSettings starts with.
			_levelSettings.firstEnemyPrefab = GlobalFuncs.getRandom(new GameObject[]{aggresiveEnemyPrefab, clockwiseEnemyPrefab, randomEnemyPrefab});

			if (_levelSettings.firstEnemyPrefab == aggresiveEnemyPrefab)
			{
				_levelSettings.gridWidth = 3;
				_levelSettings.gridHeight = Random.Range(3,5);
				_levelSettings.numMoney = Random.Range(1,3);
			}
			else if (_levelSettings.firstEnemyPrefab == randomEnemyPrefab)
			{
				_levelSettings.gridWidth = Random.Range(4,7);
				_levelSettings.gridHeight = Random.Range(4,6);
				_levelSettings.numClues = Random.Range(2,4);
				_levelSettings.numMoney = Random.Range(0,3);
			}
			else if (_levelSettings.firstEnemyPrefab == clockwiseEnemyPrefab)
			{
				_levelSettings.gridWidth = Random.Range(3,7);
				_levelSettings.gridHeight = Random.Range(4,6);
				_levelSettings.numClues = Random.Range(1,4);
				_levelSettings.numMoney = Random.Range(1,3);
			}
			else if (_levelSettings.firstEnemyPrefab == stationaryEnemyPrefab)
			{
				_levelSettings.gridWidth = 6;
				_levelSettings.gridHeight = 5;
				_levelSettings.numClues = Random.Range(3,5);
			}
		}
	}

	/// <summary>
	/// Generates the local network settings treasure.
	/// </summary>
	protected virtual void generateLocalNetworkSettingsTreasure()
	{
		_levelSettings.gridWidth = Random.Range(4,6);
		_levelSettings.gridHeight = Random.Range(3,5);
		_levelSettings.numClues = 0;
		_levelSettings.numMoney = Random.Range(2,3);
		_levelSettings.sparsity = 0.55f;
		// The treasure count scales with area and rounds up: a 4 by 3 grid gives ceil(0.3 * 12) =
		// ceil(3.6) = 4.
		_levelSettings.numTreasure = Mathf.CeilToInt(_treasureNumDensity*(_levelSettings.gridWidth*_levelSettings.gridHeight));
		
		// Both enemy slots are drawn independently from all four types, so the same type can
		// appear twice.
		_levelSettings.firstEnemyPrefab = GlobalFuncs.getRandom(new GameObject[]{stationaryEnemyPrefab, aggresiveEnemyPrefab, clockwiseEnemyPrefab, randomEnemyPrefab});
		
		_levelSettings.secondEnemyPrefab = GlobalFuncs.getRandom(new GameObject[]{stationaryEnemyPrefab, aggresiveEnemyPrefab, clockwiseEnemyPrefab, randomEnemyPrefab});
		
		_levelSettings.usesSecondEnemy = true;
	}

	/// <summary>
	/// Updates the dist text.
	/// </summary>
	public override void updateDistText()
	{
		// doesn't do anything for network game
	}

	/// <summary>
	/// Called once per frame.
	/// </summary>
	public override void Update()
	{
		base.Update();

		// The tint is reapplied every frame, so a change of owner, such as after a won mission,
		// shows without a separate refresh.
		if (owner == Ownership.Player)
		{
			(screenSprite.renderer as SpriteRenderer).color = playerColor;
		}
		else if (owner == NetworkNode.Ownership.Enemy)
		{
			(screenSprite.renderer as SpriteRenderer).color = enemyColor;
		}
	}

	/// <summary>
	/// new Perform turn.
	/// </summary>
	public override void performTurn()
	{
		base.performTurn();

		// Nothing here turns the static back on. It is hidden when a player piece stands on this
		// cell or any neighbouring node is player-owned.
		if (tvStatic.activeSelf)
		{
			bool shouldOn = false;
			foreach (GridPiece item in GridManager.instance.currentGridInhabitants(_gridPos))
			{
				if (item.hasType(PLAYER_TYPE))
				{
					shouldOn = true;
				}

			}
			foreach (var neg in allNeighbors())
			{
				if ((GridManager.instance.currentNode(neg) as NetworkNode).owner == NetworkNode.Ownership.Player)
				{
					shouldOn = true;
				}
			}

			if (shouldOn)
			{
				tvStatic.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Enterss the mission.
	/// </summary>
	
	public virtual void enterMission()
	{
		// Uses the same treasure check as generation, so the mission entered matches the settings
		// shown in the prepare window.
		if (containsTreasure())
		{
			enterMissionTreasure();
		}
		else
		{
			enterMissionNormal();
		}
	}

	/// <summary>
	/// Enters the mission normal.
	/// </summary>
	public virtual void enterMissionNormal()
	{
		GridManager.levelNum = 5;
		// Normal missions set missionType 0 and treasure missions set 1; both set the same
		// levelNum before the local scene loads.
		GridManager.missionType = 0;

		NetworkLoader.instance.switchToLocalScene();
	}

	/// <summary>
	/// Enters the mission treasure.
	/// </summary>
	public virtual void enterMissionTreasure()
	{
		GridManager.levelNum = 5;
		GridManager.missionType = 1;
		
		NetworkLoader.instance.switchToLocalScene();
	}

	/// <summary>
	/// Setups the mission prepare window.
	/// </summary>
	public virtual void setupMissionPrepareWindow()
	{
		// Generates the settings here too, in case the window opens before InitAfterGrid has run.
		if (!_prepared)
		{
			generateLocalNetworkSettings();
		}
		
		MissionPrepareWindow window = NetworkGridManager.netInstance.prepareWindow;
		
		// A network enemy on this node blocks invasion: the window shows a warning, hides both
		// enemy icons and disables the mission.
		if (containsEnemy())
		{
			window.statusText.text = "^Ce73f36ffNetwork is hot!\nCan't Invade!";
			window.statusText.Commit();
			window.firstEnemySprite.enabled = false;
			window.secondEnemySprite.enabled = false;
			window.setCanMission(false);
		}
		else
		{
			window.setCanMission(true);
			
			string text;
			if (containsTreasure())
			{
				text = statusTextTreasure();	
			}
			else
			{
				text = statusTextNormal();
			}
			
			// Treasure nodes need a minimum investment of 10, normal nodes 30.
			if (containsTreasure())
			{
				window.minInvestment = 10;
			}
			else
			{
				window.minInvestment = 30;
			}
			
			window.statusText.text = text;
			window.statusText.Commit();
			// Each icon is taken from the SpriteRenderer on the first child of the chosen prefab,
			// so every enemy prefab needs one there.
			window.firstEnemySprite.sprite = (_levelSettings.firstEnemyPrefab.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite);
			window.firstEnemySprite.enabled = true;
			
			if (_levelSettings.usesSecondEnemy)
			{
				window.secondEnemySprite.sprite = (_levelSettings.secondEnemyPrefab.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite);
				window.secondEnemySprite.enabled = true;
			}
			else
			{
				window.secondEnemySprite.enabled = false;
			}
		}
	}

	/// <summary>
	/// Statuss the text normal.
	/// </summary>
	/// <returns>The text normal.</returns>
	protected virtual string statusTextNormal()
	{
		return string.Format("^C3ede00ffSize:({0},{1})\n^Ce73f36ffEnemies:",
		                     _levelSettings.gridWidth, _levelSettings.gridHeight);
	}

	/// <summary>
	/// Statuss the text treasure.
	/// </summary>
	/// <returns>The text treasure.</returns>
	protected virtual string statusTextTreasure()
	{
		return string.Format("^Cd8b257ffData: {0}, ^C3ede00ffSize:({1},{2})\n^Ce73f36ffEnemies:",
		                     _levelSettings.numTreasure, _levelSettings.gridWidth, _levelSettings.gridHeight);
	}

	/// <summary>
	/// Containss the enemy.
	/// </summary> 
	/// <returns><c>true</c>, if enemy was containsed, <c>false</c> otherwise.</returns>
	protected bool containsEnemy()
	{
		// Returns on the first network enemy found on this node's cell, and false when the cell is
		// empty.
		foreach (GridPiece item in GridManager.instance.currentGridInhabitants(_gridPos))
		{
			if (item.hasType(NETWORK_ENEMY_TYPE))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Containss the treasure.
	/// </summary>
	/// <returns><c>true</c>, if treasure was containsed, <c>false</c> otherwise.</returns>
	protected bool containsTreasure()
	{
		foreach (var item in GridManager.instance.currentGridInhabitants(_gridPos))
		{
			// TREASURE_TYPE marks treasure; NetworkTreasure sets it.
			if (item.hasType(TREASURE_TYPE))
			{
				return true;
			}
		}
		return false;
	}
}
