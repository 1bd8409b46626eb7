/*
 * A fragment tile whose explosion fills its whole row with explosion pieces and then removes
 * itself. Each column of the tile's row, its own cell included, gets a piece registered with
 * addToCurrentGrid. Cells off the grid are skipped, and so are cells covered by an Error-layer
 * collider while any error window is open.
 */
using UnityEngine;

public class RowBombTile : MatchFragTile
{
    public override void doExplosion()
    {
        for (int i = 0; i < MatchManager.instance.gridWidth; i++)
        {
            Vector2 gridPos = new Vector2(i, _gridPos.y);
            if (!MatchManager.instance.inGrid(gridPos)) { continue; }

            // The counter test comes first, so the physics overlap query runs only while error
            // windows exist.
            if (ErrorWindow.numErrorWindows != 0 && Physics2D.OverlapPoint(MatchManager.instance.toWorldCoord(gridPos), LayerMask.GetMask("Error")))
            {
                continue;
            }

            Vector2 actualCoord = MatchManager.instance.toActualCoord(gridPos);

            GameObject explosionObject = Instantiate(explosionPrefab) as GameObject;
            explosionObject.transform.parent = MatchManager.instance.transform;
            explosionObject.transform.localScale = Vector3.one;

            MatchPiece part = explosionObject.GetComponent<MatchPiece>();
            part.x = actualCoord.x;
            part.y = actualCoord.y;
            part.init();

            MatchManager.instance.addToCurrentGrid(part);
        }

        MatchManager.instance.playExplosionSound();
        die();
    }
}
