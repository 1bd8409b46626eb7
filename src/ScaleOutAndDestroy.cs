/*
 * Shrinks the object uniformly at scaleSpeed per second, destroying it once its x scale reaches
 * zero.
 */
using UnityEngine;

public class ScaleOutAndDestroy : MonoBehaviour {
	
	public float scaleSpeed = 0.3f;
	
	void Update() {
		float currentScale = transform.localScale.x;
		currentScale -= Time.deltaTime*scaleSpeed;
		if (currentScale <= 0) { 
			Destroy(gameObject);
			currentScale = 0;
		}
		transform.localScale = Vector3.one*currentScale;
	}
}
