/*
 * While pulsing is true in Update, scales the object by 1 + 0.25·sin(t·4π), between 0.75 and 1.25
 * every half second. LateUpdate clears the flag, so the flag must be set again every frame.
 */
using UnityEngine;

public class NodeSymbol : MonoBehaviour {

	public bool pulsing;
	protected float _omega;

	protected float _pulseScaleIncrease = 0.25f;

	protected float period = 0.5f;

	void Start () {
		_omega = 2*Mathf.PI / period;
	}

	void Update () {
		if(pulsing) {
			float scaleVariation = _pulseScaleIncrease * Mathf.Sin(Time.time * _omega);

			transform.localScale = Vector3.one*(1.0f + scaleVariation);
		} else {
			transform.localScale = Vector3.one;
		}
	}

	void LateUpdate () {
		pulsing = false;
	}
}
