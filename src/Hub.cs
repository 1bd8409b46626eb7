/*
 * Runs the hub menu, where every button handler checks _currentState and does nothing unless the
 * screen is in that button's state. Mission buttons write the static GridManager.levelNum and
 * GridManager.missionType and then load PlayScene. Info buttons slide a panel in with iTween and
 * switch to InfoScreen, and the matching back button slides it out and returns to Normal. The quit
 * dialog can open over either state and remembers which one to restore.
 */
using UnityEngine;

public class Hub : MonoBehaviour
{
	public enum HubState {Normal, InfoScreen, QuitConfirm } 

	public AudioClip clickSound;
	/// <summary>
	/// Starts as Normal, the enum's first value, because nothing assigns it before the first press.
	/// </summary>
	protected HubState _currentState;
	/// <summary>
	/// The state to restore when the quit dialog is cancelled; only quitButtonPressed sets it.
	/// </summary>
	protected HubState _lastState;

	public GameObject quitConfirm;
	public GameObject missionButtons;
	
	public GameObject fragInfo;
	public GameObject treasureInfo;
	public GameObject tutorialInfo;
	public GameObject stakeoutInfo;
	
	public void playClickSound() {
		GlobalAudio.instance.audio.PlayOneShot (clickSound);
	}

	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
	
	public void tutorialPressed() {
		if(_currentState==HubState.Normal) {
			playClickSound();
			// Info panels are shown by tweening y to 0 over one second and hidden by tweening y
			// back to -48.
			iTween.MoveTo(tutorialInfo, iTween.Hash("y",0, "time",1));
			_currentState = HubState.InfoScreen;
		}
	}
	
	public void tutorialOkayPressed() {
		if(_currentState == HubState.InfoScreen) {
			playClickSound();
			// Unlike the mission buttons, this one acts only from InfoScreen, because it is
			// pressed on the open tutorial panel; it starts level 1 with mission type 0.
			GridManager.levelNum = 1;
			GridManager.missionType = 0;
			Application.LoadLevel("PlayScene");
		}
	}

	public void fragMissionPressed() {
		if(_currentState==HubState.Normal) {
			playClickSound();
			GridManager.levelNum = 5;
			// The missionType values 0 to 3 set by these buttons match Mission's FRAG, TREASURE,
			// STAKEOUT and TRAP constants.
			GridManager.missionType = 0;
			Application.LoadLevel("PlayScene");
		}
	}
	
	public void fragInfoPressed() {
		if(_currentState==HubState.Normal) {
			playClickSound();
			iTween.MoveTo(fragInfo, iTween.Hash("y",0, "time",1));
			_currentState = HubState.InfoScreen;
		}
	}
	
	public void fragInfoBackPressed() {
		if(_currentState==HubState.InfoScreen) {
			playClickSound();
			iTween.MoveTo(fragInfo, iTween.Hash("y",-48, "time",1));
			_currentState = HubState.Normal;
		}
	}
	
	public void treasureMissionPressed () {
		if(_currentState==HubState.Normal) {
			playClickSound();
			GridManager.levelNum = 5;
			GridManager.missionType = 1;
			Application.LoadLevel("PlayScene");
		}
	}

	public void treasureInfoPressed() {
		if(_currentState==HubState.Normal) {
			playClickSound();
			iTween.MoveTo(treasureInfo, iTween.Hash("y",0, "time",1));
			_currentState = HubState.InfoScreen;
		}
	}
	
	public void treasureInfoBackPressed() {
		if(_currentState==HubState.InfoScreen) {
			playClickSound();
			iTween.MoveTo(treasureInfo, iTween.Hash("y",-48, "time",1));
			_currentState = HubState.Normal;
		}
	}
	
	public void stakeoutMissionPressed () {
		if(_currentState==HubState.Normal) {
			playClickSound();
			GridManager.levelNum = 4;
			GridManager.missionType = 2;
			Application.LoadLevel("PlayScene");
		}
	}
	
	public void stakeoutInfoPressed() {
		if(_currentState==HubState.Normal) {
			playClickSound();
			iTween.MoveTo(stakeoutInfo, iTween.Hash("y",0, "time",1));
			_currentState = HubState.InfoScreen;
		}
	}
	
	public void stakeoutInfoBackPressed() {
		if(_currentState==HubState.InfoScreen) {
			playClickSound();
			iTween.MoveTo(stakeoutInfo, iTween.Hash("y",-48, "time",1));
			_currentState = HubState.Normal;
		}
	}
	
	public void trapMissionPressed () {
		if(_currentState==HubState.Normal) {
			playClickSound();
			GridManager.levelNum = 5;
			GridManager.missionType = 3;
			Application.LoadLevel("PlayScene");
		}
	}
	
	public void networkPressed() {
		if(_currentState==HubState.Normal) {
			playClickSound();
			// Only missionType is reset here, so levelNum keeps whatever value it last held.
			GridManager.missionType = 0;
			Application.LoadLevel ("NetworkScene");
		}
	}
	
	public void quitButtonPressed () {
		if(_currentState != HubState.QuitConfirm) {
			playClickSound();
			quitConfirm.SetActive(true);
			// Saving the previous state lets quitNoPressed return to an open info panel instead of
			// always going back to Normal.
			_lastState = _currentState;
			_currentState = HubState.QuitConfirm;
		}
	}
	
	public void quitYesPressed () {
		playClickSound ();
		Application.LoadLevel("MainMenuScene");
	}
	
	public void quitNoPressed () {
		playClickSound ();
		quitConfirm.SetActive(false);
		_currentState = _lastState;
	}

	
}
