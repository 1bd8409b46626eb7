/*
 * Dies on contact when the battle grid has no Probe tile. Otherwise it chats, and when the chat
 * closes it plays an alert, shows "Security Increased!", raises defconLevel on every non-activated
 * node except its own, and dies.
 */
using UnityEngine;

public class ProbeSecurity : BasicNPC {

	public ProbeSecurity() {}

	public override void performTurn () {
		// Finding the player on its tile outside its own turn counts as contact.
		if(!_isOurTurn) {
			foreach(GridPiece inhabitant in GridManager.instance.currentGridInhabitants(gridPos)) {
				if(inhabitant.hasType(PLAYER_TYPE)) {
					onCollide(inhabitant as Player);
					return;
				}
			}
		}

		base.performTurn();
	}

	public override void onCollide (Player player) {
		if(!DungeonGridManager.dungInstance.battleGridContains(MatchTile.MatchType.Probe)) {
			die();
		} else {
			GridManager.instance.player.endTurn();
			GridManager.instance.player.followingPath = false;
			DungeonEnemy.currentEnemyName = npcName;
			DungeonEnemy.currentEnemySprite = _canonicalSprite;
			DungeonGridManager.dungInstance.dungChatWindow.activateFile(npcChatFilename, npcName.ToUpper());
			DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(finishChattingPlayer);
		}
	}

	public void finishChattingPlayer() {
		GlobalAudio.instance.audio.PlayOneShot(DungeonGridManager.dungInstance.alertSound);
		DungeonGridManager.dungInstance.securityIncreaseText.setText("Security Increased!");
		DungeonGridManager.dungInstance.securityIncreaseText.doGlitchInAndOut();

		for(int x = 0; x < GridManager.instance.gridWidth; x++) {
			for(int y = 0; y < GridManager.instance.gridHeight; y++) {
				// Its own node and empty cells are skipped.
				if(gridPos == new Vector2(x,y)) {
					continue;
				}

				ComputerNode n = GridManager.instance.currentNode(new Vector2(x,y));
				if(n != null && !n.nodeActivated()) {
					(n as DungeonComputerNode).defconLevel++;
				}
			}
		}

		die();
	}
}
