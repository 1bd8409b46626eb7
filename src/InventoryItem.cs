using UnityEngine;

/// <summary>
/// Base of every item: its ID, how many are held, the slot it sits in and the hooks the inventory
/// and the battle call. Names and description come from the item database. A newly made item puts
/// itself into the current inventory when it starts, unless whoever made it has already placed it.
/// </summary>
public class InventoryItem : MonoBehaviour
{
	/// <summary>
	/// How much bigger an item is drawn while the mouse is held down on it.
	/// </summary>
	protected const float PRESSED_SCALE = 1.2f;

	public string itemID;
	public int quantity = 1;
	public bool usesQuantity;

	/// <summary>
	/// Permanent items survive leaving a network; all others are deleted on the way out.
	/// </summary>
	public bool isPermanent;

	protected InventorySlot _ourSlot;
	public InventorySlot ourSlot
	{
		get { return _ourSlot; }
		set { _ourSlot = value; }
	}

	public bool inSlot
	{
		get { return _ourSlot != null; }
	}

	/// <summary>
	/// Set by items while the player is choosing where to place them.
	/// </summary>
	protected bool _selected;

	/// <summary>
	/// The scale the item goes back to when it is no longer pressed.
	/// </summary>
	protected Vector3 _oldScale;
	protected bool _pressed;

	protected string _singularName;
	public string singularName
	{
		get { return _singularName; }
	}

	protected string _pluralName;
	public string pluralName
	{
		get { return _pluralName; }
	}

	/// <summary>
	/// The database description, with the token COST replaced by the item's "Cost".
	/// </summary>
	public virtual string description
	{
		get { return ItemDatabase.getAttribute(itemID, "Description").Replace("COST", ItemDatabase.getAttribute(itemID, "Cost")); }
	}

	/// <summary>
	/// Reads the names once; the plural is the singular name with an "s".
	/// </summary>
	public virtual void Awake()
	{
		_singularName = ItemDatabase.getAttribute(itemID, "Singular Name");
		_pluralName = _singularName + "s";
	}

	public virtual void Start()
	{
		_oldScale = transform.localScale;

		// An item already given a slot (loaded, or forced in) stays where it was put.
		if (_ourSlot != null)
			return;

		// The dungeon's inventory comes first, then the battle's, then the hub's.
		Inventory inventory = null;
		if (DungeonGridManager.dungInstance != null)
			inventory = DungeonGridManager.dungInstance.inventoryWindow;
		else if (MatchManager.instance != null)
			inventory = MatchManager.instance.inventoryWindow;
		else if (PersistentHubManager.instance != null)
			inventory = PersistentHubManager.instance.inventory;

		if (inventory == null)
			return;

		// With no room, a permanent item goes to the item bank, as the item get window tells the
		// player; any other item is left behind where it was found, so this copy is removed.
		if (inventory.canAddItem(this))
			inventory.addItem(this);
		else if (isPermanent && PersistentHubManager.instance != null)
			PersistentHubManager.instance.itemBank.addItem(this);
		else
			Destroy(gameObject);
	}

	/// <summary>
	/// Shows the quantity on the slot for counted items, and grows the item while it is pressed
	/// where it can be clicked.
	/// </summary>
	public virtual void Update()
	{
		if (_ourSlot == null)
			return;

		tk2dTextMesh quantityText = _ourSlot.quantityText;
		quantityText.gameObject.SetActive(usesQuantity);
		if (usesQuantity)
		{
			string text = string.Format("x{0}", quantity);
			if (quantityText.text != text)
			{
				quantityText.text = text;
				quantityText.Commit();
			}
		}

		bool pressed = InputMan.mouseHeld && !cantClick() && mouseOver();
		if (pressed != _pressed)
		{
			_pressed = pressed;
			transform.localScale = pressed ? _oldScale * PRESSED_SCALE : _oldScale;
		}
	}

	/// <summary>
	/// A plain item has no use of its own.
	/// </summary>
	public virtual void mouseClicked()
	{
		MatchManager.instance.playNothingSound();
	}

	/// <summary>
	/// A plain item cannot be put on the board.
	/// </summary>
	public virtual void placeItem(Vector2 itemGridPos)
	{
		MatchManager.instance.playNothingSound();
	}

	public virtual void cancelPlacingItem()
	{
		_selected = false;
	}

	/// <summary>
	/// Called on each settled battle turn while the item holds the board locked; an item with no
	/// turns of its own lets the board go.
	/// </summary>
	public virtual void performTurn()
	{
		MatchManager.instance.itemLocked = false;
	}

	/// <summary>
	/// True blocks the click. An item can only be clicked from its slot, while the item bank is
	/// open or the battle's inventory is open.
	/// </summary>
	public virtual bool cantClick()
	{
		bool waitingForInventory = false;

		if (PersistentHubManager.instance != null && inSlot && PersistentHubManager.instance.itemBank.bankActive)
			waitingForInventory = true;

		if (MatchManager.instance != null && inSlot && MatchManager.instance.currentState == MatchManager.GameState.ITEM_STATE)
			waitingForInventory = true;

		return !waitingForInventory;
	}

	/// <summary>
	/// Spends one; the last one leaves its slot and is destroyed.
	/// </summary>
	public void decrementQuantity()
	{
		quantity--;
		if (quantity <= 0)
		{
			_ourSlot.item = null;
			_ourSlot.quantityText.gameObject.SetActive(false);
			_ourSlot = null;
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Whether the item's collider is the first thing on the "InventoryItem" layer under the mouse.
	/// </summary>
	protected bool mouseOver()
	{
		return Inventory.itemUnderMouse() == this;
	}
}
