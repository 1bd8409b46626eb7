/*
 * Moves the object, when it wakes, onto the chosen edge of the main camera's view, keeping its
 * other screen coordinate and its depth, then shifts it by a world-space offset.
 */
using UnityEngine;

public class StartAtBorder : MonoBehaviour {

	public enum BorderDirection{Top, Right, Bottom, Left};
	public BorderDirection borderDirection;
	public Vector2 offset = Vector2.zero;

	// Use this for initialization
	void Awake () {
		// Used as the screen point's depth, so the converted point lands at the object's own
		// distance along z from the camera.
		float distToCam = transform.position.z - Camera.main.transform.position.z;
		Vector3 camPos = Camera.main.WorldToScreenPoint(transform.position);
		float xPos = camPos.x;
		float yPos = camPos.y;
		switch(borderDirection){
		case BorderDirection.Top:
			// Screen.height is the top edge and 0 the bottom; the Vector2 offset has no z, so
			// depth stays unchanged.
			transform.position = Camera.main.ScreenToWorldPoint(new Vector3(xPos, Screen.height, distToCam)) + (Vector3)offset ;
			break;
		case BorderDirection.Right:
			transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, yPos, distToCam)) + (Vector3)offset;
			break;
		case BorderDirection.Bottom:
			transform.position = Camera.main.ScreenToWorldPoint(new Vector3(xPos, 0, distToCam)) + (Vector3)offset;
			break;
		case BorderDirection.Left:
			transform.position = Camera.main.ScreenToWorldPoint(new Vector3(0, yPos, distToCam)) + (Vector3)offset;
			break;
		}
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
