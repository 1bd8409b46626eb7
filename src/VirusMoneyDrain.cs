/*
 * A virus that takes money from its host when the host's turn ends.
 */
using UnityEngine;

public class VirusMoneyDrain : Virus {
	
    public int moneyDrainPerTurn = 10;

    public override bool hostEndTurn()
   {
        // Only a player host loses money, moneyDrainPerTurn (10 by default) each end of turn.
        if (_hostIsPlayer)
        {
            (_host as Player).changeMoney(-moneyDrainPerTurn);
        }

       return false;
    }
}
