/*
 * Moves an object back and forth between a still phase of notShakeTime seconds and a shaking phase
 * of shakeTime seconds. While it shakes, each frame sets its local position to the Start position
 * plus a random x and y offset within shakeOffset.
 */
using UnityEngine;

public class OccasionalObjectShake : MonoBehaviour {
	public float shakeTime=.5f;
	public float notShakeTime=2f;
	public float shakeOffset=.125f;
	
	protected Vector3 _startLocalPos;
	protected float _shakeCounter;
	protected bool _shaking;
	
	private void Start() {
		_startLocalPos = transform.localPosition;
		_shaking = false;
		// The object begins in the still phase.
		_shakeCounter = notShakeTime;
	}
	
	private void Update() {
		if(_shakeCounter > 0f) {
			_shakeCounter -= Time.deltaTime;
			if(_shakeCounter <= 0f) {
				_shaking = !_shaking;
				if(_shaking == true) {
					_shakeCounter = shakeTime;
				}
				else {
					_shakeCounter = notShakeTime;
				}
			}
		}
		if(_shaking == true) {
			Vector3 rndOff = new Vector3(Random.Range(-shakeOffset,shakeOffset),Random.Range(-shakeOffset,shakeOffset),0f);
			transform.localPosition = _startLocalPos + rndOff;
		}
		else {
			transform.localPosition = _startLocalPos;
		}
	}
}
