/*
 * Lets a badge be placed only at one spot in the badge hall. A click checks the hub world, the
 * dungeon level and the player's cell, then asks the BadgeHall tutorial to register the badge. On
 * success it drops a marker piece with a zap and a sound, and closes the inventory a frame later.
 * cantClick allows clicks only while the item sits in a slot and an inventory or item screen is
 * open.
 */
using UnityEngine;
using System.Collections;

public class BadgeInventoryItem : InventoryItem {
    public AudioClip nothingSound;
    public string worldToUse = "Badgehall";
    public string levelToUse = "Levels/Endgame/badge_hall";
    public Vector2 gridPosToUse;
    public GameObject badgePlacedPrefab;
    public AudioClip appearSound;
    public GameObject ballZapPrefab;
    
    public override void mouseClicked() {
        // All conditions must hold: no match is running, the named world and level are loaded, and
        // the player stands on gridPosToUse.
        if (MatchManager.instance == null && worldToUse == PersistentHubManager.instance.levelName && levelToUse == DungeonGridManager.dungInstance.currentLevelName && GridManager.instance.player.gridPos == gridPosToUse) {
            BadgeHall instance = Tutorial.instance as BadgeHall;
            // If registration is refused, control falls through to the failure sound below, the
            // same as a click from the wrong place.
            if (instance.registerBadge(itemID)) {

                GameObject newObj = Instantiate(badgePlacedPrefab) as GameObject;
                newObj.transform.parent = GridManager.instance.transform;
                newObj.transform.localScale = Vector3.one;
                GridPiece newPiece = newObj.GetComponent<GridPiece>();
                newPiece.x = GridManager.instance.player.x;
                newPiece.y = GridManager.instance.player.y;
                
                Instantiate(ballZapPrefab, newPiece.spriteRender.transform.position - Vector3.forward, Quaternion.identity);
                GlobalAudio.instance.audio.PlayOneShot(appearSound);
                
                StartCoroutine(closeInventoryNextFrame());
                return;
            }
        }
        
        GlobalAudio.instance.audio.PlayOneShot(nothingSound);
    }
    
    protected IEnumerator closeInventoryNextFrame() {
        // Closing waits for the end of the frame, so it runs after the click that triggered it has
        // finished.
        yield return new WaitForEndOfFrame();
        
        closeInventory();
    }
    
    protected void closeInventory() {
        DungeonGridManager.dungInstance.itemCancelButtonPressed(false);
    }
    
    public override bool cantClick() {
        bool waitingForInventory = false;
        
        if (PersistentHubManager.instance != null && inSlot && PersistentHubManager.instance.itemBank.bankActive) {
            waitingForInventory = true;
        }
        
        if (DungeonGridManager.dungInstance != null && inSlot && DungeonGridManager.dungInstance.currentState == GridManager.GameState.ITEM_STATE) {
            waitingForInventory = true;
        }
        
        if (MatchManager.instance != null && inSlot && MatchManager.instance.currentState == MatchManager.GameState.ITEM_STATE) {
            waitingForInventory = true;
        }
        
        // The result is inverted, so true blocks the click. Clicks get through only for a slotted
        // item while the hub bank is active, or while a dungeon or match is in ITEM_STATE.
        return !waitingForInventory;
    }
}
