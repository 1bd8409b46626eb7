using UnityEngine;

/// <summary>
/// Shakes the main camera it sits on: each frame of a shake the camera is moved a random offset
/// from where it rests, and put back when the shake ends. Runs in real time, so a shake also plays
/// while a hit pause holds the time scale at 0.
/// </summary>
public class ScreenShake : MonoBehaviour {
	public float smallShakeTime = 0.1f;
	public float smallShakeMagnitude = 0.0625f;
	public float bigShakeTime = 0.3f;
	public float bigShakeMagnitude = 0.25f;
	/// <summary>
	/// The screen's frame cracking: the longest and strongest shake.
	/// </summary>
	public float hugeFrameShakeTime = 0.75f;
	public float hugeFrameShakeMagnitude = 0.75f;

	protected float _shakeCounter;
	protected float _shakeMagnitude;
	protected Vector3 _restPosition;

	void Update() {
		if(_shakeCounter > 0f) {
			_shakeCounter -= Time.unscaledDeltaTime;
			if(_shakeCounter <= 0f) {
				transform.localPosition = _restPosition;
			}
			else {
				// Only x and y move; z stays where the camera rests.
				transform.localPosition = _restPosition + new Vector3(Random.Range(-_shakeMagnitude, _shakeMagnitude),
				                                                      Random.Range(-_shakeMagnitude, _shakeMagnitude), 0f);
			}
		}
	}

	public void smallShake() {
		shake(smallShakeTime, smallShakeMagnitude);
	}

	public void bigShake() {
		shake(bigShakeTime, bigShakeMagnitude);
	}

	public void hugeFrameShake() {
		shake(hugeFrameShakeTime, hugeFrameShakeMagnitude);
	}

	/// <summary>
	/// The rest position is taken only when not already shaking, so a shake never starts from a
	/// displaced camera. A weaker shake does not cut a stronger one short; an equal or stronger one
	/// starts over with its own time.
	/// </summary>
	protected void shake(float time, float magnitude) {
		if(_shakeCounter <= 0f) {
			_restPosition = transform.localPosition;
		}
		else if(magnitude < _shakeMagnitude) {
			return;
		}
		_shakeCounter = time;
		_shakeMagnitude = magnitude;
	}
}
