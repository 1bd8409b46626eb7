/*
 * Enemy that patrols on the up-right/down-left diagonal, starting up-right. walk steps one node in
 * the current direction when the next point is in the grid, is a neighbour of a live current node,
 * and holds no wall. Otherwise it reverses and tries once the other way, staying put if that also
 * fails. comparePoints ranks nodes with an exit on that diagonal first.
 */
using UnityEngine;

public class DungeonUpRightEnemy : DungeonEnemy {
	
	protected GridPiece.Dir _currentDir;
	
	public override void Start () {
		base.Start();
		_currentDir = GridPiece.Dir.UPRIGHT;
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
		if (_currentDir == GridPiece.Dir.UPRIGHT) {
			_currentDir = GridPiece.Dir.DOWNLEFT;
		} else {
			_currentDir = GridPiece.Dir.UPRIGHT;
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
		bool point1Operable = node1.upRightExit || node1.downLeftExit;
		bool point2Operable = node2.upRightExit || node2.downLeftExit;
		// -1 puts point1 first; when both or neither node has a diagonal exit, the base order
		// decides.
		if (point1Operable && !point2Operable) {
			return -1;
		} else if (!point1Operable && point2Operable) {
			return 1;
		}
		
		return base.comparePoints (point1, point2);
	}
}
