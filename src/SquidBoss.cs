/*
 * Drives a boss that turns board tiles into ink through the zapInInk coroutine. Its first sneak
 * attack places numInkToSpawnOnStart inks, and each retreat that follows a hurt places
 * numInkToSpawnOnHurt more. Each ink goes on a random cell that is neither ink nor orthogonally
 * next to ink, replacing the old tile and remembering its type. While the coroutine runs,
 * retreating reports true. When it finishes, it ends the sneak-attack turn and shows the intro
 * chat once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SquidBoss : MatchEnemy {

    public GameObject inkTilePrefab;
    public GameObject tileZapPrefab;
    public AudioClip trashSound;

    public int numInkToSpawnOnStart = 10;
    public int numInkToSpawnOnHurt = 5;
    public string introChatFile = "Levels/Squidnet/squid_battle_explain";

    protected bool _performingSneakAttack;
    protected bool _reInkAfterRetreat;
    protected bool _shownIntroChat;
    protected bool _zappingInk;

    /// <summary>
    /// _zappingInk makes the boss count as retreating while ink is being placed.
    /// </summary>
    public override bool retreating {
        get {
            return _retreating || _zappingInk;
        }
    }

    protected override void onHurt() {
        _reInkAfterRetreat = true;
    }

    /// <summary>
    /// Only the first sneak attack is custom. The turn opened here stays open until zapInInk calls
    /// endTurn after its last ink.
    /// </summary>
    public override void beginSneakAttackTurn() {
        if(!_doneSneakAttack) {
            beginTurn();
            _performingSneakAttack = true;
            _doneSneakAttack = true;
            StartCoroutine(zapInInk(numInkToSpawnOnStart));
        } else {
            base.beginSneakAttackTurn();
        }
    }

    protected override void onFinishRetreat() {
        // Ink after a hurt waits until the retreat finishes, and the flag is cleared first so each
        // hurt yields one re-ink.
        if(_reInkAfterRetreat) {
            _reInkAfterRetreat = false;
            StartCoroutine(zapInInk(numInkToSpawnOnHurt));
        }
    }

    protected IEnumerator zapInInk(int numInkToSpawn) {
        _zappingInk = true;

        yield return new WaitForSeconds(0.5f);

        // Candidates are rebuilt from scratch after each placement so that new ink excludes its
        // neighbours; the list is sized for the whole grid up front.
        List<Vector2> maybeInkPoints = new List<Vector2>(MatchManager.instance.gridWidth * MatchManager.instance.gridHeight);
        for(int inks = 0; inks < numInkToSpawn; inks++) {
            maybeInkPoints.Clear();
            for(int x = 0; x < MatchManager.instance.gridWidth; x++) {
                for(int y = 0; y < MatchManager.instance.gridHeight; y++) {

                    Vector2 point = new Vector2(x, y);

                    if(isPointNextToOtherInk(point)) {
                        continue;
                    }

                    maybeInkPoints.Add(point);
                }
            }

            // Stops early once every cell is ink or next to ink, so fewer than numInkToSpawn inks
            // may appear. For example, on a 7x7 grid one ink at (3,3) rules out five cells,
            // leaving 44.
            if(maybeInkPoints.Count == 0) {
                break;
            }

            Vector2 inkPoint = GlobalFuncs.getRandom(maybeInkPoints);
            MatchTile oldTile = MatchManager.instance.getTile(inkPoint);

            if(oldTile.hasType(MatchTile.NODE_TYPE)) {
                ((MatchComputerNode)oldTile).deactivateClue();
            }

            // The replaced type is read before the old tile is removed from the grid and killed,
            // then stored on the new InkTile.
            MatchTile.MatchType oldTileType = oldTile.matchType;
            MatchManager.instance.removeFromCurrentGrid(oldTile);
            oldTile.die();

            GameObject newTileObj = Instantiate(inkTilePrefab) as GameObject;
            newTileObj.transform.parent = MatchManager.instance.transform;
            newTileObj.transform.localScale = Vector3.one;
            MatchPiece newTilePiece = newTileObj.GetComponent<MatchPiece>();
            // Piece x/y hold actual coordinates, so the grid point is converted first, and init
            // runs before the piece joins the grid.
            Vector2 actualReplacePoint = MatchManager.instance.toActualCoord(inkPoint);
            newTilePiece.x = actualReplacePoint.x;
            newTilePiece.y = actualReplacePoint.y;
            newTilePiece.init();
            MatchManager.instance.addToCurrentGrid(newTilePiece);

            newTileObj.GetComponent<InkTile>().tileWeReplacedType = oldTileType;

            GameObject zap = Instantiate(tileZapPrefab, newTilePiece.transform.position - Vector3.forward, Quaternion.identity) as GameObject;
            zap.transform.parent = MatchManager.instance.transform;

            audio.PlayOneShot(trashSound);

            yield return new WaitForSeconds(0.3f);
        }

        // Only a sneak-attack run ends the turn; re-inking after a hurt leaves the turn flow
        // alone.
        if(_performingSneakAttack) {
            endTurn();
        }
        _performingSneakAttack = false;

        if(!_shownIntroChat) {
            _shownIntroChat = true;
            DungeonEnemy.currentEnemySprite = this._startSprite;
            DungeonEnemy.currentEnemyName = this._name;
            chat(introChatFile, _name.ToUpper() + ".CHAT");
        }

        // Cleared last, so retreating stays true until the intro chat has been started.
        _zappingInk = false;
    }

    /// <summary>
    /// Checks the point itself and those of its four orthogonal neighbours that lie in the grid;
    /// diagonal ink does not count.
    /// </summary>
    protected bool isPointNextToOtherInk(Vector2 point) {
        MatchTile tileOnPoint = MatchManager.instance.getTile(point);
        if(tileOnPoint != null && tileOnPoint.matchType == MatchTile.MatchType.Ink) {
            return true;
        }

        Vector2 up = MatchPiece.pointFromDir(point, MatchPiece.Dir.UP);
        if(MatchManager.instance.inGrid(up)) {
            tileOnPoint = MatchManager.instance.getTile(up);
            if(tileOnPoint != null && tileOnPoint.matchType == MatchTile.MatchType.Ink) {
                return true;
            }
        }

        Vector2 right = MatchPiece.pointFromDir(point, MatchPiece.Dir.RIGHT);
        if(MatchManager.instance.inGrid(right)) {
            tileOnPoint = MatchManager.instance.getTile(right);
            if(tileOnPoint != null && tileOnPoint.matchType == MatchTile.MatchType.Ink) {
                return true;
            }
        }

        Vector2 down = MatchPiece.pointFromDir(point, MatchPiece.Dir.DOWN);
        if(MatchManager.instance.inGrid(down)) {
            tileOnPoint = MatchManager.instance.getTile(down);
            if(tileOnPoint != null && tileOnPoint.matchType == MatchTile.MatchType.Ink) {
                return true;
            }
        }

        Vector2 left = MatchPiece.pointFromDir(point, MatchPiece.Dir.LEFT);
        if(MatchManager.instance.inGrid(left)) {
            tileOnPoint = MatchManager.instance.getTile(left);
            if(tileOnPoint != null && tileOnPoint.matchType == MatchTile.MatchType.Ink) {
                return true;
            }
        }

        return false;
    }
}
