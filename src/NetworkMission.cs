using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Networked mission on a fixed 5x5 grid with one treasure and one enemy that is steered over the
/// network.
/// </summary>
public class NetworkMission : Mission
{
	public GameObject networkEnemyPrefab;
	protected int _numEnemies;
	public int startMoney = 500;
	
	public override void prepareLevel ()
	{
		//set level size: these are just starting out as difficult choices. To be reset
		GridManager.instance.gridWidth = 5;
		GridManager.instance.gridHeight = 5; //to be reset later
		GridManager.instance.money = startMoney;
		_numEnemies = 1;
		_numTreasure = 1;
	}

	public override void generateObjects (ComputerNode[,] _nodeMap)
	{
		//for right now, the player is on the bottom row
		Vector2 playerCoord = Vector2.zero;
		// The direction is fixed to DOWN, so the player always starts on row 0 in a random column.
		GridPiece.Dir dir = GridPiece.Dir.DOWN;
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
		//player needs to own that node
		NetworkNode playerNode = _nodeMap[(int)playerCoord.x,(int)playerCoord.y] as NetworkNode;
		playerNode.owner = NetworkNode.Ownership.Player;
		
		//move onto treasures in random places though
		//checkerboard approach: 
		//------> x
		//|
		//|
		//v
		//y
		//choose cells in bottom corner only and away from the opponent.
		//make a list of available coords
		GameObject treasureObj = GameObject.Instantiate(treasurePrefab) as GameObject;
		treasureObj.transform.parent = GridManager.instance.transform;
		treasureObj.transform.localScale = Vector3.one; //normalize scaling
		GridPiece treasureGP = treasureObj.GetComponent<GridPiece>();
		treasureGP.x = playerActualCoord.x;
		treasureGP.y = playerActualCoord.y;
		
		List<Vector2> objectCoords = new List<Vector2>();
		for (int i=0; i<_gridWidth; i++)
		{
			for (int j=0; j<_gridHeight; j++)
			{
				// Only the lower half of the rows, excluding the player's row and column, is used.
				// On 5x5 with the player in row 0 that leaves row 1 with 4 cells, which must hold
				// _numTreasure + _numEnemies entries.
				if (j < _gridHeight/2 && i != playerCoord.x && j != playerCoord.y)
				{
					objectCoords.Add(new Vector2(i,j));
				}
			}
		}
		//shuffle out few times
		GlobalFuncs.partialShuffle<Vector2>(objectCoords,4*objectCoords.Count);
		
		//make a treasure
		for (int i=0; i<_numTreasure; i++)
		{
			Vector2 objectActualCoord = GridManager.instance.toActualCoord(objectCoords[i]);
			treasureObj = GameObject.Instantiate(treasurePrefab) as GameObject;
			treasureObj.transform.parent = GridManager.instance.transform;
			treasureObj.transform.localScale = Vector3.one; //normalize scaling
			treasureGP = treasureObj.GetComponent<GridPiece>();
			treasureGP.x = objectActualCoord.x;
			treasureGP.y = objectActualCoord.y;
		}

		//enemy
		for (int i=_numTreasure; i<(_numTreasure+_numEnemies);i++)
		{
			Vector2 objectActualCoord = GridManager.instance.toActualCoord(objectCoords[i]);
			//using a slightly different prefab here so we can steer it by network
			GameObject enemyObj = GameObject.Instantiate(networkEnemyPrefab) as GameObject;
			enemyObj.transform.parent = GridManager.instance.transform;
			enemyObj.transform.localScale = Vector3.one; //normalize scaling
			GridPiece enemyGP = enemyObj.GetComponent<GridPiece>();
			enemyGP.x = objectActualCoord.x;
			enemyGP.y = objectActualCoord.y;
		}
	}
}
