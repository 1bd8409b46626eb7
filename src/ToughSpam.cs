/*
 * A match enemy that spawns a spam tile on its own cell, with a zap effect and a sound, each time
 * it is hurt.
 */
using UnityEngine;

public class ToughSpam : MatchEnemy {
    public GameObject zapPrefab;
    public GameObject spamTilePrefab;
    public AudioClip spawnSpamSound;
    
    protected override void onHurt() {
        base.audio.PlayOneShot(spawnSpamSound);
        
        GameObject newObj = Instantiate(spamTilePrefab) as GameObject;
        newObj.transform.parent = MatchManager.instance.transform;
        newObj.transform.localScale = Vector3.one;
        MatchPiece newTile = newObj.GetComponent<MatchPiece>();
        
        newTile.x = x;
        newTile.y = y;
        newTile.init();
        
        MatchManager.instance.addToCurrentGrid(newTile);
        (newTile as MatchTile).invulnerableForOneTurn = true;
        Instantiate(zapPrefab, transform.position - Vector3.forward, Quaternion.identity);
    }
}
