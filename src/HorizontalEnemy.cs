/*
 * Enemy that starts facing left or right at random and patrols horizontally. It turns around when
 * the next cell is off the grid, holds a wall, or does not neighbour a live current node.
 */
using UnityEngine;

public class HorizontalEnemy : ClockwiseEnemy {
	public override void Start() {
		base.Start();
		_currentDir = GlobalFuncs.getRandom<GridPiece.Dir>(new GridPiece.Dir[]{GridPiece.Dir.RIGHT, GridPiece.Dir.LEFT});
	}
	
	protected override void walk() {
		ComputerNode currentNode = GridManager.instance.currentNode(_gridPos);
		
		Vector2 nextPoint = GridPiece.pointFromDir(_gridPos, _currentDir);
		
		if(GridManager.instance.inGrid(nextPoint) && currentNode != null && currentNode.alive && currentNode.isNeighboringPos(nextPoint) && !containsWall(nextPoint)) {
			walkTo (nextPoint);
		}
		else {
			// If the reversed direction is blocked too, the enemy stays put this turn.
			if(_currentDir == Dir.RIGHT) {
				_currentDir = Dir.LEFT;
			}
			else {
				_currentDir = Dir.RIGHT;
			}
			
			nextPoint = GridPiece.pointFromDir(_gridPos, _currentDir);
			if(GridManager.instance.inGrid(nextPoint) && currentNode != null && currentNode.alive && currentNode.isNeighboringPos(nextPoint) && !containsWall(nextPoint)) {
				walkTo (nextPoint);
			}
		}
		// Set whether or not a step was taken, so the turn always ends at the next sync.
		_endTurnNextSync = true;
	}
}
