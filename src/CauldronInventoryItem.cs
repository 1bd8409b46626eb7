/*
 * A unique match item bought with energy. Start keeps a single copy across the hub inventory and
 * item bank, and files the item into whichever inventory window is present. Placement works as in
 * the other tile-dropping items: it charges _cost energy, puts a tilePrefab piece on the grid and
 * ends the player's turn. Awake reads the cost and the description from ItemDatabase.
 */
using UnityEngine;

public class CauldronInventoryItem : InventoryItem {
    public GameObject tilePrefab;
    protected int _cost;
    protected string _description;
        
    public override string description {
        get { return _description; }
    }
    
    public override void Awake() {
        base.Awake();
        // int.Parse throws if Cost is not a whole number. The same value replaces every COST
        // placeholder in the description.
        _cost = int.Parse(ItemDatabase.getAttribute(itemID, "Cost"));
        _description = ItemDatabase.getAttribute(itemID, "Description").Replace("COST", _cost.ToString());
    }
    
    public override void Start() {
        // This does not call base.Start. It records the scale itself and then handles filing the
        // item.
        _oldScale = transform.localScale;
        // An item already in a slot needs no filing.
        if (_ourSlot != null) return;
        // A new object whose itemID is already held in the inventory or the bank destroys itself,
        // so the player keeps at most one.
        foreach (InventoryItem uniqueItem in PersistentHubManager.instance.inventory.allItems()) {
            if (uniqueItem.itemID == itemID) {
                Destroy(gameObject);
                return;
            }
        }
        foreach (InventoryItem uniqueItem in PersistentHubManager.instance.itemBank.allItems()) {
            if (uniqueItem.itemID == itemID) {
                Destroy(gameObject);
                return;
            }
        }
        // Only the first manager found gets the item, checked in the order dungeon, then match,
        // then hub.
        if (DungeonGridManager.dungInstance != null) {
            DungeonGridManager.dungInstance.inventoryWindow.addItem(this);
        } else if (MatchManager.instance != null) {
            MatchManager.instance.inventoryWindow.addItem(this);
        } else if (PersistentHubManager.instance != null) {
            PersistentHubManager.instance.inventory.addItem(this);
        }
    }
    
    public override void mouseClicked() {
        _selected = true;
        MatchManager.instance.startPlaceItem(this);
        // The hover image is the item's own sprite, so its renderer must be a SpriteRenderer.
        MatchManager.instance.hoverItem.sprite = (renderer as SpriteRenderer).sprite;
        
        MatchManager.instance.hoverItem.renderer.enabled = true;
    }
    
    public override void placeItem(Vector2 itemGridPos) {
        // Having exactly the cost is enough: 3 energy buys a cost-3 cauldron and leaves 0.
        if (MatchManager.instance.energy < _cost) {
            MatchManager.instance.resourcesText.startPulse();
            MatchManager.instance.playNothingSound();
            return;
        }
        MatchTile currentTile = MatchManager.instance.getTile(itemGridPos);
        if (currentTile != null && !currentTile.canReplace) {
            MatchManager.instance.playNothingSound();
            return;
        }
        MatchManager.instance.playClickSound();
        MatchManager.instance.energy -= _cost;
        Vector2 actualPos = MatchManager.instance.toActualCoord(itemGridPos);
        
        if (currentTile != null) {
            currentTile.offTurnRemove();
        }
        
        GameObject newObj = Instantiate(tilePrefab) as GameObject;
        newObj.transform.parent = MatchManager.instance.transform;
        newObj.transform.localScale = Vector3.one;
        MatchPiece theTile = newObj.GetComponent<MatchPiece>();
        theTile.x = actualPos.x;
        theTile.y = actualPos.y;
        theTile.init();
        theTile.lastMoveTime = Time.time;
        MatchManager.instance.addToCurrentGrid(theTile);
        
        _selected = false;
        MatchManager.instance.inventoryWindow.closeActuallyPressed();
        MatchManager.instance.itemCloseButton.SetActive(false);
        MatchManager.instance.itemOpenButton.SetActive(true);
        MatchManager.instance.targetReticle.gameObject.SetActive(false);
        MatchManager.instance.startEnemyTurn();
    }
    
    public override void cancelPlacingItem() {
        _selected = false;
        MatchManager.instance.resourcesText.setAlpha(0f);
    }
    
    public override void Update() {
        base.Update();
        if (_selected) {
            Vector2 dirForReticle = (Vector2)MatchManager.instance.targetReticle.transform.localPosition;
            MatchManager.instance.resourcesText.transform.localPosition = new Vector3(dirForReticle.x, dirForReticle.y, MatchManager.instance.resourcesText.transform.localPosition.z);
            // The label shows the energy price with an e suffix, so a cost of 3 reads "3e".
            MatchManager.instance.resourcesText.setText(string.Format("{0}e", _cost));
            MatchManager.instance.resourcesText.setAlpha(1f);
        }
    }
}
