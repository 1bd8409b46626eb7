/*
 * Switches the NPC to its post-attack chat file once the town-attack sequence trigger has been
 * seen, and then runs the base chat.
 */
using UnityEngine;

public class TownNPC : BasicNPC 
{
    public string afterTownAttackChatFilename;

	public override void onChat ()
	{
		if (PersistentHubManager.instance.hasSeenSequenceTrigger("townattack_finished"))
        {
            // The field is overwritten, so the switch stays for later chats too.
            npcChatFilename = afterTownAttackChatFilename;
        }
		
		base.onChat();
	}
}
