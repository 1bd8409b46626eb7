/*
 * Sliding text window for hub files and generated text. Each activate method saves the hub state,
 * switches to Text state and starts the BasicScrollingText. The close button becomes usable once
 * the text is done. Closing slides the window down, restores the saved state and calls
 * HubManager.onTextWindowClose. Each frame, Update also passes the window rectangle to the body
 * text material and shows a "more" or "end of file" label below the text.
 */
using UnityEngine;
using System.Collections;

public class HubTextWindow : MonoBehaviour
{
	public tk2dSprite closeButtonSprite;
	public tk2dButton closeButton;
	public tk2dTextMesh titleText;
	public BasicScrollingText bodyText;
	public GameObject moreText;
	public AudioClip clickSound;

	public Vector2 windowRectLowerLeft = new Vector2(-19, -11.25f);
	public Vector2 windowRectSize = new Vector2(38, 22.5f);

	public bool isUp = true;
	protected HubManager.HubState _lastState;
	
	void Start()
	{
	}
	
	/// <summary>
	/// The hub switches to Text state at once, so hub buttons are blocked during the delay before
	/// the window appears.
	/// </summary>
	public void delayActivateFile(string filename, string title, float delay)
	{
		_lastState = HubManager.instance.currentState;
		HubManager.instance.currentState = HubManager.HubState.Text;
        // filename is a Resources path given without a file extension.
        TextAsset snoozeAsset = Resources.Load(filename, typeof(TextAsset)) as TextAsset;

        StartCoroutine(delayActivateFileHelper(snoozeAsset.text, title, delay));
	}

    /// <summary>
    /// The text is loaded before the wait, so only the display is delayed.
    /// </summary>
    protected IEnumerator delayActivateFileHelper(string text, string title, float delay)
    {
        yield return new WaitForSeconds(delay);
        activateTextInternal(text, title);
    }

    public void activateText(string text, string title)
    {
        _lastState = HubManager.instance.currentState;
        HubManager.instance.currentState = HubManager.HubState.Text;
        activateTextInternal(text, title);
    }

	public void activateFile(string filename, string title)
	{
        _lastState = HubManager.instance.currentState;
		HubManager.instance.currentState = HubManager.HubState.Text;
		TextAsset snoozeAsset = Resources.Load(filename, typeof(TextAsset)) as TextAsset;

        activateTextInternal(snoozeAsset.text, title);
	}

    protected void activateTextInternal(string text, string title)
    {
        bodyText.startScroll(text);
		titleText.text = title;
		titleText.Commit();
		isUp = true;
		iTween.MoveTo(gameObject, iTween.Hash("y", 0, "time", 0.5f));
    }

	void Update()
	{
		// Update our button (usually disabled)
		if (closeButton.enabled && InputMan.mouseUp) 
		{
			closeButtonPressed();
		}

		// Update the bounds of our text window.
		Vector2 lowerLeft = transform.position + (Vector3)windowRectLowerLeft;
		bodyText.renderer.material.SetVector("_Bounds", new Vector4(lowerLeft.x, lowerLeft.y, windowRectSize.x, windowRectSize.y));

		if (!isUp || !bodyText.done)
		{
			closeButton.enabled = false;
			closeButtonSprite.spriteId = closeButtonSprite.GetSpriteIdByName("windowclose_inactive");
		} else {
			closeButton.enabled = true;
			if (closeButtonSprite.spriteId == closeButtonSprite.GetSpriteIdByName("windowclose_inactive"))
				closeButtonSprite.spriteId = closeButtonSprite.GetSpriteIdByName("windowclose_button");
		}

		if (isUp)
		{
			if (bodyText.paused)
			{
				// The activeSelf check sets the label text and position only once, when the label
				// first appears.
				if (!moreText.activeSelf)
				{
					moreText.GetComponent<tk2dTextMesh>().text = "<more--click>";
					moreText.GetComponent<tk2dTextMesh>().Commit();
					// Places the label 0.25 below the bottom edge of the text, with textHeight
					// scaled by the text's x scale.
					float lowestPos = bodyText.transform.localPosition.y - (bodyText.textHeight / 2) * bodyText.transform.localScale.x - 0.25f;
					moreText.transform.localPosition= new Vector3(moreText.transform.localPosition.x,
		                lowestPos, 
		                moreText.transform.localPosition.z);
					moreText.SetActive(true);
				}
			} else if (bodyText.done)
			{
				if (!moreText.activeSelf)
				{
					moreText.GetComponent<tk2dTextMesh>().text = "<end of file>";
					moreText.GetComponent<tk2dTextMesh>().Commit();
					float lowestPos = bodyText.transform.localPosition.y - (bodyText.textHeight / 2) * bodyText.transform.localScale.x - 0.25f;
					moreText.transform.localPosition= new Vector3(moreText.transform.localPosition.x,
		                lowestPos, 
		                moreText.transform.localPosition.z);
					moreText.SetActive(true);
				}
			}else {
				moreText.SetActive(false);
			}
		} else {
			moreText.SetActive(false);
		}
	}
	
	public void closeButtonPressed()
	{
		// While the game is locked the window cannot be closed, so the text stays up.
		if (PersistentHubManager.instance != null && PersistentHubManager.instance.gameLocked)
		{
			return;
		}

		if (isUp)
		{
			GlobalAudio.instance.audio.PlayOneShot(clickSound);
			isUp = false;
			iTween.MoveTo(gameObject, iTween.Hash("y", -48, "time", 0.5f));
			// Restoring _lastState before onTextWindowClose lets a close event such as
			// enterDungeon run in the state the hub had before the window opened.
			HubManager.instance.currentState = _lastState;
			HubManager.instance.onTextWindowClose();
		}
	}
}
