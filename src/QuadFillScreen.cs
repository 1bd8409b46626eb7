/*
 * Stretches the object to the main orthographic camera's view at Start, and again each frame while
 * fillOnUpdate is set.
 */
using UnityEngine;

public class QuadFillScreen : MonoBehaviour {
	public bool fillOnUpdate;
	
	private void Start() {
		// orthographicSize is half the view height, so size 5 at aspect 1.5 gives a 15 by 10
		// scale.
		float orthoHeight = 2f * Camera.main.orthographicSize;
		float orthoWidth = orthoHeight * Camera.main.aspect;
		
		transform.localScale = new Vector3(orthoWidth,orthoHeight,1f);
	}
	
	private void Update() {
		if(fillOnUpdate == true) {
			float orthoHeight = 2f * Camera.main.orthographicSize;
			float orthoWidth = orthoHeight * Camera.main.aspect;
			
			transform.localScale = new Vector3(orthoWidth,orthoHeight,1f);
		}
	}
}
