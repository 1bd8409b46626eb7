/*
 * Plays a scripted scene read from an XML resource, where each element directly under the root is
 * one event and events run in document order. beginEventSequence loads the elements, switches the
 * dungeon into EVENT_SEQUENCE_STATE and starts the first event. Each frame, Update asks
 * currentEventDone whether the running event has finished and starts the next one if it has. It
 * then counts down the shared delay timer and lets maybeUpdateEvent animate a rumble. Events
 * finish through three routes: window-close callbacks, an iTween callback that sets the _chatDone,
 * _itemDone or _moveDone flags, and _delayCounter running out. When the list is exhausted the
 * state returns to RUN_STATE.
 */
using UnityEngine;
using System.Xml;
using System;
using System.Collections.Generic;

public class EventSequence : Tutorial
{
	public string eventSequenceFile;
	/// <summary>
	/// Elements under the XML root, in document order. _currentEventIndex is the position of the
	/// next element to start, so after startNextEvent it is one past _currentEvent.
	/// </summary>
	protected List<XmlElement> _events;
	protected int _currentEventIndex;
	protected XmlElement _currentEvent;
	/// <summary>
	/// Set once the list runs out. It stops Update from starting more events and stops
	/// maybeUpdateEvent from shaking the grid.
	/// </summary>
	protected bool _doneWithSequence = false;
	/// <summary>
	/// Each flag is cleared when its kind of event starts and set by finishChatEvent,
	/// finishMoveEvent or finishItemGetEvent. currentEventDone reads only the flag that matches the
	/// current event's name.
	/// </summary>
	protected bool _chatDone;
	protected bool _moveDone;
	protected bool _itemDone;
	/// <summary>
	/// Seconds left for the timed events (delay, charappear, charremove, rumble). Update subtracts
	/// Time.deltaTime, so the value usually ends slightly below zero, and any value &lt;= 0 counts
	/// as finished.
	/// </summary>
	protected float _delayCounter;

	/// <summary>
	/// Bounds of the random gap in seconds between explosions during a rumble, drawn with
	/// Random.Range(min, max). With 0.2 and 0.4 that gives roughly 2.5 to 5 explosions per second.
	/// </summary>
	public float minExplosionTime = 0.2f;
	public float maxExplosionTime = 0.4f;
	/// <summary>
	/// Largest offset on each axis that the grid is moved from its recorded start position on any
	/// frame of a rumble.
	/// </summary>
	public float shakeMagnitude = 0.25f;

	public GameObject appearPrefab;
	public GameObject disappearPrefab;
	public AudioClip appearSound;
	public AudioClip moveSound;
	public AudioClip rumbleSound;
	public AudioClip explosionSound;
	public GameObject explosionPrefab;
	/// <summary>
	/// Grid position recorded when a rumble starts. Each frame's shake is applied around it, and it
	/// is restored when the rumble ends, so offsets never build up.
	/// </summary>
	protected float _startX;
	protected float _startY;
	protected float _nextExplosionCounter;

	/// <summary>
	/// When set, the automatic start also needs every required trigger to have been seen and no
	/// forbidden trigger to have been seen. A null array adds no condition.
	/// </summary>
	public bool requireSequenceTriggers;
	public string[] requiredSequenceTriggers;
	public string[] forbiddenSequenceTriggers;
	/// <summary>
	/// When set, Awake skips base.Awake and the automatic starts are suppressed, so the sequence
	/// runs only if beginEventSequence is called directly.
	/// </summary>
	public bool requiresManualTrigger;

	/// <summary>
	/// Prefabs used by giveitem and giveprogram. Each event takes its permanent ID from the
	/// prefab's InventoryItem or Program component.
	/// </summary>
	public GameObject itemToGive;
	public GameObject programToGive;

	/// <summary>
	/// Characters by key. charappear, charmove and charremove use the filename attribute;
	/// charaddref and charappearsilent use the id attribute. The key must match between events that
	/// refer to the same character.
	/// </summary>
	protected Dictionary<string, GameObject> _currentCharacters;

	/// <summary>
	/// Assigned in Awake, so the property returns whichever instance awoke most recently.
	/// </summary>
	protected static EventSequence _eventInstance = null;
	public static EventSequence eventInstance {
		get { return _eventInstance; }
	}
	
	public override void Awake() {
		if(!requiresManualTrigger)
			base.Awake();

		_eventInstance = this;
	}
	
	public override void onNewLevelLoad()
	{
		// The result starts as !requiresManualTrigger, and either loop can only veto it. For
		// example, with required {"a"} and forbidden {"b"}, the sequence runs if only "a" has been
		// seen, but not if both have been seen or neither has.
		bool shouldSequence = !requiresManualTrigger;
		if(requireSequenceTriggers) {
			if(shouldSequence && requiredSequenceTriggers != null) {
				foreach(string trigger in requiredSequenceTriggers) {
					if(!PersistentHubManager.instance.hasSeenSequenceTrigger(trigger)) {
						shouldSequence = false;
						break;
					}
				}
			}
			if(shouldSequence && forbiddenSequenceTriggers != null) {
				foreach(string trigger in forbiddenSequenceTriggers) {
					if(PersistentHubManager.instance.hasSeenSequenceTrigger(trigger)) {
						shouldSequence = false;
						break;
					}
				}
			}
		}

		if(shouldSequence)
			beginEventSequence();
	}
	
	public override void onGameState() {
		// The same gate as onNewLevelLoad. The two copies must be kept in step.
		bool shouldSequence = !requiresManualTrigger;
		if(requireSequenceTriggers) {
			if(shouldSequence && requiredSequenceTriggers != null) {
				foreach(string trigger in requiredSequenceTriggers) {
					if(!PersistentHubManager.instance.hasSeenSequenceTrigger(trigger)) {
						shouldSequence = false;
						break;
					}
				}
			}
			if(shouldSequence && forbiddenSequenceTriggers != null) {
				foreach(string trigger in forbiddenSequenceTriggers) {
					if(PersistentHubManager.instance.hasSeenSequenceTrigger(trigger)) {
						shouldSequence = false;
						break;
					}
				}
			}
		}
		
		if(shouldSequence)
			beginEventSequence();
	}

	public virtual void beginEventSequence() {
		// A fresh list and character map are built on every start. Characters from an earlier run
		// are dropped from the map but not destroyed here.
		_events = new List<XmlElement>();
		_currentCharacters = new Dictionary<string, GameObject>();
		
		// Loaded by path from a Resources folder. If no asset matches, tutorialBytes is null and
		// reading .text throws.
		var tutorialBytes = Resources.Load<TextAsset>(eventSequenceFile);
		XmlDocument examplePlayerXml = new XmlDocument();
		examplePlayerXml.LoadXml(tutorialBytes.text);

		// Only direct element children of the document's first node become events; whitespace and
		// comment nodes are skipped and nested elements are not flattened. The root element must
		// therefore be the document's first node.
		foreach(XmlNode node in examplePlayerXml.FirstChild.ChildNodes) {
			if(node.NodeType != XmlNodeType.Element) {
				continue;
			}
			var elem = node as XmlElement;
			_events.Add (elem);
		}
		
		// The state is switched before the first event starts, so that event can change it again
		// (giveitem moves to ITEM_STATE).
		DungeonGridManager.dungInstance.currentState = GridManager.GameState.EVENT_SEQUENCE_STATE;

		startNextEvent();
	}
	
	public virtual void Update() {
		// At most one event finishes per frame, and the check runs before the timer is
		// decremented. A run of N instant events such as unlockexit therefore takes N frames.
		if(!_doneWithSequence && currentEventDone())
		{
			startNextEvent();
		}

		// Only positive values are counted down, so the timer stays at its last value <= 0 until a
		// timed event sets it again.
		if(_delayCounter > 0)
			_delayCounter -= Time.deltaTime;

		// Runs even after the sequence ends; maybeUpdateEvent does its own guarding.
		maybeUpdateEvent();
	}

	protected virtual void startNextEvent()
	{
		// Once the index reaches Count, the sequence is marked done and control returns to
		// RUN_STATE. _currentEvent keeps pointing at the last element.
		if(_currentEventIndex < _events.Count)
		{
			_currentEvent = _events[_currentEventIndex++];
			
			startEvent(_currentEvent);
		}else
		{
			_doneWithSequence = true;
			DungeonGridManager.dungInstance.currentState = GridManager.GameState.RUN_STATE;
		}
	}

	protected virtual void startEvent(XmlElement eventToStart) {
		// Dispatch by element name through independent ifs. An unrecognised name starts nothing,
		// and currentEventDone treats it as finished on the next frame.
		if(eventToStart.Name == "chat")
		{
			_chatDone = false;
			var filename = eventToStart.GetAttribute("filename");
			var title = eventToStart.GetAttribute("title");
			// The close callback is set before the window opens, so closing the window is what
			// sets _chatDone.
			DungeonGridManager.dungInstance.chatWindowCloseEvent = new DungeonGridManager.BasicEvent(finishChatEvent);
			DungeonGridManager.dungInstance.dungChatWindow.activateFile(filename, title);
		}

		if(eventToStart.Name == "giveitem")
		{
			_itemDone = false;
			DungeonGridManager.dungInstance.itemGetWindowCloseEvent = new DungeonGridManager.BasicEvent(finishItemGetEvent);
			// A permanent item is granted once. The first time, the grant is recorded, a copy of
			// the prefab is made and the item window opens with canAdd saying whether the
			// inventory has room. Later runs show the nothing window instead. Either way, closing
			// the window calls finishItemGetEvent.
			string itemId = itemToGive.GetComponent<InventoryItem>().itemID;
			if(!PersistentHubManager.instance.isPermanentItemReceived(itemId)) {
				DungeonGridManager.dungInstance.currentState = GridManager.GameState.ITEM_STATE;
				PersistentHubManager.instance.receivedPermanentItem(itemId);
				GameObject itemObj = Instantiate(itemToGive) as GameObject;
				InventoryItem item1 = itemObj.GetComponent<InventoryItem>();
				bool canAdd = DungeonGridManager.dungInstance.inventoryWindow.canAddItem(item1);
				DungeonGridManager.dungInstance.itemGetWindow.activateWindow(DungeonGridManager.dungInstance.gameObject, canAdd, item1, true);
			} else {
				DungeonGridManager.dungInstance.currentState = GridManager.GameState.ITEM_STATE;
				DungeonGridManager.dungInstance.itemGetWindow.activateNothingWindow(DungeonGridManager.dungInstance.gameObject);
			}
		}

		if(eventToStart.Name == "giveprogram")
		{
			_itemDone = false;
			DungeonGridManager.dungInstance.itemGetWindowCloseEvent = new DungeonGridManager.BasicEvent(finishItemGetEvent);
			// Follows the giveitem pattern, using the program's programID as the permanent ID and
			// opening the program window.
			string itemId = programToGive.GetComponent<Program>().programID;
			if(!PersistentHubManager.instance.isPermanentItemReceived(itemId)) {
				PersistentHubManager.instance.receivedPermanentItem(itemId);
				DungeonGridManager.dungInstance.currentState = GridManager.GameState.ITEM_STATE;
				PersistentHubManager.instance.receivedPermanentItem(itemId);
				GameObject itemObj = Instantiate(programToGive) as GameObject;
				DungeonGridManager.dungInstance.itemGetWindow.activateProgramWindow(DungeonGridManager.dungInstance.gameObject, itemObj.GetComponent<Program>());
			} else {
				DungeonGridManager.dungInstance.currentState = GridManager.GameState.ITEM_STATE;
				DungeonGridManager.dungInstance.itemGetWindow.activateNothingWindow(DungeonGridManager.dungInstance.gameObject);
			}
		}
		
		// Works like chat but goes through the text window, reusing _chatDone and finishChatEvent.
		if(eventToStart.Name == "text")
		{
			_chatDone = false;
			var filename = eventToStart.GetAttribute("filename");
			var title = eventToStart.GetAttribute("title");
			DungeonGridManager.dungInstance.textWindowCloseEvent = new DungeonGridManager.BasicEvent(finishChatEvent);
			DungeonGridManager.dungInstance.dungTextWindow.activateFile(filename, title);
		}

		if(eventToStart.Name == "delay")
		{
			// The time attribute is in seconds. For example, time="1.5" keeps the event running
			// until about 1.5 seconds of frames have passed.
			var time = float.Parse(eventToStart.GetAttribute("time"));
			_delayCounter = time;
		}

		if(eventToStart.Name == "charappear")
		{
			var filename = eventToStart.GetAttribute("filename");
			// Loads a prefab by resource path and parents it to the grid at the local position
			// converted from grid coordinates, keeping the prefab's own z. x and y are parsed as
			// integers, so they must be whole numbers.
			GameObject newObj = Instantiate(Resources.Load(filename)) as GameObject;
			float logPosX = int.Parse(eventToStart.GetAttribute("x"));
			float logPosY = int.Parse(eventToStart.GetAttribute("y"));
			Vector2 actualPos = GridManager.instance.toActualCoord(new Vector2(logPosX, logPosY));
			newObj.transform.parent = GridManager.instance.transform;
			newObj.transform.localPosition = new Vector3(actualPos.x, actualPos.y, newObj.transform.localPosition.z);
			newObj.transform.localScale = Vector3.one;
			// Stored under the filename. An existing entry with the same key is replaced without
			// being destroyed.
			_currentCharacters[filename] = newObj;

			//Show appear
			Vector3 appearPos = _currentCharacters[filename].GetComponentInChildren<SpriteRenderer>().transform.position;
			// The appear effect goes at the sprite's world position, shifted 0.1 units toward
			// negative z.
			Instantiate(appearPrefab, appearPos - Vector3.forward * 0.1f, Quaternion.identity);
			GlobalAudio.instance.audio.PlayOneShot(appearSound);
			
			var time = float.Parse(eventToStart.GetAttribute("time"));
			_delayCounter = time;
		}
		
		if(eventToStart.Name == "charappearsilent")
		{
			// Re-enables the first SpriteRenderer in the character's children, with no effect,
			// sound or delay. Unknown keys are ignored.
			var filename = eventToStart.GetAttribute("id");
			if(_currentCharacters.ContainsKey(filename))
			{
				_currentCharacters[filename].GetComponentInChildren<SpriteRenderer>().enabled = true;
			}
		}

		if(eventToStart.Name == "charremove")
		{
			// For a known key this plays the disappear effect, takes any GridPiece out of grid
			// tracking, destroys the object and forgets the key. The time attribute is read only
			// in that case; otherwise _delayCounter keeps its old value.
			var filename = eventToStart.GetAttribute("filename");
			if(_currentCharacters.ContainsKey(filename))
			{
				Vector3 removePos = _currentCharacters[filename].GetComponentInChildren<SpriteRenderer>().transform.position;
				Instantiate(disappearPrefab, removePos - Vector3.forward * 0.1f, Quaternion.identity);

				GridPiece piece = _currentCharacters[filename].GetComponent<GridPiece>();
				if(piece != null) {
					GridManager.instance.removeFromGridPieces(piece);
				}

				Destroy(_currentCharacters[filename]);
				_currentCharacters.Remove(filename);
				GlobalAudio.instance.audio.PlayOneShot(appearSound);
				var time = float.Parse(eventToStart.GetAttribute("time"));
				_delayCounter = time;
			}
		}
		
		if(eventToStart.Name == "charmove")
		{
			var filename = eventToStart.GetAttribute("filename");
			if(_currentCharacters.ContainsKey(filename)) {
				// Tweens in local space, linearly at speed 20, and iTween calls finishMoveEvent on
				// this object when the move arrives. The GridPiece's grid position is updated at
				// once, not on arrival, so grid logic sees the piece at its target during the
				// tween.
				float logPosX = int.Parse(eventToStart.GetAttribute("x"));
				float logPosY = int.Parse(eventToStart.GetAttribute("y"));
				Vector2 actualPos = GridManager.instance.toActualCoord(new Vector2(logPosX, logPosY));
				_moveDone = false;

				GlobalAudio.instance.audio.PlayOneShot(moveSound);
				iTween.MoveTo(_currentCharacters[filename], iTween.Hash("islocal",  true, "x",  actualPos.x, "y",  actualPos.y, "speed", 20, "easetype", iTween.EaseType.linear, "oncompletetarget", gameObject, "oncomplete", "finishMoveEvent"));

				GridPiece piece = _currentCharacters[filename].GetComponent<GridPiece>();
				if(piece != null) {
					Vector2 p = new Vector2(logPosX, logPosY);
					_currentCharacters[filename].GetComponent<GridPiece>().gridPos = p;
					_currentCharacters[filename].GetComponent<GridPiece>().nextPoint = p;
				}
			}
		}

		if(eventToStart.Name == "charaddref")
		{
			var id = eventToStart.GetAttribute("id");
			// Transform.Find looks up an existing grid child by name and registers it so later
			// events can address it. If no child matches, reading .gameObject throws.
			var newObj = GridManager.instance.transform.Find(id).gameObject;
			_currentCharacters[id] = newObj;
		}

		if(eventToStart.Name == "rumble") {
			// Loops the rumble clip on this object's AudioSource, records the grid position, arms
			// the first explosion and sets the duration. maybeUpdateEvent does the shaking, and
			// currentEventDone ends the rumble.
			audio.clip = rumbleSound;
			audio.loop = true;
			audio.Play();
			_startX = GridManager.instance.transform.position.x;
			_startY = GridManager.instance.transform.position.y;
			
			_nextExplosionCounter = UnityEngine.Random.Range(minExplosionTime,maxExplosionTime);
			
			var time = float.Parse(eventToStart.GetAttribute("time"));
			_delayCounter = time;
		}
		
		// unlockexit, sequencetrigger and unlockfile act at once, and the event ends on the next
		// frame.
		if(eventToStart.Name == "unlockexit") {
			DungeonGridManager.dungInstance.unlockExit();
		}

		if(eventToStart.Name == "sequencetrigger") {
			PersistentHubManager.instance.seenSequenceTrigger(eventToStart.GetAttribute("name"));
		}
		if(eventToStart.Name == "unlockfile") {
			PersistentHubManager.instance.fileUnlockedDontSave(eventToStart.GetAttribute("name"));
		}
		if(eventToStart.Name == "exit")
		{
			DungeonGridManager.dungInstance.exitLevel(22);
		}
	}

	/// <summary>
	/// Called when the item window closes. It restores the event state that giveitem or giveprogram
	/// replaced with ITEM_STATE.
	/// </summary>
	public void finishItemGetEvent() {
		DungeonGridManager.dungInstance.currentState = GridManager.GameState.EVENT_SEQUENCE_STATE;
		_itemDone = true;
	}

	public void finishChatEvent() {
		_chatDone = true;
	}

	/// <summary>
	/// Named by string in the iTween oncomplete parameter, so it must stay public and keep this
	/// name.
	/// </summary>
	public void finishMoveEvent() {
		_moveDone = true;
	}

	protected virtual void maybeUpdateEvent()
	{
		if(_currentEvent == null)
			return;

		// Each frame the grid is set to the start position plus a fresh random offset rather than
		// moved by an offset, so the shake never drifts.
		if(!_doneWithSequence && _currentEvent.Name == "rumble")
		{
			Vector3 shake = new Vector3(UnityEngine.Random.Range(-shakeMagnitude, shakeMagnitude), UnityEngine.Random.Range(-shakeMagnitude, shakeMagnitude), 0f);
			GridManager.instance.transform.position = new Vector3(_startX, _startY, GridManager.instance.transform.position.z) + shake;

			_nextExplosionCounter -= Time.deltaTime;
			if(_nextExplosionCounter <= 0)
			{
				GameObject explosionObj = Instantiate(explosionPrefab) as GameObject;
				// Explosions land at random local points between 0 and 4.25 × gridWidth
				// horizontally and between 0 and 4.25 × gridHeight vertically, at z -0.5.
				float explosionX = UnityEngine.Random.Range(0f, 4.25f * GridManager.instance.gridWidth);
				float explosionY = UnityEngine.Random.Range(0f, 4.25f * GridManager.instance.gridHeight);
				explosionObj.transform.parent = GridManager.instance.transform;
				explosionObj.transform.localScale = Vector3.one;
				explosionObj.transform.localPosition = new Vector3(explosionX, explosionY, -0.5f);
				audio.PlayOneShot(explosionSound);

				// A new gap is drawn after every explosion, so there is at most one explosion per
				// frame even when a frame runs long.
				_nextExplosionCounter = UnityEngine.Random.Range(minExplosionTime,maxExplosionTime);
			}
		}
	}

	/// <summary>
	/// Instant events report done at once, window events wait for their flag, and timed events wait
	/// for the counter. A rumble's end also restores the grid position and stops the looping audio
	/// here. Names not listed count as done.
	/// </summary>
	protected virtual bool currentEventDone()
	{
		// Before beginEventSequence has started anything this returns false, so Update never calls
		// startNextEvent while _events is still unset.
		if(_currentEvent == null)
			return false;

		if(_currentEvent.Name == "charaddref" || _currentEvent.Name == "unlockexit" || _currentEvent.Name == "sequencetrigger")
			return true;

		if(_currentEvent.Name == "chat" || _currentEvent.Name == "text")
			return _chatDone;

		if(_currentEvent.Name == "giveitem" || _currentEvent.Name == "giveprogram")
			return _itemDone;

		if(_currentEvent.Name == "charmove")
			return _moveDone;

		if(_currentEvent.Name == "rumble")
		{
			if(_delayCounter <= 0)
			{
				GridManager.instance.transform.position = new Vector3(_startX, _startY, GridManager.instance.transform.position.z);
				audio.Stop();
				return true;
			}
			return false;
		}

		if(_currentEvent.Name == "delay" || _currentEvent.Name == "charappear" || _currentEvent.Name == "charremove")
			return _delayCounter <= 0;

		return true;
	}
}
