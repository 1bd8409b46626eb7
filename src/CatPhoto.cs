/*
 * A match tile whose death by either route drops the player's health to zero, but only if the tile
 * was still alive.
 */
using UnityEngine;

public class CatPhoto : MatchTile {
    public override void die() {
        if (_alive) {
            MatchManager.instance.health = 0;
        }
        base.die();
    }
    
    public override void dieByMatch() {
        if (_alive) {
            MatchManager.instance.health = 0;
        }
        base.dieByMatch();
        _spriteTarget = Vector3.zero;
    }
}
