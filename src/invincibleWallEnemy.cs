/*
 * Enemy fixed at (3,3), since it may spawn and enter nowhere else; on retreat it hides any visible
 * clue on the node beneath it.
 */
using UnityEngine;

public class InvincibleWallEnemy : MatchEnemy {
    public override bool canSpawnOnPoint(Vector2 point) {
        return(point.x == 3 && point.y == 3);
    }

    public override bool canEnterPoint(Vector2 point)
    {
        return(point.x == 3 && point.y == 3);
    }

    public override void startRetreat(bool doShake)
    {
        alpha = 1;
        MatchTile tile = MatchManager.instance.getTile(_gridPos);

        //deactivate clue
        if(tile.hasType(MatchPiece.NODE_TYPE) && (tile as MatchComputerNode).clueIsVisible()) {
            (tile as MatchComputerNode).deactivateClue();
        }

        base.startRetreat(doShake);
    }
}
