/*
 * Boss that, on its first sneak attack, zaps a set number of egg tiles onto the grid, then wanders
 * one random step at a time and turns the tile under it into an egg on each full turn. A defeat
 * does not end it at once. die shakes it for dyingtime, and Update jitters it until
 * _nextTurnCounter is spent. The next performTurn then moves it onto a random live, unoccupied egg
 * tile, which it destroys before retreating. Only when no such egg remains does actuallyDie hand
 * over to the base death. After a hatch, performOurTurn shows the egg explanation chat at most
 * once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChickenBoss : MatchEnemy {
    /// <summary>
    /// Prefab placed by the opening sneak attack and by each full turn that ends on a non-egg tile;
    /// it needs a MatchPiece component for the placement code.
    /// </summary>
    public GameObject eggTilePrefab;
    public GameObject tileZapPrefab;
    public AudioClip trashSound;

    /// <summary>
    /// Number of eggs placed by zapInEggs. With the default of 4 and its half-second waits, the
    /// sneak attack takes 0.5 + 4 × 0.5 = 2.5 seconds before endTurn.
    /// </summary>
    public int numEggsToSpawnOnStart = 4;
    public string eggExplainFile = "Levels/Eggnet/eggbossexplanation";

    /// <summary>
    /// Raised by each hatch and cleared by performOurTurn. _hasExplainedEgg then keeps the chat to
    /// a single showing, and only on a turn where actions remain.
    /// </summary>
    protected bool _explainEggNextTurn;
    protected bool _hasExplainedEgg;

    /// <summary>
    /// True while zapInEggs runs, so performOurTurn returns at once until the coroutine has ended
    /// the turn.
    /// </summary>
    protected bool _performingSneakAttack;

    /// <summary>
    /// Makes the next performTurn jump onto an egg, while _hatching drives the shake in Update.
    /// </summary>
    protected bool _hatchNextTurn;
    protected bool _hatching;
    protected float _hatchCounter;

    /// <summary>
    /// Scratch list reused by takeStep for the enterable neighbours of _gridPos.
    /// </summary>
    protected List<Vector2> _availablePoints = new List<Vector2>(4);

    /// <summary>
    /// The first sneak attack opens a turn and hands it to the zapInEggs coroutine, which ends it;
    /// any later call uses the base behaviour.
    /// </summary>
    public override void beginSneakAttackTurn() {
        if(!_doneSneakAttack) {
            beginTurn();
            _performingSneakAttack = true;
            _doneSneakAttack = true;
            StartCoroutine(zapInEggs());
        }else {
            base.beginSneakAttackTurn();
        }
    }

    /// <summary>
    /// Instead of leaving, the boss is marked to hatch. Its counter is set to dyingtime so Update
    /// can time the shake, and the current position is saved as the centre to return to.
    /// </summary>
    public override void die() {
        _hatchNextTurn = true;
        _hatching = true;
        _nextTurnCounter = dyingtime;
        _shakeCenter = transform.localPosition;

        _statusBarSprite.shake(dyingtime);
        audio.PlayOneShot(rumbleSound);
        alpha = 1;
    }

    /// <summary>
    /// Runs the inherited death; performTurn calls it once no egg is left to move into.
    /// </summary>
    public void actuallyDie() {
        base.die();
    }

    public override void Update() {
        base.Update();

        // Each frame offsets the boss by up to 0.1 units on x and y from _shakeCenter, so (2, 3)
        // may become (2.07, 2.95). Offsets do not add up, because each one starts from the saved
        // centre.
        if(_hatching) {
            float range = 0.1f;
            transform.localPosition = _shakeCenter
                + Random.Range(-range, range) * Vector3.right
                + Random.Range(-range, range) * Vector3.up;

            alpha = 1;

            // Once the counter is at or below zero, the explosion plays and the boss snaps back to
            // the saved centre; the move onto an egg waits for the next performTurn.
            if(_nextTurnCounter <= 0) {
                _hatching = false;
                Instantiate(explosionPrefab, transform.position, Quaternion.identity);
                transform.localPosition = _shakeCenter;
            }
        }
    }

    public override void performTurn() {
        if(_hatchNextTurn) {
            _hatchNextTurn = false;

            // Collects every live Egg tile that no enemy occupies; a square holding any enemy,
            // this boss included, is left out.
            List<Vector2> eggPoints = new List<Vector2>();
            for(int i = 0; i < MatchManager.instance.gridWidth; i++) {
                for(int j = 0; j < MatchManager.instance.gridHeight; j++) {
                    Vector2 point = new Vector2(i, j);

                    bool hasEnemy = false;

                    foreach (MatchPiece piece in MatchManager.instance.currentGridInhabitants(point)) {
                        if (piece.hasType(MatchPiece.ENEMY_TYPE)) {
                            hasEnemy = true;
                        }
                    }

                    if(hasEnemy) continue;

                    MatchTile tile = MatchManager.instance.getTile(point);
                    if (tile != null && tile.alive && tile.matchType == MatchTile.MatchType.Egg) {
                        eggPoints.Add(point);
                    }
                }
            }

            // With no free egg left, the hatch cycle is over and the boss really dies.
            if(eggPoints.Count == 0) {
                //just die
                actuallyDie();
            }else {
                Vector2 randomPoint = GlobalFuncs.getRandom(eggPoints);

                alpha = 1;

                // The chosen egg tile is destroyed and the boss is placed on it in world
                // coordinates, so it appears to hatch out of it.
                MatchTile tile = MatchManager.instance.getTile(randomPoint);
                tile.die();

                Vector2 actualPoint = MatchManager.instance.toActualCoord(randomPoint);
                x = actualPoint.x;
                y = actualPoint.y;

                // Both _gridPos and _nextPoint are set so the following step starts from the egg
                // rather than the old position.
                _gridPos = randomPoint;
                _nextPoint = randomPoint;

                GameObject zapInstance = Instantiate(tileZapPrefab, transform.position - Vector3.forward, Quaternion.identity) as GameObject;
                zapInstance.transform.parent = MatchManager.instance.transform;

                // Clearing _gridSettled while _startRetreatOnSettle is set makes the boss retreat
                // from the egg once the grid settles. The explanation chat is queued for the next
                // performOurTurn.
                _gridSettled = false;

                _startRetreatOnSettle = true;

                _explainEggNextTurn = true;
            } 
        }

        // The base turn runs after the hatch handling whether or not a hatch happened.
        base.performTurn();
    }

    /// <summary>
    /// Places the eggs one at a time, half a second apart. The candidate list is rebuilt before
    /// each egg, so every new egg counts toward the spacing rule for the next one.
    /// </summary>
    protected IEnumerator zapInEggs() {
        yield return new WaitForSeconds(0.5f);

        List<Vector2> maybeEggPoints = new List<Vector2>(MatchManager.instance.gridWidth*MatchManager.instance.gridHeight);

        for(int i = 0; i < numEggsToSpawnOnStart; i++) {
            maybeEggPoints.Clear();
            for(int j = 0; j < MatchManager.instance.gridWidth; j++) {
                for(int k = 0; k < MatchManager.instance.gridHeight; k++) {
                    Vector2 point = new Vector2(j, k);
                    // A point is skipped when it holds an egg or touches one orthogonally.
                    // Diagonal contact is allowed, so eggs at (1,1) and (2,2) may both appear.
                    if(isPointNextToOtherEgg(point)) continue;

                    maybeEggPoints.Add(point);
                }
            }

            Vector2 eggPoint = GlobalFuncs.getRandom(maybeEggPoints);
            MatchTile oldTile = MatchManager.instance.getTile(eggPoint);
            // The old tile leaves the grid before it dies, so the new egg can be added at the same
            // point.
            MatchManager.instance.removeFromCurrentGrid(oldTile);
            oldTile.die();

            GameObject newTileObj = Instantiate(eggTilePrefab) as GameObject;
            newTileObj.transform.parent = MatchManager.instance.transform;
            newTileObj.transform.localScale = Vector3.one;
            MatchPiece newTilePiece = newTileObj.GetComponent<MatchPiece>();

            Vector2 actualReplacePoint = MatchManager.instance.toActualCoord(eggPoint);
            newTilePiece.x = actualReplacePoint.x;
            newTilePiece.y = actualReplacePoint.y;
            // The piece is positioned and initialised before it is added to the grid.
            newTilePiece.init();

            MatchManager.instance.addToCurrentGrid(newTilePiece);

            GameObject zap = Instantiate(tileZapPrefab, newTilePiece.transform.position - Vector3.forward, Quaternion.identity) as GameObject;
            zap.transform.parent = MatchManager.instance.transform;

            audio.PlayOneShot(trashSound);

            yield return new WaitForSeconds(0.5f);
        }

        // The turn ends only after the last egg and its wait; clearing the flag afterwards lets
        // performOurTurn resume.
        endTurn();
        _performingSneakAttack = false;
    }

    /// <summary>
    /// Returns true if the point itself holds an Egg tile or any in-grid orthogonal neighbour does.
    /// Unlike the hatch search, this check does not look at tile.alive.
    /// </summary>
    protected bool isPointNextToOtherEgg(Vector2 point) {
        MatchTile tile = MatchManager.instance.getTile(point);
        if(tile != null && tile.matchType == MatchTile.MatchType.Egg) return true;

        Vector2 up = MatchPiece.pointFromDir(point, MatchPiece.Dir.UP);
        if(MatchManager.instance.inGrid(up)) {
            tile = MatchManager.instance.getTile(up);
            if(tile != null && tile.matchType == MatchTile.MatchType.Egg) return true;
        }

        Vector2 right = MatchPiece.pointFromDir(point, MatchPiece.Dir.RIGHT);
        if(MatchManager.instance.inGrid(right)) {
            tile = MatchManager.instance.getTile(right);
            if(tile != null && tile.matchType == MatchTile.MatchType.Egg) return true;
        }

        Vector2 down = MatchPiece.pointFromDir(point, MatchPiece.Dir.DOWN);
        if(MatchManager.instance.inGrid(down)) {
            tile = MatchManager.instance.getTile(down);
            if(tile != null && tile.matchType == MatchTile.MatchType.Egg) return true;
        }

        Vector2 left = MatchPiece.pointFromDir(point, MatchPiece.Dir.LEFT);
        if(MatchManager.instance.inGrid(left)) {
            tile = MatchManager.instance.getTile(left);
            if(tile != null && tile.matchType == MatchTile.MatchType.Egg) return true;
        }

        return false;
    }

    /// <summary>
    /// During the opening egg drop, nothing here runs. If no actions remain, _explainEggNextTurn is
    /// still cleared, and the chat waits for another hatch to raise it.
    /// </summary>
    public override void performOurTurn() {
        if(_performingSneakAttack) return;

        if(_explainEggNextTurn && !_hasExplainedEgg) {
            _explainEggNextTurn = false;
            if(MatchManager.instance.actions > 0) {
                DungeonEnemy.currentEnemySprite = _startSprite;
                DungeonEnemy.currentEnemyName = _name;
                chat(eggExplainFile, _name.ToUpper() + ".CHAT");
                _hasExplainedEgg = true;
            }
        }

        base.performOurTurn();
    }

    /// <summary>
    /// A full turn lays an egg under the boss: a non-egg tile at _gridPos is swapped for a new egg
    /// before the base full turn runs, while an egg or an empty square is left alone.
    /// </summary>
    protected override void performFullTurn() {
        retreatOnFullTurn = true;

        MatchTile tileAtPos = MatchManager.instance.getTile(_gridPos);
        if(tileAtPos != null && tileAtPos.matchType != MatchTile.MatchType.Egg) {
            //replace block
            MatchManager.instance.removeFromCurrentGrid(tileAtPos);
            tileAtPos.die();

            GameObject newTileObj = Instantiate(eggTilePrefab) as GameObject;
            newTileObj.transform.parent = MatchManager.instance.transform;
            newTileObj.transform.localScale = Vector3.one;
            MatchPiece newTilePiece = newTileObj.GetComponent<MatchPiece>();

            Vector2 actualReplacePoint = MatchManager.instance.toActualCoord(_gridPos);
            newTilePiece.x = actualReplacePoint.x;
            newTilePiece.y = actualReplacePoint.y;
            newTilePiece.init();

            MatchManager.instance.addToCurrentGrid(newTilePiece);

            GameObject zap = Instantiate(tileZapPrefab, newTilePiece.transform.position - Vector3.forward, Quaternion.identity) as GameObject;
            zap.transform.parent = MatchManager.instance.transform;

            audio.PlayOneShot(trashSound);
        }

        base.performFullTurn();
    }

    /// <summary>
    /// Picks a random enterable orthogonal neighbour; with none, _nextPoint stays as it was. The
    /// walk sound and shake play only when the pick differs from the previous _nextPoint.
    /// </summary>
    protected override void takeStep()
    {
        _availablePoints.Clear();
        foreach (MatchPiece.Dir dir in MatchPiece.allDirs)
        {
            Vector2 point = MatchPiece.pointFromDir(_gridPos, dir);
            if (MatchManager.instance.inGrid(point) && canEnterPoint(point))
            {
                _availablePoints.Add(point);
            }
        }

        Vector2 moveToPoint = _nextPoint;
        if(_availablePoints.Count > 0)
        {
            GlobalFuncs.shuffle(_availablePoints);
            moveToPoint = _availablePoints[0];
        }

        if (moveToPoint != _nextPoint)
        {
            audio.PlayOneShot(walkSound);
            _statusBarSprite.shake();
        }

        _nextPoint = moveToPoint;
    }
}
