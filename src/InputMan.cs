using UnityEngine;

/// <summary>
/// The game's reading of the mouse: the left button going down, held and released this frame, and
/// the pointer's screen position, to be turned into world points through InputCamera.main.
/// </summary>
public static class InputMan {
	public static bool mouseDown {
		get {
			return Input.GetMouseButtonDown(0);
		}
	}

	public static bool mouseHeld {
		get {
			return Input.GetMouseButton(0);
		}
	}

	public static bool mouseUp {
		get {
			return Input.GetMouseButtonUp(0);
		}
	}

	/// <summary>
	/// Whether the pointer is over the game this frame, so hover texts can show. A mouse hovers
	/// while inside the window; a touch screen has no pointer between touches, so there only a
	/// finger held down hovers.
	/// </summary>
	public static bool mouseHovering {
		get {
			if(Application.isMobilePlatform) {
				return Input.GetMouseButton(0);
			}
			Vector3 position = Input.mousePosition;
			return position.x >= 0 && position.y >= 0 && position.x < Screen.width && position.y < Screen.height;
		}
	}

	public static Vector3 mousePosition {
		get {
			return Input.mousePosition;
		}
	}
}
