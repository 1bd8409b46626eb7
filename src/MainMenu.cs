/*
 * Shows the main menu, which plays an intro only on the first load in a session by using the
 * static started flag. After that it accepts Start and Instructions presses only in the Normal
 * state. The return to Normal after the intro or the instructions panel waits 0.5 seconds through
 * Invoke while the panel tweens away.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour {
	public enum MainMenuState {Start, Normal, Instructions}
	/// <summary>
	/// Initialised to false, so the intro shows on first load; Start sets this to true so later
	/// loads skip it.
	/// </summary>
	public static bool started = false;

	public AudioClip clickSound;
	public GameObject introWindow;
	public ScrollingText introScroll;
	public GameObject introClick;
	public AudioClip music;
	public GameObject instructions;

	protected MainMenuState _currentState;
	
	public void playClickSound() {
		GlobalAudio.instance.audio.PlayOneShot (clickSound);
	}
		
	void Start ()
	{
		Application.targetFrameRate = 60;

		if(started) {
			introWindow.SetActive(false);
			// On later loads the intro window is hidden and the menu starts in Normal; on the
			// first load _currentState keeps its default value, Start.
			_currentState = MainMenuState.Normal;
		}
		started = true;
	}
	
	void Update () {

		// Apart from the intro click, this only assigns the looping clip and never calls Play.
		if(!GlobalMusic.instance.audio.isPlaying){
			GlobalMusic.instance.audio.clip = music;
			GlobalMusic.instance.audio.loop = true;
		}

		if(_currentState == MainMenuState.Start) {
			if(introScroll.done() && !introClick.renderer.enabled) {
				introClick.renderer.enabled = true;
			}
			// The intro ends on the first mouse release after the scroll reports done, and the
			// state stays Start until the invoked change fires.
			if(introScroll.done() && InputMan.mouseUp) {
				if(!GlobalMusic.instance.audio.isPlaying){
					GlobalMusic.instance.audio.clip = music;
					GlobalMusic.instance.audio.loop = true;
					GlobalMusic.instance.audio.Play ();
				}
				playClickSound();
				iTween.MoveTo(introWindow, iTween.Hash("y",-48, "time",1.0f));
				Invoke("changeToNormalState", 0.5f);
			}
		}
	}
	
	public void changeToNormalState() {
		_currentState = MainMenuState.Normal;
	}
	
	public void startButtonPressed () {
		if(_currentState == MainMenuState.Normal) {
			playClickSound();
			Application.LoadLevel ("HubScene");
		}
	}
	
	public void instructionsClicked() {
		if(_currentState == MainMenuState.Normal) {
			playClickSound();
			_currentState = MainMenuState.Instructions;
			iTween.MoveTo(instructions, iTween.Hash("y",1, "time",1));
		}
	}
	
	public void backClicked() {
		iTween.MoveTo(instructions, iTween.Hash("y",-48, "time",1));
		playClickSound();
		Invoke ("changeToNormalState", 0.5f);
	}
	
	
}
