using UnityEngine;

/// <summary>
/// Pop-up that scrolls a text file in pages and can be closed only once the scroll is done; on
/// closing it sends textWindowClosed to the object that opened it, which keeps its own state.
/// </summary>
public class GeneralTextWindow : MonoBehaviour {

	public tk2dSprite closeButtonSprite;
	public tk2dButton closeButton;
	public tk2dTextMesh titleText;
	public BasicScrollingText bodyText;
	public GameObject moreText;

	public AudioClip clickSound;

	protected GameObject _closeTarget;

	public bool isUp = false;

	public Vector2 windowRectLowerLeft = new Vector2(-19, -11.25f);
	public Vector2 windowRectSize = new Vector2(38, 22.5f);

	public void activateFile(GameObject closeTarget, string filename, string title) {
		_closeTarget = closeTarget;

		TextAsset ta = Resources.Load(filename, typeof(TextAsset)) as TextAsset;
		bodyText.startScroll(ta.text);
		titleText.text = title;
		titleText.Commit();

		isUp = true;

		iTween.MoveTo(gameObject, iTween.Hash("y", 0, "time", 0.5f));
	}

	void Update () {
		// check for locked game
		if(PersistentHubManager.instance != null && PersistentHubManager.instance.gameLocked) {
			return;
		}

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
