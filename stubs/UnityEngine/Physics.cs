// Stand-in for Unity 4's engine: colliders, Physics2D and Physics queries on their bounds, LayerMask and layer names.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		/// <summary>
		/// World bounds; a plain Collider2D is a point at the object's position.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public bool OverlapPoint(Vector2 point)
		{
			Bounds b = bounds;
			Vector3 min = b.min, max = b.max;
			return point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		Vector2 _center;
		Vector2 _size = Vector2.one;

		public Vector2 center
		{
			get { return _center; }
			set { _center = value; }
		}

		public Vector2 size
		{
			get { return _size; }
			set { _size = value; }
		}

		/// <summary>
		/// The center placed by the transform, the size times the lossy scale (rotation ignored).
		/// </summary>
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(_center), new Vector3(Mathf.Abs(_size.x * s.x), Mathf.Abs(_size.y * s.y), 0f));
			}
		}

		internal override void copyTo(Component copy)
		{
			BoxCollider2D c = (BoxCollider2D)copy;
			c._center = _center;
			c._size = _size;
		}
	}

	public class Collider : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		internal override void copyTo(Component copy)
		{
			((Collider)copy)._enabled = _enabled;
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 _center;
		Vector3 _size = Vector3.one;

		public Vector3 center
		{
			get { return _center; }
			set { _center = value; }
		}

		public Vector3 size
		{
			get { return _size; }
			set { _size = value; }
		}

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(_center), new Vector3(Mathf.Abs(_size.x * s.x), Mathf.Abs(_size.y * s.y), Mathf.Abs(_size.z * s.z)));
			}
		}

		internal override void copyTo(Component copy)
		{
			base.copyTo(copy);
			BoxCollider c = (BoxCollider)copy;
			c._center = _center;
			c._size = _size;
		}
	}

	/// <summary>
	/// Overlap tests against the x/y bounds of enabled 2D colliders on active objects whose layer is in the
	/// mask; the nearest the camera (smallest world z) first, then creation order.
	/// </summary>
	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			return OverlapArea(point, point, layerMask);
		}

		public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
		{
			List<Collider2D> hits = overlaps(pointA, pointB, layerMask);
			return hits.Count == 0 ? null : hits[0];
		}

		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
		{
			return overlaps(pointA, pointB, layerMask).ToArray();
		}

		static List<Collider2D> overlaps(Vector2 a, Vector2 b, int layerMask)
		{
			float minX = Mathf.Min(a.x, b.x), maxX = Mathf.Max(a.x, b.x);
			float minY = Mathf.Min(a.y, b.y), maxY = Mathf.Max(a.y, b.y);
			List<Collider2D> hits = new List<Collider2D>();
			foreach (Collider2D c in EngineHost._colliders2D)
			{
				if (c._destroyed || !c._enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.gameObject.activeInHierarchy)
					continue;
				Bounds bounds = c.bounds;
				Vector3 min = bounds.min, max = bounds.max;
				if (min.x <= maxX && max.x >= minX && min.y <= maxY && max.y >= minY)
					hits.Add(c);
			}
			hits.Sort((x, y) =>
			{
				int byDepth = x.transform.position.z.CompareTo(y.transform.position.z);
				return byDepth != 0 ? byDepth : x._id.CompareTo(y._id);
			});
			return hits;
		}
	}

	public struct RaycastHit
	{
		internal Collider _collider;
		internal Vector3 _point;
		internal float _distance;

		public Collider collider { get { return _collider; } }
		public Transform transform { get { return (object)_collider == null ? null : _collider.transform; } }
		public Vector3 point { get { return _point; } }
		public float distance { get { return _distance; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		/// <summary>
		/// The nearest enabled 3D collider on an active object in the mask whose bounds the ray enters
		/// within distance (a ray starting inside a collider does not hit it).
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool hit = false;
			foreach (Collider c in EngineHost._colliders)
			{
				if (c._destroyed || !c._enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.gameObject.activeInHierarchy)
					continue;
				float t;
				if (!enters(ray, c.bounds, out t) || t > distance || (hit && t >= hitInfo._distance))
					continue;
				hit = true;
				hitInfo._collider = c;
				hitInfo._distance = t;
				hitInfo._point = ray.GetPoint(t);
			}
			return hit;
		}

		static bool enters(Ray ray, Bounds b, out float t)
		{
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
			t = 0f;
			for (int axis = 0; axis < 3; axis++)
			{
				float oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z;
				float da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
				float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z;
				float hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
				if (da == 0f)
				{
					if (oa < lo || oa > hi)
						return false;
					continue;
				}
				float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				near = Mathf.Max(near, t1);
				far = Mathf.Min(far, t2);
				if (near > far)
					return false;
			}
			if (near < 0f)
				return false;
			t = near;
			return true;
		}
	}

	/// <summary>
	/// Layer names: Unity's built-in ones, and any other name gets the next free layer from 8 the first
	/// time it is asked, so names stay consistent within a run.
	/// </summary>
	public struct LayerMask
	{
		static readonly Dictionary<string, int> _layers = new Dictionary<string, int>();
		static int _nextFree;

		public int value;

		static LayerMask()
		{
			reset();
		}

		internal static void reset()
		{
			_layers.Clear();
			_layers["Default"] = 0;
			_layers["TransparentFX"] = 1;
			_layers["Ignore Raycast"] = 2;
			_layers["Water"] = 4;
			_layers["UI"] = 5;
			_nextFree = 8;
		}

		public static implicit operator int(LayerMask mask) { return mask.value; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.value = intVal;
			return mask;
		}

		public static int NameToLayer(string layerName)
		{
			int layer;
			if (_layers.TryGetValue(layerName, out layer))
				return layer;
			if (_nextFree > 31)
				return -1;
			layer = _nextFree++;
			_layers[layerName] = layer;
			return layer;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer >= 0)
					mask |= 1 << layer;
			}
			return mask;
		}
	}
}
