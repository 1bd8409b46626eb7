using UnityEngine;

/// <summary>
/// The menu music's player, kept through scene loads so the music plays on from scene to scene.
/// MainMenu sets up and starts its AudioSource (audio).
/// </summary>
public class GlobalMusic : MonoBehaviour {
	protected static GlobalMusic _instance = null;
	public static GlobalMusic instance {
		get {
			return _instance;
		}
	}

	void Awake() {
		// A GlobalMusic placed in a later scene gives way to the one already kept, so music that
		// is playing is not cut off.
		if(_instance != null && _instance != this) {
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}
}
