using UnityEngine;

/// <summary>
/// A fly sprite made of text, such as "+$10" flying to the money counter or a "nothing" phrase
/// rising off a tile. The text and the fade go to every text mesh on the object, so a shadow
/// copy follows the front text.
/// </summary>
public class FlyText : FlySprite {
	
	protected tk2dTextMesh[] _textMeshes;
	protected float[] _startAlphas;
	
	public void setText(string text) {
		foreach (tk2dTextMesh textMesh in GetComponentsInChildren<tk2dTextMesh>()) {
			textMesh.text = text;
			textMesh.Commit();
		}
	}
	
	protected override void beginFade() {
		_textMeshes = GetComponentsInChildren<tk2dTextMesh>();
		_startAlphas = new float[_textMeshes.Length];
		for (int i = 0; i < _textMeshes.Length; i++) {
			_startAlphas[i] = _textMeshes[i].color.a;
		}
	}
	
	protected override void fade(float amountLeft) {
		for (int i = 0; i < _textMeshes.Length; i++) {
			_textMeshes[i].color = GlobalFuncs.alphaColor(_textMeshes[i].color, _startAlphas[i] * amountLeft);
			_textMeshes[i].Commit();
		}
	}
}
