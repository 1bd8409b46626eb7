/*
 * Enemy pinned to row 3: it spawns only at (2,3) and may enter only x 2 to 5 of that row. After a
 * retreat it switches off the clue of a computer node left covered by a piece it cannot overlap,
 * then plays its retreat chat.
 */
using UnityEngine;

public class GlitchEnemy : MatchEnemy {
    public bool disableCurrentEnemyWindow;

    public string onRetreatChat = "Levels/Glitchnet/glitchenemyretreat";
    
    /// <summary>
    /// The enemy window is hidden after base init when disableCurrentEnemyWindow is set.
    /// </summary>
    public override void init() {
        base.init();
        if(disableCurrentEnemyWindow) {
            MatchManager.instance.currentEnemyWindow.gameObject.SetActive(false);
        }
    }

    public override bool canSpawnOnPoint(Vector2 point) {
        return(point.x == 2 && point.y == 3);
    }

    public override bool canEnterPoint(Vector2 point)
    {
        return (point.y == 3 && (point.x == 2 || point.x == 3 || point.x == 4 || point.x == 5));
    }

    protected override void onFinishRetreat() {
        bool anyPiecesOnClue = false;
        foreach(MatchPiece inhabitant in MatchManager.instance.currentGridInhabitants(_gridPos)) {
            if(!canOverlapWithClaimer(inhabitant)) {
                anyPiecesOnClue = true;
                break;
            }
        }

        if(anyPiecesOnClue) {
            MatchComputerNode node = MatchManager.instance.getTile(_gridPos) as MatchComputerNode;
            if(node != null) {
                node.deactivateClue();
            }
        }

        chat(onRetreatChat,_name.ToUpper() + ".CHAT");
    }
}
