/*
 * An exit that, once dug, stores the next dungeon's level names, title, background sprite, music
 * and background prefab in PersistentHubManager, then warps to it.
 */
using UnityEngine;

public class NewDungeonExit : DungeonExit {
	public string[] dungeonLevelNames;

	public string bgPrefabToLoad;
	public Sprite bgSprite;
	public AudioClip bgMusic;
	public string dungeonName;

	public bool activateProceduralBg = true;

	public NewDungeonExit() {}

	/// <summary>
	/// At start the exit is fully visible, and its node idles and is told to wait one frame before
	/// activating.
	/// </summary>
	public override void Start () {
		base.Start();
		alpha = 1.0f;
		(GridManager.instance.currentNode(_gridPos) as DungeonComputerNode).playAnim("NodeIdle");
		(GridManager.instance.currentNode(_gridPos) as DungeonComputerNode).waitOneFrameToActivate = true;
	}

	public override void finishDig () {
		// Any previous level set is cleared before the new name list is stored.
		PersistentHubManager.instance.levelSet = null;
		PersistentHubManager.instance.levelNameSet = dungeonLevelNames;
		PersistentHubManager.instance.levelName = dungeonName;
		PersistentHubManager.instance.levelBgSprite = bgSprite;
		PersistentHubManager.instance.levelBgMusic = bgMusic;
		// Procedural backgrounds follow activateProceduralBg.
		PersistentHubManager.instance.levelProcBg = activateProceduralBg;
		PersistentHubManager.instance.levelBgPrefabToLoad = bgPrefabToLoad;
		DungeonGridManager.dungInstance.warpToNewDungeon();
	}
}
