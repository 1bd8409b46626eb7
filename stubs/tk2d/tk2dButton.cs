// Stand-in for 2D Toolkit's old button: on a click over its collider it sends messageName to
// targetObject. The camera is the main camera; nothing is drawn.
using UnityEngine;

public class tk2dButton : MonoBehaviour
{
	public GameObject targetObject;
	public string messageName = "";

	bool _pressed;

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
			_pressed = underMouse();
		if (Input.GetMouseButtonUp(0))
		{
			// A click is a press and a release both over the button.
			bool clicked = _pressed && underMouse();
			_pressed = false;
			if (clicked && targetObject != null && messageName != "")
				targetObject.SendMessage(messageName);
		}
	}

	bool underMouse()
	{
		if (Camera.main == null)
			return false;
		Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Collider2D collider2D = GetComponent<Collider2D>();
		if (collider2D != null && collider2D.enabled)
			return collider2D.OverlapPoint(point);
		Collider collider = GetComponent<Collider>();
		if (collider != null && collider.enabled)
		{
			Bounds bounds = collider.bounds;
			return point.x >= bounds.min.x && point.x <= bounds.max.x && point.y >= bounds.min.y && point.y <= bounds.max.y;
		}
		return false;
	}
}
