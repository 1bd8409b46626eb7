using UnityEngine;
using System.Collections;

/// <summary>
/// The glitch that covers scene changes, on the main camera. glitchIn covers the screen over the
/// given time and leaves it covered; glitchOut starts fully covered and clears over its time. The
/// amount (0 clear, 1 covered) goes to the screen shaders as the global "_GlitchAmount", which
/// outlives the scene, so a scene loaded under a glitch-in stays covered until its own glitch-out.
/// The glitch sound on GlobalAudio plays from a glitch-in until a glitch-out finishes: that is how
/// a newly loaded scene knows to glitch out. Runs in real time, like the sound.
/// </summary>
public class GlitchCameraEffect : MonoBehaviour {
	/// <summary>
	/// Times per second the wave rolls through the screen.
	/// </summary>
	public float waveSpeed = 2f;

	protected float _glitchAmount = 0f;
	protected int _glitchCount = 0;
	protected bool _waving = false;
	protected float _wavePosition = 0f;

	void Update() {
		// The wave keeps the covered screen moving while the next scene loads in the background,
		// until this camera goes with the old scene.
		if(_waving) {
			_wavePosition = (_wavePosition + waveSpeed * Time.unscaledDeltaTime) % 1f;
			Shader.SetGlobalFloat("_GlitchWave", _wavePosition);
		}
	}

	public void glitchIn(float time) {
		glitchIn(time, null, null);
	}

	/// <summary>
	/// Starts the glitch sound and covers the screen from however covered it is now, then sends
	/// callbackMessage to callbackTarget.
	/// </summary>
	public void glitchIn(float time, GameObject callbackTarget, string callbackMessage) {
		startGlitchAudio();
		StartCoroutine(fadeGlitch(_glitchAmount, 1f, time, callbackTarget, callbackMessage));
	}

	public void glitchOut(float time) {
		glitchOut(time, null, null);
	}

	/// <summary>
	/// Clears the screen from fully covered, so it also plays as a burst on a clear screen; when
	/// done the glitch sound stops and callbackMessage is sent to callbackTarget.
	/// </summary>
	public void glitchOut(float time, GameObject callbackTarget, string callbackMessage) {
		StartCoroutine(fadeGlitch(1f, 0f, time, callbackTarget, callbackMessage));
	}

	public void startGlitchAudio() {
		GlobalAudio.instance.glitchAudioSource.Play();
	}

	/// <summary>
	/// Sets the wave rolling for the rest of this scene, for the frames an asynchronous load takes.
	/// </summary>
	public void startWave() {
		_waving = true;
	}

	/// <summary>
	/// The newest glitch call drives the amount: an older one still running stops changing it, but
	/// its callback is still sent when its own time is up, so no scene change waiting on it is lost.
	/// </summary>
	protected IEnumerator fadeGlitch(float from, float to, float time, GameObject callbackTarget, string callbackMessage) {
		int glitchNum = ++_glitchCount;
		float counter = 0f;
		while(counter < time) {
			if(glitchNum == _glitchCount) {
				setGlitchAmount(from + (to - from) * counter / time);
			}
			yield return null;
			counter += Time.unscaledDeltaTime;
		}
		if(glitchNum == _glitchCount) {
			setGlitchAmount(to);
			if(to == 0f) {
				GlobalAudio.instance.glitchAudioSource.Stop();
			}
		}
		if(callbackTarget != null) {
			callbackTarget.SendMessage(callbackMessage);
		}
	}

	protected void setGlitchAmount(float amount) {
		_glitchAmount = amount;
		Shader.SetGlobalFloat("_GlitchAmount", amount);
	}
}
