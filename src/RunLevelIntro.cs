/*
 * Plays the same runnet invincibleattack chat when the enemy attacks or is discovered, tagged with
 * the match enemy's upper-cased name.
 */
using UnityEngine;

public class RunLevelIntro : LevelIntro {
    public override void onEnemyAttack() {
        chat("runnet/invincibleattack",
             string.Format("{0}.CHAT", MatchManager.instance.enemy.enemyName.ToUpper()));
    }

    public override void onEnemyDiscovered() {
        chat("runnet/invincibleattack",
             string.Format("{0}.CHAT", MatchManager.instance.enemy.enemyName.ToUpper()));
    }
}
