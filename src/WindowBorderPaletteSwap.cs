/*
 * Once, at start, sets this sprite's material to the hub's window palette material at the current
 * level palette index.
 */
using UnityEngine;

public class WindowBorderPaletteSwap : MonoBehaviour {

	void Start () {
		GetComponent<SpriteRenderer>().material = PersistentHubManager.instance.windowPaletteMaterials[PersistentHubManager.instance.levelPaletteIndex];
	}

}
