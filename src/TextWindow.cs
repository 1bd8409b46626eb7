using UnityEngine;

/// <summary>
/// Mission text pop-up of the grid game: pages a text like DungeonTextWindow, without a title.
/// The grid waits in TEXT_STATE while a text is up, and closing the window runs it again; win and
/// lose texts leave their end state as it is.
/// </summary>
public class TextWindow : DungeonTextWindow {

	/// <summary>
	/// For texts shown before play starts or once it has ended: the intro comes up while the grid
	/// still waits in its first TEXT_STATE.
	/// </summary>
	public void activateText(string text) {
		activateText(text, false);
	}

	/// <summary>
	/// With pauseGame, as for clues and money found during play, the grid is put in TEXT_STATE
	/// until the window closes.
	/// </summary>
	public void activateText(string text, bool pauseGame) {
		if(pauseGame) {
			GridManager.instance.currentState = GridManager.GameState.TEXT_STATE;
		}

		bodyText.startScroll(text);

		isUp = true;

		iTween.MoveTo(gameObject, iTween.Hash("y", 0, "time", 0.5f));
	}

	public override void closeButtonPressed() {
		if(isUp) {
			GlobalAudio.instance.audio.PlayOneShot(clickSound);
			isUp = false;
			iTween.MoveTo(gameObject, iTween.Hash("y", -48, "time", 0.5f));

			// Only a grid waiting on a text runs again; a won or lost mission stays ended.
			if(GridManager.instance.currentState == GridManager.GameState.TEXT_STATE) {
				GridManager.instance.continueGame();
			}
		}
	}
}
