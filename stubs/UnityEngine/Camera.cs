// Stand-in for Unity 4's engine: Camera (orthographic; screen and world points, rotation ignored).

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		float _orthographicSize = 5f;
		RenderTexture _targetTexture;

		/// <summary>
		/// The first enabled Camera on an active object tagged "MainCamera", in creation order.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in EngineHost._cameras)
				{
					if (!c._destroyed && c._enabled && c.tag == "MainCamera" && c.gameObject.activeInHierarchy)
						return c;
				}
				return null;
			}
		}

		public float orthographicSize
		{
			get { return _orthographicSize; }
			set { _orthographicSize = value; }
		}

		public float aspect { get { return Screen.width / (float)Screen.height; } }

		public RenderTexture targetTexture
		{
			get { return _targetTexture; }
			set { _targetTexture = value; }
		}

		/// <summary>
		/// Screen pixels to world: the screen spans orthographicSize above and below the camera; z is the
		/// distance in front of it.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(
				c.x + (position.x / Screen.width * 2f - 1f) * _orthographicSize * aspect,
				c.y + (position.y / Screen.height * 2f - 1f) * _orthographicSize,
				c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(
				((position.x - c.x) / (_orthographicSize * aspect) + 1f) * 0.5f * Screen.width,
				((position.y - c.y) / _orthographicSize + 1f) * 0.5f * Screen.height,
				position.z - c.z);
		}

		/// <summary>
		/// From the screen point at the camera's depth, looking along +z.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), Vector3.forward);
		}

		internal override void copyTo(Component copy)
		{
			Camera c = (Camera)copy;
			c._orthographicSize = _orthographicSize;
			c._targetTexture = _targetTexture;
		}
	}
}
