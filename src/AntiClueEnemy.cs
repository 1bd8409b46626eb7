/*
 * Punishes the player for any clue showing on a Computer, BigCompass or BiggestCompass tile. Each
 * step scans the whole grid. If any such tile has a visible clue, the enemy posts a taunt,
 * subtracts damage from the manager's health, plays hurt, sleep, flash and shake feedback, and
 * sets _nextTurnCounter to 1. When its turn ends, it turns off every visible clue on those tile
 * kinds.
 */
using UnityEngine;

public class AntiClueEnemy : MatchEnemy {

	public string[] enemyTurnOffPhrases; // May be null

	/// <summary>
	/// base.endTurn runs first, then the grid is swept for clues to turn off.
	/// </summary>
	public override void endTurn() {
		base.endTurn();
		
		// Deactivate any active clues
		for (int x = 0; x < MatchManager.instance.gridWidth; x++) {
			for (int y = 0; y < MatchManager.instance.gridHeight; y++) {
				MatchTile tile = MatchManager.instance.getTile(new Vector2(x,y));
				if (tile != null) {
					if (tile.matchType == MatchTile.MatchType.Computer ||
					    tile.matchType == MatchTile.MatchType.BigCompass ||
					    tile.matchType == MatchTile.MatchType.BiggestCompass) {
						if ((tile as MatchComputerNode).clueIsVisible())
							(tile as MatchComputerNode).deactivateClue();
					}
				}
			}
		}
	}

	protected override void takeStep() {
		bool clueVisible = false;
		for (int x = 0; x < MatchManager.instance.gridWidth; x++) {
			for (int y = 0; y < MatchManager.instance.gridHeight; y++) {
				MatchTile tile = MatchManager.instance.getTile(new Vector2(x,y));
				if (tile != null) {
					if (tile.matchType == MatchTile.MatchType.Computer ||
					    tile.matchType == MatchTile.MatchType.BigCompass ||
					    tile.matchType == MatchTile.MatchType.BiggestCompass) {
						if ((tile as MatchComputerNode).clueIsVisible())
							clueVisible = true;
					}
				}
			}
		}
	
		// One visible clue anywhere is enough to trigger the penalty, and the penalty is the same
		// however many clues show.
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
