/*
 * Lock-protected button that, once unlocked, sends a named message to a target object. It responds
 * only while the hub is in Normal state. While a child PasswordLock is locked, it tints the sprite
 * grey and forwards presses to that lock.
 */
using UnityEngine;

public class GeneralLockButton : MonoBehaviour
{
	public GameObject targetObject;
	public string messageName;
	
	void Update()
	{
		PasswordLock pwLock = transform.GetComponentInChildren<PasswordLock>();
		if (pwLock != null && pwLock.locked)
		{
			GetComponentInChildren<SpriteRenderer>().color = new Color(0.8f, 0.8f, 0.8f, 1.0f);
		} else {
			GetComponentInChildren<SpriteRenderer>().color = Color.white;
		}
	}
	
	public void buttonPressed()
	{
		if (HubManager.instance.currentState != HubManager.HubState.Normal)
		{
			return;
		}
		
		PasswordLock pwLock = transform.GetComponentInChildren<PasswordLock>();
		if (pwLock != null && pwLock.locked)
		{
			HubManager.instance.playClickSound();
			pwLock.attemptUnlock(gameObject);
			return;
		}
		
		// SendMessage invokes the method named messageName on the components of targetObject.
		targetObject.SendMessage(messageName);
	}
}
