/*
 * Shows an error popup that adds itself to a shared count, plays a sound on creation and, when no
 * match is running, starts the dungeon's glitch sequence. Pressing OK while the match or dungeon
 * manager is in its run state closes the popup, clears the saved mid-dungeon flag and leaves the
 * dungeon through a glitch. After a short delay, every frame pushes the popup up or right so its
 * bounds clear the hub panels, legend sprites and any manager windows.
 */
using UnityEngine;

public class ErrorWindow : MonoBehaviour {
	
	/// <summary>
	/// Awake increments this and OnDestroy decrements it, so it counts live error windows across
	/// all instances.
	/// </summary>
	public static int numErrorWindows = 0;
	
	public tk2dTextMesh errorText;
	
	public AudioClip errorWindowSound;
	
	protected SpriteRenderer _legendSprite;
	
	
	/// <summary>
	/// Seconds left before Update starts moving the popup. Awake seeds it from noMoveTime.
	/// </summary>
	protected float _noMoveCounter;
	public float noMoveTime = 1.0f;
	
	
	void Awake() {
		numErrorWindows++;
		GlobalAudio.instance.audio.PlayOneShot(errorWindowSound);
		_noMoveCounter = noMoveTime;
		// When no match manager exists, the dungeon manager's glitch sequence runs instead.
		if(MatchManager.instance == null) {
			DungeonGridManager.dungInstance.glitchSequence();
		}
	}
	
	void OnDestroy() {
		numErrorWindows--;
	}
	
	public void okButtonPressed() {
		// The match manager is checked first, and the dungeon branch is tried only when that check
		// fails. If neither manager is in its run state, the press does nothing.
		if(MatchManager.instance != null && MatchManager.instance.playerCanMove && MatchManager.instance.currentState == MatchManager.GameState.RUN_STATE) {
			Destroy(gameObject);
			SaveData.clearMiddleOfDungeon();
			MatchManager.instance.playClickSound();
			MatchManager.instance.glitchToFinishLeavingDungeon();
		}
		else if(DungeonGridManager.dungInstance != null && DungeonGridManager.dungInstance.currentState == GridManager.GameState.RUN_STATE) {
			Destroy(gameObject);
			SaveData.clearMiddleOfDungeon();
			DungeonGridManager.dungInstance.playClickSound();
			DungeonGridManager.dungInstance.glitchToFinishLeavingDungeon();
		}
	}
	
	void Update() {
		// The popup stays where it is for noMoveTime seconds after it appears.
		if(_noMoveCounter > 0.0f) {
			_noMoveCounter -= Time.deltaTime;
			return;
		}
		
		// The edges are read once per frame, so every block below compares against where the popup
		// started this frame, even after earlier blocks have moved it.
		float minLimit = ((renderer as SpriteRenderer).bounds.min).y;
		float maxLimit = ((renderer as SpriteRenderer).bounds.max).y;
		float leftLimit = ((renderer as SpriteRenderer).bounds.min).x;
		
		
		{
			float newScreenLimit = (((PersistentHubManager.instance.inventory).renderer as SpriteRenderer).bounds.max).y;
			// Example: if the inventory's top is at y = 2.5 and the popup's bottom is at 1.0, the
			// popup moves up 1.5 so its bottom sits on that edge.
			if(newScreenLimit > minLimit) {
				transform.position += Vector3.up * (newScreenLimit - minLimit);
			}
		}
		{
			float newScreenLimit = (((PersistentHubManager.instance.programBank).renderer as SpriteRenderer).bounds.max).x;
			if(newScreenLimit > leftLimit) {
				transform.position += Vector3.right * (newScreenLimit - leftLimit);
			}
		}
		// In the hub, a legend sprite pushes the popup right by the overlap if it overlaps the
		// popup vertically and reaches past the popup's left edge.
		if(MatchManager.instance == null) {
			foreach(GameObject item in PersistentHubManager.instance.programInventory.allItems()) {
				foreach(Transform child in item.transform) {
					if(child.tag == "Legend" && child.GetComponentInChildren<SpriteRenderer>() != null) {
						
						Bounds bounds = child.GetComponentInChildren<SpriteRenderer>().bounds;
						
						if(bounds.max.y > minLimit && bounds.min.y < maxLimit && bounds.max.x > leftLimit) {
							transform.position += Vector3.right * (bounds.max.x - leftLimit);
						}
					}
				}
			}
		}
		// Each block below lifts the popup above one manager window when that manager exists. The
		// battle transition and chat checks fall back to the dungeon manager's windows when there
		// is no match.
		if(MatchManager.instance != null) {
			float newScreenLimit = (MatchManager.instance.winWindow.renderer as SpriteRenderer).bounds.max.y;
			if(newScreenLimit > minLimit) {
				transform.position += Vector3.up * (newScreenLimit - minLimit);
			}
		}
		
		if(MatchManager.instance != null) {
			float newScreenLimit = (MatchManager.instance.loseWindow.renderer as SpriteRenderer).bounds.max.y;
			if(newScreenLimit > minLimit) {
				transform.position += Vector3.up * (newScreenLimit - minLimit);
			}
		}
		if(MatchManager.instance != null) {
			float newScreenLimit = (MatchManager.instance.battleTransitionWindow.renderer as SpriteRenderer).bounds.max.y;
			if(newScreenLimit > minLimit) {
				transform.position += Vector3.up * (newScreenLimit - minLimit);
			}
		}
		else if(DungeonGridManager.dungInstance != null) {
			float newScreenLimit = (DungeonGridManager.dungInstance.battleTransitionWindow.renderer as SpriteRenderer).bounds.max.y;
			if(newScreenLimit > minLimit) {
				transform.position += Vector3.up * (newScreenLimit - minLimit);
			}
		}
		if(MatchManager.instance != null) {
			float newScreenLimit = ((MatchManager.instance.enemyApproachWindow.renderer as SpriteRenderer).bounds.max).y;
			if(newScreenLimit > minLimit) {
				transform.position += Vector3.up * (newScreenLimit - minLimit);
			}
		}
		if(MatchManager.instance != null) {
			float newScreenLimit = ((MatchManager.instance.chatWindow.renderer as SpriteRenderer).bounds.max).y;
			if(newScreenLimit > minLimit) {
				transform.position += Vector3.up * (newScreenLimit - minLimit);
			}
		}
		else if(DungeonGridManager.dungInstance != null) {
			float newScreenLimit = ((DungeonGridManager.dungInstance.dungChatWindow.renderer as SpriteRenderer).bounds.max).y;
			if(newScreenLimit > minLimit) {
				transform.position += Vector3.up * (newScreenLimit - minLimit);
			}
		}
		if(DungeonGridManager.dungInstance != null) {
			float newScreenLimit = ((DungeonGridManager.dungInstance.itemGetWindow.renderer as SpriteRenderer).bounds.max).y;
			if(newScreenLimit > minLimit) {
				transform.position += Vector3.up * (newScreenLimit - minLimit);
			}
		}
	}
}
