/*
 * Runs a treasure-collecting mission in two modes, chosen by whether NetworkPlayer.instance
 * exists. prepareLevel rolls money, grid size, treasure count and enemy prefabs, and spawnNodes
 * then fills the node map with treasureNodePrefab cells mixed in among plain nodes. Locally the
 * player wins by finding _treasureNeeded treasures; networked, the win comes once no enemies
 * remain. Every find adds globalMoneyPerTreasure to the player's global money. Win and lose checks
 * report to GridManager at once and show the closing text after a delay through Invoke, while
 * Update keeps the treasure counters and the networked remaining count current each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class NeighborTreasureMission : Mission
{
	public GameObject treasureNodePrefab;
	public string[] introFiles;
	public string[] duoIntroFiles;
	public GameObject targetText;
	public GameObject treasureStatusSprite;
	protected tk2dTextMesh _numTreasureText;
	protected int _treasureFound = 0;
	public GameObject treasureGainedObj;
	public tk2dTextMesh treasureGainedText;
	/// <summary>
	/// Money floor for the broke loss in checkLoseCondition, compared against GridManager money.
	/// </summary>
	public int neededMoney = 10;
	/// <summary>
	/// Paid into global money per find, and multiplied by the find count for the gained text, so 3
	/// finds show "x3 = $75".
	/// </summary>
	public int globalMoneyPerTreasure = 25;
	
	/// <summary>
	/// Fraction of cells spawnNodes builds from treasureNodePrefab, floored: a 4x3 grid gives
	/// floor(3.6) = 3.
	/// </summary>
	protected float _treasureNodeDensity = 0.3f; //cells to treasures ratio
	/// <summary>
	/// Fraction of cells used for _numTreasure, rounded up: a 4x3 grid gives ceil(3.6) = 4.
	/// </summary>
	protected float _treasureNumDensity = 0.3f; //cells to treasures ratio
	/// <summary>
	/// Finds needed for a local win; prepareLevel raises it to 3 above level 6 and to 4 above level
	/// 8.
	/// </summary>
	protected int _treasureNeeded = 2;
	public Vector3 treasureGainedMenuLocalPos = new Vector3(0,0.5f, -0.1f);
	public Vector3 treasureGainedTextPos = new Vector3(0, 0.5f, -0.1f);
	
	public override void Start()
	{
		// Networked, the gained-treasure display moves under the grid menu at unit scale and
		// treasureGainedMenuLocalPos; offline it is turned off, which also stops Update from
		// rewriting its text.
		base.Start();
		if (NetworkPlayer.instance != null)
		{
			treasureGainedObj.transform.parent = GridManager.instance.menu.transform;
			treasureGainedObj.transform.localScale = Vector3.one;
			treasureGainedObj.transform.localPosition = treasureGainedMenuLocalPos;
		}
		else
		{
			treasureGainedObj.SetActive(false);
		}
	}
	
	public override void treasureFound()
	{
		// Counts a find for the local win check and the gained display, and pays the global money
		// at once.
		_treasureFound++;
		GridManager.instance.player.changeGlobalMoney(globalMoneyPerTreasure);
	}
	
	public override void enemyDefeated()
	{
		// Only local play pays the flat 40 per defeated enemy.
		if (NetworkPlayer.instance == null)
		{
			GridManager.instance.player.changeMoney(40);
		}
	}
	
	public override void checkWinCondition ()
	{
		// Local play wins on treasure count, networked play on an empty enemy list; finishWin is
		// called by name through Invoke after 1 or 0.5 seconds, so renaming it breaks the call
		// without a compile error.
		if (NetworkPlayer.instance == null)
		{
			if (_treasureFound >= _treasureNeeded)
			{
				GridManager.instance.missionAccomplished();
				Invoke("finishWin", 1.0f);
			}
		}
		else
		{
			if (GridManager.instance.enemies.Count == 0)
			{
				GridManager.instance.missionAccomplished();
				Invoke("finishWin", 0.5f);
			}
		}
	}
	
	public void finishWin()
	{
		// Moves the gained display into the text window at treasureGainedTextPos before the win
		// text is shown.
		treasureGainedObj.transform.parent = GridManager.instance.textWindow.transform;
		treasureGainedObj.transform.localScale = Vector3.one;
		treasureGainedObj.transform.localPosition = treasureGainedTextPos;
		GridManager.instance.textWindow.activateText(RandomTextParser.introText("datawintext",_enemyName,GridManager.instance.money));
	}
	
	public override void checkLoseCondition()
	{
		// Lose checks apply only while the game is in RUN_STATE.
		if (GridManager.instance.currentState != GridManager.GameState.RUN_STATE)
		{
			return;
		}
		//lose conditions
		Player player = GridManager.instance.player;
		ComputerNode pNode = GridManager.instance.currentNode(player.gridPos);
		//check for possible treasure moves
		bool treasureTrackable = false;
		// A treasure counts as reachable when distToPiece from the player's cell does not return
		// -1.
		foreach (Treasure treasure in GridManager.instance.treasures)
		{
			int pDist = GridManager.instance.distToPiece(player.gridPos,treasure);
			if (pDist != -1)
			{
				treasureTrackable = true;
			}
		}
		// With no reachable treasure, networked play fails only if a living enemy also returns -1;
		// otherwise it falls through to the broke check. Local play fails straight away.
		if (!treasureTrackable && NetworkPlayer.instance != null)
		{
			//local lose by networking
			bool enemyTrackable = false;
			//local enemy Check
			foreach (Enemy enemy in GridManager.instance.enemies)
			{
				int eDist = GridManager.instance.distToPiece(player.gridPos,enemy);
				if (eDist == -1 && enemy.alive)
				{
					// Refreshes the distance text on the player's node before the failure is
					// reported.
					pNode.updateDistText();
					enemyTrackable = true;
					break;
				}
			}
			
			if (enemyTrackable)
			{
				GridManager.instance.missionFailed();
				Invoke("finishPlayerDisconnected",0.5f);
				return;
			}
			
		}
		else if (!treasureTrackable)
		{
			//local lose
			GridManager.instance.missionFailed();
			Invoke("finishPlayerDisconnected",0.5f);
			return;
		}
		
		//by others. Check for defeated enemies.
		bool enemyDown = false;
		// Any dead enemy is enough to rule out the broke loss.
		foreach (Enemy enemy in GridManager.instance.enemies)
		{
			if (!enemy.alive)
			{
				enemyDown = true;
			}
		}
		
		// All four must hold: no enemy down, player not locked, no money on the current node, and
		// money under neededMoney, e.g. 8 against the default 10.
		if (!enemyDown && !player.locked && !pNode.hasMoney && GridManager.instance.money < neededMoney)
		{
			GridManager.instance.missionFailed();
			Invoke("finishPlayerBroke", 0.5f);
		}
	}
	
	public void finishPlayerBroke()
	{
		treasureGainedObj.transform.parent = GridManager.instance.textWindow.transform;
		treasureGainedObj.transform.localScale = Vector3.one;
		treasureGainedObj.transform.localPosition = treasureGainedTextPos;
		string brokeText = "nomoneytext";
		if (NetworkPlayer.instance != null)
		{
			// The networked text key replaces the local one.
			brokeText = "networknomoneytext"; //not a winning situation, but the game is over
		}	
		GridManager.instance.textWindow.activateText(RandomTextParser.introText(brokeText,_enemyName,GridManager.instance.money));
	}
	
	public void finishPlayerDisconnected()
	{
		treasureGainedObj.transform.parent = GridManager.instance.textWindow.transform;
		treasureGainedObj.transform.localScale = Vector3.one;
		treasureGainedObj.transform.localPosition = treasureGainedTextPos;
		string disconnectText = "disconnecttext";
		if (NetworkPlayer.instance != null)
		{
			disconnectText = "networkdisconnecttext"; //not a winning situation, but the game is over
		}	
		GridManager.instance.textWindow.activateText(RandomTextParser.introText(disconnectText,_enemyName,GridManager.instance.money));
	}
	
	public override void activateIntroText()
	{
		// The random pick from introFiles is made in both modes and then replaced by the fixed
		// networked intro; _treasureNeeded is passed to the text parser.
		string fileName = "introtext/"+GlobalFuncs.getRandom<string>(introFiles); 
		if (NetworkPlayer.instance != null)
		{
			fileName = "introtext/networktreasureintro"; 
		}
		GridManager.instance.textWindow.activateText(RandomTextParser.introText(
			fileName,_enemyName,_treasureNeeded,string.Empty));
	}
	
	public override void initStatusBar ()
	{
		GameObject targetLabel = GameObject.Instantiate(targetText) as GameObject;
		tk2dTextMesh textMesh = targetLabel.GetComponent<tk2dTextMesh>();
		textMesh.text = "Data:";
		textMesh.Commit();
		// Each label's status bar width is its estimated mesh width, so changing the text resizes
		// the slot.
		Bounds labelSize = textMesh.GetEstimatedMeshBoundsForString(textMesh.text);
		GridManager.instance.statusBar.addStatusBarItem(targetLabel,labelSize.size.x);

		GameObject treasureLabel = GameObject.Instantiate(treasureStatusSprite) as GameObject;
		GridManager.instance.statusBar.addStatusBarItem(treasureLabel,1.5f,StatusBar.StatusBarAlign.Center);
		
		GameObject numTreasureLabel = GameObject.Instantiate(targetText) as GameObject;
		textMesh = numTreasureLabel.GetComponent<tk2dTextMesh>();
		// Local play shows found over needed, starting at "x0/2" by default; networked play shows
		// _numTreasure.
		if (NetworkPlayer.instance == null)
		{
			textMesh.text = "x"+0+"/"+_treasureNeeded;
		}
		else
		{
			textMesh.text = "x"+_numTreasure;
		}
		textMesh.Commit();
		// Kept so Update can rewrite the count each frame.
		_numTreasureText = textMesh;

		labelSize = textMesh.GetEstimatedMeshBoundsForString(textMesh.text);
		// One extra unit of width beyond the text.
		GridManager.instance.statusBar.addStatusBarItem(numTreasureLabel,labelSize.size.x+1);

		//get status bars of treasures
		foreach (Treasure tr in GridManager.instance.treasures)
		{
			// Each treasure's status bar sprite is parented to the bar, placed 0.75 to the right
			// of the count label's local position, and has the renderer found by
			// GetComponentInChildren hidden.
			tr.statusBarSprite.transform.parent = GridManager.instance.statusBar.transform;
			tr.statusBarSprite.transform.localScale = Vector3.one;
			tr.statusBarSprite.transform.localPosition = numTreasureLabel.transform.localPosition
							+0.75f*Vector3.right;
			tr.statusBarSprite.GetComponentInChildren<Renderer>().enabled = false;
			
		}
		GameObject enemyLabel = GameObject.Instantiate(targetText) as GameObject;
		textMesh = enemyLabel.GetComponent<tk2dTextMesh>();
		textMesh.text = "Enemies:";
		textMesh.Commit();
		labelSize = textMesh.GetEstimatedMeshBoundsForString(textMesh.text);
		GridManager.instance.statusBar.addStatusBarItem(enemyLabel,labelSize.size.x);
		foreach (Enemy enemy in GridManager.instance.enemies)
		{
			GridManager.instance.statusBar.addStatusBarItem(enemy.statusBarSprite,1.2f,StatusBar.StatusBarAlign.Center);	
		}
		
	}
	
	public override void prepareLevel ()
	{
		//set level size: these are just starting out as difficult choices. To be reset
		GridManager.instance.money = UnityEngine.Random.Range(19,23)*5;
		GridManager.instance.gridWidth = UnityEngine.Random.Range(4,6);
		GridManager.instance.gridHeight = UnityEngine.Random.Range(3,5);
		_numClues = 0;
		_numMoney = UnityEngine.Random.Range(2,3);
		_sparsity = 0.55f;
		_gridWidth = GridManager.instance.gridWidth;
		_gridHeight = GridManager.instance.gridHeight;
		_numTreasure = Mathf.CeilToInt(_treasureNumDensity*(_gridWidth*_gridHeight));
		// Both enemy prefabs are drawn independently from the same four, so they can match.
		_firstEnemyPrefab = GlobalFuncs.getRandom<GameObject>(new GameObject[]{
			stationaryEnemyPrefab,aggresiveEnemyPrefab,clockwiseEnemyPrefab,randomEnemyPrefab});
		_secondEnemyPrefab = GlobalFuncs.getRandom<GameObject>(new GameObject[]{
			stationaryEnemyPrefab,aggresiveEnemyPrefab,clockwiseEnemyPrefab,randomEnemyPrefab});
		// Later checks overwrite earlier ones: levels 7 and 8 need 3 finds, level 9 and up need 4.
		if (GridManager.levelNum > 6)
		{
			_treasureNeeded = 3;
		}
		if (GridManager.levelNum > 8)
		{
			_treasureNeeded = 4;
		}
		// From level 8 a second enemy is used and 20 to 30 more money is added (4 to 6 times 5).
		if (GridManager.levelNum > 7)
		{
			_usesSecondEnemy = true;
			GridManager.instance.money += UnityEngine.Random.Range(4,7)*5;
		}
	}
	
	public override void spawnNodes (ComputerNode[,] _nodeMap)
	{
		//create map of node types
		bool[,] normalNodes = new bool[_gridWidth,_gridHeight];
		List<Vector2> nodeCoords = new List<Vector2>();
		for (int i=0; i<_gridWidth; i++)
		{
			for (int j=0; j<_gridHeight; j++)
			{
				normalNodes[i,j] = false;
				nodeCoords.Add(new Vector2(i,j));
			}
		}
		// After shuffling, the first num coordinates get treasureNodePrefab, a random set of cells
		// without repeats.
		GlobalFuncs.shuffle<Vector2>(nodeCoords);
		
		//pick the normal nodes
		int num =  Mathf.FloorToInt(_treasureNodeDensity*(_gridWidth*_gridHeight));
		
		for (int i=0; i<num; i++)
		{
			Vector2 coord = nodeCoords[i];
			normalNodes[(int)coord.x,(int)coord.y] = true;
		}
		
		//spawn the nodes
		for (int i=0; i<_gridWidth; i++)
		{
			for (int j=0; j<_gridHeight; j++)
			{
				// _nodeMap is indexed by grid cell, while each node stores the actual position
				// from toActualCoord.
				Vector2 actualCoord = GridManager.instance.toActualCoord(new Vector2(i,j));
				GameObject nodeObj = null;
				if (normalNodes[i,j])
				{
					nodeObj = GameObject.Instantiate(treasureNodePrefab) as GameObject;
				}
				else
				{	
					nodeObj = GameObject.Instantiate(nodePrefab) as GameObject;
				}
				nodeObj.transform.parent = GridManager.instance.transform;
				nodeObj.transform.localScale = Vector3.one; //normalize scaling
				ComputerNode node = nodeObj.GetComponent<ComputerNode>();
				node.x = actualCoord.x;
				node.y = actualCoord.y;
				_nodeMap[i,j] = node;
			}
		}
		
	}

	// Update is called once per frame
	void Update () {
		
		if (NetworkPlayer.instance != null)
		{
			// Networked play publishes the remaining treasure count to NetworkPlayer every frame.
			NetworkPlayer.instance.missionTreasureLeft = GridManager.instance.treasures.Count;
		}
		if (treasureGainedObj.activeInHierarchy)
		{
			treasureGainedText.text = "x"+_treasureFound+" = $"+(_treasureFound*globalMoneyPerTreasure);
			treasureGainedText.Commit();
		}
		if (	_numTreasureText != null)
		{
			// Local play shows progress such as "x1/3"; networked play shows the treasures still
			// on the grid.
			if (NetworkPlayer.instance == null)
			{
				_numTreasureText.text = "x"+_treasureFound+"/"+_treasureNeeded;
			}
			else
			{	
				_numTreasureText.text = "x"+GridManager.instance.treasures.Count;
			}
			_numTreasureText.Commit();
		}
	}
}
