/*
 * Keeps a single hub object alive across scene loads. The first Awake instantiates hubPrefab and
 * marks it persistent. Each later Awake reactivates the kept hub and saves through its
 * PersistentHubManager. switchToLocalScene then loads a named scene.
 */
using UnityEngine;
using System.Collections;

public class HubLoader : MonoBehaviour {
  public GameObject hubPrefab;
  public static GameObject existingHub;

  protected static HubLoader _instance = null;
  public static HubLoader instance {
    get {
      return _instance;
    }
  }

	void Awake() {
    _instance = this;
    if(existingHub == null) {
      existingHub = Instantiate(hubPrefab) as GameObject;
      DontDestroyOnLoad(existingHub);
    }
    else {
      existingHub.SetActive(true);
      existingHub.GetComponent<PersistentHubManager>().saveGame();
    }
  }

  public void switchToLocalScene(string scene) {
    Application.LoadLevel(scene);
    StartCoroutine(finishLeaveHub());
  }

  protected IEnumerator finishLeaveHub() {
    yield return new WaitForEndOfFrame();
  }
}
