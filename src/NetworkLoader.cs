/*
 * Keeps one shared network object across scene loads: the first Awake instantiates networkPrefab
 * and marks it DontDestroyOnLoad, and later ones reactivate it and point GridManager.instance at
 * its GridManager.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// get singleton
/// </summary>
public class NetworkLoader : MonoBehaviour {
	
	public GameObject networkPrefab;
	public static GameObject existingNetwork;
	
	protected static NetworkLoader _instance = null;
	public static NetworkLoader instance
	{
		get
		{
			return _instance;
		}
	}
	
	// Use this for initialization
	void Awake () 
	{
		//set up singleton
		_instance = this;
	
		//keep it absolutely safe
		if (existingNetwork == null)
		{
			existingNetwork = GameObject.Instantiate(networkPrefab) as GameObject;
			DontDestroyOnLoad(existingNetwork);
		}
		else
		{
			existingNetwork.SetActive(true);
			GridManager.instance = existingNetwork.GetComponentInChildren<GridManager>();
		}
	}
	
	
	public void switchToLocalScene()
	{
		//move to local game
		Application.LoadLevel("MissionScene");
		// The network object is hidden at the end of the frame, after the scene load has been
		// requested, not at once.
		StartCoroutine(finishLeaveNetwork());
	}
	
	protected IEnumerator finishLeaveNetwork()
	{
		yield return new WaitForEndOfFrame();
		existingNetwork.SetActive(false);
	}
	
	public void quitGame()
	{
		existingNetwork.transform.parent = transform;
		Application.LoadLevel("HubScene");
	}
}
