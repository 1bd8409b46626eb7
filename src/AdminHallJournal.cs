/*
 * When the journal's text file closes, this starts the event sequence unless the chewychatfinal
 * trigger was seen, then sends onDigFunction to the dungeon manager once.
 */
using UnityEngine;

public class AdminHallJournal : BuriedJournal {
	protected override void onTextFileClose() {
		if(!PersistentHubManager.instance.hasSeenSequenceTrigger("chewychatfinal")) {
			EventSequence.eventInstance.beginEventSequence();
		}
		if(onDigFunction != string.Empty && onDigFunction != null &&
		  !_activatedFunction) {
			(DungeonGridManager.dungInstance as DungeonGridManager).gameObject.SendMessage(onDigFunction);
			_activatedFunction = true;
		}
	}
}
