using UnityEngine;

/////////////////////////////////////////////////////////
// This script is not required for use with 2d toolkit //
/////////////////////////////////////////////////////////

[AddComponentMenu("2D Toolkit/Demo/tk2dDemoReloadController")]
public class tk2dDemoReloadController : MonoBehaviour {
    void Reload() {
        // Reloads the currently open scene, so every object in it starts over.
        Application.LoadLevel(Application.loadedLevel);
    }
}
