/*
 * Base class for purchasable programs. It holds the cost and label, registers with the grid and an
 * inventory on Start, and sends a click either to a bank transfer or to programPressed. A single
 * static selectedProgram is shared by all programs: assigning it cancels the previous one and
 * selects the new one, and subclasses use this to enter and leave targeting modes. The item-get
 * animation runs flyFromItemGetToSlot and then, through an iTween callback, snapIntoSlot, which
 * restores the label.
 */
using UnityEngine;

public class Program : MonoBehaviour
{
	protected static Program _selectedProgram = null;

	public string programID;
	public int cost = 500;

	public bool snapWhenReceived = true;
	public bool addToProgramInventory = true;

	public tk2dTextMesh programText;

	public bool useDatabase;

	protected ProgramInventorySlot _ourSlot;
	public ProgramInventorySlot ourSlot
	{
		get { return _ourSlot; }
		set { _ourSlot = value; }
	}

	public bool inBank
	{
		// True when the slot holding this program is a direct child of the hub's program bank,
		// that is, when the program's grandparent is the bank.
		get { return transform.parent != null && transform.parent.parent == PersistentHubManager.instance.programBank.transform; }
	}

	protected bool initialized;

	protected Transform _itemGetSlot;
	public Transform itemGetSlot
	{
		get { return _itemGetSlot; }
		set { _itemGetSlot = value; }
	}

	protected string _itemGetString;
	public string itemGetString
	{
		get { return _itemGetString; }
		set { _itemGetString = value; }
	}

	protected string _initString;

	public static Program selectedProgram
	{
		get { return _selectedProgram;  }
		set
		{
			// Assigning the program that is already selected does nothing, so onSelect and
			// onCancel are not repeated.
			if (_selectedProgram != value)
			{
				if (_selectedProgram != null && _selectedProgram != value)
					_selectedProgram.onCancel();

				_selectedProgram = value;
				if (_selectedProgram != null)
					_selectedProgram.onSelect();
			}
		}
	}

	protected bool _selected;
	public bool selected
	{
		get { return _selected;  }
	}

	public string description
	{
		get { return ItemDatabase.getAttribute(programID, "Description"); }
	}

	public string descriptiveName
	{
		get { return ItemDatabase.getAttribute(programID, "Singular Name"); }
	}

	public virtual void beginPlayerTurn()
	{

	}

	public virtual void endPlayerTurn()
	{

	}

	public virtual void onSelect()
	{
		_selected = true;
	}

	public virtual void onCancel()
	{
		_selected = false;
	}

	public virtual void turnOffObjs()
	{
		// Disables every renderer in this object's hierarchy; the inner loop reaches the same
		// child renderers more than once.
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			foreach (Renderer r2 in r.GetComponentsInChildren<Renderer>())
			{
				r2.enabled = false;
			}
		}
	}

	public virtual void flyFromItemGetToSlot()
	{
		transform.position = new Vector3(itemGetSlot.position.x, itemGetSlot.position.y, transform.position.z);
		// The label is saved before it is replaced so that snapIntoSlot can put it back.
		_initString = programText.text;
		programText.text = itemGetString;

		turnOnObjs();
		// Tweens local x and y to 0, the centre of the parent slot, over 0.5 s; when it finishes,
		// iTween calls snapIntoSlot by name on this object.
		iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.5f, "oncompletetarget", gameObject, "oncomplete", "snapIntoSlot"));
	}

	public virtual void turnOnObjs()
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			foreach (Renderer r2 in r.GetComponentsInChildren<Renderer>())
			{
				r2.enabled = true;
			}
		}
	}

	public virtual void snapIntoSlot()
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			foreach (Renderer r2 in r.GetComponentsInChildren<Renderer>())
			{
				r2.enabled = true;
			}
		}

		transform.localPosition = new Vector3(0f, 0f, -0.1f);

		// When the program lands in the bank, the bank object is also tweened to x = -48 over 0.5
		// s.
		if (inBank)
			iTween.MoveTo(PersistentHubManager.instance.programBank.gameObject, iTween.Hash("x", -48, "time", 0.5f));

		programText.text = _initString;
		DungeonGridManager.dungInstance.itemGetWindow.playDiskInsertSound();
	}

	public virtual void Start()
	{
		// The flag limits the database load, grid registration and inventory insertion to the
		// first call.
		if (initialized)
			return;

		initialized = true;

		if (useDatabase)
		{
			// int.Parse throws if the Cost attribute is not an integer. With a cost of 500, the
			// label becomes the descriptive name plus a colon, then "$500" on a second line.
			cost = int.Parse(ItemDatabase.getAttribute(programID, "Cost"));
			programText.text = string.Format("{0}:\n${1}", descriptiveName, cost);
			programText.Commit();
		}

		if (GridManager.instance != null)
			GridManager.instance.addProgram(this);

		// Programs that already have a slot are not inserted again; the dungeon inventory is used
		// inside a dungeon, otherwise the hub inventory.
		if (addToProgramInventory && _ourSlot == null)
		{
			if (DungeonGridManager.dungInstance != null)
				DungeonGridManager.dungInstance.programInventory.addItem(gameObject);
			else
				PersistentHubManager.instance.programInventory.addItem(gameObject);
		}
	}

	public virtual void Update()
	{

	}

	public virtual void performSync()
	{

	}

	public virtual void programClicked()
	{
		// While the hub's bank is open, a click moves the program between bank and inventory
		// instead of running it.
		if (PersistentHubManager.instance != null && PersistentHubManager.instance.programBank.bankActive)
			programClickedDuringBank();
		else
			programPressed();
	}

	/// <summary>
	/// Moves the program between bank and inventory; the slot is cleared first so the receiving
	/// container can assign a new one. With the bank full, a program in the inventory stays.
	/// </summary>
	public virtual void programClickedDuringBank()
	{
		if (inBank)
		{
			_ourSlot = null;
			PersistentHubManager.instance.programBank.removeItem(gameObject);
			PersistentHubManager.instance.programInventory.addItem(gameObject);
		}
		else
		{
			if (!PersistentHubManager.instance.programBank.canAddItem(gameObject))
				return;
			_ourSlot = null;
			PersistentHubManager.instance.programInventory.removeItem(gameObject);
			PersistentHubManager.instance.programBank.addItem(gameObject);
		}
	}

	public virtual void programPressed()
	{

	}
}
