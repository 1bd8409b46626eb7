/*
 * Drives a boss that walks back and forth along one line: a row, a column, or one of two
 * diagonals. init and onHurt each pick a random pattern plus one of its two opposite directions.
 * takeStep then dispatches to the matching step method, which reverses direction at a blocked or
 * off-grid cell. After a hurt, once a turn passes without a retreat, the boss explains the new
 * pattern in chat. A full turn shows the defeated window and ends the battle peacefully, and the
 * two diagonal patterns forbid spawning near two of the grid's corners.
 */
using UnityEngine;

public class RatBoss : MatchEnemy {

    public enum MovementPattern {
        Horizontal,
        Vertical,
        UpRight,
        UpLeft
    }

    public string changedPatternFilename = "Levels/Ratnet/ratbossbehavior";
    
    protected MovementPattern _currentPattern;
    protected MatchPiece.Dir _currentDir = MatchPiece.Dir.RIGHT;
    /// <summary>
    /// Set by onHurt and consumed by the next performOurTurn that finds the boss not retreating.
    /// </summary>
    protected bool _explainPatternOnSettle;
    protected MovementPattern[] _allPatterns = new MovementPattern[] { MovementPattern.Horizontal, MovementPattern.Vertical, MovementPattern.UpRight, MovementPattern.UpLeft };

    public override void die() {
        // Guarded by _alive so a second call does nothing. The tutorial flag on the next lines is
        // cleared only when hp has run out, not for other deaths.
        if(_alive) {
            base.die();

            if(this.hp <= 0) {
                ((RatTutorial)Tutorial.instance).shouldBootBecauseOfMoney = false;
            }
        }
    }

    public override void performOurTurn() {
        base.performOurTurn();
        // The flag is cleared even when actions is 0, so in that case the explanation is dropped
        // rather than delayed. The static DungeonEnemy fields are shared by all enemies, so they
        // are overwritten with this boss's values before chat runs.
        if(_explainPatternOnSettle && !_retreating) {
            _explainPatternOnSettle = false;
            if(MatchManager.instance.actions > 0) {
                DungeonEnemy.currentEnemySprite = this._startSprite;
                DungeonEnemy.currentEnemyName = this._name;
                chat(changedPatternFilename, _name.ToUpper() + ".CHAT");
            }
        }
    }

    /// <summary>
    /// Replaces the base full turn. A random taunt goes into the defeated window when any taunts
    /// exist, otherwise only the name is shown; then the battle ends peacefully.
    /// </summary>
    protected override void performFullTurn() {

        if(enemyTauntPhrases == null || enemyTauntPhrases.Length == 0) {
            MatchManager.instance.activateEnemyDefeatedWindow(_name);
        } else {
            MatchManager.instance.activateEnemyDefeatedWindow(_name, GlobalFuncs.getRandom(enemyTauntPhrases));
        }

        MatchManager.instance.peacefulBattleEnd();
    }

    protected override void onHurt() {
        // Each pattern pairs two opposite directions, which keeps the boss on one line; for
        // example, UpRight yields UPRIGHT or DOWNLEFT. This mirrors the choice made in init.
        _currentPattern = GlobalFuncs.getRandom(_allPatterns);
        if(_currentPattern == MovementPattern.Horizontal) {
            _currentDir = GlobalFuncs.getRandom(new MatchPiece.Dir[]{MatchPiece.Dir.RIGHT, MatchPiece.Dir.LEFT});
        } else if(_currentPattern == MovementPattern.Vertical) {
            _currentDir = GlobalFuncs.getRandom(new MatchPiece.Dir[] { MatchPiece.Dir.UP, MatchPiece.Dir.DOWN});
        } else if(_currentPattern == MovementPattern.UpRight) {
            _currentDir = GlobalFuncs.getRandom(new MatchPiece.Dir[] { MatchPiece.Dir.UPRIGHT, MatchPiece.Dir.DOWNLEFT });
        } else if(_currentPattern == MovementPattern.UpLeft) {
            _currentDir = GlobalFuncs.getRandom(new MatchPiece.Dir[] { MatchPiece.Dir.UPLEFT, MatchPiece.Dir.DOWNRIGHT });
        }

        _explainPatternOnSettle = true;
    }
        
    public override void init() {
        // Picked before base.init runs, so the pattern that canSpawnOnPoint consults is already
        // chosen by then.
        _currentPattern = GlobalFuncs.getRandom(_allPatterns);
        if (_currentPattern == MovementPattern.Horizontal) {
            _currentDir = GlobalFuncs.getRandom(new MatchPiece.Dir[] { MatchPiece.Dir.RIGHT, MatchPiece.Dir.LEFT });
        } else if (_currentPattern == MovementPattern.Vertical) {
            _currentDir = GlobalFuncs.getRandom(new MatchPiece.Dir[] { MatchPiece.Dir.UP, MatchPiece.Dir.DOWN });
        } else if (_currentPattern == MovementPattern.UpRight) {
            _currentDir = GlobalFuncs.getRandom(new MatchPiece.Dir[] { MatchPiece.Dir.UPRIGHT, MatchPiece.Dir.DOWNLEFT });
        } else if (_currentPattern == MovementPattern.UpLeft) {
            _currentDir = GlobalFuncs.getRandom(new MatchPiece.Dir[] { MatchPiece.Dir.UPLEFT, MatchPiece.Dir.DOWNRIGHT });
        }

        base.init();
    }

    protected override void takeStep() {
        if(_currentPattern == MovementPattern.Horizontal) {
            horizontalStep();
        } else if (_currentPattern == MovementPattern.Vertical) {
            verticalStep();
        } else if(_currentPattern == MovementPattern.UpRight) {
            upRightStep();
        } else if(_currentPattern == MovementPattern.UpLeft) {
            upLeftStep();
        }
    }

    protected void horizontalStep() {
	    // Tries the current direction, reverses once if that cell is off-grid or not enterable,
	    // and gives up if the reverse is blocked too. For example, on a grid of width 7 at x 6
	    // moving RIGHT, x 7 is off-grid, so the boss turns LEFT to x 5. On giving up, _currentDir
	    // stays reversed and _nextPoint keeps its old value.
	    Vector2 newPoint = MatchPiece.pointFromDir(_gridPos, _currentDir);

        if (!MatchManager.instance.inGrid(newPoint) || !canEnterPoint(newPoint)) {
		    if(_currentDir == MatchPiece.Dir.RIGHT) {
			    _currentDir = MatchPiece.Dir.LEFT;
		    } else {
			    _currentDir = MatchPiece.Dir.RIGHT;
		    }
		    newPoint = MatchPiece.pointFromDir(_gridPos, _currentDir);
		    if (!MatchManager.instance.inGrid(newPoint) || !canEnterPoint(newPoint)) {
			    return;
		    }
	    }
        if (newPoint != _gridPos) {
            audio.PlayOneShot(walkSound);
            _statusBarSprite.shake();
        }
        _nextPoint = newPoint;
    }

    protected void verticalStep() {
	    // Same bounce as horizontalStep on the UP/DOWN axis; the reversed direction also persists
	    // when both cells are blocked.
	    Vector2 newPoint = MatchPiece.pointFromDir(_gridPos, _currentDir);

	    if (!MatchManager.instance.inGrid(newPoint) || !canEnterPoint(newPoint)) {
		    if(_currentDir == MatchPiece.Dir.UP) {
			    _currentDir = MatchPiece.Dir.DOWN;
		    } else {
			    _currentDir = MatchPiece.Dir.UP;
		    }
		    newPoint = MatchPiece.pointFromDir(_gridPos, _currentDir);
		    if (!MatchManager.instance.inGrid(newPoint) || !canEnterPoint(newPoint)) {
			    return;
		    }
	    }
        if (newPoint != _gridPos) {
            audio.PlayOneShot(walkSound);
            _statusBarSprite.shake();
        }
        _nextPoint = newPoint;
    }

    protected void upRightStep() {
        // Bounces along the UPRIGHT/DOWNLEFT diagonal with the same reverse-once rule.
        Vector2 newPoint = MatchPiece.pointFromDir(_gridPos, _currentDir);

        if(!MatchManager.instance.inGrid(newPoint) || !canEnterPoint(newPoint)) {
            if(_currentDir == MatchPiece.Dir.UPRIGHT) {
                _currentDir = MatchPiece.Dir.DOWNLEFT;
            } else {
                _currentDir = MatchPiece.Dir.UPRIGHT;
            }
            newPoint = MatchPiece.pointFromDir(_gridPos, _currentDir);
            if(!MatchManager.instance.inGrid(newPoint) || !canEnterPoint(newPoint)) {
                return;
            }
        }

        if (newPoint != _gridPos) {
            audio.PlayOneShot(walkSound);
            _statusBarSprite.shake();
        }
        _nextPoint = newPoint;
    }

    protected void upLeftStep() {
        // Bounces along the UPLEFT/DOWNRIGHT diagonal with the same rule.
        Vector2 newPoint = MatchPiece.pointFromDir(_gridPos, _currentDir);

        if (!MatchManager.instance.inGrid(newPoint) || !canEnterPoint(newPoint)) {
            if (_currentDir == MatchPiece.Dir.UPLEFT) {
                _currentDir = MatchPiece.Dir.DOWNRIGHT;
            } else {
                _currentDir = MatchPiece.Dir.UPLEFT;
            }
            newPoint = MatchPiece.pointFromDir(_gridPos, _currentDir);
            if (!MatchManager.instance.inGrid(newPoint) || !canEnterPoint(newPoint)) {
                return;
            }
        }

        if (newPoint != _gridPos) {
            audio.PlayOneShot(walkSound);
            _statusBarSprite.shake();
        }
        _nextPoint = newPoint;
    }

    /// <summary>
    /// Horizontal and Vertical fall straight through to the base rule; the diagonal patterns add
    /// corner exclusions before it.
    /// </summary>
    public override bool canSpawnOnPoint(Vector2 point) {
        if(_currentPattern == MovementPattern.UpRight) {
            return canSpawnOnPointUpRight(point);
        } else if(_currentPattern == MovementPattern.UpLeft) {
            return canSpawnOnPointUpLeft(point);
        }

        return base.canSpawnOnPoint(point);
    }

    protected bool canSpawnOnPointUpRight(Vector2 point) {
        // The four ifs are independent, not an else chain, so every edge rule is tested. On a 7x7
        // grid this rejects (0,6), (0,5), (1,6), (6,0), (6,1) and (5,0), while (0,0) passes on to
        // the base check.
        if(point.x == 0) {
            if(point.y == MatchManager.instance.gridHeight - 1 ||
               point.y == MatchManager.instance.gridHeight - 2) {
                return false;
            }
        } if(point.x == MatchManager.instance.gridWidth - 1) {
            if(point.y == 0 || point.y == 1) {
                return false;
            }
        } if(point.y == 0) {
            if(point.x == MatchManager.instance.gridWidth - 1 ||
               point.x == MatchManager.instance.gridWidth - 2) {
                return false;
            }
        } if(point.y == MatchManager.instance.gridHeight - 1) {
            if(point.x == 0 || point.x == 1) {
                return false;
            }
        }

        return base.canSpawnOnPoint(point);
    }

    protected bool canSpawnOnPointUpLeft(Vector2 point) {
        // Mirror of the UpRight rule for the other two corners: on a 7x7 grid it rejects (0,0),
        // (0,1), (1,0), (6,6), (6,5) and (5,6).
        if(point.x == 0) {
            if(point.y == 0 || point.y == 1) {
                return false;
            }
        } if(point.x == MatchManager.instance.gridWidth - 1) {
            if(point.y == MatchManager.instance.gridHeight - 1 ||
               point.y == MatchManager.instance.gridHeight - 2) {
                return false;
            }
        } if(point.y == 0) {
            if(point.x == 0 || point.x == 1) {
                return false;
            }
        } if(point.y == MatchManager.instance.gridHeight - 1) {
            if(point.x == MatchManager.instance.gridWidth - 1 ||
               point.x == MatchManager.instance.gridWidth - 2) {
                return false;
            }
        }

        return base.canSpawnOnPoint(point);
    }
}
