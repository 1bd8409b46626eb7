/*
 * A bomb tile that clears its own column. It places an explosion piece on each eligible cell of
 * that column, plays one sound and then removes itself.
 */
using UnityEngine;

public class ColumnBombTile : MatchFragTile {
    public override void doExplosion() {
        // The loop steps along y through every row of the grid.
        for (int i = 0; i < MatchManager.instance.gridHeight; ++i) {
            Vector2 checkPoint = new Vector2(_gridPos.x, i);
            if (!MatchManager.instance.inGrid(checkPoint)) continue;
            // Cells under a collider on the Error layer are spared, and the physics query runs
            // only while some error window is open.
            if (ErrorWindow.numErrorWindows != 0 && Physics2D.OverlapPoint(MatchManager.instance.toWorldCoord(checkPoint), LayerMask.GetMask("Error"))) continue;
            Vector2 explodePoint = MatchManager.instance.toActualCoord(checkPoint);
            GameObject expObj = Instantiate(explosionPrefab) as GameObject;
            expObj.transform.parent = MatchManager.instance.transform;
            expObj.transform.localScale = Vector3.one;
            MatchPiece expBlock = expObj.GetComponent<MatchPiece>();
            expBlock.x = explodePoint.x;
            expBlock.y = explodePoint.y;
            expBlock.init();
            MatchManager.instance.addToCurrentGrid(expBlock);
        }
        
        MatchManager.instance.playExplosionSound();
        
        die();
    }
}
