using UnityEngine;

/// <summary>
/// The camera that mouse input is read through: the scene's main camera, which draws the world the
/// pointer is over. Every InputMan.mousePosition is turned into a world point through it.
/// </summary>
public static class InputCamera {
	public static Camera main {
		get {
			return Camera.main;
		}
	}
}
