/*
 * Keeps walking in _currentDir; when that neighbour is blocked or off the grid, it turns clockwise
 * until an enterable neighbour is found, trying each direction count once.
 */
using UnityEngine;

//enemy that always moves clockwise
public class MatchClockwiseEnemy : MatchEnemy {
    protected MatchPiece.Dir _currentDir;

    protected override void takeStep() {
        Vector2 moveToPoint = _gridPos;

        // If every try fails the enemy stays on _gridPos, and the stored direction keeps every
        // rotation made for the next step.
        for(int i = 0; i < MatchPiece.allDirs.Length; i++) {
            Vector2 point = MatchPiece.pointFromDir(_gridPos, _currentDir);
            if(MatchManager.instance.inGrid(point) && canEnterPoint(point)) {
                moveToPoint = point;
                break;
            }
            _currentDir = MatchPiece.nextClockwiseDir(_currentDir);
        }

        if(moveToPoint != _gridPos) {
            audio.PlayOneShot(walkSound);
            _statusBarSprite.shake();
        }

        _nextPoint = moveToPoint; 
    }
}
