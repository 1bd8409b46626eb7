/*
 * A match enemy whose step does nothing but end its turn.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZenigataMatchEnemy : MatchEnemy {
    protected List<Vector2> _availablePoints = new List<Vector2>(4);
    
    protected override void takeStep() {
        endTurn();
    }
}
