/*
 * An NPC whose chat depends on whether an object with the given tag still exists; without one, the
 * fallback chat plays. With one, closing the chat leads after a short delay to a confirm window
 * that starts a battle.
 */
using UnityEngine;

public class MaybeBattleNPC : BasicNPC {
	public string enemyTagReference;
	public string filenameIfNoEnemy;

	public override void onChat () {
		if (GameObject.FindGameObjectWithTag(enemyTagReference) == null) {
			npcChatFilename = filenameIfNoEnemy;
			base.onChat ();
		} else {
			DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(offerBattleChoice);
			base.onChat ();
		}
	}

	public void offerBattleChoice () {
		DungeonGridManager.dungInstance.currentState = GridManager.GameState.TEXT_STATE;
		// TEXT_STATE holds the game during the 0.3 second wait, and the confirm window then opens
		// in run state.
		Invoke("openConfirmWindow", 0.3f);
	}

	public void openConfirmWindow () {
		DungeonGridManager.dungInstance.currentState = GridManager.GameState.RUN_STATE;
		DungeonGridManager.dungInstance.confirmWindow.targetObject = gameObject;
		// The confirm window calls actuallyBeginBattle by name on this object when accepted.
		DungeonGridManager.dungInstance.confirmWindow.activateWindow("Prepare?", "actuallyBeginBattle");
	}

	public void actuallyBeginBattle () {
		DungeonGridManager.dungInstance.playClickSound();
		startBattle();
	}

	public void confirmWindowPause () {
		DungeonGridManager.dungInstance.confirmWindowPause();
	}
	
	public void confirmWindowUnpause () {
		DungeonGridManager.dungInstance.confirmWindowUnpause();
	}
}
