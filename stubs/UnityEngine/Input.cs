// Stand-in for Unity 4's engine: Input (mouse and keys, set by EngineHost for each frame) and KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static Vector3 _hostPosition;
		internal static bool _hostHeld;
		internal static readonly HashSet<KeyCode> _hostKeys = new HashSet<KeyCode>();

		static Vector3 _position;
		static bool _held, _wasHeld;
		static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();

		/// <summary>
		/// In screen pixels, (0, 0) at the bottom left.
		/// </summary>
		public static Vector3 mousePosition { get { return _position; } }

		public static bool GetMouseButton(int button) { return button == 0 && _held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && _held && !_wasHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !_held && _wasHeld; }
		public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key); }

		/// <summary>
		/// Takes the host's mouse and pressed keys for the frame that begins.
		/// </summary>
		internal static void latch()
		{
			_position = _hostPosition;
			_wasHeld = _held;
			_held = _hostHeld;
			_keysDown.Clear();
			_keysDown.UnionWith(_hostKeys);
			_hostKeys.Clear();
		}

		internal static void reset()
		{
			_hostPosition = Vector3.zero;
			_hostHeld = false;
			_hostKeys.Clear();
			_position = Vector3.zero;
			_held = false;
			_wasHeld = false;
			_keysDown.Clear();
		}
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
	}
}
