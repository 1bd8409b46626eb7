/*
 * Builds a store window in Start by running GlobalFuncs.shuffle on the item prefabs and placing
 * one copy at each configured location, as children at twice their scale. openStore saves the game
 * state, switches to STORE_STATE, and slides both the store and the dungeon inventory window into
 * view. The close button reverses this and tells the DungeonStore. The shopkeeper line shows a
 * temporary message for differentTextTime seconds before returning to basicText.
 */
using UnityEngine;

public class StoreWindow : MonoBehaviour {
	public DungeonStore storeObj;
	protected GridManager.GameState _lastState;

	public Vector3[] storeItemLocations;
	public GameObject[] storeItemPrefabs;
	
	public tk2dTextMesh shopKeeperText;
	protected float _differentTextCounter;
	public float differentTextTime = 3f;

	public string basicText = "Buy somethin' will ya!";
	public string noRoomText = "Ya got no room, bud!";
	public string notEnoughMoneyText = "Not enough cash, mac!";

	void Start () {
		GlobalFuncs.shuffle<GameObject>(storeItemPrefabs);
		// Stops at the shorter array: with 6 prefabs and 4 locations, only the first 4 prefabs in
		// their post-shuffle order are placed.
		for(int i = 0; i < storeItemLocations.Length && i < storeItemPrefabs.Length; i++) {
			GameObject newItemObj = Instantiate(storeItemPrefabs[i]) as GameObject;
			newItemObj.transform.parent = transform;
			newItemObj.transform.localScale = Vector3.one * 2f;
			newItemObj.transform.localPosition = storeItemLocations[i];
		}
	}
	
	public void openStore() {
		_lastState = GridManager.instance.currentState;
		GridManager.instance.currentState = GridManager.GameState.STORE_STATE;
		
		iTween.MoveTo (gameObject, iTween.Hash ("islocal", false, "y", 5, "time", 0.5f));

		iTween.MoveTo(DungeonGridManager.dungInstance.inventoryWindow.gameObject, iTween.Hash("y", -11.375f, "time", 0.5f));
	}

	public void storeClosedButtonPressed() {
		if(GridManager.instance.currentState != GridManager.GameState.STORE_STATE) {
			// store must not be open; invalid call
			return;
		}
		GridManager.instance.playClickSound();
		
		// The early return above keeps this from restoring a stale saved state when the store was
		// never opened.
		GridManager.instance.currentState = _lastState;

		iTween.MoveTo (gameObject, iTween.Hash ("y", -43, "time", 0.5f));

		iTween.MoveTo(DungeonGridManager.dungInstance.inventoryWindow.gameObject, iTween.Hash("y", -59.375f, "time", 0.5f));

		storeObj.storeClosed();
	}

	public void playNoRoom() {
		shopKeeperText.text = noRoomText;
		shopKeeperText.Commit();
		_differentTextCounter = differentTextTime;
	}

	public void playNotEnoughMoney() {
		shopKeeperText.text = notEnoughMoneyText;
		shopKeeperText.Commit();
		_differentTextCounter = differentTextTime;
	}

	/// <summary>
	/// Each play method restarts the countdown, so a new message always gets the full three seconds
	/// by default.
	/// </summary>
	public void playText(string text){
		shopKeeperText.text = text;
		shopKeeperText.Commit();
		_differentTextCounter = differentTextTime;
	}

	void Update(){
		if(_differentTextCounter > 0f){
			_differentTextCounter -= Time.deltaTime;
			if(_differentTextCounter <= 0f){
				shopKeeperText.text = basicText;
				shopKeeperText.Commit();
			}
		}
	}
}
