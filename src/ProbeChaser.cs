/*
 * Drives an enemy that hunts Probe tiles. Each step heads for the Probe with the shortest
 * reachable path, or for a random enterable neighbour if no Probe is reachable. Ending a turn on a
 * live Probe marks it, and the next turn kills it, spawns an explosion and starts a retreat. Path
 * searches pass canEnterIncludingProbe so Probe cells count as enterable, while
 * canOverlapWithClaimer refuses them.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProbeChaser : MatchEnemy {

    public GameObject probeExplosionPrefab;

    protected MatchTile _probeToKill;
    protected bool _destroyProbeNextTurn;
    protected bool _destroyedProbeThisTurn;
    protected List<Vector2> _availablePoints = new List<Vector2>(4);
   
    public override void beginTurn() {
        _destroyedProbeThisTurn = false;

        base.beginTurn();
    }

    public override void endTurn() {
        base.endTurn();        
    }

    public override void performOurTurn() {

        // Second turn of the kill: the Probe marked last turn dies, the taunt window closes and a
        // retreat is queued for when the grid settles.
        if (_destroyProbeNextTurn) {
            _destroyedProbeThisTurn = true;
            _destroyProbeNextTurn = false;
            MatchManager.instance.deactivateEnemyDefeatedWindow();
            _probeToKill.die();

            Instantiate(probeExplosionPrefab, transform.position + Vector3.forward * 0.01f, Quaternion.identity);

            _startRetreatOnSettle = true;
            _gridSettled = false;

            audio.PlayOneShot(explodeSound);
        }

        // Read before base.performOurTurn can change these flags, so a retreating turn returns
        // without marking a new Probe. That includes a turn whose retreat was just queued above.
        bool wasRetreating = (_retreating || _startRetreatNextTurn || _startRetreatOnSettle);
        base.performOurTurn();
        if(wasRetreating) {
            return;
        }

        MatchTile maybeProbe = MatchManager.instance.getTile(_gridPos);
        // A live Probe under the enemy is marked and killed on the next turn. _retreating is
        // cleared so the enemy is not flagged as retreating while the kill is pending.
        if(maybeProbe != null && maybeProbe.matchType == MatchTile.MatchType.Probe && maybeProbe.alive) {
            _probeToKill = maybeProbe;
            MatchManager.instance.activateEnemyTauntWindow(_name);
            _destroyProbeNextTurn = true;
            _retreating = false;
        }
    }

    protected override void takeStep() {

        MatchTile targetProbe = null;
        float distanceToTargetProbe = -1;
        
        for(int x = 0; x < MatchManager.instance.gridWidth; x++) {
            for(int y = 0; y < MatchManager.instance.gridHeight; y++) {
                MatchTile probeTile = MatchManager.instance.getTile(new Vector2(x, y));
                if(probeTile != null && probeTile.matchType == MatchTile.MatchType.Probe) {
                    Vector2[] path = MatchManager.instance.pathToPoint(_gridPos, probeTile.gridPos, canEnterIncludingProbe);
                    if(path == null) {
                        continue;
                    }

                    float distToProbe = path.Length;

                    // The strict comparison keeps the first Probe found in x-then-y order when
                    // paths tie: paths of length 5 to (1,4) and to (3,0) keep (1,4).
                    if(targetProbe == null || distToProbe < distanceToTargetProbe) {
                        targetProbe = probeTile;
                        distanceToTargetProbe = distToProbe;
                    }
                }
            }
        }

        if(targetProbe == null) {
            _availablePoints.Clear();
            foreach (MatchPiece.Dir d in MatchPiece.allDirs) {
                Vector2 newPoint = MatchPiece.pointFromDir(_gridPos, d);

                if (MatchManager.instance.inGrid(newPoint) && canEnterPoint(newPoint)) {
                    _availablePoints.Add(newPoint);
                }
            }

            // Keeps the old _nextPoint when no neighbour is enterable; the sound and shake fire
            // only when the target changes.
            Vector2 newNextPoint = _nextPoint;
            if (_availablePoints.Count > 0) {
                GlobalFuncs.shuffle(_availablePoints);
                newNextPoint = _availablePoints[0];
            }

            if (newNextPoint != _nextPoint) {
                audio.PlayOneShot(walkSound);
                _statusBarSprite.shake();
            }
            _nextPoint = newNextPoint;
        } else {
            // path[1] is the first step. A path of length 1 means the enemy already stands on the
            // Probe, so _nextPoint is left unchanged.
            Vector2[] path = MatchManager.instance.pathToPoint(_gridPos, targetProbe.gridPos, canEnterIncludingProbe);
            if(path.Length > 1) {
                _nextPoint = path[1];
                if(_gridPos != _nextPoint) {
                    audio.PlayOneShot(walkSound);
                    _statusBarSprite.shake();
                }
            }
        }
    }

    protected bool pieceIsProbe(MatchPiece piece) {
        if(piece.hasType(MatchTile.TILE_TYPE)) {
            MatchTile maybeProbe = (MatchTile)piece;
            return maybeProbe.matchType == MatchTile.MatchType.Probe;
        }
        return false;
    }

    /// <summary>
    /// Probe pieces are skipped and every other inhabitant must pass canOverlapWithClaimer, so a
    /// cell holding only Probes counts as enterable.
    /// </summary>
    protected bool canEnterIncludingProbe(Vector2 point) {
        foreach (MatchPiece piece in MatchManager.instance.currentGridInhabitants(point)) {

            if(pieceIsProbe(piece)) {
                continue;
            }

            if(!canOverlapWithClaimer(piece)) {
                return false;
            }
        }

        return true;
    }

    public override bool canOverlapWithClaimer(MatchPiece piece) {

        if(pieceIsProbe(piece)) {
            return false;
        }

        return base.canOverlapWithClaimer(piece);
    }
}
