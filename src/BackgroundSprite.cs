/*
 * Swaps this object's sprite for the hub manager's level background sprite, unless no hub manager
 * exists or that sprite is null.
 */
using UnityEngine;

public class BackgroundSprite : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		if (PersistentHubManager.instance != null &&
		    PersistentHubManager.instance.levelBgSprite == null)
			return;
		if (PersistentHubManager.instance != null)
			(renderer as SpriteRenderer).sprite = PersistentHubManager.instance.levelBgSprite;
	}
}
