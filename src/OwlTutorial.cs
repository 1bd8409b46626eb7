/*
 * Level intro that plays the base intro only when showIntro is set. When an enemy gets close while
 * a Probe tile is on the match grid, it plays a one-off probe battle chat instead of the base
 * reaction.
 */
using UnityEngine;

public class OwlTutorial : LevelIntro {
    public bool showIntro; //hooked true/false from editor
    /// <summary>
    /// Static, so it is shared by every instance and never reset here; the probe chat therefore
    /// plays at most once.
    /// </summary>
    protected static bool seenProbeIntro = false;

    public override void onGameState() {
        if(showIntro) {
            base.onGameState();
        }
    }

    public override void onEnemyApproachClose() {
        if(!seenProbeIntro && battleGridContainsProbe()) {
            MatchManager.instance.activateChatWindow("Levels/Owlnet/probebattleintro", "SELF.CHAT");
            seenProbeIntro = true;
        } else {
            base.onEnemyApproachClose();
        }
    }

    /// <summary>
    /// Scans each cell column by column and returns on the first Probe tile, skipping null tiles.
    /// </summary>
    protected bool battleGridContainsProbe() {
        for(int i = 0; i < MatchManager.instance.gridWidth; i++) {
            for(int j = 0; j < MatchManager.instance.gridHeight; j++) {
                MatchTile mt = MatchManager.instance.getTile(new Vector2(i, j));
                if(mt != null && mt.matchType == MatchTile.MatchType.Probe) {
                    return true;
                }
            }
        }
        return false;
    }
}
