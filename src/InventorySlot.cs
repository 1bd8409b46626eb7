using UnityEngine;

/// <summary>
/// One item slot of the inventory or the item bank; holds at most one item (a stack of one itemID),
/// or null when empty. The item in it keeps quantityText up to date; whoever takes the item out
/// hides the text.
/// </summary>
public class InventorySlot : MonoBehaviour
{
	public tk2dTextMesh quantityText;

	protected InventoryItem _item;
	public InventoryItem item
	{
		get { return _item; }
		set { _item = value; }
	}
}
