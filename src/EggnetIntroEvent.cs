/*
 * On new level load and on game state, chooses the event sequence file by whether the permanent
 * item "eggprogram" has been received, then starts the sequence.
 */
using UnityEngine;

public class EggnetIntroEvent : Tutorial {
    public string hasEggFile = "Levels/Eggnet/intro_event_has_egg";
    public string normalFile = "Levels/Eggnet/intro_event";

    public override void onNewLevelLoad() {
        activateSequence();
    }
    public override void onGameState() {
        activateSequence();
    }
    /// <summary>
    /// The file must be assigned before beginEventSequence is called, since both branches only set
    /// it and the start call follows.
    /// </summary>
    protected void activateSequence() {
        if (PersistentHubManager.instance.isPermanentItemReceived("eggprogram")) {
            EventSequence.eventInstance.eventSequenceFile = hasEggFile;
        }
        else {
            EventSequence.eventInstance.eventSequenceFile = normalFile;
        }
        EventSequence.eventInstance.beginEventSequence();
    }
}
