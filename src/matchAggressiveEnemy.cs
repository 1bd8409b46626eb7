/*
 * Enemy that wanders to one random enterable neighbour per step and dies after its first full
 * turn. performFullTurn raises _dieNextTurn, and performTurn then calls die after the base turn,
 * while the game is in RUN_STATE.
 */
using UnityEngine;
using System.Collections.Generic;

public class MatchAggressiveEnemy : MatchEnemy {

    protected bool _dieNextTurn;

    protected List<Vector2> _availablePoints = new List<Vector2>(4);

    protected override void takeStep() {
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

    public override void performTurn() {
        base.performTurn();
        // Outside RUN_STATE the death waits, and the flag stays set so a later turn in RUN_STATE
        // ends it.
        if(_dieNextTurn && MatchManager.instance.currentState == MatchManager.GameState.RUN_STATE) {
            die();
        }
    }

    protected override void performFullTurn() {
        base.performFullTurn();
        _dieNextTurn = true;
    }
}
