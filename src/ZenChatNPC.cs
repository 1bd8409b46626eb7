/*
 * Picks this NPC's chat file at start from the badges held, or removes the NPC entirely once the
 * zenchatfinal trigger has been seen.
 */
using UnityEngine;

public class ZenChatNPC : BasicNPC {
	public string afterApenetFile = "Levels/Chatroom/zenigata_chat_after_apenet";
	public string afterRatnetFile = "Levels/Chatroom/zenigata_chat_after_ratnet";
	public string afterBothFile = "Levels/Chatroom/zenigata_after_both";
	public string afterAllFile = "Levels/Chatroom/zenigata_after_all";
	
	// Use this for initialization
	public override void Start () {
		base.Start();
		if(PersistentHubManager.instance.hasSeenSequenceTrigger("zenchatfinal")) {
			_spriteRender.enabled = false;
			GridManager.instance.removeFromGame(this);
		}
		else {
			// Checked from most to least progress: all four badges, then ape and rat, then ape
			// alone, then rat with password 6. If none match, npcChatFilename keeps its set value.
			// For example, holding ape and rat but not egg gives afterBothFile.
			if(PersistentHubManager.instance.isPermanentItemReceived("apebadge")
			 && PersistentHubManager.instance.isPermanentItemReceived("eggbadge")
			 && PersistentHubManager.instance.isPermanentItemReceived("ratbadge")
			 && PersistentHubManager.instance.isPermanentItemReceived("squidbadge")) {
				npcChatFilename = afterAllFile;
			}
			else if(PersistentHubManager.instance.isPermanentItemReceived("apebadge")
				 && PersistentHubManager.instance.isPermanentItemReceived("ratbadge"))
				npcChatFilename = afterBothFile;
			else if(PersistentHubManager.instance.isPermanentItemReceived("apebadge"))
				npcChatFilename = afterApenetFile;
			else if(PersistentHubManager.instance.isPermanentItemReceived("ratbadge")
				 && PersistentHubManager.instance.isPasswordLearned(6))
				npcChatFilename = afterRatnetFile;
		}
	}
}
