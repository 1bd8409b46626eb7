/*
 * Tracks which of four badges have been registered in this hall and reveals specialExit half a
 * second after all four are in. registerBadge is the entry point and feeds
 * checkAllBadgesRegistered, which schedules unlockExit. Separately, on load or game state, the
 * event sequence starts once the ape, rat and squid badges are held and zenchatfinal has not been
 * seen.
 */
using UnityEngine;

public class BadgeHall : Tutorial {
	protected bool _apeBadgeRegistered;
	protected bool _eggBadgeRegistered;
	protected bool _ratBadgeRegistered;
	protected bool _squidBadgeRegistered;
	public GameObject specialExit;
	
	/// <summary>
	/// Unknown IDs return false.
	/// </summary>
	public bool isBadgeRegistered(string badgeID) {
		if(badgeID == "apebadge")
			return _apeBadgeRegistered;
		if(badgeID == "eggbadge")
			return _eggBadgeRegistered;
		if(badgeID == "ratbadge")
			return _ratBadgeRegistered;
		if(badgeID == "squidbadge")
			return _squidBadgeRegistered;
		
		return false;
	}
	
	public override void onGameState() {
		maybeActivateEvents();
	}
	
	public override void onNewLevelLoad() {
		maybeActivateEvents();
	}
	
	protected void maybeActivateEvents() {
		if(!PersistentHubManager.instance.hasSeenSequenceTrigger("zenchatfinal")
		 && PersistentHubManager.instance.isPermanentItemReceived("apebadge")
		 && PersistentHubManager.instance.isPermanentItemReceived("ratbadge")
		 && PersistentHubManager.instance.isPermanentItemReceived("squidbadge")) {
			EventSequence.eventInstance.beginEventSequence();
		}
	}
	
	/// <summary>
	/// Returns false only for a badge already registered. An unrecognized ID matches no branch,
	/// still reaches the all-badges check and returns true.
	/// </summary>
	public bool registerBadge(string badgeID) {
		if(badgeID == "apebadge") {
			if(_apeBadgeRegistered)
				return false;
			else
				_apeBadgeRegistered = true;
		}
		if(badgeID == "eggbadge") {
			if(_eggBadgeRegistered)
				return false;
			else
				_eggBadgeRegistered = true;
		}
		if(badgeID == "ratbadge") {
			if(_ratBadgeRegistered)
				return false;
			else
				_ratBadgeRegistered = true;
		}
		if(badgeID == "squidbadge") {
			if(_squidBadgeRegistered)
				return false;
			else
				_squidBadgeRegistered = true;
		}
		
		checkAllBadgesRegistered();
		return true;
	}
	
	protected void checkAllBadgesRegistered() {
		if(_apeBadgeRegistered && _eggBadgeRegistered && _ratBadgeRegistered && _squidBadgeRegistered) {
			// Invoke finds the method by its name string, so renaming unlockExit silently breaks
			// the reveal.
			Invoke("unlockExit", .5f);
		}
	}
	
	protected void unlockExit() {
		(specialExit.GetComponent(typeof(DungeonExit)) as DungeonExit).revealExit();
	}
}
