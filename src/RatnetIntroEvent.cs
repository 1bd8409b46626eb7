/*
 * Chooses which file the shared EventSequence runs, on level load or game state, and then starts
 * that sequence.
 */
using UnityEngine;

public class RatnetIntroEvent : Tutorial {
    public string lockedFile = "Levels/Ratnet/intro_locked_event";
    public string normalFile = "Levels/Ratnet/intro_event";
    public string earlyFile = "Levels/Ratnet/early_intro_event";

    public override void onNewLevelLoad() {
        activateSequence();
    }

    public override void onGameState() {
        activateSequence();
    }

    protected void activateSequence() {
        // Before the virus is defeated, the exit's die() is called and the locked file runs.
        // Afterwards, the normal file runs once townattack_finished has been seen, and the early
        // file runs until then.
        if(PersistentHubManager.instance.defeatedVirus) {
            if(PersistentHubManager.instance.hasSeenSequenceTrigger("townattack_finished")) {
                EventSequence.eventInstance.eventSequenceFile = normalFile;
            } else {
                EventSequence.eventInstance.eventSequenceFile = earlyFile;
            }
        } else {
            DungeonGridManager.dungInstance.exit.die();
            EventSequence.eventInstance.eventSequenceFile = lockedFile;
        }
        EventSequence.eventInstance.beginEventSequence();
    }
}
