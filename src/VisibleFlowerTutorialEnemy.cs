/*
 * A flower tutorial enemy that always appears and refuses to spawn on Frag, BigCompass or None
 * tiles.
 */
using UnityEngine;

public class VisibleFlowerTutorialEnemy : FlowerTutorialEnemy {
    public override bool shouldAppear() {
        return true;
    }
    
    public override bool canSpawnOnPoint(Vector2 point) {
        foreach (MatchPiece p in MatchManager.instance.currentGridInhabitants(point)) {
            if (p.hasType(MatchPiece.TILE_TYPE)) {
                if ((p as MatchTile).matchType == MatchTile.MatchType.Frag
                    || (p as MatchTile).matchType == MatchTile.MatchType.BigCompass
                    || (p as MatchTile).matchType == MatchTile.MatchType.None) {
                    return false;
                }
            }
        }
        // Any other cell is accepted only if canEnterPoint allows it.
        return canEnterPoint(point);
    }
}
