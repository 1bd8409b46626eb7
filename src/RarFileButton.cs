/*
 * Button that reveals a set of hidden files one by one and then disappears for good. doUnlock puts
 * the hub into Rar state, hides its own renderers and activates each file with an appear effect
 * and a sound. It then restores the state, hides itself and saves a sequence trigger. Start checks
 * that trigger, so later loads skip straight to the revealed result.
 */
using UnityEngine;
using System.Collections;

public class RarFileButton : MonoBehaviour
{	
	public GameObject[] filesToUnlock;
	public GameObject appearPrefab;
	public AudioClip appearSound;
	
	void Start()
	{
		if (PersistentHubManager.instance.hasSeenSequenceTrigger("rarFileUnlocked"))
		{
			foreach (var file in filesToUnlock)
			{
				file.SetActive(true);
			}
			gameObject.SetActive(false);
		}
	}
	
	public void unlockRarFile()
	{
		StartCoroutine(doUnlock());
	}
	
	protected IEnumerator doUnlock()
	{
		HubManager.HubState lastState = HubManager.instance.currentState;
		HubManager.instance.currentState = HubManager.HubState.Rar;
		
		// Only the renderers are turned off, because deactivating the GameObject would stop this
		// coroutine.
		foreach (var renderer in GetComponentsInChildren<Renderer>())
		{
			renderer.enabled = false;
		}
		
		foreach (GameObject file in filesToUnlock)
		{
			file.SetActive(true);
			
			GameObject appearObj = Instantiate(appearPrefab, 
				file.transform.position - Vector3.forward, Quaternion.identity) as GameObject;
			appearObj.transform.localScale = Vector3.one * 2f;
			GlobalAudio.instance.audio.PlayOneShot(appearSound);
			yield return new WaitForSeconds(0.4f);
		}
		
		HubManager.instance.currentState = lastState;
		gameObject.SetActive(false);
		PersistentHubManager.instance.seenSequenceTrigger("rarFileUnlocked");
		// Saving here stores the trigger that Start checks on the next load.
		PersistentHubManager.instance.saveGame();
	}
}
