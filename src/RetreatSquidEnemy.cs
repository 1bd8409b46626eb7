/*
 * Moves the squid to a non-wall neighbor that is farther from the player than its current cell, or
 * keeps it in place if none is.
 */
using UnityEngine;

public class RetreatSquidEnemy : DungeonSquidEnemy 
{
    protected override void walk()
	{
		Vector2 newPoint = _gridPos;
        
		int myDist = GridManager.instance.distToPiece(_gridPos, GridManager.instance.player);
		ComputerNode currentNode = GridManager.instance.currentNode(_gridPos);
		foreach (Vector2 neighbor in currentNode.allNeighbors())
		{
			if (containsWall(neighbor))
				continue;

            int dist = GridManager.instance.distToPiece(neighbor, GridManager.instance.player);

            // Later qualifying neighbors overwrite earlier ones, so the last farther neighbor in
            // allNeighbors order is chosen, not the farthest.
            if (dist > myDist)
            {
                newPoint = neighbor;
            }
		}

        _nextPoint = newPoint;

        if (_nextPoint != _gridPos)
            walkTo(_nextPoint);
        
        _endTurnNextSync = true;
	}
}
