using UnityEngine;

/// <summary>
/// The frame around the screen. The ultimate bomb cracks it, and the save remembers the crack
/// (PersistentHubManager.hasCrackedBezel), so a frame that loads later starts out cracked.
/// </summary>
public class Bezel : MonoBehaviour {
	public Sprite crackedSprite;
	
	void Start() {
		if (PersistentHubManager.instance.hasCrackedBezel) {
			crackBezel();
		}
	}
	
	public void crackBezel() {
		(renderer as SpriteRenderer).sprite = crackedSprite;
	}
}
