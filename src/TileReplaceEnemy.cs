/*
 * A match enemy whose one-time sneak attack replaces every tile of the listed types, one at a time
 * with a zap and a sound. beginSneakAttackTurn starts the zapInNewTiles coroutine once, and
 * _performingSneakAttack keeps performOurTurn idle while it runs. replaceTile picks each new
 * prefab so it does not match any grid neighbour.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TileReplaceEnemy : MatchEnemy {
    public float zapTime = 0.5f;
    public MatchTile.MatchType[] tileTypesToReplace;
    public GameObject backupObjectToSpawn;
    public GameObject tileZapPrefab;
    public AudioClip trashSound;
    public string onReplaceTextFile;
    
    protected bool _performingSneakAttack;
    
    public override void beginSneakAttackTurn() {
        // _doneSneakAttack is set here, so only the first call runs the replacement and later
        // calls go to the base behaviour.
        if (!_doneSneakAttack) {
            beginTurn();
            _performingSneakAttack = true;
            _doneSneakAttack = true;
            StartCoroutine(zapInNewTiles());
        } else {
            base.beginSneakAttackTurn();
        }
    }
    
    protected IEnumerator zapInNewTiles() {
        // A fixed half-second lead-in, separate from zapTime. With three tiles and zapTime 0.5,
        // the attack lasts 0.5 + 3 × 0.5 = 2 seconds.
        yield return new WaitForSeconds(0.5f);
        int tilesStolen = 0;
        for (int x = 0; x < MatchManager.instance.gridWidth; ++x) {
            for (int y = 0; y < MatchManager.instance.gridHeight; ++y) {
                MatchTile tile = MatchManager.instance.getTile(new Vector2(x, y));
                if (tile == null || !isTileToReplace(tile.matchType))
                    continue;
                
                GameObject newTilePrefab = replaceTile(new Vector2(x, y));
                tilesStolen++;
                tile.die();
                
                GameObject newTileObj = Instantiate(newTilePrefab) as GameObject;
                newTileObj.transform.parent = MatchManager.instance.transform;
                newTileObj.transform.localScale = Vector3.one;
                MatchPiece newTilePiece = newTileObj.GetComponent<MatchPiece>();
                Vector2 actualReplacePoint = MatchManager.instance.toActualCoord(new Vector2(x, y));
                newTilePiece.x = actualReplacePoint.x;
                newTilePiece.y = actualReplacePoint.y;
                newTilePiece.init();
                MatchManager.instance.addToCurrentGrid(newTilePiece);
                
                GameObject zap = Instantiate(tileZapPrefab, newTilePiece.transform.position - Vector3.forward, Quaternion.identity) as GameObject;
                zap.transform.parent = MatchManager.instance.transform;
                
                audio.PlayOneShot(trashSound);
                
                // Waiting after each replacement makes the tiles change one by one.
                yield return new WaitForSeconds(zapTime);
            }
        }
        // The flag clears only after the last tile, so performOurTurn stays blocked until then.
        endTurn();
        _performingSneakAttack = false;
        // The chat key is the upper-cased enemy name plus ".CHAT". It is tried only when at least
        // one tile was replaced and a text file is named.
        if (tilesStolen > 0 && onReplaceTextFile != string.Empty && onReplaceTextFile != null) {
            chatIfNotSeen(onReplaceTextFile, string.Format("{0}.CHAT", _name.ToUpper()));
        }
        Tutorial.instance.onEnemySneakAttackEnd();
    }
    
    protected bool isTileToReplace(MatchTile.MatchType matchType) {
        foreach (MatchTile.MatchType type in tileTypesToReplace) {
            if (matchType == type) {
                return true;
            }
        }
        return false;
    }
    
    protected GameObject replaceTile(Vector2 point) {
        List<GameObject> goodPrefabs = new List<GameObject>(MatchManager.instance.tilePrefabs.Length);
        foreach (GameObject obj in MatchManager.instance.tilePrefabs) {
            // Each prefab must carry a MatchTile component, and types on the replace list are
            // never chosen.
            MatchTile.MatchType t = obj.GetComponent<MatchTile>().matchType;
            if (isTileToReplace(t)) continue;
            bool matchesAround = false;
            // A prefab is dropped if any in-grid neighbour of the point already has its type, so
            // the new tile never sits beside a same-typed one.
            foreach (MatchPiece.Dir dir in MatchPiece.allDirs) {
                Vector2 checkPoint = MatchPiece.pointFromDir(point, dir);
                if (!MatchManager.instance.inGrid(checkPoint)) continue;
                MatchTile matchTile = MatchManager.instance.getTile(checkPoint);
                if (matchTile != null && matchTile.matchType == t) {
                    matchesAround = true;
                    break;
                }
            }
            if (!matchesAround) {
                goodPrefabs.Add(obj);
            }
        }
        
        // When every prefab is ruled out, backupObjectToSpawn is used instead.
        if (goodPrefabs.Count > 0) {
            return GlobalFuncs.getRandom<GameObject>(goodPrefabs);
        } else {
            return backupObjectToSpawn;
        }
    }
    
    public override void performOurTurn() {
        if (_performingSneakAttack) return;
        
        base.performOurTurn();
    }
}
