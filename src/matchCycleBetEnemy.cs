/*
 * Saves the action count into lastBattleCycles on the first death only, before the base death
 * runs.
 */
using UnityEngine;

public class MatchCycleBetEnemy : MatchEnemy {
    public override void die() {
        if(_alive) {
            DungeonGridManager.dungInstance.lastBattleCycles = MatchManager.instance.actions;
        }

        base.die();
    }
}
