/*
 * Reveals fullString one character at a time on a tk2dTextMesh, waiting _currentScrollInterval
 * between characters and playing a pitch-varied type sound on every other character. startScroll
 * restarts the reveal with new text, done reports when every character is shown, and a mouse
 * release shows the rest at once.
 */
using UnityEngine;

public class ScrollingText : MonoBehaviour {
	
	protected string _currentString;
	protected int _currentStringIndex;
	
	protected float _counter;
	
	public AudioClip typeSound;
	
	public string fullString;
	
	public float scrollInterval = 0.2f;
	public float fastScrollInterval = 0.01f;
	protected float _currentScrollInterval;
	
	protected tk2dTextMesh _text;
	
	public bool startFromCurrentText;
	
	void Start() {
		_currentScrollInterval = scrollInterval;
		_text = GetComponent<tk2dTextMesh>();
		_currentString = string.Empty;
		_currentStringIndex = 0;
		
		_counter = scrollInterval;
		
		// Adopts the text already on the mesh as the target and blanks the mesh, so the reveal
		// starts from empty.
		if (startFromCurrentText) {
			fullString = _text.text;
			_text.text = string.Empty;
			_text.Commit ();
		}
	}
	
	public void startScroll(string text) {
		fullString = text;
		_currentString = string.Empty;
		_text.text = string.Empty;
		_text.Commit();
		_currentStringIndex = 0;
		_counter = scrollInterval;
		
	}
	
	public bool done() {
		return _currentStringIndex >= fullString.Length;
	}
	
	void Update() {
		if (_currentStringIndex < fullString.Length) {
			_counter -= Time.deltaTime;
			if (_counter <= 0) { 
				// The check uses the index before it is incremented, so the sound plays as
				// characters 1, 3, 5 and so on appear.
				if (_currentStringIndex % 2 == 0) {
					audio.pitch = Random.Range(0.9f, 1.1f);
					audio.PlayOneShot(typeSound);
				}
				
				_currentStringIndex++;
				_currentString = fullString.Substring(0, _currentStringIndex);
				_text.text = _currentString;
				_text.Commit();
				_counter = _currentScrollInterval;
			}
		}
		
		// Jumping the index to the full length also makes done() return true.
		if (InputMan.mouseUp) {
			_currentString = fullString;
			_currentStringIndex = fullString.Length;
			_text.text = _currentString;
			_text.Commit();
		}
	}
}
