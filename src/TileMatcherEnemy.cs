/*
 * A match enemy that moves one tile of tileTypeToMatch per step by swapping it with a neighbour.
 * It scans for the first such tile whose neighbour in the chosen direction has a different type.
 * It then sets both tiles' nextPoint so they trade places, and ends its turn once the grid
 * settles.
 */
using UnityEngine;

public class TileMatcherEnemy : MatchEnemy {
    public MatchTile.MatchType tileTypeToMatch;
    
    protected override void takeStep() {
        MatchTile theSelectedOne = null;
        MatchPiece.Dir dirToMatch = MatchPiece.Dir.DOWN;
        for (int x = 0; x < MatchManager.instance.gridWidth; ++x) {
            if (theSelectedOne != null) break;
            // Rows start at 1 because each candidate is compared with the cell at y - 1.
            for (int y = 1; y < MatchManager.instance.gridHeight; ++y) {
                Vector2 pos = new Vector2(x, y);
                MatchTile t = MatchManager.instance.getTile(pos);
                if (t == null || t.matchType != tileTypeToMatch) continue;
                MatchTile tBefore = MatchManager.instance.getTile(new Vector2(x, y - 1));
                // The y - 1 neighbour is tried first and keeps the default DOWN direction. The
                // sideways neighbours are tried only if that one already matches.
                if (tBefore == null || tBefore.matchType != tileTypeToMatch) {
                    theSelectedOne = t;
                    break;
                }
                // Tiles in the left half look right and the rest look left. With width 6, columns
                // 0 to 3 check x + 1 and columns 4 and 5 check x - 1.
                if (x <= MatchManager.instance.gridWidth / 2) {
                    MatchTile tRight = MatchManager.instance.getTile(new Vector2(x + 1, y));
                    if (tRight == null || tRight.matchType != tileTypeToMatch) {
                        theSelectedOne = t;
                        dirToMatch = MatchPiece.Dir.RIGHT;
                        break;
                    }            
                } else {
                    MatchTile tLeft = MatchManager.instance.getTile(new Vector2(x - 1, y));
                    if (tLeft == null || tLeft.matchType != tileTypeToMatch) {
                        theSelectedOne = t;
                        dirToMatch = MatchPiece.Dir.LEFT;
                        break;
                    }
                }
            }
        }
        if (theSelectedOne == null) {
            // Row 0 is scanned only if nothing was found, comparing each tile with its right
            // neighbour. Stopping at gridWidth - 2 keeps x + 1 inside the grid.
            for (int x = 0; x < MatchManager.instance.gridWidth - 1; ++x) {
                MatchTile t = MatchManager.instance.getTile(new Vector2(x, 0));
                if (t == null || t.matchType != tileTypeToMatch) continue;
                MatchTile tBefore = MatchManager.instance.getTile(new Vector2(x + 1, 0));
                if (tBefore == null || tBefore.matchType != tileTypeToMatch) {
                    theSelectedOne = t;
                    dirToMatch = MatchPiece.Dir.RIGHT;
                    break;
                }
            }
        }
        if (theSelectedOne == null) {
            endTurn();
            return;
        }
        
        Vector2 newPoint = MatchPiece.pointFromDir(theSelectedOne.gridPos, dirToMatch);
        theSelectedOne.nextPoint = newPoint;
        MatchTile tile = MatchManager.instance.getTile(newPoint);
        if (tile != null) {
            tile.nextPoint = theSelectedOne.gridPos;
        }
        audio.PlayOneShot(walkSound);
        _endTurnOnSettle = true;
        _gridSettled = false;
    }
}
