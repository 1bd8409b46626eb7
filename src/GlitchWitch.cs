/*
 * An NPC that talks to the player only once, when the player lands on its cell outside the witch's
 * own turn or through onCollide. Closing that chat clears the mid-dungeon save and glitches into
 * the credits.
 */
using UnityEngine;

public class GlitchWitch : BasicNPC {
	protected bool _talkedToPlayerAlready;

	public override void initType () {
		base.initType ();
		_type |= GlitchWitch.WITCH_TYPE;
	}
	
	public override void performTurn () {
		// This check runs only outside the witch's turn, so a player stepping onto it starts the
		// talk, and the early return skips the base turn.
		if (!_isOurTurn) {
			foreach (GridPiece piece in GridManager.instance.currentGridInhabitants(_gridPos)) {
				if (piece.hasType(Player.PLAYER_TYPE)) {
					onCollide(piece as Player);
					return;
				}
			}
		}
		base.performTurn ();
	}
	
	public override void onCollide (Player player) {
		if (_talkedToPlayerAlready) {
			return;
		}

		_talkedToPlayerAlready = true;
		player.endTurn();
		player.followingPath = false;
		player.nextPoint = player.gridPos;
		
		DungeonEnemy.currentEnemyName = npcName;
		DungeonEnemy.currentEnemySprite = _canonicalSprite;
		DungeonGridManager.dungInstance.dungChatWindow.activateFile(npcChatFilename, npcName.ToUpper() + ".CHAT");

		// The close event chains the end of this chat to finishChattingPlayer.
		DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(finishChattingPlayer);
	}

	public void finishChattingPlayer () {
		SaveData.clearMiddleOfDungeon();
		DungeonGridManager.dungInstance.glitchToEnterCredits();
	}
}
