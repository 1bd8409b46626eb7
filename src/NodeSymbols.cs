/*
 * Activating hides every child sprite, then after 0.75 s shows them one at a time, 0.2 s apart,
 * each with a data-in effect and sound.
 */
using UnityEngine;
using System.Collections;

public class NodeSymbols : MonoBehaviour {

	public GameObject dataInPrefab;
	public AudioClip dataInSound;

	public void activateSymbols () {
		// If the object is already active, a reveal in progress is not restarted.
		if(!isActive()) {
			gameObject.SetActive(true);
			foreach(SpriteRenderer childSprite in GetComponentsInChildren<SpriteRenderer>(true)) {
				childSprite.enabled = false;
			}

			StartCoroutine(gradualSymbolReveal());
		}
	}

	protected IEnumerator gradualSymbolReveal() {
		yield return new WaitForSeconds(0.75f);
		foreach(SpriteRenderer childSprite in GetComponentsInChildren<SpriteRenderer>(true)) {
			childSprite.enabled = true;
			// The effect spawns at a z 0.01 lower than the sprite's.
			Instantiate(dataInPrefab, childSprite.transform.position - Vector3.forward*0.01f, Quaternion.identity);
			GlobalAudio.instance.playNodeAudio(dataInSound);
			yield return new WaitForSeconds(0.2f);
		}

	}

	public void deactivateSymbols() {
		gameObject.SetActive(false);
	}

	public bool isActive() {
		return gameObject.activeInHierarchy;
	}
}
