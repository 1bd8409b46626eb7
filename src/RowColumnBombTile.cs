/*
 * A fragment tile whose explosion covers its whole row and whole column and then removes itself.
 * Both passes build pieces the same way: they skip off-grid cells and, while error windows exist,
 * cells under an Error-layer collider, and they register each piece with addToCurrentGrid. A
 * single sound plays for the whole blast.
 */
using UnityEngine;

public class RowColumnBombTile : MatchFragTile
{
    public override void doExplosion()
    {
        for (int i = 0; i < MatchManager.instance.gridWidth; i++)
        {
            Vector2 gridPos = new Vector2(i, _gridPos.y);
            if (!MatchManager.instance.inGrid(gridPos)) { continue; }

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

        for (int i = 0; i < MatchManager.instance.gridHeight; i++)
        {
            Vector2 gridPos = new Vector2(_gridPos.x, i);
            if (!MatchManager.instance.inGrid(gridPos)) { continue; }
            if (ErrorWindow.numErrorWindows != 0 && Physics2D.OverlapPoint(MatchManager.instance.toWorldCoord(gridPos), LayerMask.GetMask("Error")))
            {
                continue;
            }
            // The row pass already covers the tile's own cell, so the column pass skips it rather
            // than placing a second piece there; e.g. a 6×8 grid gets at most 6 + 8 − 1 = 13
            // pieces.
            if (gridPos == _gridPos) { continue; }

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
