/*
 * Shows a titled window of scrolling text, taken either from a string or from a Resources text
 * asset. Every entry point saves the current game state and switches to TEXT_STATE before the text
 * starts. The delayed variant switches state immediately but uses a coroutine to wait before the
 * window appears. Each frame, Update feeds the clip rectangle to the body material, enables the
 * close button only after scrolling is done, and shows a "more" or "end" prompt under the text.
 * Closing restores the saved state and notifies the dungeon grid manager.
 */
using UnityEngine;
using System.Collections;

public class DungeonTextWindow : MonoBehaviour {

	public tk2dSprite closeButtonSprite;
	public tk2dButton closeButton;
	public tk2dTextMesh titleText;
	public BasicScrollingText bodyText;
	public GameObject moreText;

	public AudioClip clickSound;

	protected GridManager.GameState _lastState;

	public bool isUp = true;

	public Vector2 windowRectLowerLeft = new Vector2(-19, -11.25f);
	public Vector2 windowRectSize = new Vector2(38, 22.5f);

	void Start () {
		
	}

	public void delayActivateFile(string filename, string title, float delay) {
		_lastState = GridManager.instance.currentState;
		GridManager.instance.currentState = GridManager.GameState.TEXT_STATE;

		TextAsset ta = Resources.Load(filename, typeof(TextAsset)) as TextAsset;
		// Only the asset's text is passed on; the window itself appears after delay seconds, while
		// the game is already in TEXT_STATE.
		StartCoroutine(delayActivateFileHelper(ta.text, title, delay));
	}
	
	protected IEnumerator delayActivateFileHelper(string text, string title, float delay) {
		yield return new WaitForSeconds(delay);
		activateTextInternal(text, title);
	}

	public void activateText(string text, string title) {
		_lastState = GridManager.instance.currentState;
		GridManager.instance.currentState = GridManager.GameState.TEXT_STATE;
		
		activateTextInternal(text, title);
	}

	public void activateFile(string filename, string title) {
		_lastState = GridManager.instance.currentState;
		GridManager.instance.currentState = GridManager.GameState.TEXT_STATE;

		TextAsset ta = Resources.Load(filename, typeof(TextAsset)) as TextAsset;
		activateTextInternal(ta.text, title);
	}

	/// <summary>
	/// Shared by all activation paths; it does not touch game state, so callers must save and
	/// switch it first.
	/// </summary>
	protected void activateTextInternal(string text, string title) {
		bodyText.startScroll(text);
		titleText.text = title;
		titleText.Commit ();
		
		isUp = true;
		
		iTween.MoveTo(gameObject, iTween.Hash("y", 0, "time", 0.5f));
	}

	void Update () {
		// check for locked game
		if(PersistentHubManager.instance != null && PersistentHubManager.instance.gameLocked) {
			return;
		}

		if(closeButton.enabled && Input.GetMouseButtonUp(0)) {
			closeButtonPressed();
		}

		// update renderer bounds masks
		Vector2 lowerLeft = (Vector2)transform.position + windowRectLowerLeft;
		// Sent every frame so the clip rectangle follows the window while iTween moves it.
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

		// update more text
		if(isUp) {
			if(bodyText.paused) {
				// The prompt is filled and positioned only when it first appears. The later else
				// branch hides it whenever scrolling resumes, so the next pause places it again.
				if(!moreText.activeSelf) {
					moreText.GetComponent<tk2dTextMesh>().text = "<more--click>";
					moreText.GetComponent<tk2dTextMesh>().Commit();
					// Places the prompt 0.25 below the bottom of the body text: with body y 2 and
					// textHeight 6, moreY is 2 - 3 - 0.25 = -1.25.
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
		}
	}
	
	public virtual void closeButtonPressed() {
		if(PersistentHubManager.instance != null && PersistentHubManager.instance.gameLocked) {
			return;
		}
		if(isUp) {
			GlobalAudio.instance.audio.PlayOneShot(clickSound);
			isUp = false;
			iTween.MoveTo(gameObject, iTween.Hash("y", -48, "time", 0.5f));
			// Restores the state saved by whichever activate method opened the window.
			GridManager.instance.currentState = _lastState;
			
			DungeonGridManager.dungInstance.onTextWindowClose();
		}
	}
}
