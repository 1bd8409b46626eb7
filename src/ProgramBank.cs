/*
 * Slot storage for program objects, one per slot with no stacking. canAddItem checks only for an
 * empty slot. addItem places the object in the first empty slot and links its Program component
 * back to that slot. removeItem empties any slot holding the object, and the lookups compare
 * Program.programID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProgramBank : MonoBehaviour
{
	public ProgramInventorySlot[] _slots;
	
	protected bool _bankActive;
	
	/// <summary>
	/// The program argument is not inspected; any free slot is enough.
	/// </summary>
	public bool canAddItem(GameObject program)
	{
        foreach (ProgramInventorySlot slot in _slots)
        {
            if (slot.program == null)
                return true;
        }
        return false;
    }
	
	public void addItem(GameObject program)
	{
        foreach (ProgramInventorySlot slot in _slots)
        {
            if (slot.program == null)
            {
                slot.program = program;
                // The slot and the Program component now point at each other; removeItem clears
                // only the slot side of this link.
                program.GetComponent<Program>().ourSlot = slot;
                program.transform.parent = slot.transform;
                program.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
                program.transform.localScale = Vector3.one;
                return;
            }
        }
    }

    /// <summary>
    /// Reads Program from the slotted object itself, while hasPermanentProgram also searches its
    /// children.
    /// </summary>
    public bool hasPermanentItem(string programID)
    {
        foreach (ProgramInventorySlot slot in _slots)
        {
            if (slot.program != null && slot.program.GetComponent<Program>().programID == programID)
                return true;
        }
        return false;
    }

	/// <summary>
	/// The object is neither destroyed nor reparented, and if it sits in several slots, each one is
	/// cleared.
	/// </summary>
	public void removeItem(GameObject programItem)
	{
		foreach (ProgramInventorySlot slot in _slots)
		{
			if (slot.program == programItem)
				slot.program = null;
		}
	}
	
    public IEnumerable<GameObject> allItems()
    {
        foreach (ProgramInventorySlot slot in _slots)
        {
            if (slot.program != null)
                yield return slot.program;
        }
    }
	
    public bool hasPermanentProgram(string programID)
    {
        foreach (ProgramInventorySlot slot in _slots)
        {
            if (slot.program != null && slot.program.GetComponentInChildren<Program>().programID == programID)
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
