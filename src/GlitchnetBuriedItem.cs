/*
 * After digging, spawns the buried item and opens the item-get window, forcing the item into the
 * inventory when it is full. It also sets a close event that starts an event sequence, using the
 * return sequence file once the zenglitchnet trigger has been seen.
 */
using UnityEngine;

public class GlitchnetBuriedItem : BuriedItem {
	public override void finishDig () {
		DungeonGridManager.dungInstance.itemGetWindowCloseEvent = new DungeonGridManager.BasicEvent(finishItemGet);

		Instantiate(zapPrefab, _spriteRender.transform.position, Quaternion.identity);
		GlobalAudio.instance.audio.PlayOneShot(cashSound);
		
		GameObject itemGameObj = Instantiate(_itemToSpawn) as GameObject;
		InventoryItem invItem = itemGameObj.GetComponent<InventoryItem>();
		bool invHasRoom = DungeonGridManager.dungInstance.inventoryWindow.canAddItem(invItem);
		DungeonGridManager.dungInstance.currentState = GridManager.GameState.ITEM_STATE;
		// A full inventory still gets the item through forciblyAddItem, and the forced variant of
		// the window is shown.
		if (!invHasRoom) {
			DungeonGridManager.dungInstance.inventoryWindow.forciblyAddItem(invItem);
			DungeonGridManager.dungInstance.itemGetWindow.activateForcedWindow(DungeonGridManager.dungInstance.gameObject, invItem);
		} else {
			DungeonGridManager.dungInstance.itemGetWindow.activateWindow(DungeonGridManager.dungInstance.gameObject, invHasRoom, invItem);
		}
		
		// The piece dies if the item fit or is permanent; otherwise only its node is unsiphoned
		// and faded to empty.
		if (invHasRoom || invItem.isPermanent) {
			_spriteRender.enabled = false;
			startDeath();
		} else {
			GridManager.instance.currentNode(_gridPos).unsiphonNode();			
			alpha = 0f;
			_digNode.playAnim("NodeGlitchToEmpty");
		}
	}
	
	public void finishItemGet () {
		// On the first visit the sequence runs with whatever eventSequenceFile is already set;
		// afterwards that file is replaced with the return file.
		if (!PersistentHubManager.instance.hasSeenSequenceTrigger("zenglitchnet")) {
			EventSequence.eventInstance.beginEventSequence();
		} else {
			EventSequence.eventInstance.eventSequenceFile = "Levels/Glitchnet/zen_return_again_event";
			EventSequence.eventInstance.beginEventSequence();
		}
	}
}
