using UnityEngine;

/// <summary>
/// Sprite that pulses once on startPulse: over pulseTime it grows to pulseScale and comes up to
/// full alpha, then shrinks and fades back to the scale and alpha it rests at. A pulse started
/// while one runs begins again from the start.
/// </summary>
public class PulseSprite : MonoBehaviour {
	public float pulseTime = 0.4f;
	public float pulseScale = 1.5f;
	
	protected SpriteRenderer _spriteRender;
	protected Vector3 _restScale;
	protected float _restAlpha;
	protected float _pulseT;
	protected bool _pulsing;
	
	void Awake() {
		_spriteRender = renderer as SpriteRenderer;
		_restScale = transform.localScale;
		_restAlpha = _spriteRender.color.a;
	}
	
	public void startPulse() {
		_pulsing = true;
		_pulseT = 0f;
	}
	
	void Update() {
		if (!_pulsing) {
			return;
		}
		_pulseT += Time.deltaTime;
		if (_pulseT >= pulseTime) {
			_pulsing = false;
			transform.localScale = _restScale;
			_spriteRender.color = GlobalFuncs.alphaColor(_spriteRender.color, _restAlpha);
			return;
		}
		// Half a sine: the peak is halfway through the pulse, e.g. 0.2 s in with pulseTime 0.4.
		float amount = Mathf.Sin(Mathf.PI * _pulseT / pulseTime);
		transform.localScale = _restScale * Mathf.Lerp(1f, pulseScale, amount);
		_spriteRender.color = GlobalFuncs.alphaColor(_spriteRender.color, Mathf.Lerp(_restAlpha, 1f, amount));
	}
}
