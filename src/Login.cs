using UnityEngine;

/// <summary>
/// The save-slot screen the game starts in and comes back to after a reset. Slots are numbered
/// from 1, and the number is the save index of SaveData's keys. Picking a slot starts it if it is
/// new, tells PersistentHubManager which slot to load and save, and glitches into the hub; after
/// the delete button the next pick wipes that slot instead. Sound and the fullscreen launch are
/// switched here and kept in PlayerPrefs.
/// </summary>
public class Login : MonoBehaviour {
	/// <summary>
	/// One text per slot: slotTexts[0] is slot 1.
	/// </summary>
	public tk2dTextMesh[] slotTexts;
	public tk2dTextMesh titleText;
	public tk2dTextMesh muteText;
	public tk2dTextMesh fullscreenText;
	public AudioClip clickSound;

	protected bool _deleting = false;
	protected bool _loading = false;

	void Start() {
		AudioListener.volume = SaveData.isMuted() ? 0.0f : 1.0f;
		updateTexts();
	}

	// The slot buttons' messages.
	public void pickSlot1() { slotPressed(1); }
	public void pickSlot2() { slotPressed(2); }
	public void pickSlot3() { slotPressed(3); }

	protected void slotPressed(int slot) {
		if(_loading) {
			return;
		}
		GlobalAudio.instance.audio.PlayOneShot(clickSound);
		if(_deleting) {
			_deleting = false;
			SaveData.deleteData(slot);
			// The run snapshot's keys carry no slot, so a run of the wiped slot is ended too, or
			// the slot's next game would resume it.
			if(SaveData.inMiddleOfDungeon() && SaveData.saveIndexOfMiddleOfDungeon() == slot) {
				SaveData.clearMiddleOfDungeon();
			}
			updateTexts();
			return;
		}
		if(!SaveData.hasStartedGame(slot)) {
			SaveData.justStartedGame(slot);
		}
		PersistentHubManager.indexToSave = slot;
		_loading = true;
		// The hub glitches out when it finds the glitch sound playing.
		Camera.main.GetComponent<GlitchCameraEffect>().glitchIn(0.3f, gameObject, "loadHub");
	}

	public void loadHub() {
		Application.LoadLevel("Hub");
	}

	public void deletePressed() {
		if(_loading) {
			return;
		}
		GlobalAudio.instance.audio.PlayOneShot(clickSound);
		_deleting = !_deleting;
		updateTexts();
	}

	public void mutePressed() {
		bool muted = !SaveData.isMuted();
		SaveData.setMute(muted);
		AudioListener.volume = muted ? 0.0f : 1.0f;
		GlobalAudio.instance.audio.PlayOneShot(clickSound);
		updateTexts();
	}

	/// <summary>
	/// Only the setting is kept; it takes effect at the next launch.
	/// </summary>
	public void fullscreenPressed() {
		SaveData.setLaunchFullscreen(!SaveData.shouldTryToLaunchFullscreen());
		GlobalAudio.instance.audio.PlayOneShot(clickSound);
		updateTexts();
	}

	protected void updateTexts() {
		for(int i = 0; i < slotTexts.Length; i++) {
			slotTexts[i].text = string.Format("slot {0}: {1}", i + 1, SaveData.hasStartedGame(i + 1) ? "continue" : "new game");
			slotTexts[i].Commit();
		}
		titleText.text = _deleting ? "delete which slot?" : "select a slot";
		titleText.Commit();
		muteText.text = SaveData.isMuted() ? "sound: off" : "sound: on";
		muteText.Commit();
		fullscreenText.text = SaveData.shouldTryToLaunchFullscreen() ? "fullscreen: on" : "fullscreen: off";
		fullscreenText.Commit();
	}
}
