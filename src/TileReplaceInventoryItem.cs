/*
 * An inventory item that swaps a chosen grid cell's tile for a new one from tilePrefab. Clicking
 * enters placement mode with the item's sprite on the hover cursor. placeItem refuses tiles whose
 * canReplace is false. Otherwise it spends one use, removes the old tile, spawns and registers the
 * new piece, closes the item UI and starts the enemy turn.
 */
using UnityEngine;

public class TileReplaceInventoryItem : InventoryItem
{
    public GameObject tilePrefab;
    public AudioClip replaceSound;

    public override void mouseClicked()
    {
        _selected = true;
        MatchManager.instance.startPlaceItem(this);

        MatchManager.instance.hoverItem.sprite = GetComponent<SpriteRenderer>().sprite;
        MatchManager.instance.hoverItem.enabled = true;
    }

    public override void placeItem(Vector2 itemGridPos)
    {
        // _selected is cleared before the checks, so even a refused placement deselects the item.
        _selected = false;

        Vector2 actualCoord = MatchManager.instance.toActualCoord(itemGridPos);

        //Remove any replacee if we should
        MatchTile tile = MatchManager.instance.getTile(itemGridPos);
        if (tile != null && !tile.canReplace)
        {
            MatchManager.instance.playNothingSound();
            return;
        }

        // The use is spent only after the replaceability check passes, and an empty cell counts as
        // a valid target.
        decrementQuantity();
        if (tile != null)
        {
            tile.offTurnRemove();
        }

        if (replaceSound != null)
        {
            GlobalAudio.instance.audio.PlayOneShot(replaceSound);
        }
        
        GameObject tileObject = Instantiate(tilePrefab) as GameObject;
        tileObject.transform.parent = MatchManager.instance.transform;
        tileObject.transform.localScale = Vector3.one;

        MatchPiece part = tileObject.GetComponent<MatchPiece>();
        part.x = actualCoord.x;
        part.y = actualCoord.y;
        part.init();

        part.lastMoveTime = Time.time;
        MatchManager.instance.addToCurrentGrid(part);

        MatchManager.instance.inventoryWindow.closeActuallyPressed();
        MatchManager.instance.itemCloseButton.SetActive(false);
        MatchManager.instance.itemOpenButton.SetActive(true);
        MatchManager.instance.targetReticle.gameObject.SetActive(false);

        // Placing ends the player's move, unlike PentagramInventoryItem, which pays with energy
        // and does not start the enemy turn.
        MatchManager.instance.startEnemyTurn();
    }
}
