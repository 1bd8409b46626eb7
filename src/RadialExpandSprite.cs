using UnityEngine;

/// <summary>
/// Glitch sprite that also grows out from its centre: it rests at scale zero, expands to its full
/// scale while it glitches in, holds, and keeps expanding to outScale times that while it glitches
/// out, then is gone again. Everything under it scales with it, and the glitch texts under it (the
/// big cycle count) glitch in and out with it.
/// </summary>
public class RadialExpandSprite : GlitchSprite {
	public float outScale = 1.5f;
	
	protected Vector3 _fullScale;
	
	protected override void Awake() {
		_fullScale = transform.localScale;
		base.Awake();
	}
	
	public void doGlitchInAndOut() {
		doGlitchInAndOut(false);
		foreach (GlitchText text in GetComponentsInChildren<GlitchText>()) {
			text.doGlitchInAndOut();
		}
	}
	
	protected override void glitchFrame(float settled, bool goingOut) {
		base.glitchFrame(settled, goingOut);
		if (goingOut) {
			transform.localScale = _fullScale * Mathf.Lerp(outScale, 1f, settled);
		} else {
			// Eases out: fast from the centre, slowing as it reaches full size.
			transform.localScale = _fullScale * (1f - (1f - settled) * (1f - settled));
		}
	}
	
	protected override void settle(bool shown) {
		base.settle(shown);
		transform.localScale = shown ? _fullScale : Vector3.zero;
	}
}
