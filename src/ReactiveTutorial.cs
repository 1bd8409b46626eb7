/*
 * Chat hooks that react to game events. A level rebuild can show a rotating egg reminder, and
 * enemy discovery or running out of energy each pass a file to chatIfNotSeen. The speaker tag is
 * built from the current enemy's name in upper case.
 */
using UnityEngine;

public class ReactiveTutorial : Tutorial {

    public bool eggReminder = false;
    public string enemySeenTutorial    = "flower/flower3enemyretreat1";
    public string onOutOfEnergyTutorial = "flower/flower3noenergy";

    public override void onRebuildLevel() {
        if(eggReminder) {
            string fileName = "flower/flower4scramble3";
            // Trace: rebuildNum 0 gives scramble1 and 1 gives scramble2. The wrap below then keeps
            // the counter in 2..3, so 2 gives scramble3 and 3 gives scramble4.
            if(FlowerPuzzleTutorial.rebuildNum % 2 == 1) {
                fileName = "flower/flower4scramble4";
            }
            if(FlowerPuzzleTutorial.rebuildNum == 0) {
                fileName = "flower/flower4scramble1";
            }
            if(FlowerPuzzleTutorial.rebuildNum == 1) {
                fileName = "flower/flower4scramble2";
            }

            // rebuildNum is a static on FlowerPuzzleTutorial, so this count is shared with that
            // class. Stepping 3 to 4 wraps back to 2, and later rebuilds alternate scramble3 and
            // scramble4.
            FlowerPuzzleTutorial.rebuildNum++;
            if(FlowerPuzzleTutorial.rebuildNum > 3) {
                FlowerPuzzleTutorial.rebuildNum = 2;
            }
            DungeonGridManager.dungInstance.dungChatWindow.activateFile(fileName, "SELF.CHAT");
        }
    }

    public override void onEnemyDiscovered() {
        chatIfNotSeen(enemySeenTutorial,
                      string.Format("{0}.CHAT", DungeonEnemy.currentEnemyName.ToUpper()));
    }

    public override void onOutOfEnergy() {
        chatIfNotSeen(onOutOfEnergyTutorial,
                      string.Format("{0}.CHAT", DungeonEnemy.currentEnemyName.ToUpper()));
    }
}
