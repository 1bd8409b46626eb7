/*
 * Keeps a front tk2dTextMesh and its child "shadow" mesh showing the same text, committing both;
 * setColor changes only the front mesh.
 */
using UnityEngine;

public class ShadowText : MonoBehaviour {
	
	protected tk2dTextMesh _frontText;
	protected tk2dTextMesh _backText;
	
	void Start () {
		_frontText = GetComponent<tk2dTextMesh>();
		_backText = transform.FindChild("shadow").GetComponent<tk2dTextMesh>();
	}
	
	public void setColor(Color color) {
		_frontText.color = color;
		_frontText.Commit();
	}
	
	public void setText(string text) {
		_frontText.text = text;
		_backText.text = text;
		
		_frontText.Commit();
		_backText.Commit();
	}
}
