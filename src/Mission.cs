/*
 * Builds a mission's grid network procedurally and places the player, enemies, treasure, clues and
 * money on it, with virtual hooks for mission-specific rules. generateLevel is the entry point: it
 * caches the grid size from GridManager, then creates nodes and links. It uses a
 * CustomNetworkGenerator or CustomObjectGenerator component on the same object when one is
 * present, and otherwise the built-in generateNodes and generateObjects. The built-in node step
 * spawns one ComputerNode per cell, carves a random depth-first spanning tree over the
 * eight-neighbour grid so every node is reachable, then opens extra random links up to a target
 * set by _sparsity. When prepareLevelFromSettings is used, it must run before generateLevel,
 * because it writes the grid size that generateLevel reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Mission : MonoBehaviour
{
	/// <summary>
	/// Mission type ids; the hub buttons store these same integers in GridManager.missionType.
	/// </summary>
	public const int FRAG_MISSION = 0;
	public const int TREASURE_MISSION = 1;
	public const int STAKEOUT_MISSION = 2;
	public const int TRAP_MISSION = 3;
	public const int NEIGHBOR_TREASURE_MISSION = 4;
	public const int DUEL_MISSION = 5;

	public string[] cluefiles;
	public string[] enemyNames;

	public GameObject nodePrefab;
	public GameObject playerPrefab;
	public GameObject treasurePrefab;
	public GameObject stationaryEnemyPrefab;
	public GameObject clockwiseEnemyPrefab;
	public GameObject randomEnemyPrefab;
	public GameObject aggresiveEnemyPrefab;
	public bool ratVirusAllowed = true; //can be set for each level
	/// <summary>
	/// The fraction of the maxEdges value computed in generateNodes that the final link count aims
	/// for; prepareLevelFromSettings overwrites it.
	/// </summary>
	public float _sparsity = 0.5f;

	protected int _numClues;
	protected int _numMoney;
	protected int _numTreasure;

	/// <summary>
	/// Cached from GridManager.instance in generateLevel; spawnNodes, generateNodes,
	/// allInactiveEdges and generateObjects all loop over these values, so they rely on
	/// generateLevel having set them.
	/// </summary>
	protected int _gridWidth;
	protected int _gridHeight;

	protected GameObject _firstEnemyPrefab;
	protected bool _usesSecondEnemy;
	protected GameObject _secondEnemyPrefab;
	
	protected Enemy _enemy;
	protected string _enemyName;
	protected Enemy _secondEnemy;
	protected string _secondEnemyName;
	
	public string enemyName {
		get { return _enemyName; }
	}
	
	protected Vector2 playerGridPos;
	protected Vector2 exitGridPos;

	public Vector2 PlayerGridPos {
		get { return playerGridPos; }
		set { playerGridPos = value; }
	}
	
	public Vector2 ExitGridPos {
		get { return exitGridPos; }
		set { exitGridPos = value; }
	}

	public virtual void treasureFound() {
	}
	
	public virtual void enemyDefeated() { }
	
	public virtual void checkWinCondition() {	}
	
	public virtual void checkLoseCondition() {	}
	
    public virtual void activateIntroText() { 
        
    }
	
	public virtual void prepareLevel() {
	}
	
	/// <summary>
	/// Fixed names are set here, so generateObjects later finds both names non-null and skips
	/// drawing random ones from enemyNames.
	/// </summary>
	public virtual void prepareLevelFromSettings(LevelGenerationSettings settings) {
		GridManager.instance.gridWidth = settings.gridWidth;
		GridManager.instance.gridHeight = settings.gridHeight;
		_usesSecondEnemy = settings.usesSecondEnemy;
		_firstEnemyPrefab = settings.firstEnemyPrefab;
		_secondEnemyPrefab = settings.secondEnemyPrefab;
		_numClues = settings.numClues;
		_numMoney = settings.numMoney;
		_enemyName = "ENEMY 1";
		_secondEnemyName = "ENEMY 2";
		_numTreasure = settings.numTreasure;
		_sparsity = settings.sparsity;
	}
	
	public virtual void generateLevel(ComputerNode[,] _nodeMap) {
		
		// When a NetworkPlayer exists, its missionBudget replaces the grid's money before
		// generation starts.
		if(NetworkPlayer.instance != null) {
			GridManager.instance.money = NetworkPlayer.instance.missionBudget;
		}
		
		_gridWidth = GridManager.instance.gridWidth;
		_gridHeight = GridManager.instance.gridHeight;
		
		// Nodes are generated before objects because clue and money placement read the hasClue and
		// hasMoney flags of the nodes in _nodeMap.
		if(GetComponent<CustomNetworkGenerator>() != null) {
			GetComponent<CustomNetworkGenerator>().generateNodes(_nodeMap, this);
		}
		else {
			generateNodes(_nodeMap);
		}
		
		if(GetComponent<CustomObjectGenerator>() != null) {
			GetComponent<CustomObjectGenerator>().generateObjects(_nodeMap, this);
		}
		else {
			generateObjects(_nodeMap);
		}
	}
	
	/// <summary>
	/// A candidate link from srcNode to its neighbour dstNode in direction dir, as gathered by
	/// allInactiveEdges.
	/// </summary>
	protected struct NodeEdge {
		public ComputerNode srcNode;
		public ComputerNode dstNode;
		public GridPiece.Dir dir;
		
		public NodeEdge(ComputerNode src, ComputerNode dst, GridPiece.Dir direction) {
			srcNode = src;
			dstNode = dst;
			dir = direction;
		}
	};
	
	public virtual void spawnNodes(ComputerNode[,] _nodeMap) {
		for(int I = 0; I<_gridWidth; ++I) {
			for(int J = 0; J<_gridHeight; ++J) {
				Vector2 nodePos = GridManager.instance.toActualCoord(new Vector2(I, J));
				GameObject node = Instantiate(nodePrefab) as GameObject;
				// localScale is reset after parenting, because assigning a parent keeps the world
				// scale and can change the local one.
				node.transform.parent = GridManager.instance.transform;
				node.transform.localScale = Vector3.one;
				ComputerNode cn = node.GetComponent<ComputerNode>();
				cn.x = nodePos.x;
				cn.y = nodePos.y;
				cn.gridPos = new Vector2((float)I, (float)J);
				// _nodeMap must be at least _gridWidth by _gridHeight; every cell is filled here,
				// and later code indexes the nodes without null checks.
				_nodeMap[I, J] = cn;
			}
		}
	}
	
	public virtual void generateNodes(ComputerNode[,] _nodeMap) {
		spawnNodes(_nodeMap);

		//Pick arbitrary node as start
		Vector2 start = new Vector2(Random.Range(0, _gridWidth), Random.Range(0, _gridHeight));
		// RandomDFS marks each node it reaches in discovered and links it to the node it came
		// from. After the call every cell is linked, and exactly gridWidth*gridHeight-1 links
		// exist.
		HashSet<ComputerNode> discovered = new HashSet<ComputerNode>();
		//add a spanning tree covering all points
		RandomDFS(discovered, _nodeMap, start);
		
		//add parts of nodes not adjacent (add sparsity parameter, steal from mazes)
		int maxEdges = (_gridWidth * _gridHeight * 8 - 20 - 3 * (_gridWidth + _gridHeight - 4)) / 2;
		//spanning tree edge count
		int treeEdgeCount = _gridWidth * _gridHeight - 1;
		// Worked example for a 4 by 4 grid with sparsity 0.5: maxEdges = (128 - 20 - 12) / 2 = 48,
		// the tree has 15 links, and totalTargetExits = floor(24) = 24. So 9 extra links are added
		// if enough candidates exist.
		float fsparsity = _sparsity;
		int totalTargetExits = Mathf.FloorToInt(fsparsity * maxEdges);
		int targetExits = totalTargetExits - treeEdgeCount;  // don't count edges already added for spanning tree (k spanning trees don't guarantee k+1 edges!)
		// A low sparsity can make the target smaller than the tree; in that case the tree is kept
		// and no extra links are added.
		if(targetExits < 0) {
			targetExits = 0;
		}
		int numExtraEdgesAdded = 0;
		//Find all NON-EXISTENT edges
		List<NodeEdge> inactiveEdges = allInactiveEdges(_nodeMap);
		//random shuffle
		GlobalFuncs.partialShuffle(inactiveEdges, inactiveEdges.Count * 4);
		//iterate, pick +sparsity of them, except ones already set
		for(int J = 0; numExtraEdgesAdded < targetExits && J < inactiveEdges.Count; ++J) {
			// allInactiveEdges lists each missing link twice, once from each end in opposite
			// directions. Once one copy is applied, the other copy finds its source flag already
			// set and is skipped without being counted.
			NodeEdge edge = inactiveEdges[J];
			bool added = false;
			switch(edge.dir) {
				case GridPiece.Dir.UP:
					if(edge.srcNode.upExit) {
					}else {
						// Both ends are set together so the link works from either node; the flag
						// on dstNode is the opposite direction of the one on srcNode.
						added = true;
						edge.srcNode.upExit = true;
						edge.dstNode.downExit = true;
					}
					break;
				case GridPiece.Dir.UPRIGHT:
					if(edge.srcNode.upRightExit) {
					}else {
						added = true;
						edge.srcNode.upRightExit = true;
						edge.dstNode.downLeftExit = true;
					}
					break;
				case GridPiece.Dir.RIGHT:
					if(edge.srcNode.rightExit) {
					}else {
						added = true;
						edge.srcNode.rightExit = true;
						edge.dstNode.leftExit = true;
					}
					break;
				case GridPiece.Dir.DOWNRIGHT:
					if(edge.srcNode.downRightExit) {
					}else {
						added = true;
						edge.srcNode.downRightExit = true;
						edge.dstNode.upLeftExit = true;
					}
					break;
				case GridPiece.Dir.DOWN:
					if(edge.srcNode.downExit) {
					}else {
						added = true;
						edge.srcNode.downExit = true;
						edge.dstNode.upExit = true;
					}
					break;
				case GridPiece.Dir.DOWNLEFT:
					if(edge.srcNode.downLeftExit) {
					}else {
						added = true;
						edge.srcNode.downLeftExit = true;
						edge.dstNode.upRightExit = true;
					}
					break;
				case GridPiece.Dir.LEFT:
					if(edge.srcNode.leftExit) {
					}else {
						added = true;
						edge.srcNode.leftExit = true;
						edge.dstNode.rightExit = true;
					}
					break;
				case GridPiece.Dir.UPLEFT:
					if(edge.srcNode.upLeftExit) {
					}else {
						added = true;
						edge.srcNode.upLeftExit = true;
						edge.dstNode.downRightExit = true;
					}
					break;
			}
			// The loop ends once targetExits links are added or the shuffled candidates run out,
			// so a target larger than the number of missing links simply opens all of them.
			if(added) {
				numExtraEdgesAdded++;
			}
		}
	}
	
	public virtual void generatePlayerAndExit(ComputerNode[,] _nodeMap) {
	}
	
	public virtual void generateEnemies(ComputerNode[,] _nodeMap) {
	}
	
	public virtual void generateBuriedObjects(ComputerNode[,] _nodeMap) {
	}
	
	public virtual void generateObjects(ComputerNode[,] _nodeMap) {
		// Random names are drawn only if either name is still null, and the second name is drawn
		// only when a second enemy is used.
		if(_enemyName == null || _secondEnemyName == null) {
			_enemyName = GlobalFuncs.getRandom<string>(enemyNames);
			if(_usesSecondEnemy) {
				_secondEnemyName = GlobalFuncs.getRandom<string>(enemyNames);
			}
		}
		playerGridPos = Vector2.zero;
		Vector2 enemyGridPos = Vector2.zero;
		Vector2 secondEnemyGridPos = Vector2.zero;
		
		//Assign randomly one quarter as start, that & opposite quarter have enemies.
		GridPiece.Dir r = GlobalFuncs.getRandom<GridPiece.Dir>(GridPiece.Dir.UP, GridPiece.Dir.RIGHT, GridPiece.Dir.DOWN, GridPiece.Dir.LEFT);
		// The player starts on the grid edge named by r, and both enemies are drawn from the half
		// of the grid opposite that edge. For example, with a height of 6 and r = UP, the player
		// is on row 5 and the enemies are on rows 0 to 2, because Random.Range excludes its int
		// maximum. The two enemy cells may be the same.
		switch(r) {
		case GridPiece.Dir.UP:
			playerGridPos = new Vector2(Random.Range(0, _gridWidth), _gridHeight - 1);
			enemyGridPos = new Vector2(Random.Range(0, _gridWidth), Random.Range(0, _gridHeight/2));
			secondEnemyGridPos = new Vector2(Random.Range(0, _gridWidth), Random.Range(0, _gridHeight/2));
			break;
		case GridPiece.Dir.RIGHT:
			playerGridPos = new Vector2(_gridWidth - 1, Random.Range(0, _gridHeight));
			enemyGridPos = new Vector2(Random.Range(0, _gridWidth/2), Random.Range(0, _gridHeight));
			secondEnemyGridPos = new Vector2(Random.Range(0, _gridWidth/2), Random.Range(0, _gridHeight));
			break;
		case GridPiece.Dir.DOWN:
			playerGridPos = new Vector2(Random.Range(0, _gridWidth), 0);
			enemyGridPos = new Vector2(Random.Range(0, _gridWidth), Random.Range(_gridHeight/2, _gridHeight));
			secondEnemyGridPos = new Vector2(Random.Range(0, _gridWidth), Random.Range(_gridHeight/2, _gridHeight));
			break;
		case GridPiece.Dir.LEFT:
			playerGridPos = new Vector2(0, Random.Range(0, _gridHeight));
			enemyGridPos = new Vector2(Random.Range(_gridWidth/2, _gridWidth), Random.Range(0, _gridHeight));
			secondEnemyGridPos = new Vector2(Random.Range(_gridWidth/2, _gridWidth), Random.Range(0, _gridHeight));
			break;
		}
		
		//spawn the player
		Vector2 playerPos = GridManager.instance.toActualCoord(playerGridPos);
		
		GameObject player = Instantiate(playerPrefab) as GameObject;
		player.transform.parent = GridManager.instance.transform;
		player.transform.localScale = Vector3.one;
		GridPiece playerGP = player.GetComponent<GridPiece>();
		playerGP.x = playerPos.x;
		playerGP.y = playerPos.y;
        
        
		//spawn the enemies
		Vector2 enemyPos = GridManager.instance.toActualCoord(enemyGridPos);
		
		// Within this class, _firstEnemyPrefab is assigned only in prepareLevelFromSettings. The
		// first enemy is always spawned, and the second only when _usesSecondEnemy is set.
		GameObject enemy = Instantiate(_firstEnemyPrefab) as GameObject;
		enemy.transform.parent = GridManager.instance.transform;
		enemy.transform.localScale = Vector3.one;
		GridPiece enemyGP = enemy.GetComponent<GridPiece>();
		enemyGP.x = enemyPos.x;
		enemyGP.y = enemyPos.y;
		
		_enemy = enemy.GetComponent<Enemy>();
		
		if(_usesSecondEnemy) {
			
			Vector2 secondEnemyPos = GridManager.instance.toActualCoord(secondEnemyGridPos);
			
			enemy = Instantiate(_secondEnemyPrefab) as GameObject;
			enemy.transform.parent = GridManager.instance.transform;
			enemy.transform.localScale = Vector3.one;
			enemyGP = enemy.GetComponent<GridPiece>();
			enemyGP.x = secondEnemyPos.x;
			enemyGP.y = secondEnemyPos.y;
			
			_secondEnemy = enemyGP as Enemy;
		}
	    
        //Treasure & Clues parts
        List<Vector2> treasurePlaces = new List<Vector2>();
		// Every cell is listed and shuffled, and the first _numTreasure entries are used.
		// Treasures therefore land on distinct cells, may share the player's or an enemy's cell,
		// and a _numTreasure above gridWidth*gridHeight would index past the list.
		for(int I = 0; I<_gridWidth; ++I) {
			for(int J = 0; J< _gridHeight; ++J) {
				treasurePlaces.Add(new Vector2(I, J));
			}
		}
		GlobalFuncs.partialShuffle(treasurePlaces, treasurePlaces.Count*4);
		for(int I = 0; I<_numTreasure; ++I) {
			Vector2 gridPos = GridManager.instance.toActualCoord(treasurePlaces[I]);
			GameObject goTreasure = Instantiate(treasurePrefab) as GameObject;
			goTreasure.transform.parent = GridManager.instance.transform;
			goTreasure.transform.localScale = Vector3.one;
			GridPiece gpTreasure = goTreasure.GetComponent<GridPiece>();
			gpTreasure.x = gridPos.x;
			gpTreasure.y = gridPos.y;
		}
		
		//place down all the clues
        for (int I = 0; I < _numClues; ++I)
        {
            //check for all empty nodes
            List<ComputerNode> emptyNodesForClue = new List<ComputerNode>();
            // The candidate list is rebuilt for each clue and leaves out the player's cell and any
            // node that already holds a clue or money, so every clue lands on a different node.
            for (int J = 0; J < _gridWidth; J++)
            {
                for (int K = 0; K < _gridHeight; K++)
                {
                    Vector2 nodeGridPos = new Vector2((float)J, (float)K);

                    if(nodeGridPos == playerGridPos)
                        continue;
                    
					if(_nodeMap[J, K].hasClue || _nodeMap[J, K].hasMoney) {
                        continue;
					}
                    emptyNodesForClue.Add(_nodeMap[J, K]);
                }
            }
			// When no candidate remains, the clue is dropped without notice; on a 3 by 3 grid at
			// most 8 clues can be placed, because the player's cell is excluded.
			if(emptyNodesForClue.Count>0) {
                //choose a random node
                ComputerNode randomEmptyNode = GlobalFuncs.getRandom<ComputerNode>(emptyNodesForClue);
                randomEmptyNode.hasClue = true;
			}
            
        }
		//place down all the money bags
        for (int I = 0; I < _numMoney; ++I)
        {
            //check for all empty nodes
            List<ComputerNode> emptyNodesForMoney = new List<ComputerNode>();
            // Money is placed after all clues using the same filter, so it only gets the nodes the
            // clues left free; with 8 clues on a 3 by 3 grid, no money is placed.
            for (int J = 0; J < _gridWidth; J++)
            {
                for (int K = 0; K < _gridHeight; K++)
                {
                    Vector2 nodeGridPos = new Vector2((float)J, (float)K);

                    if(nodeGridPos == playerGridPos)
                        continue;
                    
					if(_nodeMap[J, K].hasClue || _nodeMap[J, K].hasMoney) {
                        continue;
					}
                    emptyNodesForMoney.Add(_nodeMap[J, K]);
                }
            }
			if(emptyNodesForMoney.Count > 0) {
                //choose a random node
                ComputerNode randomEmptyNode = GlobalFuncs.getRandom<ComputerNode>(emptyNodesForMoney);
                randomEmptyNode.hasMoney = true;
			}
        }

	}
	
	protected List<NodeEdge> allInactiveEdges(ComputerNode[,] nodes) {
		List<NodeEdge> edgeList = new List<NodeEdge>();
		// Only neighbours inside the grid are kept, so border nodes yield fewer candidates than
		// the eight directions.
		for(int I = 0; I<_gridWidth; ++I) {
			for(int J = 0; J<_gridHeight; ++J) {
				Vector2 nodePos = new Vector2((float)I, (float)J);
				ComputerNode cn = nodes[I, J];
				GridPiece.Dir[] dirs = {GridPiece.Dir.UP, GridPiece.Dir.UPRIGHT, GridPiece.Dir.RIGHT, GridPiece.Dir.DOWNRIGHT, GridPiece.Dir.DOWN, GridPiece.Dir.DOWNLEFT, GridPiece.Dir.LEFT, GridPiece.Dir.UPLEFT};
				foreach(GridPiece.Dir dir in dirs) {
					Vector2 dirPoint = GridPiece.pointFromDir(nodePos, dir);
					if(!cn.exitDir(dir) && GridManager.instance.inGrid(dirPoint)) {
						ComputerNode nextPoint = nodes[(int)dirPoint.x, (int)dirPoint.y];
						edgeList.Add(new NodeEdge(cn, nextPoint, dir));
					}
				}
			}
		}
		return edgeList;
	}
	
	/// <summary>
	/// A recursive depth-first walk in random neighbour order. A neighbour is linked only if it is
	/// undiscovered, which keeps the result a tree, and the recursion visits each node once.
	/// </summary>
	protected void RandomDFS(HashSet<ComputerNode> discovered, ComputerNode[,] nodes, Vector2 nodePos) {
		ComputerNode n = nodes[(int)nodePos.x, (int)nodePos.y];
		discovered.Add(n);
		foreach(GridPiece.Dir dir in GridPiece.randomDirs()) {
			Vector2 newPt = GridPiece.pointFromDir(nodePos, dir);
			if(GridManager.instance.inGrid(newPt)) {
				ComputerNode next = nodes[(int)newPt.x, (int)newPt.y];
				if(!discovered.Contains(next)) {
					switch(dir) {
						case GridPiece.Dir.UP:
							n.upExit = true;
							next.downExit = true;
							break;
						case GridPiece.Dir.UPRIGHT:
							n.upRightExit = true;
							next.downLeftExit = true;
							break;
						case GridPiece.Dir.RIGHT:
							n.rightExit = true;
							next.leftExit = true;
							break;
						case GridPiece.Dir.DOWNRIGHT:
							n.downRightExit = true;
							next.upLeftExit = true;
							break;
						case GridPiece.Dir.DOWN:
							n.downExit = true;
							next.upExit = true;
							break;
						case GridPiece.Dir.DOWNLEFT:
							n.downLeftExit = true;
							next.upRightExit = true;
							break;
						case GridPiece.Dir.LEFT:
							n.leftExit = true;
							next.rightExit = true;
							break;
						case GridPiece.Dir.UPLEFT:
							n.upLeftExit = true;
							next.downRightExit = true;
							break;
					}
					RandomDFS(discovered, nodes, newPt);
				}
			}
		}
	}
	
	public virtual void addEnemy () {
	}
	
	public virtual void addPlayer() {
	}

    public virtual void initStatusBar() {
    }
    
	public virtual void activateClue() {
	}

	public virtual void Start() {
		StartCoroutine(waitToInitStatusBar());
	}
	
	protected IEnumerator waitToInitStatusBar() {
		// Yielding once delays initStatusBar by one frame, until after this frame's Start and
		// Update calls.
		yield return 0;
		initStatusBar();
	}
	
}
