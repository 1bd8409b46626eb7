/*
 * A bet the player wins when the battle grid holds any Garbage tile.
 */
using UnityEngine;

public class SpamBetEnemy : BetEnemy 
{
    public override bool didWinBet()
    {
        int numGarbage = 0;

        MatchTile.MatchType[,] grid = DungeonGridManager.dungInstance.battleGrid;
        for (int i = 0; i < grid.GetLength(0); ++i)
        {
            for (int j = 0; j < grid.GetLength(1); ++j)
            {
                MatchTile.MatchType tile = grid[i, j];
                if (tile == MatchTile.MatchType.Garbage)
                {
                    ++numGarbage;
                }
            }
        }

        // The count is published for scrolling text: with 3 garbage tiles it is "3" and the bet is
        // won, and with 0 it is "0" and lost.
        BasicScrollingText.CUSTOM_VAL_0 = numGarbage.ToString();
        return numGarbage > 0;
    }
}
