/*
 * A fixed array of program slots that holds program objects and shows a hover tooltip for them.
 * addItem puts a program into the first empty slot, reparents it there and registers it with the
 * dungeon manager when one exists; when every slot is full it sends the program to the hub's
 * program bank. removeItem empties the matching slots and unregisters the program. allItems and
 * hasPermanentItem read the same slots, and Update raycasts the mouse against the Program layer to
 * fill and position the description window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProgramInventory : MonoBehaviour
{
    public ProgramInventorySlot[] _slots;

    public Transform programHoverWindow;
    public tk2dTextMesh programHoverText;

    public bool canAddItem(GameObject programItem)
    {
        foreach (ProgramInventorySlot slot in _slots)
        {
            if (slot.program == null)
            {
                return true;
            }
        }
        return false;
    }

    public void addItem(GameObject programItem)
    {
        for (int i = 0; i < _slots.Length; i++)
        {
            ProgramInventorySlot slot = _slots[i];
            if (slot.program == null)
            {
                slot.program = programItem;
                // The Program gets a back reference to its slot, so slot and program point at each
                // other until removeItem clears the slot side.
                programItem.GetComponent<Program>().ourSlot = slot;
                programItem.transform.parent = slot.transform;
                // The local z of -0.1 puts the program slightly in front of its slot.
                programItem.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                programItem.transform.localScale = Vector3.one;

                if (DungeonGridManager.dungInstance != null)
                {
                    DungeonGridManager.dungInstance.addProgram(programItem.GetComponent<Program>());
                }
                return;
            }
        }

        // When all slots are full the program goes to the program bank; with no hub manager it is
        // neither placed nor stored.
        if (PersistentHubManager.instance != null)
        {
            PersistentHubManager.instance.programBank.addItem(programItem);
        }
    }

    public void removeItem(GameObject programItem)
    {
        // Every slot holding this object is cleared, not only the first, and the Program's ourSlot
        // is left as it was.
        foreach (ProgramInventorySlot slot in _slots)
        {
            if (slot.program == programItem)
            {
                slot.program = null;
            }
        }

        // The dungeon unregistration runs even when no slot held the program.
        if (DungeonGridManager.dungInstance != null)
        {
            DungeonGridManager.dungInstance.removeProgram(programItem.GetComponent<Program>());
        }
    }

    //Is a permanent program in an active slot
    public bool hasPermanentItem(string programID)
    {
        foreach (ProgramInventorySlot slot in _slots)
        {
            if (slot.program == null)
            {
                Debug.Log("HELLO!");
            }
            if (slot.program != null && slot.program.GetComponent<Program>().programID == programID)
            {
                return true;
            }
        }
        Debug.Log(programID);
        return false;
    }

    /// <summary>
    /// Lazily yields the occupied slots in array order, skipping empty ones, so an all-empty
    /// inventory yields nothing.
    /// </summary>
    public IEnumerable<GameObject> allItems()
    {
        foreach (ProgramInventorySlot slot in _slots)
        {
            if (slot.program != null)
            {
                yield return slot.program;
            }
        }
    }

    void Update()
    {
        if (programHoverWindow == null) { return; }
        // In the hub the tooltip is hidden outside the Bank state without returning, so the
        // raycast below still runs. In the dungeon the frame ends unless the state is RUN_STATE or
        // ITEM_BANK_STATE.
        if (HubManager.instance != null && HubManager.instance.currentState != HubManager.HubState.Bank)
        {
            programHoverWindow.gameObject.SetActive(false);
        }
        else
        if (DungeonGridManager.dungInstance != null && DungeonGridManager.dungInstance.currentState != GridManager.GameState.RUN_STATE && DungeonGridManager.dungInstance.currentState != GridManager.GameState.ITEM_BANK_STATE)
        {
            programHoverWindow.gameObject.SetActive(false);
            return;
        }

        bool mouseHover = InputMan.mouseHovering;
        Vector3 worldMousePos = InputCamera.main.ScreenToWorldPoint(InputMan.mousePosition);
        
        RaycastHit hit;
        // The mask 1 << layer limits the ray to the Program layer, with a range of 1000 units.
        if (mouseHover && Physics.Raycast(InputCamera.main.ScreenPointToRay(InputMan.mousePosition), out hit, 1000f, 1 << LayerMask.NameToLayer("Program")))
        {
            //Find an item with this path
            Transform itemTransform = hit.transform;
            string itemDescription = string.Empty;
            // The hit collider can sit on a child object, so when it has no Program the nearest
            // Program among its parents supplies the description.
            if (itemTransform.GetComponent<Program>() != null)
            {
                itemDescription = itemTransform.GetComponent<Program>().description;
            }
            else
            {
                itemDescription = itemTransform.GetComponentInParent<Program>().description;
            }

            programHoverText.text = itemDescription;
            programHoverText.Commit();
            Vector3 objectPos = transform.InverseTransformPoint(itemTransform.transform.position);
            // The hit object's position is converted into this inventory's local space. The window
            // is placed 6.75 units to its right at the same height and keeps its own z.
            programHoverWindow.transform.localPosition = new Vector3(objectPos.x + 6.75f, objectPos.y, programHoverWindow.transform.localPosition.z);
            programHoverWindow.gameObject.SetActive(true);
        }
        else
        {
            programHoverWindow.gameObject.SetActive(false);
        }
    }
}
