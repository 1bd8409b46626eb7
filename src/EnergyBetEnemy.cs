/*
 * The bet is won only when the last battle ended with exactly 5 energy, and that energy is shown
 * in the bet text.
 */
using UnityEngine;

public class EnergyBetEnemy : BetEnemy {
	
	public override bool didWinBet () {
		BasicScrollingText.CUSTOM_VAL_0 = DungeonGridManager.dungInstance.lastBattleEnergy.ToString();
		return DungeonGridManager.dungInstance.lastBattleEnergy == 5;
	}
}
