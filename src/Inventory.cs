using UnityEngine;

/// <summary>
/// The player's item window: slots like the item bank's, where items with the same itemID stack.
/// The hub owns it; the dungeon and the battle borrow it. A click on an item moves it between
/// inventory and bank while the bank is open, and otherwise uses it.
/// </summary>
public class Inventory : ItemBank
{
	/// <summary>
	/// Puts the item in even when every slot is taken: the last disposable item makes room (the
	/// last item when all are permanent). A pushed-out permanent item goes to the item bank if it
	/// has room; anything else pushed out is destroyed.
	/// </summary>
	public void forciblyAddItem(InventoryItem item)
	{
		if (!canAddItem(item))
		{
			InventorySlot slot = _slots[_slots.Length - 1];
			for (int i = _slots.Length - 1; i >= 0; i--)
			{
				if (!_slots[i].item.isPermanent)
				{
					slot = _slots[i];
					break;
				}
			}

			InventoryItem oldItem = slot.item;
			slot.item = null;
			slot.quantityText.gameObject.SetActive(false);
			oldItem.ourSlot = null;

			ItemBank bank = null;
			if (PersistentHubManager.instance != null)
				bank = PersistentHubManager.instance.itemBank;

			if (oldItem.isPermanent && bank != null && bank.canAddItem(oldItem))
				bank.addItem(oldItem);
			else
				Destroy(oldItem.gameObject);
		}

		addItem(item);
	}

	public bool containsDisposableItem()
	{
		foreach (InventoryItem item in allItems())
		{
			if (!item.isPermanent)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Destroys every item that is not permanent and empties its slot.
	/// </summary>
	public void discardAllItems()
	{
		foreach (InventorySlot slot in _slots)
		{
			if (slot.item != null && !slot.item.isPermanent)
			{
				Destroy(slot.item.gameObject);
				slot.item = null;
				slot.quantityText.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// The battle's item button: the window slides up and the battle waits for an item.
	/// </summary>
	public void openInventory()
	{
		MatchManager.instance.currentState = MatchManager.GameState.ITEM_STATE;
		iTween.MoveTo(gameObject, iTween.Hash("y", -11.375f, "time", 0.25f));
	}

	/// <summary>
	/// Closes the battle's inventory for good, after an item is used or the close button is
	/// pressed; the battle runs again.
	/// </summary>
	public void closeActuallyPressed()
	{
		MatchManager.instance.currentState = MatchManager.GameState.RUN_STATE;
		iTween.MoveTo(gameObject, iTween.Hash("y", -59.375f, "time", 0.5f));
	}

	/// <summary>
	/// An item is being placed on the board: the window slides out of the way while the player
	/// aims.
	/// </summary>
	public void placingItem()
	{
		MatchManager.instance.currentState = MatchManager.GameState.PLACE_ITEM_STATE;
		iTween.MoveTo(gameObject, iTween.Hash("y", -59.375f, "time", 0.25f));
	}

	/// <summary>
	/// Back from placing to choosing an item: the window comes up again.
	/// </summary>
	public void cancelPlacingItem()
	{
		MatchManager.instance.currentState = MatchManager.GameState.ITEM_STATE;
		iTween.MoveTo(gameObject, iTween.Hash("y", -11.375f, "time", 0.25f));
	}

	void Update()
	{
		if (PersistentHubManager.instance != null && PersistentHubManager.instance.gameLocked)
			return;

		if (!InputMan.mouseUp)
			return;

		InventoryItem item = itemUnderMouse();
		if (item == null || item.cantClick())
			return;

		if (PersistentHubManager.instance != null && PersistentHubManager.instance.itemBank.bankActive)
			itemClickedDuringBank(item);
		else
			item.mouseClicked();
	}

	/// <summary>
	/// The item under the mouse on the "InventoryItem" layer, in this window or in the bank; null
	/// when there is none.
	/// </summary>
	public static InventoryItem itemUnderMouse()
	{
		RaycastHit hit;
		// Ray is limited to 1000 units, as for programs.
		if (InputMan.mouseHovering && Physics.Raycast(InputCamera.main.ScreenPointToRay(InputMan.mousePosition), out hit, 1000f, 1 << LayerMask.NameToLayer("InventoryItem")))
		{
			// The hit collider may sit on a child of the item.
			return hit.transform.GetComponentInParent<InventoryItem>();
		}
		return null;
	}

	/// <summary>
	/// Moves the item from this window to the bank or back; nothing happens when the other side
	/// has no room. The old slot is emptied first so the receiving side can give it a new one.
	/// </summary>
	protected void itemClickedDuringBank(InventoryItem item)
	{
		ItemBank receiver = PersistentHubManager.instance.itemBank;
		foreach (InventorySlot slot in PersistentHubManager.instance.itemBank._slots)
		{
			if (slot == item.ourSlot)
				receiver = this;
		}

		if (!receiver.canAddItem(item))
			return;

		item.ourSlot.item = null;
		item.ourSlot.quantityText.gameObject.SetActive(false);
		item.ourSlot = null;
		receiver.addItem(item);
	}
}
