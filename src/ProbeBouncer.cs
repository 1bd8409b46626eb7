/*
 * Blocks the player while the battle grid holds a Probe tile. On contact it chats, and on its next
 * performTurn it moves the player to the last different tile or a neighbour. With no Probe tile it
 * shows the all-clear chat and dies when that chat closes. Contact is detected by onCollide, and
 * also by performTurn when it finds the player on its tile outside its own turn.
 */
using UnityEngine;

public class ProbeBouncer : BasicNPC {

	protected bool _pushPlayerNextTurn = false;
	protected Vector2 _pointToPushPlayerTo;

	public string allClearChatFilename;
	public GridPiece.Dir[] dirsToPush;

	public ProbeBouncer() {}

	public override void initType () {
		_type = GridPiece.EVENT_TYPE | GridPiece.NPC_TYPE | GridPiece.ENEMY_TYPE | GridPiece.COLLIDER_TYPE | GridPiece.PROBE_SCANNABLE_TYPE;
	}


	public override void performTurn () {
		// While stunned, only its own turns count the stun down, and the stunned property clears
		// once the counter reaches zero.
		if(_stunned) {
			if(_isOurTurn) {
				_stunCounter--;
				if(_stunCounter <= 0) {
					stunned = false;
				}

				endTurn();
			}
		} else {
			if(!_isOurTurn) {
				foreach(GridPiece inhabitant in GridManager.instance.currentGridInhabitants(gridPos)) {
					if(inhabitant.hasType(PLAYER_TYPE)) {
						onCollide(inhabitant as Player);
						return;
					}
				}
			}

			// The push happens on the first performTurn after the chat closes. It sets the
			// player's nextPoint directly and marks the player's turn as performed.
			if(_pushPlayerNextTurn) {
				_stunned = false;
				if(_isOurTurn) {
					endTurn();
				}

				_pushPlayerNextTurn = false;
				GridManager.instance.player.nextPoint = _pointToPushPlayerTo;
				audio.PlayOneShot(walkSound);
				GridManager.instance.player.turnPerformed = true;
			} else {
				base.performTurn();
			}
		}
	}

	public override void onCollide (Player player) {
		// A push that is already queued ignores any further contact.
		if(_pushPlayerNextTurn) {
			return;
		}
		if(!DungeonGridManager.dungInstance.battleGridContains(MatchTile.MatchType.Probe)) {
			DungeonEnemy.currentEnemyName = npcName;
			DungeonEnemy.currentEnemySprite = _canonicalSprite;
			DungeonGridManager.dungInstance.dungChatWindow.activateFile(allClearChatFilename, DungeonEnemy.currentEnemyName.ToUpper() +".CHAT");
			DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(finishDie);
		} else {
			GridManager.instance.player.endTurn();
			GridManager.instance.player.followingPath = false;

			_pointToPushPlayerTo = GridManager.instance.player.lastDifferentGridPos;

			ComputerNode ourNode = GridManager.instance.currentNode(gridPos);

			// If the last tile is the player's current one or does not neighbour this node,
			// dirsToPush is tried in order, then every direction. If nothing neighbours, the last
			// tile is kept.
			if(_pointToPushPlayerTo == GridManager.instance.player.gridPos || !ourNode.isNeighboringPos(_pointToPushPlayerTo)) {
				bool foundPoint = false;
				foreach(GridPiece.Dir checkDir in dirsToPush) {
					Vector2 newPoint = GridPiece.pointFromDir(gridPos, checkDir);
					if(ourNode.isNeighboringPos(newPoint)) {
						_pointToPushPlayerTo = newPoint;
						foundPoint = true;
						break;
					}
				}

				if(!foundPoint) {
					foreach(GridPiece.Dir checkDir in GridPiece.allDirs) {
						Vector2 newPoint = GridPiece.pointFromDir(gridPos, checkDir);
						if(ourNode.isNeighboringPos(newPoint)) {
							_pointToPushPlayerTo = newPoint;
							foundPoint = true;
							break;
						}
					}
				}
			}

			DungeonEnemy.currentEnemyName = npcName;
			DungeonEnemy.currentEnemySprite = _canonicalSprite;
			DungeonGridManager.dungInstance.dungChatWindow.activateFile(npcChatFilename, DungeonEnemy.currentEnemyName.ToUpper() +".CHAT");
			DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(finishChattingPlayer);
		}
	}

	public void finishChattingPlayer() {
		_pushPlayerNextTurn = true;
	}

	public void finishDie () {
		die();
	}
}
