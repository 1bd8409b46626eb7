using UnityEngine;

/// <summary>
/// Password lock on a hub icon. The lock is open once lockName is among the save's unlocked files,
/// so opening it (or unlocking that file some other way) keeps it open on later visits and loads.
/// </summary>
public class PasswordLock : MonoBehaviour
{
	public int securityLevel;
	public string lockName;
	
	/// <summary>
	/// Lock colours from security level 0 up; levels past the last share its colour.
	/// </summary>
	protected static Color[] _securityColors = new Color[] {
		new Color(0.5f, 1.0f, 0.5f, 1.0f),
		new Color(0.5f, 0.8f, 1.0f, 1.0f),
		new Color(1.0f, 1.0f, 0.4f, 1.0f),
		new Color(1.0f, 0.6f, 0.2f, 1.0f),
		new Color(1.0f, 0.3f, 0.3f, 1.0f),
		new Color(0.8f, 0.4f, 1.0f, 1.0f),
	};
	
	public static Color getColor(int securityLevel)
	{
		return _securityColors[Mathf.Min(securityLevel, _securityColors.Length - 1)];
	}
	
	public bool locked
	{
		get { return !PersistentHubManager.instance.isFileUnlocked(lockName); }
	}
	
	/// <summary>
	/// caller is the icon that was pressed; the password window then tries this lock's level.
	/// </summary>
	public void attemptUnlock(GameObject caller)
	{
		HubManager.instance.passwordWindow.activateWindow(this);
	}
	
	/// <summary>
	/// Called by the password window after the right password. Unlocking saves at once; the icon
	/// then opens on its next press.
	/// </summary>
	public void unlockSuccessful()
	{
		PersistentHubManager.instance.fileUnlocked(lockName);
	}
}
