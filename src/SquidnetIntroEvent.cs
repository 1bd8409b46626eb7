/*
 * On level load or game state, starts the shared event sequence. It runs the normal intro once the
 * chatprogram permanent item has been received, and the give-program event until then.
 */
using UnityEngine;

public class SquidnetIntroEvent : Tutorial {
    public string giveProgramFile = "Levels/Squidnet/give_program_event";
    public string normalFile = "Levels/Squidnet/intro_event";

    public override void onNewLevelLoad() {
        activateSequence();
    }

    public override void onGameState() {
        activateSequence();
    }

    protected void activateSequence() {
        if(PersistentHubManager.instance.isPermanentItemReceived("chatprogram")) {
            EventSequence.eventInstance.eventSequenceFile = normalFile;
        } else {
            EventSequence.eventInstance.eventSequenceFile = giveProgramFile;
        }
        EventSequence.eventInstance.beginEventSequence();
    }
}
