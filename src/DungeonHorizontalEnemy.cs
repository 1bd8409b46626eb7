/*
 * Enemy that patrols left and right, starting rightward. walk steps one node in the current
 * direction when the next point is in the grid, is a neighbour of a live current node, and holds
 * no wall. Otherwise it reverses and tries once the other way, staying put if that also fails.
 * comparePoints ranks nodes with a left or right exit ahead of those without.
 */
using UnityEngine;

public class DungeonHorizontalEnemy : DungeonEnemy {
	
	protected GridPiece.Dir _currentDir;
	
	public override void Start () {
		base.Start();
		_currentDir = GridPiece.Dir.RIGHT;
	}
	
	protected override void walk () {
		
		ComputerNode node = GridManager.instance.currentNode(_gridPos);
		Vector2 nextPoint = GridPiece.pointFromDir(_gridPos, _currentDir);
		if (GridManager.instance.inGrid(nextPoint) && node != null && node.alive && node.isNeighboringPos(nextPoint) && !containsWall(nextPoint) ) {
			walkTo (nextPoint);
			_endTurnNextSync = true;
			return;
		}
		// The reversal persists, so later turns keep going the new way until blocked again.
		if (_currentDir == GridPiece.Dir.RIGHT) {
			_currentDir = GridPiece.Dir.LEFT;
		} else {
			_currentDir = GridPiece.Dir.RIGHT;
		}
		nextPoint = GridPiece.pointFromDir(_gridPos, _currentDir);
		if (GridManager.instance.inGrid(nextPoint) && node != null && node.alive && node.isNeighboringPos(nextPoint) && !containsWall(nextPoint) ) {
			walkTo(nextPoint);
		}
		// The turn ends at the next sync whether or not a step was taken.
		_endTurnNextSync = true;
	}
	
	public override int comparePoints (Vector2 point1, Vector2 point2) {
		ComputerNode node1 = GridManager.instance.currentNode(point1);
		ComputerNode node2 = GridManager.instance.currentNode(point2);
		bool point1Operable = node1.rightExit || node1.leftExit;
		bool point2Operable = node2.rightExit || node2.leftExit;
		// -1 puts point1 first; when both or neither node has a sideways exit, the base order
		// decides.
		if (point1Operable && !point2Operable) {
			return -1;
		} else if (!point1Operable && point2Operable) {
			return 1;
		}
		return base.comparePoints (point1, point2);
	}
}
