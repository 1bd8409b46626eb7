/*
 * Drives a boss that hunts Garbage tiles. Each step it heads for the Garbage tile with the
 * shortest reachable path, or for a random enterable neighbour when none is reachable. Ending a
 * turn on a live Garbage tile marks that tile with a taunt; the next turn destroys it, spawns an
 * explosion and starts a retreat. beginTurn clears _destroyedSpamThisTurn and performOurTurn sets
 * it, and endTurn reads it to show an attack chat.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpamBoss : MatchEnemy {

    public GameObject spamExplosionPrefab;

    protected MatchTile _spamToKill;
    protected bool _destroySpamNextTurn;
    protected bool _destroyedSpamThisTurn;
    protected List<Vector2> _availablePoints = new List<Vector2>(4);

    public override void beginTurn() {
        _destroyedSpamThisTurn = false;

        base.beginTurn();
    }

    public override void endTurn() {
        // Only a turn that destroyed a Garbage tile triggers this chat.
        if(_destroyedSpamThisTurn) {
            chatIfNotSeen("spam/spamkingattack", _name.ToUpper() + ".CHAT");
        }
        base.endTurn();
    }

    public override void performOurTurn() {

        // Pending kill from the previous turn: the tile dies, the taunt window closes and a
        // retreat is queued for when the grid settles, which the check below then sees.
        if(_destroySpamNextTurn) {
            _destroyedSpamThisTurn = true;
            _destroySpamNextTurn = false;
            MatchManager.instance.deactivateEnemyDefeatedWindow();
            _spamToKill.die();

            Instantiate(spamExplosionPrefab, transform.position + Vector3.forward * 0.01f, Quaternion.identity);

            _startRetreatOnSettle = true;
            _gridSettled = false;

            audio.PlayOneShot(explodeSound);
        }

        // Captured before the base turn can change the flags, so a retreating turn never marks a
        // new tile.
        bool wasRetreating = (_retreating || _startRetreatNextTurn || _startRetreatOnSettle);
        base.performOurTurn();
        if(wasRetreating) {
            return;
        }

        MatchTile maybeSpam = MatchManager.instance.getTile(_gridPos);
        if(maybeSpam != null && maybeSpam.matchType == MatchTile.MatchType.Garbage && maybeSpam.alive) {
            _spamToKill = maybeSpam;
            // The taunt uses a random phrase from enemyTauntPhrases, and _retreating is cleared
            // while the kill is pending.
            MatchManager.instance.activateEnemyTauntWindow(_name, GlobalFuncs.getRandom(enemyTauntPhrases));
            _destroySpamNextTurn = true;
            _retreating = false;
        }
    }

    protected override void takeStep() {

        MatchTile targetSpam = null;
        float distanceToTargetSpam = -1;

        for(int x = 0; x < MatchManager.instance.gridWidth; x++) {
            for(int y = 0; y < MatchManager.instance.gridHeight; y++) {
                MatchTile spamTile = MatchManager.instance.getTile(new Vector2(x, y));
                if(spamTile != null && spamTile.matchType == MatchTile.MatchType.Garbage) {
                    Vector2[] path = MatchManager.instance.pathToPoint(_gridPos, spamTile.gridPos, canEnterIncludingSpam);
                    if(path == null) {
                        continue;
                    }

                    float distToSpam = path.Length;

                    // Strict less-than keeps the first tile in x-then-y order when paths tie.
                    if(targetSpam == null || distToSpam < distanceToTargetSpam) {
                        targetSpam = spamTile;
                        distanceToTargetSpam = distToSpam;
                    }
                }
            }
        }

        if(targetSpam == null) {
            _availablePoints.Clear();
            foreach (MatchPiece.Dir d in MatchPiece.allDirs) {
                Vector2 newPoint = MatchPiece.pointFromDir(_gridPos, d);

                if(MatchManager.instance.inGrid(newPoint) && canEnterPoint(newPoint)) {
                    _availablePoints.Add(newPoint);
                }
            }

            // Without an enterable neighbour the old _nextPoint stays and no sound or shake plays.
            Vector2 newNextPoint = _nextPoint;
            if(_availablePoints.Count > 0) {
                GlobalFuncs.shuffle(_availablePoints);
                newNextPoint = _availablePoints[0];
            }

            if(newNextPoint != _nextPoint) {
                audio.PlayOneShot(walkSound);
                _statusBarSprite.shake();
            }
            _nextPoint = newNextPoint;
        } else {
            Vector2[] path = MatchManager.instance.pathToPoint(_gridPos, targetSpam.gridPos, canEnterIncludingSpam);
            // A one-cell path means the boss already stands on the target, so _nextPoint is left
            // unchanged; otherwise path[1] is the next cell.
            if(path.Length > 1) {
                _nextPoint = path[1];
                if(_gridPos != _nextPoint) {
                    audio.PlayOneShot(walkSound);
                    _statusBarSprite.shake();
                }
            }
        }
    }

    /// <summary>
    /// Garbage inhabitants are skipped and all others must pass canOverlapWithClaimer. Path
    /// searches can therefore end on a Garbage cell that canOverlapWithClaimer alone would block.
    /// </summary>
    protected bool canEnterIncludingSpam(Vector2 point) {
        foreach (MatchPiece piece in MatchManager.instance.currentGridInhabitants(point)) {

            if(piece.hasType(MatchTile.TILE_TYPE)) {
                MatchTile maybeSpam = (MatchTile)piece;
                if(maybeSpam.matchType == MatchTile.MatchType.Garbage) {
                    continue;
                }
            }

            if(!canOverlapWithClaimer(piece)) {
                return false;
            }
        }

        return true;
    }

    public override bool canOverlapWithClaimer(MatchPiece piece) {

        if(piece.hasType(MatchTile.TILE_TYPE)) {
            MatchTile maybeSpam = (MatchTile)piece;
            if(maybeSpam.matchType == MatchTile.MatchType.Garbage) {
                return false;
            }
        }

        return base.canOverlapWithClaimer(piece);
    }
}
