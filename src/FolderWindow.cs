/*
 * Sliding folder browser with back navigation. activateFolder shows one child tagged "Folder" at a
 * time and pushes the previous folder and its shown title onto two parallel stacks;
 * activateLastFolder pops both stacks to go back. Each activation also puts HubManager into Folder
 * state. enterMaze snapshots the history and the entry point, so returnToMazeEntrance can jump out
 * from any depth and pause the woods music. closeButtonPressed clears every stack, slides the
 * window down and returns the hub to Normal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FolderWindow : MonoBehaviour
{
	public tk2dSprite closeButtonSprite;
	public tk2dButton closeButton;
    public tk2dTextMesh titleText;
	public AudioClip clickSound;

	public bool isUp;
	
	/// <summary>
	/// _lastFolders and _lastTitles are pushed and popped together, so matching positions in the
	/// two stacks describe the same visited folder.
	/// </summary>
	protected Stack<Transform> _lastFolders = new Stack<Transform>();
	protected Stack<string> _lastTitles = new Stack<string>();

	protected Transform _currentFolder;

	protected Transform _mazeEntranceFolder;
	protected string _mazeEntranceTitle;

	protected Stack<Transform> _mazeStartLastFolders = new Stack<Transform>();
	protected Stack<string> _mazeStartLastTitles = new Stack<string>();

	protected Transform _lastFolder;
	protected string _lastTitle;

	public AudioClip woodsMusicClip;
	
	public void enterMaze(Transform mazeFolder, string mazeTitle)
	{
		// Building a Stack from another Stack enumerates it top first, so this copy holds the
		// history reversed; returnToMazeEntrance copies it once more, which restores the original
		// order.
		_mazeStartLastFolders = new Stack<Transform>(_lastFolders);
		_mazeStartLastTitles = new Stack<string>(_lastTitles);

		_mazeEntranceFolder = _currentFolder;
		_mazeEntranceTitle = titleText.text;

		if (GlobalAudio.instance.isWoodsMusicPaused())
		{
			GlobalAudio.instance.resumeWoodsMusic();
		} else {
			GlobalAudio.instance.startWoodsMusic(woodsMusicClip);
		}

		activateFolder(mazeFolder, mazeTitle);
	}

	public void returnToMazeEntrance()
	{
		if (GlobalAudio.instance.isWoodsMusicPlaying())
		{
			GlobalAudio.instance.pauseWoodsMusic();
		}

		_lastFolders.Clear();
		_lastFolders = new Stack<Transform>(_mazeStartLastFolders);
		_lastTitles.Clear();
		_lastTitles = new Stack<string>(_mazeStartLastTitles);

		// addToStack is false here, so the maze folder being left is not recorded as a place to go
		// back to.
		activateFolder(_mazeEntranceFolder, _mazeEntranceTitle, false);
		HubManager.instance.playClickSound();
		Camera.main.GetComponent<GlitchCameraEffect>().glitchOut(0.2f);
	}

	public void activateFolder(Transform folder, string title)
	{
		activateFolder(folder, title, true);
	}

	public void activateFolder(Transform folder, string title, bool addToStack)
	{
		// Remember our last folder so we can go back to it. 
		if (_currentFolder != null)
		{
			_currentFolder.gameObject.SetActive(false);
			if (addToStack)
			{
				_lastFolders.Push(_currentFolder);
            	_lastTitles.Push(titleText.text);
			}
            
		}
		folder.gameObject.SetActive(true);
		_currentFolder = folder;
		
		// Every sibling folder is hidden, not only the previous current one, so only the target
		// stays visible.
		foreach (Transform i in transform)
		{
			if (i.gameObject.tag == "Folder" && i != folder)
				i.gameObject.SetActive(false);
		}
		HubManager.instance.currentState = HubManager.HubState.Folder;
		HubManager.instance.currentFolder = folder;
		
		if (!isUp)
		{
			isUp = true;
			iTween.MoveTo(gameObject, iTween.Hash("y", 0, "time", 0.5f));
		}
		
		string newText = title;
		
		// Example: a 30-character title measuring 15.5 units or wider gives amt 6 and becomes ".."
		// plus its last 24 characters; a shorter wide title still loses its first two characters.
		if (titleText.GetEstimatedMeshBoundsForString(title).size.x >= 15.5f)
		{
			int amt = Mathf.Max(2, newText.Length - 24);
			newText = ".." + newText.Substring(amt);
		}
		titleText.text = newText;
		titleText.Commit();
	}

	public void activateLastFolder()
	{
		_lastFolder = _lastFolders.Pop();
		_lastTitle = _lastTitles.Pop();
		HubManager.instance.playClickSound();
		
		activateFolder(_lastFolder, _lastTitle, false);
	}

	public void activateLastFolderAndLeaveMaze()
	{
		activateLastFolder();
		if (GlobalAudio.instance.isWoodsMusicPlaying())
		{
			GlobalAudio.instance.pauseWoodsMusic();
		}
	}
	
	/// <summary>
	/// Snaps the window up without a tween and without hiding or recording any earlier folder, then
	/// pushes the new folder onto the history itself.
	/// </summary>
	public void activateFolderImmediately(Transform folder, string title)
	{
		folder.gameObject.SetActive(true);
		
		foreach (Transform i in transform)
		{
			if (i.gameObject.tag == "Folder" && i != folder)
			{
				i.gameObject.SetActive(false);
			}
		}
		HubManager.instance.currentState = HubManager.HubState.Folder;
		HubManager.instance.currentFolder = folder;
		
		if (!isUp)
		{
			isUp = true;
			transform.position = new Vector3(transform.position.x, 0.0f, transform.position.z);
		}
		
		string newText = title;
		
		if (titleText.GetEstimatedMeshBoundsForString(title).size.x >= 15.5f)
		{
			int amt = Mathf.Max(2, newText.Length - 24);
			newText = ".." + newText.Substring(amt);
		}
		titleText.text = newText;
		titleText.Commit();
		
		_currentFolder = folder;
		_lastFolders.Push(_currentFolder);
        _lastTitles.Push(titleText.text);
		
	}
	
	void Update()
	{
		// Update our button (usually disabled)
		if (!isUp || HubManager.instance.currentState != HubManager.HubState.Folder)
		{
			closeButton.enabled = false;
			// The sprite is forced to the inactive frame while the window is down or the hub is in
			// another state.
			closeButtonSprite.spriteId = closeButtonSprite.GetSpriteIdByName("windowclose_inactive");
		} else {
			closeButton.enabled = true;
			// Only the inactive frame is swapped back, so any other frame already on the sprite is
			// kept.
			if (closeButtonSprite.spriteId == closeButtonSprite.GetSpriteIdByName("windowclose_inactive"))
				closeButtonSprite.spriteId = closeButtonSprite.GetSpriteIdByName("windowclose_button");
		}
	}
	
	public void closeButtonPressed()
	{
		if (isUp)
		{
			GlobalAudio.instance.stopWoodsMusic();
			// _currentFolder stays set, so the next activateFolder hides it and pushes it onto the
			// now empty history.
			_lastFolders.Clear();
			_lastTitles.Clear();
			_mazeStartLastFolders.Clear();
			_mazeStartLastTitles.Clear();

			GlobalAudio.instance.audio.PlayOneShot(clickSound);
			isUp = false;
			iTween.MoveTo(gameObject, iTween.Hash("y", -48, "time", 0.5f));
			HubManager.instance.currentState = HubManager.HubState.Normal;
		}
	}
}
