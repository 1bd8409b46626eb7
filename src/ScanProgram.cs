/*
 * Scan program. When pressed, it charges its cost, locks the player and collects the live, not yet
 * activated neighbour nodes. performSync then reveals their distance text one node at a time,
 * scanTime seconds apart, while Update counts the delay down. An enemy that retreats when scanned
 * gets one turn and ends the player's turn early. The revealed texts are hidden again at the start
 * of the next player turn.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScanProgram : Program
{
	protected Player _player;
	protected int _currentScanIndex;
	protected bool _scannedThisTurn;
	protected bool _scanning;
	protected float _scanCounter;

	protected List<ComputerNode> _scannedNodes = new List<ComputerNode>();

	public float scanTime = 0.5f;

	public ScanProgram()
		: base()
	{

	}

	public override void beginPlayerTurn()
	{
		// Only nodes from a scan made last turn need their distance text hidden.
		if (_scannedThisTurn)
		{
			foreach (ComputerNode node in _scannedNodes)
			{
				node.deactivateDistText();
			}
			_scannedNodes.Clear();
		}
		_scannedThisTurn = false;
	}

	public override void programPressed()
	{
		_player = GridManager.instance.player;
		// Any failed check returns before the sound plays or money is taken.
		if (GridManager.instance.money < cost || _player.inputLocked || GridManager.instance.currentState != GridManager.GameState.RUN_STATE || !_player.isOurTurn || !_player.isTurnReady())
			return;

		GridManager.instance.playClickSound();

		Program.selectedProgram = null;

		ComputerNode playerNode = GridManager.instance.currentNode(_player.gridPos);
		bool anyNeighborsInactive = false;
		// The scan is refused, free of charge, when no live neighbour is left unactivated.
		foreach (Vector2 neighborPos in playerNode.allNeighbors())
		{
			ComputerNode node = GridManager.instance.currentNode(neighborPos);
			if (node.alive && !node.nodeActivated())
			{
				anyNeighborsInactive = true;
				break;
			}
		}

		if (!anyNeighborsInactive)
			return;

		_scannedThisTurn = true;

		// _scanCounter is not reset here, so the first node is revealed on the next sync as long
		// as the counter is at or below zero.
		_currentScanIndex = 0;

		_player.changeMoney(-cost);
		_player.locked = true;

		_scannedNodes.Clear();
		// Only live, not yet activated neighbours are scanned; the earlier check ensures this list
		// is not empty.
		foreach (Vector2 neighborPos in playerNode.allNeighbors())
		{
			ComputerNode node = GridManager.instance.currentNode(neighborPos);
			if (node != null && node.alive && !node.nodeActivated())
			{
				_scannedNodes.Add(node);
			}
		}

		_scanning = true;
	}

	public override void Update()
	{
		if (_scanning && _scanCounter > 0f)
		{
			_scanCounter -= Time.deltaTime;
		}
	}

	public override void performSync()
	{
		if (_scanning && _scanCounter <= 0f)
		{
			audio.Play();

			// For example, three scanned nodes with scanTime 0.5 are revealed at about 0, 0.5 and
			// 1.0 seconds, and then the player is unlocked.
			ComputerNode node = _scannedNodes[_currentScanIndex++];
			node.updateDistText();

			foreach (GridPiece inhabitant in GridManager.instance.currentGridInhabitants(node.gridPos))
			{
				if (inhabitant.hasType(GridPiece.ENEMY_TYPE) && !inhabitant.hasType(GridPiece.DEAD_TYPE))
				{
					Enemy enemy = inhabitant as Enemy;
					enemy.onScan();
					// A retreating enemy stops the rest of the scan: it becomes fully visible,
					// takes a single turn, and the player's turn ends.
					if (enemy.scanRetreat())
					{
						enemy.alpha = 1f;
						GridManager.instance.singleTurnEnemy(enemy);
						_scanning = false;
						_player.locked = false;
						_player.endTurn();
						return;
					}
				}
			}

			if (_currentScanIndex >= _scannedNodes.Count)
			{
				_scanning = false;
				_player.locked = false;
			}
			else
			{
				_scanCounter = scanTime;
			}
		}
	}
}
