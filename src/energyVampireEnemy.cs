/*
 * Enemy that hunts Battery tiles. Each step it moves one point along the shortest available path
 * to any battery, or moves randomly when no battery can be reached. When a turn leaves it on a
 * live battery, it shows its taunt window and marks that battery. The next performOurTurn destroys
 * the battery, plays an explosion and starts a retreat. Battery squares can be crossed when
 * planning paths, but canOverlapWithClaimer refuses them as overlaps.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnergyVampireEnemy : MatchEnemy {
    public GameObject batteryExplosionPrefab;

    /// <summary>
    /// Battery found under the enemy, kept until the following turn destroys it.
    /// </summary>
    protected MatchTile _batteryToKill;
    protected bool _destroyBatteryNextTurn;
    protected bool _destroyedBatteryThisTurn;

    protected List<Vector2> _availablePoints = new List<Vector2>(4);

    /// <summary>
    /// Clears the per-turn battery flag before the base turn begins.
    /// </summary>
    public override void beginTurn() {
        _destroyedBatteryThisTurn = false;
        base.beginTurn();
    }

    public override void performOurTurn() {
        // Acts on the mark set at the end of the previous turn: it closes the defeated window,
        // kills the stored battery and queues a retreat for when the grid settles.
        if(_destroyBatteryNextTurn) {
            _destroyedBatteryThisTurn = true;
            _destroyBatteryNextTurn = false;
            MatchManager.instance.deactivateEnemyDefeatedWindow();
            _batteryToKill.die();

            Instantiate(batteryExplosionPrefab,transform.position + Vector3.forward*0.01f, Quaternion.identity);

            //retreat also
            _startRetreatOnSettle = true;
            _gridSettled = false;

            audio.PlayOneShot(explodeSound);
        }

        // Retreat state is read before the base turn, so a turn that was already retreating,
        // including one just queued above, does not look for a new battery.
        bool wasRetreating = _retreating || _startRetreatNextTurn || _startRetreatOnSettle;

        base.performOurTurn();

        if(wasRetreating) return;

        //check tiles

        MatchTile tileAtPos = MatchManager.instance.getTile(_gridPos);

        // Only a live battery under _gridPos counts. Marking it clears _retreating, so the enemy
        // stays put until it destroys the battery next turn.
        if(tileAtPos != null && tileAtPos.matchType == MatchTile.MatchType.Battery && tileAtPos.alive) {
            _batteryToKill = tileAtPos;
            MatchManager.instance.activateEnemyTauntWindow(_name);
            _destroyBatteryNextTurn = true;
            _retreating = false;
        }
    }

    //smarter than base class
    protected override void takeStep() {
        //see if there are any batteries first
        MatchTile shortestBattery = null;
        float shortestLength = -1;

        // Finds the battery with the fewest path points and skips batteries with no path. Strict
        // less-than keeps the first one found on a tie, scanning each column in turn. Example:
        // paths of length 4 and 3 give the length-3 battery.
        for(int i = 0; i < MatchManager.instance.gridWidth; i++) {
            for(int j = 0; j < MatchManager.instance.gridHeight; j++) {
                MatchTile curTile = MatchManager.instance.getTile(new Vector2(i, j));
                if(curTile != null && curTile.matchType == MatchTile.MatchType.Battery) {

                    Vector2[] pathToBattery = MatchManager.instance.pathToPoint(_gridPos, curTile.gridPos,canEnterIncludingBattery);

                    if(pathToBattery == null) continue;
                    float curLength = pathToBattery.Length;

                    if(shortestBattery == null || curLength < shortestLength) {
                        shortestBattery = curTile;
                        shortestLength = curLength;
                    }
                }
            }
        }

        if(shortestBattery != null) {
            //can see at least one battery.. move in direction of battery
            Vector2[] pathToBattery = MatchManager.instance.pathToPoint(_gridPos, shortestBattery.gridPos,canEnterIncludingBattery);
            if(pathToBattery.Length > 1) {
                _nextPoint = pathToBattery[1];
                if(_gridPos != _nextPoint) {
                    audio.PlayOneShot(walkSound);
                    _statusBarSprite.shake();
                }
            }
        }else {
            //no batteries, act normally
            _availablePoints.Clear();
            foreach(MatchPiece.Dir dir in MatchPiece.allDirs) {
                Vector2 point = MatchPiece.pointFromDir(_gridPos, dir);
                if(MatchManager.instance.inGrid(point) && canEnterPoint(point)) {
                    _availablePoints.Add(point);
                }
            }

            Vector2 moveToPoint = _nextPoint;
            if(_availablePoints.Count > 0) {
                GlobalFuncs.shuffle(_availablePoints);
                moveToPoint = _availablePoints[0];
            }

            if(moveToPoint != _nextPoint) {
                audio.PlayOneShot(walkSound);
                _statusBarSprite.shake();
            }

            _nextPoint = moveToPoint;
        }
    }

    /// <summary>
    /// Path predicate: battery tiles are ignored, every other inhabitant must pass
    /// canOverlapWithClaimer, and a point with no inhabitants is enterable.
    /// </summary>
    protected bool canEnterIncludingBattery(Vector2 point) {
        foreach(MatchPiece inhabitant in MatchManager.instance.currentGridInhabitants(point)) {
            if(inhabitant.hasType(MatchPiece.TILE_TYPE) && ((inhabitant as MatchTile).matchType == MatchTile.MatchType.Battery)) {
                continue;
            }else if(!canOverlapWithClaimer(inhabitant)) {
                return false;
            }
        }

        return true;
    }

    public override bool canOverlapWithClaimer(MatchPiece piece) {
        //can't overlap with a battery tile
        if(piece.hasType(MatchPiece.TILE_TYPE) && ((piece as MatchTile).matchType == MatchTile.MatchType.Battery)) {
            return false;
        }

        return base.canOverlapWithClaimer(piece);
    }
}
