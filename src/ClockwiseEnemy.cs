/*
 * Moves an enemy one node per turn along its current heading. When the heading is off the grid,
 * unlinked, leads to a dead node or holds a wall, the heading turns clockwise until one works.
 */
using UnityEngine;

public class ClockwiseEnemy : Enemy {

	protected GridPiece.Dir _currentDir;

	public override void Start () {
		base.Start();
		_currentDir = GridPiece.Dir.UP;
	}

	

	protected override void walk() {
		ComputerNode currentNode = GridManager.instance.currentNode(_gridPos);
		// Tries at most allDirs.Length headings. The heading that worked is kept for the next
		// turn, so the enemy goes straight until something blocks it.
		for(int i=0;i<GridPiece.allDirs.Length;i++) {
			Vector2 currentPoint = GridPiece.pointFromDir(_gridPos,_currentDir);

			if(GridManager.instance.inGrid(currentPoint) && currentNode != null && currentNode.alive
				&& currentNode.isNeighboringPos(currentPoint)
				&& !containsWall(currentPoint)
				) {
				walkTo(currentPoint);
				break;
			}
			else {
				_currentDir = GridPiece.nextClockwiseDir(_currentDir);
			}
		}

		// Makes the next performOurTurn end the turn instead of walking again.
		_endTurnNextSync = true;
	}

	public override string behaviourDescription () {
		return "P.S. A psychological profile of ENEMY tells us that when not scanned or engaged they prefer to"+
			" move in one direction, turning clockwise when they can no longer move.";
	}
}
