/*
 * Dungeon button whose levels are given as names for loading rather than as prefab references. It
 * nulls levelSet and fills levelNameSet. Unlike the base enterDungeon, it also passes paletteIndex
 * and bgPrefabToLoad into PersistentHubManager.
 */
using UnityEngine;

public class DungeonAccessButtonResourceLoad : DungeonAccessButton
{

	public string[] dungeonLevelNames;
	
	public override void enterDungeon()
	{
        PersistentHubManager.instance.levelSet = null;
		PersistentHubManager.instance.levelNameSet = dungeonLevelNames;
        PersistentHubManager.instance.levelName = dungeonName;
        PersistentHubManager.instance.levelBgSprite = bgSprite;
		PersistentHubManager.instance.levelBgMusic = bgMusic;
		PersistentHubManager.instance.levelProcBg = activateProceduralBg;
		PersistentHubManager.instance.levelPaletteIndex = paletteIndex;
		PersistentHubManager.instance.levelBgPrefabToLoad = bgPrefabToLoad;
		if (nameToUse == string.Empty || nameToUse == null)
			nameToUse = dungeonName;
		HubManager.instance.enterDungeon(nameToUse);
	}
}
