/*
 * A bystander that waits for batteries to run low. At the start of its turn, if actions remain and
 * energy is below 2, it counts Battery tiles. Once 2 or fewer remain, it opens the
 * prepDoneFilename chat and dies when that chat closes. The base turn runs in every case.
 */
using UnityEngine;

public class BatteryVampirePrepEnemy : BystanderEnemy {

	public string prepDoneFilename = "Levels/TownAttack/energy_vampire_prep_done";
	
	public override void performOurTurn() {
		if (MatchManager.instance.actions > 0 && MatchManager.instance.energy < 2) {
			
			// Enough batteries gone?
			int numBatts = 0;
			for (int x = 0; x < MatchManager.instance.gridWidth; x++) {
				for (int y = 0; y < MatchManager.instance.gridHeight; y++) {
					MatchTile tile = MatchManager.instance.getTile(new Vector2(x,y));
					if (tile != null && tile.matchType == MatchTile.MatchType.Battery)
						numBatts++;
				}
			}
			
			if (numBatts <= 2) {
				DungeonEnemy.currentEnemySprite = _startSprite;
				DungeonEnemy.currentEnemyName = _name;
				// The close event is registered before the chat opens, so closing the window calls
				// die.
				MatchManager.instance.chatWindowCloseEvent = finishDeadChat;
				chat(prepDoneFilename,_name.ToUpper() + ".CHAT");
			}
			
		}
		
		base.performOurTurn();
	}
	
	public void finishDeadChat() {
		die();
	}
	
}
