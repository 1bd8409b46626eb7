/*
 * Shows the egg exit intro chat file, under the @KERN.CHAT label, when a new level loads and when
 * the game state begins. The repeat file is shown when the level is rebuilt, and either can be
 * turned off by its flag.
 */
using UnityEngine;

public class EggExitTutorial1 : Tutorial {
    public bool showIntro = true;
    public bool showRepeat = true;

    public string introFile = "Levels/Eggnet/eggexitintro";
    public string repeatFile = "Levels/Eggnet/eggexitrepeat";

    public override void onNewLevelLoad() {
        if (showIntro)
            DungeonGridManager.dungInstance.dungChatWindow.activateFile(introFile, "@KERN.CHAT");
    }

	public override void onGameState() {
        if (showIntro)
            DungeonGridManager.dungInstance.dungChatWindow.activateFile(introFile, "@KERN.CHAT");
	}

	public override void onRebuildLevel() {
        if (showRepeat)
            DungeonGridManager.dungInstance.dungChatWindow.activateFile(repeatFile, "@KERN.CHAT");
	}
}
