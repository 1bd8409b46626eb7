/*
 * An inventory item that pays energy to place a tile from tilePrefab onto a chosen grid cell.
 * Awake and Start do the same cost lookup and duplicate-aware placement as OverclockItem. Clicking
 * enters placement mode through startPlaceItem and shows the item's sprite on the hover cursor.
 * While the item is selected, Update keeps a cost label beside the target reticle. placeItem
 * checks energy and replaceability, removes any existing tile, spawns and activates the new one,
 * and closes the item UI; cancelPlacingItem clears the selection and hides the label.
 */
using UnityEngine;

public class PentagramInventoryItem : InventoryItem
{
    public GameObject tilePrefab;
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
        _cost = int.Parse(ItemDatabase.getAttribute(itemID, "Cost"));
        _description = ItemDatabase.getAttribute(itemID, "Description").Replace("COST", _cost.ToString());
    }

    public override void Start()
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
        _selected = true;

        MatchManager.instance.startPlaceItem(this);

        MatchManager.instance.hoverItem.sprite = (renderer as SpriteRenderer).sprite;
        MatchManager.instance.hoverItem.enabled = true;
    }

    public override void placeItem(Vector2 itemGridPos)
    {
        // Energy is checked before the cell, so a click made without enough energy pulses the cost
        // label and returns without looking at the tile; equal energy is enough.
        if (MatchManager.instance.energy < _cost)
        {
            MatchManager.instance.resourcesText.startPulse();
            MatchManager.instance.playNothingSound();
            return;
        }

        MatchTile tile = MatchManager.instance.getTile(itemGridPos);

        // An empty cell (null tile) is accepted; only an existing tile whose canReplace is false
        // blocks placement.
        if (tile != null && !tile.canReplace)
        {
            MatchManager.instance.playNothingSound();
            return;
        }
        
        MatchManager.instance.playClickSound();
        // Energy is deducted only after both checks pass. This class never calls
        // decrementQuantity, so the item stays usable for as long as energy lasts.
        MatchManager.instance.energy -= _cost;
        
        Vector2 actualCoord = MatchManager.instance.toActualCoord(itemGridPos);

        // The old tile is removed with offTurnRemove before the new piece is created at the same
        // actual coordinates.
        if (tile != null)
        {
            tile.offTurnRemove();
        }

        GameObject tileObject = Instantiate(tilePrefab) as GameObject;
        tileObject.transform.parent = MatchManager.instance.transform;
        tileObject.transform.localScale = Vector3.one;

        MatchPiece part = tileObject.GetComponent<MatchPiece>();
        part.x = actualCoord.x;
        part.y = actualCoord.y;
        part.init();

        // lastMoveTime is stamped with the current time before the piece joins the grid, and the
        // piece is then activated as a MatchTile.
        part.lastMoveTime = Time.time;
        MatchManager.instance.addToCurrentGrid(part);
        (part as MatchTile).activateTile();

        // Unlike TileReplaceInventoryItem, a placement here does not start the enemy turn.
        _selected = false;

        MatchManager.instance.inventoryWindow.closeActuallyPressed();
        MatchManager.instance.itemCloseButton.SetActive(false);
        MatchManager.instance.itemOpenButton.SetActive(true);
        MatchManager.instance.targetReticle.gameObject.SetActive(false);
    }

    public override void cancelPlacingItem()
    {
        _selected = false;
        // Alpha 0 hides the cost label that Update shows while _selected is true.
        MatchManager.instance.resourcesText.setAlpha(0f);
    }

    public override void Update()
    {
        base.Update();

        // Each frame while selected, the label is moved to the reticle's x and y, keeps its own z,
        // and shows the cost in the form "3e" for a cost of 3.
        if (_selected)
        {
            Vector2 reticlePos = MatchManager.instance.targetReticle.transform.localPosition;
            MatchManager.instance.resourcesText.transform.localPosition = new Vector3(reticlePos.x, reticlePos.y, MatchManager.instance.resourcesText.transform.localPosition.z);
            MatchManager.instance.resourcesText.setText(string.Format("{0}e", _cost));
            MatchManager.instance.resourcesText.setAlpha(1f);
        }
    }
}
