using UnityEngine;
using System.Collections;

/// <summary>
/// Banner text that rests hidden. doGlitchInAndOut glitches it in over glitchTime (it flickers,
/// jitters sideways and its letters are scrambled until they settle), holds it for holdTime, then
/// glitches it back out the same way. setText may come at any time and the glitch always shows the
/// latest text; a new doGlitchInAndOut while one runs starts it again.
/// </summary>
public class GlitchText : MonoBehaviour {
	public float glitchTime = 0.3f;
	public float holdTime = 1f;
	public float jitterDistance = 0.125f;
	public string glitchCharacters = "#$%&@!?*/|<>=+01";
	
	protected tk2dTextMesh _textMesh;
	protected string _text;
	protected float _shownAlpha;
	protected Vector3 _restPos;
	protected bool _glitching;
	
	void Awake() {
		_textMesh = GetComponent<tk2dTextMesh>();
		_text = _textMesh.text;
		_shownAlpha = _textMesh.color.a;
		show(_text, 0f);
	}
	
	public void setText(string text) {
		_text = text;
		// While glitching the coroutine writes the mesh every frame.
		if (!_glitching && _textMesh.text != text) {
			_textMesh.text = text;
			_textMesh.Commit();
		}
	}
	
	public void doGlitchInAndOut() {
		if (_glitching) {
			StopAllCoroutines();
		} else {
			_restPos = transform.localPosition;
		}
		StartCoroutine(glitchInAndOut());
	}
	
	protected IEnumerator glitchInAndOut() {
		_glitching = true;
		float t = 0f;
		while (t < glitchTime) {
			yield return 0;
			t += Time.deltaTime;
			if (t > glitchTime) t = glitchTime;
			glitchFrame(t / glitchTime);
		}
		transform.localPosition = _restPos;
		t = 0f;
		while (t < holdTime) {
			show(_text, _shownAlpha);
			yield return 0;
			t += Time.deltaTime;
		}
		t = glitchTime;
		while (t > 0f) {
			yield return 0;
			t -= Time.deltaTime;
			if (t < 0f) t = 0f;
			glitchFrame(t / glitchTime);
		}
		transform.localPosition = _restPos;
		show(_text, 0f);
		_glitching = false;
	}
	
	/// <summary>
	/// One glitching frame. settled runs from 0 (every letter scrambled, mostly dark, furthest off
	/// its place) to 1 (the plain text in place); spaces and line breaks are kept so the layout
	/// holds.
	/// </summary>
	protected void glitchFrame(float settled) {
		char[] letters = _text.ToCharArray();
		for (int i = 0; i < letters.Length; i++) {
			if (!char.IsWhiteSpace(letters[i]) && Random.value > settled) {
				letters[i] = glitchCharacters[Random.Range(0, glitchCharacters.Length)];
			}
		}
		float alpha = (Random.value < settled) ? _shownAlpha : _shownAlpha * Random.Range(0f, 0.5f);
		transform.localPosition = _restPos + Vector3.right * (Random.Range(-jitterDistance, jitterDistance) * (1f - settled));
		show(new string(letters), alpha);
	}
	
	protected void show(string text, float alpha) {
		_textMesh.text = text;
		_textMesh.color = GlobalFuncs.alphaColor(_textMesh.color, alpha);
		_textMesh.Commit();
	}
}
