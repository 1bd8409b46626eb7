/*
 * Punishes the player for a visible clue on any Computer tile. Each step scans the grid; if any
 * clue shows, it posts a taunt, subtracts damage from health, plays hurt feedback and shakes the
 * camera. When its turn ends, every visible Computer clue is turned off.
 */
using UnityEngine;

public class AntiComputerEnemy : MatchEnemy {

	public string[] enemyTurnOffPhrases; // May be null

	public override void endTurn() {
		base.endTurn();

		// Deactivate any active clues
		for (int x = 0; x < MatchManager.instance.gridWidth; x++) {
			for (int y = 0; y < MatchManager.instance.gridHeight; y++) {
				MatchTile tile = MatchManager.instance.getTile(new Vector2(x,y));
				// Only Computer tiles are cast to MatchComputerNode; other tile kinds are skipped.
				if (tile != null && tile.matchType == MatchTile.MatchType.Computer)
					if ((tile as MatchComputerNode).clueIsVisible())
						(tile as MatchComputerNode).deactivateClue();
			}
		}
	}
	
	protected override void takeStep() {
		bool clueVisible = false;
		for (int x = 0; x < MatchManager.instance.gridWidth; x++) {
			for (int y = 0; y < MatchManager.instance.gridHeight; y++) {
				MatchTile tile = MatchManager.instance.getTile(new Vector2(x,y));
				if (tile != null && tile.matchType == MatchTile.MatchType.Computer)
					if ((tile as MatchComputerNode).clueIsVisible())
						clueVisible = true;
			}
		}
	
		// Only one penalty is applied per step, however many clues are showing.
		if (clueVisible) {
			
			// Post taunts to peacock
			if (enemyTurnOffPhrases == null || enemyTurnOffPhrases.Length == 0) {
				MatchManager.instance.activateEnemyTauntWindow(_name);
			} else {
				MatchManager.instance.activateEnemyTauntWindow(_name,GlobalFuncs.getRandom(enemyTurnOffPhrases));
			}
			
			MatchManager.instance.health -= damage;
			audio.PlayOneShot(hurtSound);
			MatchManager.instance.sleep(0.8f);
			MatchManager.instance.flash(0.2f);

			Camera.main.GetComponent<ScreenShake>().bigShake();

			_nextTurnCounter = 1f;
		}
	}

}
