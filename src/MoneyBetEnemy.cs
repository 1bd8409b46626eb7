/*
 * The bet is won only when the money is a multiple of 11 but not of 5, e.g. $33 wins, $30 loses
 * with betLost11 and $55 loses with betLost5.
 */
using UnityEngine;

public class MoneyBetEnemy : BetEnemy {
	public string betLost11 = "Levels/Ratnet/moneybetlost11";
	public string betLost5 = "Levels/Ratnet/moneybetlost5";
	
	public override bool didWinBet () {
		BasicScrollingText.CUSTOM_VAL_0 = "$" + DungeonGridManager.dungInstance.money;

		if (DungeonGridManager.dungInstance.money % 11 != 0) {
			betFailedFile = betLost11;
			return false;
		}
		
		if (DungeonGridManager.dungInstance.money % 5 == 0) {
			betFailedFile = betLost5;
			return false;
		}

		return true;
	}
}
