using UnityEngine;
using System.Collections;

/// <summary>
/// The screen switching off, on the main camera. startShutdown closes the picture down over the
/// given time, handing its progress (0 on, 1 off) to the screen shaders as the global
/// "_ShutdownAmount", then sends callbackMessage to callbackTarget. The screen stays off for as long
/// as this camera lasts. Runs in real time.
/// </summary>
public class ShutdownCameraEffect : MonoBehaviour {
	protected float _shutdownAmount = 0f;
	protected int _shutdownCount = 0;

	void OnDestroy() {
		// Shader globals outlive the scene: the screen is turned back on as this camera goes with
		// it, so the next scene starts on.
		setShutdownAmount(0f);
	}

	/// <summary>
	/// A second call carries on from how far the screen has closed, over its own time; the first
	/// call's callback is still sent when that call's time is up.
	/// </summary>
	public void startShutdown(float time, GameObject callbackTarget, string callbackMessage) {
		StartCoroutine(doShutdown(time, callbackTarget, callbackMessage));
	}

	protected IEnumerator doShutdown(float time, GameObject callbackTarget, string callbackMessage) {
		int shutdownNum = ++_shutdownCount;
		float startAmount = _shutdownAmount;
		float counter = 0f;
		while(counter < time) {
			if(shutdownNum == _shutdownCount) {
				setShutdownAmount(startAmount + (1f - startAmount) * counter / time);
			}
			yield return null;
			counter += Time.unscaledDeltaTime;
		}
		if(shutdownNum == _shutdownCount) {
			setShutdownAmount(1f);
		}
		callbackTarget.SendMessage(callbackMessage);
	}

	protected void setShutdownAmount(float amount) {
		_shutdownAmount = amount;
		Shader.SetGlobalFloat("_ShutdownAmount", amount);
	}
}
