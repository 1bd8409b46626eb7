/*
 * Drives an enemy that walks toward the nearest reachable Garbage tile. When a step starts on
 * Garbage, it teleports to a random other Garbage tile instead of walking. The teleport branch
 * moves the enemy, plays effects, shows a one-time chat and ends the turn itself; with no other
 * Garbage on the grid it just ends the turn. Unlike the chasing bosses, its path search uses
 * canEnterPoint directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpamTeleporter : MatchEnemy {

    public AudioClip teleportSound;

    protected List<Vector2> _availablePoints = new List<Vector2>(4);

    protected override void takeStep() {

        MatchTile onTopOfSpam = MatchManager.instance.getTile(_gridPos);
        if(onTopOfSpam != null && onTopOfSpam.matchType == MatchTile.MatchType.Garbage)  {
            // Collects every Garbage tile except the one underneath, so the teleport always lands
            // on a different cell.
            List<MatchTile> spamTiles = new List<MatchTile>();
            for(int x = 0; x < MatchManager.instance.gridWidth; x++) {
                for(int y = 0; y < MatchManager.instance.gridHeight; y++) {
                    Vector2 spamPoint = new Vector2(x, y);
                    if(spamPoint == _gridPos) {
                        continue;
                    }
                    MatchTile spamTile = MatchManager.instance.getTile(spamPoint);
                    if(spamTile != null && spamTile.matchType == MatchTile.MatchType.Garbage) {
                        spamTiles.Add(spamTile);
                    }
                }
            }

            if(spamTiles.Count == 0) {
                endTurn();
                return;
            }

            // The piece's x/y and _gridPos are both copied from the chosen tile, and _nextPoint is
            // set to the same cell, so the stored next point is the new position.
            MatchTile chosenSpam = GlobalFuncs.getRandom(spamTiles);
            this.x = chosenSpam.x;
            this.y = chosenSpam.y;
            _gridPos = chosenSpam.gridPos;
            _nextPoint = _gridPos;

            audio.PlayOneShot(teleportSound);

            // The explosion appears one unit back along z from the status bar sprite. The current
            // sprite, not the start sprite, is published with the name for the chat.
            Instantiate(explosionPrefab, _statusBarSprite.transform.position - Vector3.forward, Quaternion.identity);

            DungeonEnemy.currentEnemySprite = _spriteRender.sprite;
            DungeonEnemy.currentEnemyName = _name;
            chatIfNotSeen("enemy/spamteleportteleport", _name.ToUpper() + ".CHAT");

            // takeStep ends the turn itself here and returns, so none of the walking code runs on
            // a teleport turn.
            endTurn();
            return;
        }

        MatchTile targetSpam = null;
        float distanceToTargetSpam = -1;

        for(int x = 0; x < MatchManager.instance.gridWidth; x++) {
            for(int y = 0; y < MatchManager.instance.gridHeight; y++) {
                MatchTile spamTile = MatchManager.instance.getTile(new Vector2(x, y));
                if(spamTile != null && spamTile.matchType == MatchTile.MatchType.Garbage) {
                    // Cells are tested with canEnterPoint, so a Garbage tile is a target only if
                    // canEnterPoint accepts every cell of the path; ties keep the first tile in
                    // x-then-y order.
                    Vector2[] path = MatchManager.instance.pathToPoint(_gridPos, spamTile.gridPos, canEnterPoint);
                    if(path == null) {
                        continue;
                    }

                    float distToSpam = path.Length;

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
            Vector2[] path = MatchManager.instance.pathToPoint(_gridPos, targetSpam.gridPos, canEnterPoint);
            if(path.Length > 1) {
                _nextPoint = path[1];
                if(_gridPos != _nextPoint) {
                    audio.PlayOneShot(walkSound);
                    _statusBarSprite.shake();
                }
            }
        }
    }
}
