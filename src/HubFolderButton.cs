/*
 * Hub button that opens a folder in the FolderWindow in one of three ways: as a plain step, with a
 * camera glitch, or as a maze entrance. Update enables its SelranexButton only while the hub is
 * Normal or showing this button's parent folder. Each press plays the click sound; when a child
 * PasswordLock is locked, it calls attemptUnlock instead of opening the folder.
 */
using UnityEngine;

public class HubFolderButton : MonoBehaviour
{
	
	public Transform folder;
	public string title;
	
	void Update()
	{
		if (HubManager.instance.currentState == HubManager.HubState.Normal ||
			(HubManager.instance.currentState == HubManager.HubState.Folder &&
			HubManager.instance.currentFolder == transform.parent))
		{
			GetComponent<SelranexButton>().enabled = true;
		} else {
			GetComponent<SelranexButton>().enabled = false;
		}
	}
	
	public void enterMazeButtonPressed()
	{
		HubManager.instance.playClickSound();
		PasswordLock pwLock = transform.GetComponentInChildren<PasswordLock>();
		if (pwLock != null && pwLock.locked)
		{
			pwLock.attemptUnlock(gameObject);
			return;
		}
		
		// enterMaze records the current history, so the maze can later be left in one step.
		HubManager.instance.folderWindow.enterMaze(folder, title);
	}

	public void buttonPressed()
	{
		HubManager.instance.playClickSound();
		PasswordLock pwLock = transform.GetComponentInChildren<PasswordLock>();
		if (pwLock != null && pwLock.locked)
		{
			pwLock.attemptUnlock(gameObject);
			return;
		}
		
		HubManager.instance.folderWindow.activateFolder(folder, title);
	}
	
	public void buttonPressedWithGlitch()
	{
		HubManager.instance.playClickSound();
		PasswordLock pwLock = transform.GetComponentInChildren<PasswordLock>();
		if (pwLock != null && pwLock.locked)
		{
			pwLock.attemptUnlock(gameObject);
			return;
		}
		
		Camera.main.GetComponent<GlitchCameraEffect>().glitchOut(0.2f);
		
		HubManager.instance.folderWindow.activateFolder(folder, title);
	}
}
