using UnityEngine;

/// <summary>
/// Sits on the hub object. Gives the background sprite, music, palette index and background
/// prefab of a network by its name, so a run restored from the save gets the same look the
/// desktop icon gave it. The arrays are filled in the inspector, one entry per name in
/// levelNames, at the same index.
/// </summary>
public class LevelLookup : MonoBehaviour {
	
	public string[] levelNames;
	public Sprite[] bgSprites;
	public AudioClip[] bgMusic;
	public int[] paletteIndices;
	public string[] bgPrefabsToLoad;
	
	/// <summary>
	/// -1 when the name is not listed.
	/// </summary>
	protected int levelIndex(string levelName) {
		for (int i = 0; i < levelNames.Length; i++) {
			if (levelNames[i] == levelName) {
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Null for a name not listed, which leaves the background sprite as it is.
	/// </summary>
	public Sprite getBgSprite(string levelName) {
		int index = levelIndex(levelName);
		if (index == -1) { return null; }
		return bgSprites[index];
	}
	
	/// <summary>
	/// Null for a name not listed.
	/// </summary>
	public AudioClip getBgMusic(string levelName) {
		int index = levelIndex(levelName);
		if (index == -1) { return null; }
		return bgMusic[index];
	}
	
	/// <summary>
	/// 0, the first palette, for a name not listed.
	/// </summary>
	public int getPaletteIndex(string levelName) {
		int index = levelIndex(levelName);
		if (index == -1) { return 0; }
		return paletteIndices[index];
	}
	
	/// <summary>
	/// Null for a name not listed, so no background prefab is loaded.
	/// </summary>
	public string getBgPrefabToLoad(string levelName) {
		int index = levelIndex(levelName);
		if (index == -1) { return null; }
		return bgPrefabsToLoad[index];
	}
}
