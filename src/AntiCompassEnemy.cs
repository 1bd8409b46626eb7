/*
 * Punishes the player for any clue showing on a BigCompass or BiggestCompass tile; Computer tiles
 * are ignored. Each step scans the grid, and one visible clue triggers a taunt, a damage
 * subtraction from health, hurt feedback and a screen shake. When its turn ends, every visible
 * clue on those two tile kinds is turned off through MatchCompassNode.
 */
using UnityEngine;

public class AntiCompassEnemy : MatchEnemy {

	public string[] enemyTurnOffPhrases; // May be null

	public override void endTurn() {
		base.endTurn();

		// Deactivate any active clues
		for (int x = 0; x < MatchManager.instance.gridWidth; x++) {
			for (int y = 0; y < MatchManager.instance.gridHeight; y++) {
				MatchTile tile = MatchManager.instance.getTile(new Vector2(x,y));
				if (tile != null) {
					if (tile.matchType == MatchTile.MatchType.BigCompass ||
					    tile.matchType == MatchTile.MatchType.BiggestCompass) {
						if ((tile as MatchCompassNode).clueIsVisible())
							(tile as MatchCompassNode).deactivateClue();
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
					if (tile.matchType == MatchTile.MatchType.BigCompass ||
					    tile.matchType == MatchTile.MatchType.BiggestCompass) {
						if ((tile as MatchCompassNode).clueIsVisible())
							clueVisible = true;
					}
				}
			}
		}

		// The penalty is applied once per step, whether one clue or several are visible.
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
			
			// _nextTurnCounter is reset to 1 only when the penalty fired.
			_nextTurnCounter = 1f;
			
		}
	}

}
