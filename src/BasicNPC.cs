using UnityEngine;

/// <summary>
/// A character on a dungeon level. The player talks to it through the dig program, which shows
/// "talk" while the player stands on an NPC; onChat opens npcChatFilename in the dungeon's chat
/// window under the title NPCNAME.CHAT. Walking into an NPC stops the player but starts no battle.
/// </summary>
public class BasicNPC : DungeonEnemy {
	public string npcName;
	public string npcChatFilename;

	public override void initType() {
		base.initType();
		_type |= NPC_TYPE;
	}

	/// <summary>
	/// Met on its own turn the NPC just stops the player's walk and passes; subclasses that react
	/// to the player override this.
	/// </summary>
	public override void onCollide(Player player) {
		player.followingPath = false;
		if(_isOurTurn) {
			endTurn();
		}
	}

	public virtual void onChat() {
		DungeonEnemy.currentEnemyName = npcName;
		DungeonEnemy.currentEnemySprite = _canonicalSprite;
		DungeonGridManager.dungInstance.dungChatWindow.activateFile(npcChatFilename, npcName.ToUpper() + ".CHAT");
	}
}
