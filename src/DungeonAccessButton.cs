/*
 * Hub button that sends the player into a dungeon, sometimes after showing a text file first. Each
 * frame, Update tints the sprite while a child PasswordLock is locked. It also enables the
 * SelranexButton only while the hub is in Normal state or showing the folder that is this button's
 * parent. A press does one of three things: it forwards to the lock, opens a text window whose
 * close event is enterDungeon, or enters at once. enterDungeon copies the level settings into
 * PersistentHubManager before handing off to HubManager.
 */
using UnityEngine;

public class DungeonAccessButton : MonoBehaviour
{

	public string textFilename;
	public string textFileTitle;

	public GameObject dungeonCheckMark;

	public bool activateProceduralBg = true;
	
	public GameObject[] dungeonLevels;
	public Sprite bgSprite;
	public string bgPrefabToLoad;
	
	public AudioClip bgMusic;

	public int paletteIndex;
	
	public string dungeonName;
	public string nameToUse;

    public virtual void Start()
    {
		// dungeonCheckMark is optional; when it is null the completed marker is simply skipped.
		if (PersistentHubManager.instance.isDungeonCompleted(dungeonName) && dungeonCheckMark != null)
		{
			dungeonCheckMark.SetActive(true);
		}
    }

    void Update()
	{
		PasswordLock pwLock = transform.GetComponentInChildren<PasswordLock>();
		if (pwLock != null && pwLock.locked)
		{
			GetComponentInChildren<SpriteRenderer>().color = new Color(0.9f, 0.8f, 0.8f, 1.0f);
		} else {
			GetComponentInChildren<SpriteRenderer>().color = Color.white;
		}

		if (HubManager.instance.currentState == HubManager.HubState.Normal ||
			(HubManager.instance.currentState == HubManager.HubState.Folder &&
			HubManager.instance.currentFolder == transform.parent))
		{
			GetComponent<SelranexButton>().enabled = true;
		} else {
			GetComponent<SelranexButton>().enabled = false;
		}
	}

	public void buttonPressed()
	{
		// This repeats the visibility rule from Update, so a press from a hidden folder does
		// nothing, not even the click sound.
		if (HubManager.instance.currentState != HubManager.HubState.Normal && 
			!(HubManager.instance.currentState == HubManager.HubState.Folder &&
			HubManager.instance.currentFolder == transform.parent))
		{
			return;
		}
		HubManager.instance.playClickSound();
		
		PasswordLock pwLock = transform.GetComponentInChildren<PasswordLock>();
		if (pwLock != null && pwLock.locked)
		{
			pwLock.attemptUnlock(gameObject);
			return;
		}

		// A completed dungeon shows the archive text instead of its own file, and entry still
		// happens when that window closes.
		if (PersistentHubManager.instance.isDungeonCompleted(dungeonName))
		{
			HubManager.instance.textWindowCloseEvent = enterDungeon;
			HubManager.instance.textWindow.activateFile("Misc/archivetext", "ARCHIVE.TXT");
		} else {
			if (textFilename != null && textFilename != string.Empty)
			{
				HubManager.instance.textWindowCloseEvent = enterDungeon;
	            HubManager.instance.textWindow.activateFile(textFilename, textFileTitle);
			} else {
				enterDungeon();
			}
		}
	}

	public virtual void enterDungeon()
	{
        PersistentHubManager.instance.levelSet = dungeonLevels;
		// Clearing levelNameSet marks this as a prefab-list dungeon, the opposite of what the
		// resource-load subclass sets.
		PersistentHubManager.instance.levelNameSet = null;
        PersistentHubManager.instance.levelName = dungeonName;
        PersistentHubManager.instance.levelBgSprite = bgSprite;
		PersistentHubManager.instance.levelBgMusic = bgMusic;
		PersistentHubManager.instance.levelProcBg = activateProceduralBg;
		// The fallback is written back into nameToUse, so later entries reuse dungeonName without
		// testing again.
		if (nameToUse == string.Empty || nameToUse == null)
			nameToUse = dungeonName;
		HubManager.instance.enterDungeon(nameToUse);
	}	
}
