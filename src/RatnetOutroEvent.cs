/*
 * On Awake, points the shared event sequence at noZenFile unless townattack_finished has been
 * seen.
 */
using UnityEngine;

public class RatnetOutroEvent : Tutorial {
    public string noZenFile = "Levels/Ratnet/rat_outro_no_dot_event";

    private void Awake() {
        if(!PersistentHubManager.instance.hasSeenSequenceTrigger("townattack_finished")) {
            EventSequence.eventInstance.eventSequenceFile = noZenFile;
        }
    }
}
