/*
 * Runs a grid mission that is won once the enemy list is empty. prepareLevel sets money, grid
 * size, clue and money counts and enemy prefabs by level number: levels 1 to 4 are fixed, and
 * later levels are random. Intro, clue, win and lose texts all go through
 * GridManager.instance.textWindow, and network text files replace the normal ones when
 * NetworkPlayer.instance exists. The win and lose checks call missionAccomplished or missionFailed
 * at once, then show the closing text half a second later through Unity's Invoke. Invoke finds
 * methods by name, so finishWin, finishPlayerDisconnected and finishPlayerBroke must keep their
 * names.
 */
using UnityEngine;
using System.Collections.Generic;

public class FragMission : Mission
{

	/// <summary>
	/// Set when the win fires, so later checkWinCondition calls with the enemy list still empty do
	/// not call missionAccomplished or schedule finishWin again.
	/// </summary>
	protected bool _aboutToWin;
	/// <summary>
	/// File names under introtext/ for one-enemy missions; activateIntroText picks one at random
	/// for each intro.
	/// </summary>
	public string[] introFiles;
	/// <summary>
	/// File names under introtext/ used instead of introFiles when _usesSecondEnemy is set.
	/// </summary>
	public string[] duoIntroFiles;

	public GameObject targetText;
	public GameObject enemyStatusSprite;
	public GameObject scanButton;
	public GameObject warpButton;
	public GameObject probeButton;

	/// <summary>
	/// checkLoseCondition counts any balance below this as broke; with the default of 3000, every
	/// lower balance qualifies when the other conditions hold.
	/// </summary>
	public int neededMoney = 3000;

	public FragMission()
		: base()
	{
		
	}

	public override void initStatusBar()
	{
		// The target label is measured from its own text so the status bar reserves its width;
		// each enemy sprite then gets a fixed width of 1.2, centred.
		GameObject targetTextObj = Instantiate(targetText) as GameObject;
        tk2dTextMesh targetObjText = targetTextObj.GetComponent<tk2dTextMesh>();
        Bounds bounds = targetObjText.GetEstimatedMeshBoundsForString(targetObjText.text);
		GridManager.instance.statusBar.addStatusBarItem(targetTextObj, bounds.size.x);
		foreach (Enemy enemy in GridManager.instance.enemies)
		{
			GameObject obj = enemy.statusBarSprite;
			GridManager.instance.statusBar.addStatusBarItem(obj, 1.2f, StatusBar.StatusBarAlign.Center);
		}

	}

    public override void prepareLevelFromSettings(LevelGenerationSettings settings)
	{
		// After the base setup from settings, all three program buttons are switched on whatever
		// the settings say.
		base.prepareLevelFromSettings(settings);

		scanButton.SetActive(true);
		warpButton.SetActive(true);
		probeButton.SetActive(true);
	}

	public override void prepareLevel()
	{
		// Levels 1 to 4 switch the program buttons on one more at a time; from level 5 on, the
		// whole setup is random.
		if (GridManager.levelNum == 1)
		{
			GridManager.instance.money = 100;
			_firstEnemyPrefab = stationaryEnemyPrefab;
			GridManager.instance.gridWidth = 4;
			GridManager.instance.gridHeight = 3;
			_numClues = 1;
			_numMoney = 1;
		}
		else if (GridManager.levelNum == 2)
		{
			scanButton.SetActive(true);

			GridManager.instance.money = 100;
			_firstEnemyPrefab = stationaryEnemyPrefab;
			GridManager.instance.gridWidth = 4;
			GridManager.instance.gridHeight = 5;
			_numClues = 1;
			_numMoney = 2;
		}
		else if (GridManager.levelNum == 3)
		{
			scanButton.SetActive(true);
			warpButton.SetActive(true);

			GridManager.instance.money = 70;
			_firstEnemyPrefab = aggresiveEnemyPrefab;
			GridManager.instance.gridWidth = 3;
			GridManager.instance.gridHeight = 3;
			_numMoney = 2;
		}
		else if (GridManager.levelNum == 4)
		{
			scanButton.SetActive(true);
			warpButton.SetActive(true);
			probeButton.SetActive(true);

			GridManager.instance.money = 110;
			_firstEnemyPrefab = randomEnemyPrefab;
			_numClues = 2;
			GridManager.instance.gridWidth = 5;
			GridManager.instance.gridHeight = 5;
		}
		else
		{
			scanButton.SetActive(true);
			warpButton.SetActive(true);
			probeButton.SetActive(true);

			// About one run in four gets two randomly drawn enemies, possibly the same prefab
			// twice; otherwise a single enemy is drawn and its type decides the setup.
			if (Random.value <= 0.25f)
			{
				// Integer Random.Range excludes its upper bound: Range(19, 23) gives 19 to 22, so
				// money is 95, 100, 105 or 110; width is 3 to 6 and height is 4 or 5.
				GridManager.instance.money = Random.Range(19, 23) * 5;
				GridManager.instance.gridWidth = Random.Range(3, 7);
				GridManager.instance.gridHeight = Random.Range(4, 6);
				_numClues = (Random.Range(1, 4));
				_numMoney = (Random.Range(4, 6));

				_firstEnemyPrefab = GlobalFuncs.getRandom<GameObject>(
					new GameObject[] {
						stationaryEnemyPrefab,
						aggresiveEnemyPrefab,
						clockwiseEnemyPrefab,
						randomEnemyPrefab});
				_secondEnemyPrefab = GlobalFuncs.getRandom<GameObject>(
					new GameObject[] {
						stationaryEnemyPrefab,
						aggresiveEnemyPrefab,
						clockwiseEnemyPrefab,
						randomEnemyPrefab});
				_usesSecondEnemy = true;
			}
			else
			{
				// Only aggressive, clockwise and random enemies are in this pool; the branches
				// below size the grid and rewards for the type drawn.
				_firstEnemyPrefab = GlobalFuncs.getRandom<GameObject>(
					new GameObject[] {
						aggresiveEnemyPrefab,
						clockwiseEnemyPrefab,
						randomEnemyPrefab});

				if (_firstEnemyPrefab == aggresiveEnemyPrefab)
				{
					// Money is 60 to 90 in steps of 5, on a grid 3 wide and 3 or 4 tall, with 1 or
					// 2 money pickups; _numClues is not set in this branch.
					GridManager.instance.money = Random.Range(12, 19) * 5;
					GridManager.instance.gridWidth = 3;
					GridManager.instance.gridHeight = Random.Range(3, 5);
					_numMoney = (Random.Range(1, 3));
				}
				else if (_firstEnemyPrefab == randomEnemyPrefab)
				{
					GridManager.instance.money = Random.Range(19, 23) * 5;
					GridManager.instance.gridWidth = Random.Range(4, 7);
					GridManager.instance.gridHeight = Random.Range(4, 6);
					_numClues = (Random.Range(2, 4));
					// Range(0, 3) allows zero money pickups for this enemy type.
					_numMoney = (Random.Range(0, 3));
				}
				else if (_firstEnemyPrefab == clockwiseEnemyPrefab)
				{
					GridManager.instance.money = Random.Range(19, 23) * 5;
					GridManager.instance.gridWidth = Random.Range(3, 7);
					GridManager.instance.gridHeight = Random.Range(4, 6);
					_numClues = (Random.Range(1, 4));
					_numMoney = (Random.Range(1, 3));
				}
				else if (_firstEnemyPrefab == stationaryEnemyPrefab)
				{
					GridManager.instance.money = Random.Range(21, 25) * 5;
					_numClues = (Random.Range(3, 5));
					GridManager.instance.gridWidth = 6;
					GridManager.instance.gridHeight = 5;
				}
			}
		}
	}

	public override void activateIntroText()
	{
		// In a network session the network invade intro replaces the random pick, although the
		// random pick is still drawn.
		if (!_usesSecondEnemy)
		{
			string fullFilename = string.Format("introtext/{0}", GlobalFuncs.getRandom<string>(introFiles));
			if (NetworkPlayer.instance != null)
				fullFilename = "introtext/networkinvadeintro";

			// The intro text is filled with the enemy name, the starting money and the enemy's
			// behaviour description.
			GridManager.instance.textWindow.activateText(RandomTextParser.introText(fullFilename, _enemyName, GridManager.instance.money, _enemy.behaviourDescription()));
		}
		else
		{
			string fullFilename = string.Format("introtext/{0}", GlobalFuncs.getRandom<string>(duoIntroFiles));
			if (NetworkPlayer.instance != null)
				fullFilename = "introtext/networkinvadeintro";

			// Two-enemy intro: both names and both behaviour descriptions are passed along with
			// the money.
			GridManager.instance.textWindow.activateText(RandomTextParser.secondEnemyIntro(fullFilename, _enemyName, _secondEnemyName, GridManager.instance.money, _enemy.behaviourDescription(), _secondEnemy.behaviourDescription()));
		}
	}

	public override void checkWinCondition()
	{
		// Winning needs the enemies list to be empty; enemies that are dead but still listed keep
		// the count above zero.
		if (!_aboutToWin && GridManager.instance.enemies.Count == 0)
		{
			_aboutToWin = true;
			GridManager.instance.missionAccomplished();
			Invoke("finishWin", 0.5f);
		}
	}

	protected void finishWin()
	{
		// In a network session the network win text is shown instead.
		string fullFilename = "wintext";

		if (NetworkPlayer.instance != null)
		{
			fullFilename = "networkwintext";
		}

		GridManager.instance.textWindow.activateText(RandomTextParser.introText(fullFilename, _enemyName, GridManager.instance.money));
	}

	public override void checkLoseCondition()
	{
		// Losing the path to a live enemy is checked first and wins over being broke.
		Player player = GridManager.instance.player;
		ComputerNode node = GridManager.instance.currentNode(player.gridPos);
		// If any listed enemy is already dead, the whole check stops here and neither loss can
		// fire on this call.
		foreach (GridPiece enemy in GridManager.instance.enemies)
		{
			if (!enemy.alive)
				return;
		}

		bool playerDisconnected = false;
		foreach (Enemy enemy in GridManager.instance.enemies)
		{
			// distToPiece returning -1 is treated as no path to that enemy; the player's node
			// refreshes its distance text before the loss is triggered.
			int dist = GridManager.instance.distToPiece(player.gridPos, enemy);

			if (dist == -1 && enemy.alive)
			{
				node.updateDistText();
				playerDisconnected = true;
				break;
			}
		}

		bool siphoned = false;
		// Sharing a position with any enemy-type piece sets this flag, and that flag blocks the
		// broke loss.
		foreach (GridPiece inhabitant in GridManager.instance.currentGridInhabitants(player.gridPos))
		{
			if (inhabitant.hasType(GridPiece.ENEMY_TYPE))
			{
				siphoned = true; //piece type doesn't work for siphoning
			}
		}

		if (playerDisconnected)
		{
			GridManager.instance.missionFailed();
			Invoke("finishPlayerDisconnected", 0.5f);
		}
		else if (!player.locked && !node.hasMoney && GridManager.instance.money < neededMoney && enemyAlive() && !siphoned) //don't lose unless the enemy's alive - also, don't lose if you have any money to pay for movement (even if the node itself doesn't have any)
		{
			// The broke loss needs all of these: the player is not locked, the current node holds
			// no money, money is below neededMoney, some enemy is alive, and no enemy shares the
			// player's position.
			GridManager.instance.missionFailed();
			Invoke("finishPlayerBroke", 0.5f);
		}
	}

	public override void activateClue()
	{
		Player player = GridManager.instance.player;
		List<string> directions = new List<string>();

		// Clues default to the first enemy; with two enemies, a live second enemy is chosen half
		// the time, and always when the first is null or dead.
		Enemy currentEnemy = _enemy;
		string currEnemyName = _enemyName;
		if (_usesSecondEnemy)
		{
			if (_secondEnemy != null && _secondEnemy.alive)
			{
				if (Random.value < 0.5f || currentEnemy == null || !currentEnemy.alive)
				{
					currentEnemy = _secondEnemy;
					currEnemyName = _secondEnemyName;
				}
			}
		}

		if (currentEnemy == null || !currentEnemy.alive)
			return;

		// Each axis adds at most one word. For example, an enemy at (1,4) and a player at (3,2)
		// give LEFT and UP, and one of the two is then picked at random.
		if (currentEnemy.gridPos.x < player.gridPos.x)
		{
			directions.Add("LEFT");
		}
		else if (currentEnemy.gridPos.x > player.gridPos.x)
		{
			directions.Add("RIGHT");
		}

		if (currentEnemy.gridPos.y < player.gridPos.y)
		{
			directions.Add("DOWN");
		}
		else if (currentEnemy.gridPos.y > player.gridPos.y)
		{
			directions.Add("UP");
		}

		if (directions.Count > 0)
		{ //edge case - player is on top of enemy
			string dir = GlobalFuncs.getRandom<string>(directions);
			string fullFilename = string.Format("cluetext/{0}", GlobalFuncs.getRandom<string>(cluefiles));
			GridManager.instance.textWindow.activateText(RandomTextParser.clueText(fullFilename, currEnemyName, dir), true);
		}
	}

	protected bool enemyAlive()
	{
		// True if any listed enemy is alive; an empty list gives false.
		foreach (Enemy enemy in GridManager.instance.enemies)
		{
			if (enemy.alive)
				return true;
		}

		return false;
	}

	public void finishPlayerDisconnected()
	{
		// The disconnect closing text, shown half a second after checkLoseCondition finds no path
		// to a live enemy; network sessions use their own file.
		string fullFilename = "disconnecttext";

		if (NetworkPlayer.instance != null)
		{
			fullFilename = "networkdisconnecttext";
		}

		GridManager.instance.textWindow.activateText(RandomTextParser.introText(fullFilename,
			_enemyName, GridManager.instance.money));
	}

	public void finishPlayerBroke()
	{
		// The broke closing text, shown half a second after checkLoseCondition's money check
		// fails; network sessions use their own file.
		string fullFilename = "nomoneytext";
		
		if (NetworkPlayer.instance != null)
		{
			fullFilename = "networknomoneytext";
		}
		
		GridManager.instance.textWindow.activateText(RandomTextParser.introText(fullFilename, _enemyName, GridManager.instance.money));
	}
}
