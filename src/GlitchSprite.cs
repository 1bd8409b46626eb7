using UnityEngine;
using System.Collections;

/// <summary>
/// Sprite that rests hidden. doGlitchInAndOut glitches it in over glitchTime (it flickers and
/// jitters sideways until it settles), holds it for holdTime, then glitches it back out the same
/// way. A new doGlitchInAndOut while one runs starts it again.
/// </summary>
public class GlitchSprite : MonoBehaviour {
	public float glitchTime = 0.3f;
	public float holdTime = 1f;
	public float jitterDistance = 0.125f;
	
	protected SpriteRenderer _spriteRender;
	protected float _shownAlpha;
	protected Vector3 _restPos;
	protected bool _glitching;
	
	protected virtual void Awake() {
		_spriteRender = renderer as SpriteRenderer;
		_shownAlpha = _spriteRender.color.a;
		settle(false);
	}
	
	/// <summary>
	/// With destroyWhenDone the object goes away once it has glitched out, as a one-off effect
	/// such as the pentagram's magic circle does.
	/// </summary>
	public void doGlitchInAndOut(bool destroyWhenDone) {
		if (_glitching) {
			StopAllCoroutines();
		} else {
			_restPos = transform.localPosition;
		}
		StartCoroutine(glitchInAndOut(destroyWhenDone));
	}
	
	protected IEnumerator glitchInAndOut(bool destroyWhenDone) {
		_glitching = true;
		float t = 0f;
		while (t < glitchTime) {
			yield return 0;
			t += Time.deltaTime;
			if (t > glitchTime) t = glitchTime;
			glitchFrame(t / glitchTime, false);
		}
		settle(true);
		yield return new WaitForSeconds(holdTime);
		t = glitchTime;
		while (t > 0f) {
			yield return 0;
			t -= Time.deltaTime;
			if (t < 0f) t = 0f;
			glitchFrame(t / glitchTime, true);
		}
		settle(false);
		_glitching = false;
		if (destroyWhenDone) {
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// One glitching frame. settled runs from 0 (mostly dark, furthest off its place) to 1 (shown in
	/// place); goingOut tells the glitch out from the glitch in.
	/// </summary>
	protected virtual void glitchFrame(float settled, bool goingOut) {
		float alpha = (Random.value < settled) ? _shownAlpha : _shownAlpha * Random.Range(0f, 0.5f);
		_spriteRender.color = GlobalFuncs.alphaColor(_spriteRender.color, alpha);
		transform.localPosition = _restPos + Vector3.right * (Random.Range(-jitterDistance, jitterDistance) * (1f - settled));
	}
	
	/// <summary>
	/// Puts the sprite at rest in place, shown or hidden.
	/// </summary>
	protected virtual void settle(bool shown) {
		if (_glitching) {
			transform.localPosition = _restPos;
		}
		_spriteRender.color = GlobalFuncs.alphaColor(_spriteRender.color, shown ? _shownAlpha : 0f);
	}
}
