/*
 * Enemy that patrols on the up-left/down-right diagonal, starting up-left. walk steps one node in
 * the current direction when the next point is in the grid, is a neighbour of a live current node,
 * and holds no wall. Otherwise it reverses and tries once the other way, staying put if that also
 * fails. comparePoints ranks nodes with an exit on that diagonal first.
 */
using UnityEngine;

public class DungeonUpLeftEnemy : DungeonEnemy {
	
	protected GridPiece.Dir _currentDir;
	
	public override void Start () {
		base.Start();
		_currentDir = GridPiece.Dir.UPLEFT;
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
		if (_currentDir == GridPiece.Dir.UPLEFT) {
			_currentDir = GridPiece.Dir.DOWNRIGHT;
		} else {
			_currentDir = GridPiece.Dir.UPLEFT;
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
		bool point1Operable = node1.upLeftExit || node1.downRightExit;
		bool point2Operable = node2.upLeftExit || node2.downRightExit;
		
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
