/*
 * Gives the player the apebomb item once, when the first chat window closes, and then unlocks the
 * exit. Once the player holds the permanent apebomb, chats use a different file.
 */
using UnityEngine;

public class MonkeyNPC : BasicNPC {
	public GameObject apeBombItemPrefab;
	protected bool _givenApeBomb = false;
	public string givenApeBombChat = "Levels/Apenet/monkey_after_giving_bomb";

	public MonkeyNPC() {}

	public override void onChat () {
		// Without the item, granting waits until the chat window closes instead of happening now.
		if(DungeonGridManager.dungInstance.inventoryWindow.hasPermanentItem("apebomb")) {
			npcChatFilename = givenApeBombChat;
		} else {
			DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(grantApeBomb);
		}

		base.onChat();
	}

	public void grantApeBomb() {
		// Repeated close events still create only one item and unlock the exit once.
		if(_givenApeBomb) {
			return;
		}

		_givenApeBomb = true;

		GameObject itemObj = (GameObject)Object.Instantiate(apeBombItemPrefab);
		InventoryItem itemToGet = itemObj.GetComponent<InventoryItem>();

		bool fullInventory = !DungeonGridManager.dungInstance.inventoryWindow.canAddItem(itemToGet);

		DungeonGridManager.dungInstance.currentState = GridManager.GameState.ITEM_STATE;
		// When the inventory is full, the item is forced in before the forced item window is
		// shown.
		if(fullInventory) {
			DungeonGridManager.dungInstance.inventoryWindow.forciblyAddItem(itemToGet);
			DungeonGridManager.dungInstance.itemGetWindow.activateForcedWindow(DungeonGridManager.dungInstance.gameObject, itemToGet, true);
		} else {
			DungeonGridManager.dungInstance.itemGetWindow.activateWindow(DungeonGridManager.dungInstance.gameObject, true, itemToGet, true);
		}
		DungeonGridManager.dungInstance.unlockExit();
	}
}
