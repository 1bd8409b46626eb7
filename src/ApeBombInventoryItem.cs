/*
 * Sells a tile placement during a match. Clicking the item enters placement mode, and placeItem
 * spends money to drop a tilePrefab piece on the chosen cell. Awake reads the price and the text
 * from ItemDatabase. The _selected flag links mouseClicked, Update and cancelPlacingItem, so the
 * cost label follows the reticle only while placing.
 */
using UnityEngine;

public class ApeBombInventoryItem : InventoryItem {
    public AudioClip spentSound;
    public Sprite apeBombSprite;
    public GameObject tilePrefab;
    /// <summary>
    /// Inspector default only: Awake overwrites it with the database Cost, and int.Parse throws if
    /// that attribute is not a whole number.
    /// </summary>
    public int moneyCost = 100;
    
    protected string _description;
    public override string description {
        get { return _description; }
    }
    
    public override void Awake() {
        base.Awake();
        moneyCost = int.Parse(ItemDatabase.getAttribute(itemID, "Cost"));
        // Every COST placeholder is replaced by the parsed price, so with Cost "250" the text
        // "Spend COST" reads "Spend 250".
        _description = ItemDatabase.getAttribute(itemID, "Description").Replace("COST", moneyCost.ToString());
    }
    
    public override void mouseClicked() {
        _selected = true;
        MatchManager.instance.startPlaceItem(this);
        MatchManager.instance.hoverItem.sprite = apeBombSprite;
        
        MatchManager.instance.hoverItem.renderer.enabled = true;
    }
    
    public override void placeItem(Vector2 itemGridPos) {
        // Having exactly the cost is enough: with 100 money and cost 100 the purchase goes through
        // and leaves 0. On refusal _selected stays true, so another cell can still be picked.
        if (MatchManager.instance.money < moneyCost) {
            MatchManager.instance.resourcesText.startPulse();
            MatchManager.instance.playNothingSound();
            return;
        }
        MatchTile currentTile = MatchManager.instance.getTile(itemGridPos);
        // An empty cell is allowed. Only an occupied cell whose tile refuses replacement is
        // rejected, and both checks run before any money is taken.
        if (currentTile != null && !currentTile.canReplace) {
            MatchManager.instance.playNothingSound();
            return;
        }

        MatchManager.instance.money -= moneyCost;
        
        GameObject newTextObj = Instantiate(MatchManager.instance.moneyGainFlyTextPrefab) as GameObject;
        FlyText fly = newTextObj.GetComponent<FlyText>();
        // The fly text starts at the cost label's x and y but keeps its own prefab z, then flies
        // to the money counter.
        newTextObj.transform.position = new Vector3(MatchManager.instance.resourcesText.transform.position.x, MatchManager.instance.resourcesText.transform.position.y, newTextObj.transform.position.z);
        fly.target = MatchManager.instance.moneyText.gameObject;
        fly.setText(string.Format("-${0}", moneyCost));
        GlobalAudio.instance.audio.PlayOneShot(spentSound);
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
        // Placing the item uses up the player's move, and the enemy turn starts only after the
        // item UI is reset.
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
            MatchManager.instance.resourcesText.setText(string.Format("-${0}", moneyCost));
            MatchManager.instance.resourcesText.setAlpha(1f);
        }
    }
}
