/*
 * Picks the mayor's chat by progress: the after-attack chat once the town attack is finished,
 * otherwise the password chat if password 3 is learned, otherwise the one asking for it.
 */
using UnityEngine;

public class MayorNPC : BasicNPC {
	public string needPasswordFilename;
	public string hasPasswordFilename;
	public string afterTownAttackChatFilename;

	public override void onChat () {
		if (PersistentHubManager.instance.hasSeenSequenceTrigger("townattack_finished")) {
			npcChatFilename = afterTownAttackChatFilename;
		} else if (PersistentHubManager.instance.isPasswordLearned(3)) {
			npcChatFilename = hasPasswordFilename;
		} else {
			npcChatFilename = needPasswordFilename;
		}

		base.onChat();
	}
}
