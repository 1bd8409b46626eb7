/*
 * A usable inventory item that turns every Treasure tile on the match grid into an explosion piece
 * when clicked. It first scans the grid, and if no Treasure tile exists it returns before
 * decrementQuantity, so nothing is spent. Otherwise it spends one use, plays the sound, cancels
 * item mode and starts the enemy turn, and only then spawns an explosion at each Treasure
 * position.
 */
using UnityEngine;

public class MoneyBombItem : InventoryItem
{
    public GameObject explosionPrefab;
    public AudioClip explosionSound;

    public override void mouseClicked()
    {
        bool hasAtLeastOneTreasure = false;
        for (int i = 0; i < MatchManager.instance.gridWidth; i++)
        {
            for (int j = 0; j < MatchManager.instance.gridHeight; j++)
            {
                MatchTile tile = MatchManager.instance.getTile(new Vector2(i, j));
                if (tile != null && tile.matchType == MatchTile.MatchType.Treasure)
                {
                    hasAtLeastOneTreasure = true;
                    // The break leaves only the inner row loop; the outer loop keeps scanning, but
                    // nothing can clear the flag once it is set.
                    break;
                }
            }
        }
        if (!hasAtLeastOneTreasure)
        {
            return;
        }
        decrementQuantity();

        GlobalAudio.instance.audio.PlayOneShot(explosionSound);
        MatchManager.instance.itemCancelButtonPressed();
        MatchManager.instance.startEnemyTurn();

        for (int i = 0; i < MatchManager.instance.gridWidth; i++)
        {
            for (int j = 0; j < MatchManager.instance.gridHeight; j++)
            {
                MatchTile tile = MatchManager.instance.getTile(new Vector2(i, j));
                if (tile != null && tile.matchType == MatchTile.MatchType.Treasure)
                {
                    // Grid indices are converted with toActualCoord before they go into the
                    // piece's x and y, so each explosion lands on that cell's position.
                    Vector2 actualCoord = MatchManager.instance.toActualCoord(new Vector2(i, j));

                    GameObject explosionObject = Instantiate(explosionPrefab) as GameObject;
                    explosionObject.transform.parent = MatchManager.instance.transform;
                    explosionObject.transform.localScale = Vector3.one;

                    // These explosion pieces are parented to the manager and initialised, but
                    // unlike the row bombs they are not passed to addToCurrentGrid.
                    MatchPiece part = explosionObject.GetComponent<MatchPiece>();
                    part.x = actualCoord.x;
                    part.y = actualCoord.y;
                    part.init();
                }
            }
        }
    }
}
