using UnityEngine;

/// <summary>
/// The battle's text window: pages a text file like DungeonTextWindow, but leaves the game state
/// to the object that opened it, which is sent textWindowClosed when the window closes.
/// </summary>
public class GeneralTextWindow : DungeonTextWindow {

	protected GameObject _closeTarget;

	public void activateFile(GameObject closeTarget, string filename, string title) {
		_closeTarget = closeTarget;

		TextAsset ta = Resources.Load(filename, typeof(TextAsset)) as TextAsset;
		activateTextInternal(ta.text, title);
	}

	public override void closeButtonPressed() {
		if(PersistentHubManager.instance != null && PersistentHubManager.instance.gameLocked) {
			return;
		}
		if(isUp) {
			GlobalAudio.instance.audio.PlayOneShot(clickSound);
			isUp = false;
			iTween.MoveTo(gameObject, iTween.Hash("y", -48, "time", 0.5f));
			_closeTarget.SendMessage("textWindowClosed");
		}
	}
}
