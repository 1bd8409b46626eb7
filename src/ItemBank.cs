/*
 * Slot-based item storage that stacks items by itemID. canAddItem accepts an item when any slot is
 * empty or already holds the same itemID. addItem first merges the quantity into a matching slot
 * and destroys the incoming object; otherwise it parents the item into the first empty slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemBank : MonoBehaviour
{
	public InventorySlot[] _slots;
	
	protected bool _bankActive;

    public bool canAddItem(InventoryItem item)
    {
        // Example: with slots [A ×3, empty], an A item merges and any other item takes the empty
        // slot; with no empty slot, only A fits.
        foreach (InventorySlot slot in _slots)
        {
            if (slot.item == null)
                return true;
            if (slot.item.itemID == item.itemID)
                return true;
        }
        return false;
    }
	
	public void addItem(InventoryItem item)
	{
        foreach (InventorySlot slot in _slots)
        {
            if (slot.item != null && slot.item.itemID == item.itemID)
            {
                // Example: adding A ×2 to a slot holding A ×3 leaves A ×5 and destroys the added
                // object.
                slot.item.quantity += item.quantity;
                GameObject.Destroy(item.gameObject);
                return;
            }
        }
        
        // This loop runs only when no slot holds the same itemID; if no slot is empty either, the
        // item is left untouched.
        foreach (InventorySlot slot in _slots)
        {
            if (slot.item == null)
            {
                slot.item = item;
                // The item is moved under the slot, 0.1 lower on z at unit scale, and put on the
                // InventoryItem layer.
                item.transform.parent = slot.transform;
                item.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
                item.transform.localScale = Vector3.one;
                item.ourSlot = slot;
                item.gameObject.layer = LayerMask.NameToLayer("InventoryItem");
                return;
            }
        }
    }

    public IEnumerable<InventoryItem> allItems()
    {
        foreach (InventorySlot slot in _slots)
        {
            if (slot.item != null)
                yield return slot.item;
        }
    }

    public bool hasPermanentItem(string itemID)
    {
        foreach (InventorySlot slot in _slots)
        {
            if (slot.item != null && slot.item.itemID == itemID)
                return true;
        }
        return false;
    }
	
	public bool bankActive
	{
		get
		{
			return _bankActive;
		}
		set
		{
			_bankActive = value;
		}
	}
}
