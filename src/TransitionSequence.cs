/*
 * On the first Space press, runs a one-shot chain: the camera glitch effect plays out,
 * finishGlitchOut slides transitionWindow to y 0 over one second with iTween, and finishTransition
 * plays the glitch back in.
 */
using UnityEngine;

public class TransitionSequence : MonoBehaviour {
	public GameObject transitionWindow;

	protected bool _doingSequence;

	// Update is called once per frame
	void Update () {
		if (!_doingSequence && Input.GetKeyDown(KeyCode.Space)) {
			_doingSequence = true;
			Camera.main.GetComponent<GlitchCameraEffect>().glitchOut(0.2f,gameObject,"finishGlitchOut");
		}
	}

	public void finishGlitchOut() {
		iTween.MoveTo(transitionWindow,iTween.Hash("y",0,"time",1f,"oncompletetarget",gameObject,"oncomplete","finishTransition"));
	}

	public void finishTransition() {
		Camera.main.GetComponent<GlitchCameraEffect>().glitchIn(0.2f);
	}
}
