/*
 * Keeps one dungeon object alive across scene loads. The first Awake instantiates the prefab and
 * marks it DontDestroyOnLoad, and later Awakes reactivate it and point GridManager.instance at its
 * grid. Scene switches either hide the dungeon after the frame ends, or reparent it under this
 * loader before loading Hub, Credits or the current level.
 */
using UnityEngine;
using System.Collections;

public class DungeonLoader : MonoBehaviour {
    public GameObject dungeonPrefab;
    public static GameObject existingDungeon;
    
    protected static DungeonLoader _instance = null;
	public static DungeonLoader instance {
        get {
            return _instance;
        }
    }

	void Awake() {
        _instance = this;

        if (existingDungeon == null) {
            existingDungeon = Instantiate(dungeonPrefab) as GameObject;
            DontDestroyOnLoad(existingDungeon);
        }
        else {
            existingDungeon.SetActive(true);
            GridManager.instance = existingDungeon.GetComponentInChildren<GridManager>();
        }
	}

    public void switchToLocalScene(string scene) {
        Application.LoadLevel(scene);
        StartCoroutine(finishLeaveDungeon());
    }

    protected IEnumerator finishLeaveDungeon() {
        yield return new WaitForEndOfFrame();
        existingDungeon.SetActive(false);
    }

    public void quitGame() {
        // Parenting the dungeon under this scene object ties it to the scene being unloaded, so
        // the next Awake finds existingDungeon null and builds a fresh one.
        existingDungeon.transform.parent = this.transform;
        Application.LoadLevelAsync("Hub");
    }

    public void enterCredits() {
        existingDungeon.transform.parent = this.transform;
        Application.LoadLevelAsync("Credits");
    }

    public void resetGame() {
        SaveData.clearMiddleOfDungeon();
        existingDungeon.transform.parent = this.transform;
        Application.LoadLevelAsync(Application.loadedLevel);
    }
}
