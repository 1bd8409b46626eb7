/*
 * An inventory item that pushes a chosen tile several cells in one direction over successive
 * turns. placeItem records the target tile, locks item use and starts the enemy turn. Each later
 * performTurn swaps the tile with its neighbour in that direction and counts down from pushCount.
 * When the count runs out or the next cell is off the grid, it unlocks items and calls
 * decrementQuantity.
 */
using UnityEngine;

public class PushInventoryItem : InventoryItem
{
    public MatchPiece.Dir direction;
    public AudioClip moveSound;

    protected MatchTile _swapTile;
    protected int _pushCounter;
    public int pushCount = 3;

    public override void mouseClicked()
    {
        _selected = true;
        MatchManager.instance.startPlaceItem(this);
        MatchManager.instance.hoverItem.sprite = GetComponent<SpriteRenderer>().sprite;
        MatchManager.instance.hoverItem.enabled = true;
    }

    public override void placeItem(Vector2 itemGridPos)
    {
        _swapTile = MatchManager.instance.getTile(itemGridPos);
        if (_swapTile == null)
        {
            // An empty cell or an off-grid first step returns without clearing _selected, so
            // placement mode stays active.
            return;
        }

        Vector2 swapDirection = MatchPiece.pointFromDir(itemGridPos, direction);
        if (!MatchManager.instance.inGrid(swapDirection))
        {
            return;
        }

        _selected = false;
        _pushCounter = pushCount;
        MatchManager.instance.itemLocked = true;

        MatchManager.instance.inventoryWindow.closeActuallyPressed();
        MatchManager.instance.itemCloseButton.SetActive(false);
        MatchManager.instance.itemOpenButton.SetActive(true);
        MatchManager.instance.targetReticle.gameObject.SetActive(false);

        MatchManager.instance.startEnemyTurn();
    }

    public override void performTurn()
    {
        // The step is worked out from the tile's current gridPos each turn, not from the cell
        // first chosen.
        Vector2 swapDirection = MatchPiece.pointFromDir(_swapTile.gridPos, direction);
        if (_pushCounter <= 0 || !MatchManager.instance.inGrid(swapDirection))
        {
            MatchManager.instance.itemLocked = false;
            decrementQuantity();
            return;
        }
        
        // Setting nextPoint on both tiles makes the pushed tile and its neighbour trade places; if
        // the next cell is empty, the pushed tile simply moves into it. E.g. pushCount 3 gives
        // three moves, and the fourth performTurn ends the push.
        _swapTile.nextPoint = swapDirection;
        MatchTile nextTile = MatchManager.instance.getTile(swapDirection);
        if (nextTile != null)
        {
            nextTile.nextPoint = _swapTile.gridPos;
        }
        GlobalAudio.instance.audio.PlayOneShot(moveSound);

        _pushCounter--;
    }
}
