/*
 * A tile that turns into a copy of its partner when swapped with a non-copy tile, then dies.
 */
using UnityEngine;

public class CopyTile : MatchTile {
    public AudioClip copySound;
    
    public override void onSwap(MatchTile partnerTile) {
        // A null partner or another copy tile does nothing, so two copy tiles swapped together
        // stay as they are.
        if (partnerTile == null || partnerTile.matchType == MatchType.Copy) return;
        GlobalAudio.instance.audio.PlayOneShot(copySound);
        GameObject newObj = Instantiate(partnerTile.gameObject) as GameObject;
        newObj.transform.parent = MatchManager.instance.transform;
        newObj.transform.localScale = Vector3.one;
        MatchPiece newTile = newObj.GetComponent<MatchPiece>();
        // The clone takes this tile's position and destination, and its sprite starts where this
        // tile's sprite currently is.
        newTile.x = x;
        newTile.y = y;
        newTile.gridPos = nextPoint;
        newTile.nextPoint = nextPoint;
        newTile.init();
        
        newTile.spriteRender.transform.position = _spriteRender.transform.position;
        (newTile as MatchTile).briefGlitch();
        MatchManager.instance.addToCurrentGrid(newTile);
        Camera.main.GetComponent<ScreenShake>().smallShake();
        MatchManager.instance.movingTiles = true;
        
        die();
    }
}
