/*
 * A modal window that steps through pairs of message and button label, keeping player input locked
 * until the last one is dismissed. Between messages its renderers and button are hidden for
 * windowClosedTime seconds, then shown again with a sound.
 */
using UnityEngine;

/// <summary>
/// No error window.
/// </summary>
public class NoErrorWindow : MonoBehaviour {
	public AudioClip windowActivateSound;
	public tk2dTextMesh errorText;
	public tk2dTextMesh buttonText;
	public SelranexButton button;
	/// <summary>
	/// Paired by index with buttonResponses, which must be at least as long.
	/// </summary>
	public string[] messages;
	public string[] buttonResponses;
	
	protected int _currentMessageIndex = 0;

	public float windowClosedTime = .5f;
	/// <summary>
	/// Zero or below means no reopen is pending.
	/// </summary>
	protected float _windowClosedCounter = -1;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		// Counts toward the shared error-window total; OnDestroy undoes this.
		ErrorWindow.numErrorWindows++;
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy()
	{
		ErrorWindow.numErrorWindows--;
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		errorText.text = messages[_currentMessageIndex];
		errorText.Commit();
		buttonText.text = buttonResponses[_currentMessageIndex];
		buttonText.Commit();

		GridManager.instance.player.inputLocked = true;

		// The index now points at the next message. With three messages, the third press closes
		// the window.
		_currentMessageIndex++;

		// The glitch sequence runs only when no MatchManager instance exists.
		if (MatchManager.instance == null)
		{
			DungeonGridManager.dungInstance.glitchSequence();
		}

		GlobalAudio.instance.audio.PlayOneShot(windowActivateSound);
	}

	/// <summary>
	/// Oks the button pressed.
	/// </summary>
	public void okButtonPressed()
	{
		if (_currentMessageIndex >= messages.Length)
		{
			GridManager.instance.player.inputLocked = false;
			DungeonGridManager.dungInstance.playClickSound();
			Destroy(gameObject);
		}
		else
		{
			DungeonGridManager.dungInstance.playClickSound();

			foreach (Renderer render in GetComponentsInChildren<Renderer>())
			{
				render.enabled = false;
			}
			button.enabled = false;

			errorText.text = messages[_currentMessageIndex];
			errorText.Commit();
			buttonText.text = buttonResponses[_currentMessageIndex];
			buttonText.Commit();
			
			_currentMessageIndex++;
			// Update counts this down and shows the window again once it reaches zero.
			_windowClosedCounter = windowClosedTime;
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update() 
	{
		if (_windowClosedCounter > 0)
		{
			_windowClosedCounter -= Time.deltaTime;
			if (_windowClosedCounter <= 0)
			{
				GlobalAudio.instance.audio.PlayOneShot(windowActivateSound);

				foreach (Renderer render in GetComponentsInChildren<Renderer>())
				{
					render.enabled = true;
				}
				button.enabled = true;
			}
		}
	}
}
