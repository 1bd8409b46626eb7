/*
 * Runs a mission built around a thief enemy and a set of vaults, held as treasures. prepareLevel
 * sets a 5x5 grid (4x4 below level 5), starting money and the counts of clues, money nodes, vaults
 * and probes. generateObjects then places the player on a random edge, the thief on a random cell,
 * and vaults and probes on shuffled free cells, and marks clue and money nodes. Vaults start
 * transparent with a tint by order, which initStatusBar shows opaque. The mission is won once the
 * enemy list empties, and lost by being cut off from a living enemy, running out of money or
 * losing a vault, each reported after a 0.5 second Invoke.
 */
using UnityEngine;

using System.Collections.Generic;

public class StakeoutMission : Mission
{
	//enemy two is the thief introduced
	public GameObject thiefPrefab;
	/// <summary>
	/// Set on the first win, so checkWinCondition reports the win and schedules finishWin only
	/// once.
	/// </summary>
	protected bool _aboutToWin;
	public string[] introFiles;
	public string[] duoIntroFiles;
	public GameObject targetText;
	/// <summary>
	/// Probe count, assigned here only for levels below 6.
	/// </summary>
	protected int _numProbes;
	public GameObject probePrefab;
	public tk2dTextMesh stepsText;
	public int neededMoney = 3000;

	public void updateStepsTextColor(Color color)
	{
		// Target of the iTween onupdate callbacks below; each tween step sets the color and
		// commits the mesh.
		stepsText.color = color;
		stepsText.Commit();
	}
	
	public void fadeInStepsText(float time)
	{
		// Tweens a Color on the text's object from alphaColor(0.0f) to alphaColor(1.0f) of the
		// current color over time seconds, calling updateStepsTextColor on this object by name
		// each step.
		iTween.ValueTo(stepsText.gameObject,iTween.Hash("from",stepsText.color.alphaColor(0.0f),"to",stepsText.color.alphaColor(1.0f),
          "time", time, "onupdatetarget", gameObject, "onupdate", "updateStepsTextColor"));
	}
	
	
	public void fadeOutStepsText(float time)
	{
		// The same tween run from alphaColor(1.0f) to alphaColor(0.0f).
		iTween.ValueTo(stepsText.gameObject,iTween.Hash("from",stepsText.color.alphaColor(1.0f),"to",stepsText.color.alphaColor(0.0f),
          "time", time, "onupdatetarget", gameObject, "onupdate", "updateStepsTextColor"));
	}
	
	public void setStepsText(string text)
	{
		stepsText.text = text;
		stepsText.Commit();
	}
	
	public void noStepsTaken()
	{
		GridManager.instance.textWindow.activateText
						(RandomTextParser.introText("stakeoutzero",_enemyName,GridManager.instance.money),true);
	}
	
	public override void initStatusBar ()
	{
		GameObject targetLabel = GameObject.Instantiate(targetText) as GameObject;
		tk2dTextMesh textMesh = targetLabel.GetComponent<tk2dTextMesh>();
		textMesh.text = "Vaults:";
		textMesh.Commit();
		Bounds labelSize = textMesh.GetEstimatedMeshBoundsForString(textMesh.text);
		GridManager.instance.statusBar.addStatusBarItem(targetLabel,labelSize.size.x);
		
		foreach (Treasure tr in GridManager.instance.treasures)
		{
						// Each vault's bar icon copies the vault sprite's color with
						// alphaColor(1), so the tint of the transparent vaults shows on the bar.
						tr.statusBarSprite.GetComponentInChildren<SpriteRenderer>().color = 
						(tr.renderer as SpriteRenderer ).color.alphaColor(1);
			GridManager.instance.statusBar.addStatusBarItem(tr.statusBarSprite,1.5f,StatusBar.StatusBarAlign.Center);
		}
		
		GameObject enemyLabel = GameObject.Instantiate(targetText) as GameObject;
		textMesh = enemyLabel.GetComponent<tk2dTextMesh>();
		textMesh.text = "Thieves:";
		// The width comes from the estimated bounds of the label text, as with the Vaults label.
		labelSize = textMesh.GetEstimatedMeshBoundsForString(textMesh.text);
		GridManager.instance.statusBar.addStatusBarItem(enemyLabel,labelSize.size.x);
		foreach (Enemy enemy in GridManager.instance.enemies)
		{
			GameObject sprite = enemy.statusBarSprite;
			GridManager.instance.statusBar.addStatusBarItem(sprite,1.2f,StatusBar.StatusBarAlign.Center);
		}
	}
	
	public override void prepareLevel ()
	{
		//set level size: these are just starting out as difficult choices. To be reset
		GridManager.instance.gridWidth = 5;
		GridManager.instance.gridHeight = 5; //to be reset later
		//mission 4 or less: only for easier skill gradient
		if (GridManager.levelNum < 5)
		{
			GridManager.instance.gridWidth = 4;
			GridManager.instance.gridHeight = 4;
		}
		
		_numClues = 2;
		_numMoney = 2;
		_numTreasure = 2;
		// Range excludes 30, so money is 25 to 29 times 5, giving 125 to 145.
		GridManager.instance.money = UnityEngine.Random.Range(25,30)*5;
		// Below level 6 there is one clue, one vault and four probes; from level 6 there are two
		// clues and two vaults, and _numProbes is not set here.
		if (GridManager.levelNum < 6)
		{
			_numClues = 1;
			_numTreasure = 1;
			_numProbes = 4;
		}
	}
	
	public override void activateIntroText()
	{
		// The single-enemy intro gets the money, and the duo intro gets both names and two empty
		// strings.
		if (!_usesSecondEnemy)
		{
			GridManager.instance.textWindow.activateText(RandomTextParser.introText(
				"introtext/"+GlobalFuncs.getRandom<string>(introFiles),_enemyName,GridManager.instance.money));
		}
		else
		{
			GridManager.instance.textWindow.activateText(RandomTextParser.secondEnemyIntro(
				"introtext/"+GlobalFuncs.getRandom<string>(duoIntroFiles),_enemyName,_secondEnemyName,GridManager.instance.money,string.Empty,string.Empty));
		}
	}
	
	public override void checkWinCondition()
	{
		//pauses for conversation
		if (!_aboutToWin && GridManager.instance.enemies.Count == 0)
		{
			_aboutToWin = true;
			GridManager.instance.missionAccomplished();
			Invoke("finishWin", 0.5f);
		}
	}
	
	protected void finishWin()
	{
		GridManager.instance.textWindow.activateText(RandomTextParser.introText("winText",_enemyName,GridManager.instance.money));
	}
	
	public override void checkLoseCondition()
	{
		Player player = GridManager.instance.player;
		ComputerNode pNode = GridManager.instance.currentNode(player.gridPos);
		//lost if player locked in by enemy
		bool enemyTrackable = false;
		// Disconnection loss: any living enemy whose distToPiece from the player is -1; the
		// player's node refreshes its distance text first.
		foreach (Enemy enemy in GridManager.instance.enemies)
		{
			int eDist = GridManager.instance.distToPiece(player.gridPos,enemy);
				if (eDist == -1 && enemy.alive)
				{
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
		else if (!player.locked && !pNode.hasMoney 
					&& GridManager.instance.money < neededMoney 
					&& enemyAlive())
		{
			GridManager.instance.missionFailed();
			Invoke("finishPlayerBroke", 0.5f);		
		}
		// Tested whenever the first branch did not return, so it is also reached after the broke
		// check; fewer treasures than were spawned means a vault is gone.
		if (GridManager.instance.treasures.Count < _numTreasure)
		{
			GridManager.instance.missionFailed();
			Invoke("finishVaultDestroyed", 0.5f);
		}
	}
	
	public void finishPlayerDisconnected()
	{
		GridManager.instance.textWindow.activateText(RandomTextParser.introText("disconnecttext",_enemyName,GridManager.instance.money));
	}
	
	public void finishPlayerBroke()
	{
		GridManager.instance.textWindow.activateText(RandomTextParser.introText("nomoneytext",_enemyName,GridManager.instance.money));
	}
	
	public void finishVaultDestroyed()
	{
		GridManager.instance.textWindow.activateText(RandomTextParser.introText("vaultdestroytext",_enemyName,GridManager.instance.money));
	}
	
	public override void generateObjects (ComputerNode[,] _nodeMap)
	{
		//generate an enemy name
		_enemyName = GlobalFuncs.getRandom<string>(enemyNames);
		// The second name is drawn only when _usesSecondEnemy is set, and may match the first.
		if (_usesSecondEnemy)
		{
			_secondEnemyName = GlobalFuncs.getRandom<string>(enemyNames);
		}
		//the player starts on a random edge
		Vector2 playerCoord = Vector2.zero;
		GridPiece.Dir dir = GlobalFuncs.getRandom<GridPiece.Dir>(new GridPiece.Dir[]{GridPiece.Dir.UP,GridPiece.Dir.RIGHT,GridPiece.Dir.DOWN,GridPiece.Dir.LEFT});
		// UP takes the top row (y = height-1), RIGHT the last column, DOWN row 0 and LEFT column
		// 0, each at a random position along that edge.
		switch (dir)
		{
		case GridPiece.Dir.UP:
			playerCoord = new Vector2(UnityEngine.Random.Range(0,_gridWidth),_gridHeight-1);
			break;
		case GridPiece.Dir.RIGHT:
			playerCoord = new Vector2(_gridWidth-1,UnityEngine.Random.Range(0,_gridHeight));
			break;
		case GridPiece.Dir.DOWN:
			playerCoord = new Vector2(UnityEngine.Random.Range(0,_gridWidth),0);
			break;
		case GridPiece.Dir.LEFT:
			playerCoord = new Vector2(0,UnityEngine.Random.Range(0,_gridHeight));
			break;
		default:
			break;		
		}
		
		//player doesn't need to be random
		
		Vector2 playerActualCoord = GridManager.instance.toActualCoord(playerCoord);
		GameObject playerObj = GameObject.Instantiate(playerPrefab) as GameObject;
		playerObj.transform.parent = GridManager.instance.transform;
		playerObj.transform.localScale = Vector3.one; //normalize scaling
		GridPiece playerGP = playerObj.GetComponent<GridPiece>();
		playerGP.x = playerActualCoord.x;
		playerGP.y = playerActualCoord.y;
		
		//move onto treasures in random places though
		//checkerboard approach: 
		//------> x
		//|
		//|
		//v
		//y
		//make a list of available coords
		
		//spawn thief on top of enemy position. Hides data until revealed
		Vector2 enemyCoord = new Vector2(UnityEngine.Random.Range(0,_gridWidth),UnityEngine.Random.Range(0,_gridHeight));
		// The thief's cell is drawn from the whole grid, separately from the player's cell.
		Vector2 enemyActualCoord = GridManager.instance.toActualCoord(enemyCoord);
		GameObject thiefEnemyObj = GameObject.Instantiate(thiefPrefab) as GameObject;
		thiefEnemyObj.transform.parent = GridManager.instance.transform;
		thiefEnemyObj.transform.localScale = Vector3.one; //normalize scaling
		// playerGP is reused as the GridPiece handle for the thief, vaults and probes.
		playerGP = thiefEnemyObj.GetComponent<GridPiece>();
		playerGP.x = enemyActualCoord.x;
		playerGP.y = enemyActualCoord.y;
		// Kept in _enemy for the direction hints in activateClue.
		_enemy = thiefEnemyObj.GetComponent<Enemy>();
		
		List<Vector2> objectCoords = new List<Vector2>();
		for (int i=0; i<_gridWidth; i++)
		{
			for (int j=0; j<_gridHeight; j++)
			{
				Vector2 coord = new Vector2(i,j);
				// Free cells leave out the player's and the thief's cells. Vaults take the first
				// _numTreasure shuffled entries and probes the next _numProbes: a 4x4 grid below
				// level 6 leaves 14 or 15 cells for 1 vault and 4 probes.
				if (coord != playerCoord && coord != enemyCoord)
				{
					objectCoords.Add(coord);
				}
			}
		}
		//shuffle out few times
		GlobalFuncs.partialShuffle<Vector2>(objectCoords,4*objectCoords.Count);
		
		//make a bunch of treasures
		for (int i=0; i<_numTreasure; i++)
		{
			Vector2 objectActualCoord = GridManager.instance.toActualCoord(objectCoords[i]);
			// Each vault is tinted with distToColor(i+1) at alpha 0, so the first gets
			// distToColor(1); it stays invisible on the grid while its status bar icon shows the
			// tint.
			GameObject treasureObj = GameObject.Instantiate(treasurePrefab) as GameObject;
			treasureObj.transform.parent = GridManager.instance.transform;
			treasureObj.transform.localScale = Vector3.one; //normalize scaling
			playerGP = treasureObj.GetComponent<GridPiece>();
			playerGP.x = objectActualCoord.x;
			playerGP.y = objectActualCoord.y;
			//progressive color change
			(playerGP.renderer as SpriteRenderer).color = 
				ComputerNode.distToColor(i+1).alphaColor(0);
		}
		
		//probes
		for (int i=0; i<_numProbes;i++)
		{
			Vector2 objectActualCoord = GridManager.instance.toActualCoord(objectCoords[ _numTreasure+i]);
			GameObject probeObj = GameObject.Instantiate(probePrefab) as GameObject;
			probeObj.transform.parent = GridManager.instance.transform;
			probeObj.transform.localScale = Vector3.one; //normalize scaling
			playerGP = probeObj.GetComponent<GridPiece>();
			playerGP.x = objectActualCoord.x;
			playerGP.y = objectActualCoord.y;
		}
		
		//to objects
		int num = _numClues;
		//give a clue, but not where the player is or where other objects are
		for (int i=0; i<num; i++)
		{
			// The candidate list is rebuilt for each clue, skipping the player's cell and nodes
			// that already hold a clue or money, so no node gets two; when none are left, the clue
			// is dropped.
			List<ComputerNode> cnCoords = new List<ComputerNode>();
			for (int a=0; a<_gridWidth; a++)
			{
				for (int b=0; b<_gridHeight; b++)
				{
					Vector2 coord = new Vector2(a,b);
					if (coord == playerCoord || _nodeMap[a,b].hasClue || _nodeMap[a,b].hasMoney)
					{
						continue;
					}
					cnCoords.Add(_nodeMap[a,b]);
				}
			}
			if (cnCoords.Count > 0)
			{
				GlobalFuncs.getRandom<ComputerNode>(cnCoords).hasClue = true;
			}
		}
		
		// Money nodes follow the same rule, and since they are placed after the clues they also
		// avoid clue nodes.
		num = _numMoney;
		//give a money clue, but not where the player is or where other objects are
		for (int i=0; i<num; i++)
		{
			List<ComputerNode> cnCoords = new List<ComputerNode>();
			for (int a=0; a<_gridWidth; a++)
			{
				for (int b=0; b<_gridHeight; b++)
				{
					Vector2 coord = new Vector2(a,b);
					if (coord == playerCoord || _nodeMap[a,b].hasClue || _nodeMap[a,b].hasMoney)
					{
						continue;
					}
					cnCoords.Add(_nodeMap[a,b]);
				}
			}
			if (cnCoords.Count > 0)
			{
				GlobalFuncs.getRandom<ComputerNode>(cnCoords).hasMoney = true;
			}
		}
	}
	
	public override void activateClue()
	{
		Player player = GridManager.instance.player;
		//message only, no color coding
		List<string> clues = new List<string>();
		// A smaller x gives LEFT and a smaller y gives BELOW. E.g. thief at (1,3) and player at
		// (2,1) give LEFT and ABOVE; their distance is about 2.24, so NEARBY is not added, and one
		// of the two hints is picked at random.
		if (_enemy.gridPos.x < player.gridPos.x)
		{
			clues.Add("somewhere LEFT of");
		}
		if (_enemy.gridPos.x > player.gridPos.x)
		{
			clues.Add("somewhere RIGHT of");
		}
		if (_enemy.gridPos.y < player.gridPos.y)
		{
			clues.Add("somwhere BELOW");
		}
		if (_enemy.gridPos.y > player.gridPos.y)
		{
			clues.Add("somewhere ABOVE");
		}
		// Below 2 covers the same cell, direct neighbours at distance 1 and diagonal neighbours at
		// about 1.41.
		if (Vector2.Distance(_enemy.gridPos,player.gridPos) < 2)
		{
			clues.Add("somewhere NEARBY");
		}
		
		
		string location;
		if (clues.Count > 0)
		{
			location = GlobalFuncs.getRandom<string>(clues);
		}
		else
		{
			location = "somwhere NEARBY";
		}
		
		string fileName = "cluetext/"+GlobalFuncs.getRandom<string>(cluefiles);
		GridManager.instance.textWindow.activateText
					(RandomTextParser.clueText( fileName,_enemyName,location),true);
	}

	protected bool enemyAlive()
	{
		// Returns true for the first living enemy found, and false for an empty list.
		foreach (Enemy enemy in GridManager.instance.enemies)
		{
			if (enemy.alive)
			{
				return true;
			}
		}
		return false;
	}
}
