using UnityEngine;

/// <summary>
/// Mission text pop-up of the grid game: scrolls a text in pages and can be closed only once the
/// scroll is done. The grid waits in TEXT_STATE while a text is up, and closing the window runs it
/// again; win and lose texts leave their end state as it is.
/// </summary>
public class TextWindow : MonoBehaviour {

	public tk2dSprite closeButtonSprite;
	public tk2dButton closeButton;
	public BasicScrollingText bodyText;
	public GameObject moreText;

	public AudioClip clickSound;

	public bool isUp = false;

	public Vector2 windowRectLowerLeft = new Vector2(-19, -11.25f);
	public Vector2 windowRectSize = new Vector2(38, 22.5f);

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

	void Update () {
		// Any mouse release closes the window whenever the close button is enabled.
		if(closeButton.enabled && InputMan.mouseUp) {
			closeButtonPressed();
		}

		// update renderer bounds masks
		Vector2 lowerLeft = (Vector2)transform.position + windowRectLowerLeft;
		bodyText.renderer.material.SetVector("_Bounds", new Vector4(lowerLeft.x, lowerLeft.y, windowRectSize.x, windowRectSize.y));

		// update close button based on whether scolling is done
		if(!isUp || !bodyText.done) {
			closeButton.enabled = false;
			closeButtonSprite.spriteId = closeButtonSprite.GetSpriteIdByName("windowclose_inactive");
		} else {
			closeButton.enabled = true;
			if(closeButtonSprite.spriteId == closeButtonSprite.GetSpriteIdByName("windowclose_inactive")) {
				closeButtonSprite.spriteId = closeButtonSprite.GetSpriteIdByName("windowclose_button");
			}
		}

		// update more text, placed 0.25 below the lower edge of the body text
		if(isUp) {
			if(bodyText.paused) {
				if(!moreText.activeSelf) {
					moreText.GetComponent<tk2dTextMesh>().text = "<more--click>";
					moreText.GetComponent<tk2dTextMesh>().Commit();
					float moreY = bodyText.transform.localPosition.y - bodyText.textHeight/2 - 0.25f;
					moreText.transform.localPosition = new Vector3(moreText.transform.localPosition.x, moreY, moreText.transform.localPosition.z);
					moreText.SetActive(true);
				}
			} else if(bodyText.done) {
				if(!moreText.activeSelf) {
					moreText.GetComponent<tk2dTextMesh>().text = "<end of file>";
					moreText.GetComponent<tk2dTextMesh>().Commit();
					float moreY = bodyText.transform.localPosition.y - bodyText.textHeight/2 - 0.25f;
					moreText.transform.localPosition = new Vector3(moreText.transform.localPosition.x, moreY, moreText.transform.localPosition.z);
					moreText.SetActive(true);
				}
			} else {
				moreText.SetActive(false);
			}
		} else {
			moreText.SetActive(false);
		}
	}

	public void closeButtonPressed() {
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
