/*
 * A squid that moves only left or right, starting in a random one of the two directions. Each turn
 * it steps while the next cell is in the grid, linked to its live node and free of walls.
 */
using UnityEngine;

public class HorizontalSquidEnemy : DungeonSquidEnemy {
	protected GridPiece.Dir _currentDir;

	public override void Start () {
		base.Start();
		_currentDir = Random.value <= 0.5f ? GridPiece.Dir.RIGHT : GridPiece.Dir.LEFT;
	}

	protected override void walk () {
		ComputerNode standingNode = GridManager.instance.currentNode(_gridPos);
		Vector2 nextPosition = GridPiece.pointFromDir(_gridPos, _currentDir);
		if (GridManager.instance.inGrid(nextPosition) && standingNode != null && standingNode.alive && standingNode.isNeighboringPos(nextPosition) && !containsWall(nextPosition)) {
			walkTo (nextPosition);
			_endTurnNextSync = true;
			return;
		}

		// When blocked it reverses and tries one step the other way; if both sides are blocked it
		// stays put but still ends its turn.
		if (_currentDir == GridPiece.Dir.RIGHT) {
			_currentDir = GridPiece.Dir.LEFT;
		} else {
			_currentDir = GridPiece.Dir.RIGHT;
		}

		nextPosition = GridPiece.pointFromDir(_gridPos, _currentDir);
		if (GridManager.instance.inGrid(nextPosition) && standingNode != null && standingNode.alive && standingNode.isNeighboringPos(nextPosition) && !containsWall(nextPosition)) {
			walkTo (nextPosition);
		}

		_endTurnNextSync = true;
	}
}
