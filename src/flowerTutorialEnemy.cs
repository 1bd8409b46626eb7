/*
 * Tutorial enemy that never attacks the player at 1 health; instead it opens a chat, and closing
 * the chat restores full health. The static flowerBattleActive flag is true from Start until the
 * object is destroyed. Spawning is kept away from nearby fragment tiles.
 */
using UnityEngine;

public class FlowerTutorialEnemy : MatchEnemy {
    public static bool flowerBattleActive = false;
    
    protected bool _attackedThisTurn;
    protected bool _healPlayerAtEndOfRetreat;

    void Start() {
        flowerBattleActive = true;
    }

    void OnDestroy() {
        flowerBattleActive = false;
    }

    public override bool canSpawnOnPoint(Vector2 point)
    {
        // Scans the 3×3 block around the point. BiggestFrag anywhere in it refuses the spawn,
        // BigFrag only in the same row or column, and Frag only on the point itself. For (2,2), a
        // BigFrag at (3,3) is allowed but one at (3,2) is not.
        for(int i = (int)point.x-1; i <= (int)point.x+1; i++) {
            for(int j = (int)point.y-1; j <= (int)point.y+1; j++) {
                Vector2 adjacentPoint = new Vector2(i,j);
                if(!MatchManager.instance.inGrid(adjacentPoint)) continue;

                MatchTile tile = MatchManager.instance.getTile(adjacentPoint);

                if(tile != null && tile.matchType == MatchTile.MatchType.BiggestFrag) {
                    return false;
                }else if(tile != null && tile.matchType == MatchTile.MatchType.BigFrag) {
                    if(i == (int)point.x || j == (int)point.y) {
                        return false;
                    }
                }else if(tile != null && tile.matchType == MatchTile.MatchType.Frag) {
                    if(i == (int)point.x && j == (int)point.y) {
                        return false;
                    }
                }
            }
        }

        return base.canSpawnOnPoint(point);
    }

    protected override void performFullTurn() {
        if(MatchManager.instance.health > 1) {
            base.performFullTurn();
            _attackedThisTurn = true;
        }else {
            // The heal is registered as the chatWindowCloseEvent callback before the chat opens.
            MatchManager.instance.chatWindowCloseEvent = new MatchManager.BasicEvent(healPlayer);
            MatchManager.instance.activateChatWindow("flower/flower3healonattack1","RADSTRO.CHAT");
        }
    }

    /// <summary>
    /// Without an attack this turn the base end is skipped, so the heal chat branch does not end
    /// the full turn here.
    /// </summary>
    protected override void endFullTurn() {
        if(_attackedThisTurn) {
            base.endFullTurn();
            _attackedThisTurn = false;
        }
    }

    protected override void endTurnOnRetreat() {
        if(_healPlayerAtEndOfRetreat) {
            _healPlayerAtEndOfRetreat = false;
            MatchManager.instance.chatWindowCloseEvent = new MatchManager.BasicEvent(healPlayer);
            MatchManager.instance.activateChatWindow("flower/flower3healonattack1","RADSTRO.CHAT");

            endTurn();
        }else {
            base.endTurnOnRetreat();
        }
    }

    protected void healPlayer() {
        MatchManager.instance.health = MatchManager.instance.maxHealth;
        MatchManager.instance.healthText.startPulse();
    }

    /// <summary>
    /// At 1 health the attack is withheld and the heal is deferred to endTurnOnRetreat, which opens
    /// the chat and ends the turn.
    /// </summary>
    protected override void attackOnStartRetreat() {
        if(MatchManager.instance.health > 1) {
            base.attackOnStartRetreat();
        }else {
            _healPlayerAtEndOfRetreat = true;
        }
    }
}
