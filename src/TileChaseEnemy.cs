/*
 * A match enemy that walks toward the nearest tile of tileTypeToChase. takeStep picks that tile by
 * shortest path length. On its full turn it either sets off a frag tile beneath it, or spawns
 * tileExplosionPrefab on its own cell while a one-shot flag absorbs a die call.
 */
using UnityEngine;

public class TileChaseEnemy : MatchEnemy {
    public MatchTile.MatchType tileTypeToChase;
    public GameObject tileExplosionPrefab;
    
    protected bool _invulnerableForOneTurn;
    public bool invulnerableForOneTurn {
        get { return _invulnerableForOneTurn; }
        set { _invulnerableForOneTurn = value; }
    }
    
    public override void die() {
        // The flag absorbs exactly one die call and then clears, so a second call kills normally.
        if (_invulnerableForOneTurn) {
            _invulnerableForOneTurn = false;
            return;
        }
        base.die();
    }
    
    public override bool canSpawnOnPoint(Vector2 point) {
        foreach (MatchPiece p in MatchManager.instance.currentGridInhabitants(point)) {
            // Spawning is refused on a cell that holds a node with a visible clue or any frag
            // piece.
            if (p.hasType(MatchPiece.NODE_TYPE) && (p as MatchComputerNode).clueIsVisible()) {
                return false;
            }
            if (p.hasType(MatchPiece.FRAG_TYPE)) {
                return false;
            }
        }
        return true;
    }
    
    protected override void performFullTurn() {
        MatchTile tile = MatchManager.instance.getTile(_gridPos);
        // Standing on a frag tile sets off that tile's own explosion instead of the enemy's.
        if (tile != null && tile.hasType(MatchPiece.FRAG_TYPE)) {
            (tile as MatchFragTile).doExplosion();
            return;
        }
        
        // The flag is set before the explosion piece is created, so the next die call is absorbed.
        _invulnerableForOneTurn = true;
        GlobalAudio.instance.audio.PlayOneShot(explodeSound);
        
        GameObject newObj = Instantiate(tileExplosionPrefab) as GameObject;
        newObj.transform.parent = MatchManager.instance.transform;
        newObj.transform.localScale = Vector3.one;
        MatchPiece newTile = newObj.GetComponent<MatchPiece>();
        
        newTile.x = x;
        newTile.y = y;
        newTile.init();
        
        _startRetreatOnSettle = true;
        _attackOnSettle = true;
        _gridSettled = false;
    }
    
    protected override void takeStep() {
        MatchTile tile = MatchManager.instance.getTile(_gridPos);
        if (tile != null && tile.matchType == tileTypeToChase) {
            endTurn();
            return;
        }
        MatchTile closestTile = null;
        float minPathDist = -1f;
        Vector2[] shortestPath = null;
        
        // Every target tile is tried, and unreachable ones return a null path and are skipped. On
        // equal lengths, the first tile found in x-then-y scan order wins.
        for (int x = 0; x < MatchManager.instance.gridWidth; ++x) {
            for (int y = 0; y < MatchManager.instance.gridHeight; ++y) {
                MatchTile t = MatchManager.instance.getTile(new Vector2(x, y));
                if (t != null && t.matchType == tileTypeToChase) {
                    Vector2[] path = MatchManager.instance.pathToPoint(_gridPos, t.gridPos, canEnterPoint);
                    if (path == null) continue;
                    float dist = path.Length;
                    if (closestTile == null || dist < minPathDist) {
                        closestTile = t;
                        minPathDist = dist;
                        shortestPath = path;
                    }
                }
            }
        }
        
        if (closestTile == null) {
            endTurn();
            return;
        }

        // Index 1 is taken as the next cell. The sound and shake fire only if that cell differs
        // from the current position.
        if (shortestPath.Length > 1) {
            _nextPoint = shortestPath[1];
            if (_gridPos != _nextPoint) {
                audio.PlayOneShot(walkSound);
                _statusBarSprite.shake();
            }
        }
    }
}
