using UnityEngine;

public class BystanderEnemy : MatchEnemy {

	/// <summary>
	/// True dies when the full turn cycle completes; false ends the battle peacefully instead.
	/// </summary>
	public bool dieOnCycleOver = true; // If false, end battle early!

	protected override void performFullTurn() {
		if (dieOnCycleOver) {
			die();
		} else { // End battle early!
			// Post a chat?
			if (enemyTauntPhrases == null || enemyTauntPhrases.Length == 0) {
				MatchManager.instance.activateEnemyDefeatedWindow(_name);
			} else {
				MatchManager.instance.activateEnemyDefeatedWindow(_name,GlobalFuncs.getRandom(enemyTauntPhrases));
			}
			MatchManager.instance.peacefulBattleEnd();
		}
	}

}
