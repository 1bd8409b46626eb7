/*
 * Animated password check for a PasswordLock. activateWindow saves the hub state and starts
 * passwordSequence, which switches the hub to Password state. The sequence types out the real
 * password if that level has been learned, or a fake one otherwise, then shows a check or an X
 * mark. Finally it restores the saved state, unlocks on success and hides the window.
 */
using UnityEngine;
using System.Collections;

public class HubPasswordWindow : MonoBehaviour
{
	public SpriteRenderer lockIcon;
	public tk2dTextMesh securityLevelText;
	public tk2dTextMesh passwordEntryText;
	public GameObject checkMark;
	public GameObject xMark;

	public AudioClip typeSound;
	
	public float appearTime = 0.5f;
	public float verifyTime = 0.5f;
	public float displayTime = 1.0f;
	public float scrollInterval = 0.05f;
	
	protected HubManager.HubState _lastHubState;
	
	public void activateWindow(PasswordLock ourLock)
	{
		// An active window means a sequence is already running, so repeated calls are ignored.
		if (!gameObject.activeSelf)
		{
			_lastHubState = HubManager.instance.currentState;
			gameObject.SetActive(true);
			StartCoroutine(passwordSequence(ourLock));
		}
	}
	
	public IEnumerator passwordSequence(PasswordLock ourLock)
	{
		HubManager.instance.currentState = HubManager.HubState.Password;
		checkMark.SetActive(false);
		xMark.SetActive(false);
		
		lockIcon.color = PasswordLock.getColor(ourLock.securityLevel);
		securityLevelText.text = string.Format("security level: {0}", ourLock.securityLevel);
		securityLevelText.Commit();
		
		passwordEntryText.text = string.Empty;
		passwordEntryText.Commit();
		
		// With the default timings a 9-character password takes 0.5 + 9 × 0.05 + 0.5 + 1.0 = 2.45
		// seconds from start to close.
		yield return new WaitForSeconds(appearTime);
		
		bool hasPassword = PersistentHubManager.instance.isPasswordLearned(ourLock.securityLevel);
		string passwordText = hasPassword ? PersistentHubManager.instance.realPassword(ourLock.securityLevel) : PersistentHubManager.instance.fakePassword();
		string currentString = string.Empty;
		int currentStringIndex = 0;
		
		while (currentStringIndex < passwordText.Length)
		{
			yield return new WaitForSeconds(scrollInterval);
			++currentStringIndex;
			// The type sound plays on every second character, for example four times for a
			// 9-character password.
			if (currentStringIndex % 2 == 0)
			{
				audio.pitch = Random.Range(0.9f, 1.1f);
				audio.PlayOneShot(typeSound);
			}
			currentString = passwordText.Substring(0, currentStringIndex);
			passwordEntryText.text = currentString;
			passwordEntryText.Commit();
		}
		
		yield return new WaitForSeconds(verifyTime);
		
		if (hasPassword)
		{
			checkMark.SetActive(true);
		} else {
			xMark.SetActive(true);
		}
		
		yield return new WaitForSeconds(displayTime);
		
		// The state is restored before unlockSuccessful runs, so the unlock sees the hub as it was
		// before the window opened.
		HubManager.instance.currentState = _lastHubState;
		
		if (hasPassword)
		{
			ourLock.unlockSuccessful();
		}
		
		// Deactivating the window is also what lets the next activateWindow call through.
		gameObject.SetActive(false);
		
	}
	
}
