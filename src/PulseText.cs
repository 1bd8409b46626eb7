using UnityEngine;

/// <summary>
/// Text that pulses once on startPulse: over pulseTime it grows to pulseScale and comes up to full
/// alpha, then shrinks and fades back to the alpha last given by setAlpha. While it pulses,
/// setAlpha only changes the alpha it goes back to, so a hidden label can pulse into view.
/// </summary>
public class PulseText : MonoBehaviour {
	public float pulseTime = 0.4f;
	public float pulseScale = 1.3f;
	
	protected tk2dTextMesh _textMesh;
	protected Vector3 _restScale;
	protected float _alpha;
	protected float _pulseT;
	
	protected bool _pulsing;
	public bool pulsing {
		get { return _pulsing; }
	}
	
	void Awake() {
		_textMesh = GetComponent<tk2dTextMesh>();
		_restScale = transform.localScale;
		_alpha = _textMesh.color.a;
	}
	
	/// <summary>
	/// The HUDs call this every frame, so the mesh is only committed when the text changes.
	/// </summary>
	public void setText(string text) {
		if (_textMesh.text != text) {
			_textMesh.text = text;
			_textMesh.Commit();
		}
	}
	
	public void setAlpha(float alpha) {
		_alpha = alpha;
		if (!_pulsing) {
			showAlpha(alpha);
		}
	}
	
	/// <summary>
	/// A pulse started while one runs begins again from the start.
	/// </summary>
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
			showAlpha(_alpha);
			return;
		}
		// Half a sine: the peak is halfway through the pulse, e.g. 0.2 s in with pulseTime 0.4.
		float amount = Mathf.Sin(Mathf.PI * _pulseT / pulseTime);
		transform.localScale = _restScale * Mathf.Lerp(1f, pulseScale, amount);
		showAlpha(Mathf.Lerp(_alpha, 1f, amount));
	}
	
	protected void showAlpha(float alpha) {
		_textMesh.color = GlobalFuncs.alphaColor(_textMesh.color, alpha);
		_textMesh.Commit();
	}
}
