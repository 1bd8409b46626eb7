/*
 * A bystander held to grid cell (3,3): it may only spawn on or enter that cell. On retreat it
 * becomes fully opaque and hides any visible clue on a computer node beneath it before the base
 * retreat runs.
 */
using UnityEngine;

public class SpecificPointBystanderEnemy : BystanderEnemy {

	public override bool canSpawnOnPoint(Vector2 point) {
        return (point.x == 3 && point.y == 3);
    }
    public override bool canEnterPoint(Vector2 point) {
        return (point.x == 3 && point.y == 3);
    }
    public override void startRetreat(bool doShake) {
        alpha = 1;

        MatchTile onPoint = MatchManager.instance.getTile(_gridPos);
        if(onPoint.hasType(MatchTile.NODE_TYPE)) {
            if(((MatchComputerNode)onPoint).clueIsVisible()) {
                ((MatchComputerNode)onPoint).deactivateClue();
            }
        }
        
        base.startRetreat(doShake);
    }
}
