/*
 * An inventory item that trades match money for extra actions. Awake reads its cost and
 * description from ItemDatabase by itemID and writes the cost into the description's COST
 * placeholder. Start places the item into whichever inventory is active, unless it already has a
 * slot or an item with the same itemID already sits in the persistent inventory or item bank.
 * Clicking spends _cost money and adds cyclesGained actions, or plays the nothing sound when money
 * is short.
 */
using UnityEngine;

public class OverclockItem : InventoryItem
{
    public int cyclesGained = 2;
    public AudioClip spentSound;
    protected string _description;
    public override string description
    {
        get
        {
            return _description;
        }
    }
    protected int _cost;

    public override void Awake()
    {
        base.Awake();
        // int.Parse throws if the Cost attribute is not an integer; _cost is set before the
        // description so the text shows the amount actually charged.
        _cost = int.Parse(ItemDatabase.getAttribute(itemID, "Cost"));
        _description = ItemDatabase.getAttribute(itemID, "Description").Replace("COST", _cost.ToString());
    }

    public virtual void Start()
    {
        _oldScale = transform.localScale;

        //Already has slot, don't worry about it
        if (_ourSlot != null)
        {
            return;
        }

        //Destroy just a duplicate if one exists
        foreach (InventoryItem item in PersistentHubManager.instance.inventory.allItems())
        {
            // A matching itemID in the hub inventory or item bank means the item is already owned,
            // so this copy is destroyed and not placed.
            if (item.itemID == itemID)
            {
                Destroy(gameObject);
                return;
            }
        }
        foreach (InventoryItem item in PersistentHubManager.instance.itemBank.allItems())
        {
            if (item.itemID == itemID)
            {
                Destroy(gameObject);
                return;
            }
        }

        //Place in scene
        if (DungeonGridManager.dungInstance != null)
        {
            DungeonGridManager.dungInstance.inventoryWindow.addItem(this);
        }
        else if (MatchManager.instance != null)
        {
            MatchManager.instance.inventoryWindow.addItem(this);
        }
        else if (PersistentHubManager.instance != null)
        {
            PersistentHubManager.instance.inventory.addItem(this);
        }
    }

    public override void mouseClicked()
    {
        // The strict less-than means money exactly equal to _cost is enough; e.g. 5 money at cost
        // 5 leaves 0. This method never calls decrementQuantity.
        if (MatchManager.instance.money < _cost)
        {
            MatchManager.instance.playNothingSound();
            return;
        }
        else
        {
            MatchManager.instance.money -= _cost;
            MatchManager.instance.moneyText.startPulse();
            MatchManager.instance.actions += cyclesGained;
            MatchManager.instance.actionsText.startPulse();
            MatchManager.instance.bigActionsTextParent.doGlitchInAndOut();

            GlobalAudio.instance.audio.PlayOneShot(spentSound);
        }
    }
}
