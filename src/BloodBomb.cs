/*
 * Lets the player pay health instead of money to place a bomb tile during a match. mouseClicked
 * enters placement mode. placeItem checks health and the target cell, swaps in a tilePrefab piece
 * and passes the turn to the enemy. Update shows the hp cost at the reticle while _selected is
 * set.
 */
using UnityEngine;

public class BloodBomb : InventoryItem {
    public AudioClip hurtSound;
    public Sprite normalBombSprite;
    public GameObject tilePrefab;
    public int hpCost = 1;
    
    public override void mouseClicked() {
        _selected = true;
        MatchManager.instance.startPlaceItem(this);
        MatchManager.instance.hoverItem.sprite = normalBombSprite;
        
        MatchManager.instance.hoverItem.renderer.enabled = true;
    }
    
    public override void placeItem(Vector2 itemGridPos) {
        // The <= check means the bomb can never take the last point. At 2 health a cost of 1
        // leaves 1, while at 1 health the placement is refused.
        if (MatchManager.instance.health <= hpCost) {
            MatchManager.instance.resourcesText.startPulse();
            MatchManager.instance.playNothingSound();
            return;
        }
        MatchTile currentTile = MatchManager.instance.getTile(itemGridPos);
        // Empty cells are accepted, and an occupied cell is rejected only if its tile refuses
        // replacement. Health is untouched until both checks pass.
        if (currentTile != null && !currentTile.canReplace) {
            MatchManager.instance.playNothingSound();
            return;
        }
        
        GlobalAudio.instance.audio.PlayOneShot(hurtSound);
        MatchManager.instance.health -= hpCost;
        MatchManager.instance.flash(0.2f);
        Vector2 actualPos = MatchManager.instance.toActualCoord(itemGridPos);
        
        if (currentTile != null) {
            // The old tile leaves the grid before the new piece is registered at the same
            // coordinates.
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
        // A successful placement uses up the player's move.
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
            MatchManager.instance.resourcesText.setText(string.Format("-{0} hp", hpCost));
            MatchManager.instance.resourcesText.setAlpha(1f);
        }
    }
}
