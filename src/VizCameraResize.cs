using UnityEngine;

public class VizCameraResize : MonoBehaviour {

    static public float screenScale = 1.0f;

	// Use this for initialization
	void Awake () {
        // At 16 pixels per unit, a 768-pixel-high screen gives size 24 at scale 1.
        camera.orthographicSize = (Screen.height / 2f / (16)) * screenScale; //screen height divided by pixels per unit
	}
	
	// Update is called once per frame
	void Update () {

	}
}
