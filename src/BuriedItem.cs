using UnityEngine;

/// <summary>
/// A buried inventory item: digging it up makes a copy of _itemToSpawn, which puts itself in the
/// dungeon's inventory, and shows it in the item window. A full inventory still takes it, in
/// place of another item. The piece is used up when the item fit or is permanent; otherwise it
/// sinks back into its node and can be dug again.
/// </summary>
public class BuriedItem : BuriedPiece {
	[SerializeField]
	protected GameObject _itemToSpawn;
	public GameObject zapPrefab;
	public AudioClip cashSound;

	public override void finishDig() {
		Instantiate(zapPrefab, _spriteRender.transform.position, Quaternion.identity);
		GlobalAudio.instance.audio.PlayOneShot(cashSound);

		GameObject itemGameObj = Instantiate(_itemToSpawn) as GameObject;
		InventoryItem invItem = itemGameObj.GetComponent<InventoryItem>();
		bool invHasRoom = DungeonGridManager.dungInstance.inventoryWindow.canAddItem(invItem);
		DungeonGridManager.dungInstance.currentState = GridManager.GameState.ITEM_STATE;
		if(!invHasRoom) {
			DungeonGridManager.dungInstance.inventoryWindow.forciblyAddItem(invItem);
			DungeonGridManager.dungInstance.itemGetWindow.activateForcedWindow(DungeonGridManager.dungInstance.gameObject, invItem);
		} else {
			DungeonGridManager.dungInstance.itemGetWindow.activateWindow(DungeonGridManager.dungInstance.gameObject, invHasRoom, invItem);
		}

		if(invHasRoom || invItem.isPermanent) {
			_spriteRender.enabled = false;
			startDeath();
		} else {
			GridManager.instance.currentNode(_gridPos).unsiphonNode();
			alpha = 0.0f;
			_digNode.playAnim("NodeGlitchToEmpty");
		}
	}
}
