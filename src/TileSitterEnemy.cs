/*
 * A match enemy that, on its full turn, either sets off a frag tile beneath it or spawns
 * tileExplosionPrefab on its own cell while a one-shot flag absorbs the next die call. Unlike
 * TileChaseEnemy, it queues only a retreat for when the grid settles, not an attack.
 */
using UnityEngine;

public class TileSitterEnemy : MatchEnemy {
    public GameObject tileExplosionPrefab;
    
    protected bool _invulnerableForOneTurn;
    public bool invulnerableForOneTurn {
        get { return _invulnerableForOneTurn; }
        set { _invulnerableForOneTurn = value; }
    }
    
    public override void die() {
        if (_invulnerableForOneTurn) {
            _invulnerableForOneTurn = false;
            return;
        }
        base.die();
    }
    
    /// <summary>
    /// Refuses cells holding a node with a visible clue or any frag piece.
    /// </summary>
    public override bool canSpawnOnPoint(Vector2 point) {
        foreach (MatchPiece p in MatchManager.instance.currentGridInhabitants(point)) {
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
        _gridSettled = false;
    }
}
