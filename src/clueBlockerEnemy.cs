/*
 * On its first sneak attack, the enemy opens a turn and runs zapInNewTiles, which walks the grid
 * twice, column by column. For each matching tile it kills the tile and instantiates, places,
 * initialises and adds a replacement, with a zap effect and sound. The first pass always uses
 * spamObject; the second asks replaceTile for a prefab from alternativeTileset. The coroutine ends
 * the turn only after both passes, so a board with many matching tiles delays the turn
 * accordingly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Replaces every Computer tile with spam, then swaps big compass tiles for alternative tiles that
/// match no neighbour.
/// </summary>
public class ClueBlockerEnemy : MatchEnemy {
    public GameObject spamObject;
    public GameObject backupObjectToSpawn;

    public GameObject tileZapPrefab;
    public AudioClip trashSound;

	/// <summary>
	/// Wait after each replacement. For example, 3 Computer tiles and 2 compass tiles at 0.5 take
	/// 0.5 + 5 × 0.5 = 3 seconds in total, counting the opening half second.
	/// </summary>
	public float zapTime = 0.5f;

    /// <summary>
    /// Set while zapInNewTiles runs and cleared only after endTurn.
    /// </summary>
    protected bool _performingSneakAttack;

    /// <summary>
    /// The first call starts the replacement coroutine; later calls use the base behaviour.
    /// </summary>
    public override void beginSneakAttackTurn() {
        if(!_doneSneakAttack) {
            beginTurn();
            _performingSneakAttack = true;
            _doneSneakAttack = true;
            StartCoroutine(zapInNewTiles()); 
        }else {
            base.beginSneakAttackTurn();
        }
    }

    protected IEnumerator zapInNewTiles() {
        yield return new WaitForSeconds(0.5f);

        int tilesStolen = 0;
        //zap in new blocks
        for(int i = 0; i < MatchManager.instance.gridWidth; i++) {
            for(int j = 0; j < MatchManager.instance.gridHeight; j++) {
                MatchTile tile = MatchManager.instance.getTile(new Vector2(i,j));
                // Only live Computer tiles are replaced in this pass.
                if(tile == null || tile.matchType != MatchTile.MatchType.Computer) continue;

                GameObject newTilePrefab = spamObject;

                tilesStolen++;
                tile.die();

                GameObject newTileObj = Instantiate(newTilePrefab) as GameObject;
                newTileObj.transform.parent = MatchManager.instance.transform;
                newTileObj.transform.localScale = Vector3.one;
                MatchPiece newTilePiece = newTileObj.GetComponent<MatchPiece>();

                Vector2 actualReplacePoint = MatchManager.instance.toActualCoord(new Vector2(i,j));
                newTilePiece.x = actualReplacePoint.x;
                newTilePiece.y = actualReplacePoint.y;
                newTilePiece.init();

                MatchManager.instance.addToCurrentGrid(newTilePiece);

                //zap to show that it stole
                GameObject zap = Instantiate(tileZapPrefab, newTilePiece.transform.position - Vector3.forward, Quaternion.identity) as GameObject;
                zap.transform.parent = MatchManager.instance.transform;

                audio.PlayOneShot(trashSound);

                // One replacement per zapTime, so the whole pass takes zapTime times the number of
                // Computer tiles.
                yield return new WaitForSeconds(zapTime);
            }
        }

        //zap in new blocks
        for(int i = 0; i < MatchManager.instance.gridWidth; i++) {
            for(int j = 0; j < MatchManager.instance.gridHeight; j++) {
                // The second pass reads through getLivingTile and accepts both BigCompass and
                // BiggestCompass tiles.
                MatchTile tile = MatchManager.instance.getLivingTile(new Vector2(i,j));
                if(tile == null || (tile.matchType != MatchTile.MatchType.BigCompass && tile.matchType != MatchTile.MatchType.BiggestCompass)) continue;

                // The prefab is picked against the four neighbours before the old compass tile is
                // killed.
                GameObject newTilePrefab = replaceTile(new Vector2(i, j));

                tilesStolen++;
                tile.die();

                GameObject newTileObj = Instantiate(newTilePrefab) as GameObject;
                newTileObj.transform.parent = MatchManager.instance.transform;
                newTileObj.transform.localScale = Vector3.one;
                MatchPiece newTilePiece = newTileObj.GetComponent<MatchPiece>();

                Vector2 actualReplacePoint = MatchManager.instance.toActualCoord(new Vector2(i,j));
                newTilePiece.x = actualReplacePoint.x;
                newTilePiece.y = actualReplacePoint.y;
                newTilePiece.init();

                MatchManager.instance.addToCurrentGrid(newTilePiece);

                //zap to show that it stole
                GameObject zap = Instantiate(tileZapPrefab, newTilePiece.transform.position - Vector3.forward, Quaternion.identity) as GameObject;
                zap.transform.parent = MatchManager.instance.transform;

                audio.PlayOneShot(trashSound);

                yield return new WaitForSeconds(zapTime);
            }
        }

        endTurn();
        _performingSneakAttack = false;
    }

    /// <summary>
    /// Keeps each alternativeTileset prefab whose MatchTile type appears on no living in-grid
    /// orthogonal neighbour. With types A, B and C and neighbours of types A and C, only B remains.
    /// If every type touches the point, or the tileset is empty, backupObjectToSpawn is returned.
    /// </summary>
    protected GameObject replaceTile(Vector2 point) {
        List<GameObject> allowedTiles = new List<GameObject>(alternativeTileset.Length);

        foreach(GameObject go in alternativeTileset) {
            // Every prefab in alternativeTileset must carry a MatchTile component for this lookup.
            MatchTile.MatchType curType = go.GetComponent<MatchTile>().matchType;

            bool clueAdjacent = false;
            foreach(MatchPiece.Dir dir in MatchPiece.allDirs) {
                Vector2 adjacentPoint = MatchPiece.pointFromDir(point, dir);
                if (!MatchManager.instance.inGrid(adjacentPoint)) continue;

                MatchTile otherTile = MatchManager.instance.getLivingTile(adjacentPoint);

                if(otherTile != null && otherTile.matchType == curType) {
                    clueAdjacent = true;
                    break;
                }
            }

            if(!clueAdjacent) {
                allowedTiles.Add(go);
            }
        }

        if(allowedTiles.Count > 0) {
            // Picks at random among the allowed prefabs.
            return(GlobalFuncs.getRandom(allowedTiles));
        }else {
            return(backupObjectToSpawn);
        }
    }
}
