// Stand-in for Unity 4's engine: Transform (hierarchy, local and world position, rotation and scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		internal Vector3 _localPosition;
		internal Quaternion _localRotation = Quaternion.identity;
		internal Vector3 _localScale = Vector3.one;

		internal Transform root()
		{
			Transform t = this;
			while ((object)t._parent != null)
				t = t._parent;
			return t;
		}

		/// <summary>
		/// Setting it keeps the world position, rotation and scale, as Unity does.
		/// </summary>
		public Transform parent
		{
			get { return _parent; }
			set
			{
				if ((object)value == (object)_parent)
					return;
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				Vector3 worldScale = lossyScale;
				List<GameObject> tree = EngineHost.collect(gameObject);
				bool[] was = EngineHost.activeStates(tree);
				if ((object)_parent != null)
					_parent._children.Remove(this);
				_parent = value;
				if ((object)value != null)
				{
					value._children.Add(this);
					gameObject._keepOnLoad = false;
				}
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = (object)value == null ? Vector3.one : value.lossyScale;
				_localScale = new Vector3(divide(worldScale.x, parentScale.x), divide(worldScale.y, parentScale.y), divide(worldScale.z, parentScale.z));
				EngineHost.applyActivation(tree, was);
			}
		}

		static float divide(float a, float b) { return b == 0f ? 0f : a / b; }

		public int childCount { get { return _children.Count; } }

		/// <summary>
		/// An index out of range throws ArgumentOutOfRangeException from the list here; Unity
		/// throws its own exception for a child out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return _children[index]; }

		/// <summary>
		/// A child by name; "a/b" goes down through children.
		/// </summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform found = null;
				foreach (Transform child in t._children)
				{
					if (child.name == part)
					{
						found = child;
						break;
					}
				}
				if ((object)found == null)
					return null;
				t = found;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		/// <summary>
		/// The children in order, read by index as Unity does.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < _children.Count; i++)
				yield return _children[i];
		}

		public Vector3 localPosition
		{
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return _localRotation; }
			set { _localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return _localScale; }
			set { _localScale = value; }
		}

		public Vector3 position
		{
			get { return (object)_parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = (object)_parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)_parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = (object)_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		/// <summary>
		/// The parents' scales multiplied together (rotation ignored).
		/// </summary>
		public Vector3 lossyScale
		{
			get { return (object)_parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = _localPosition + _localRotation * Vector3.Scale(_localScale, position);
			return (object)_parent == null ? p : _parent.TransformPoint(p);
		}

		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = (object)_parent == null ? position : _parent.InverseTransformPoint(position);
			p = Quaternion.Inverse(_localRotation) * (p - _localPosition);
			return new Vector3(divide(p.x, _localScale.x), divide(p.y, _localScale.y), divide(p.z, _localScale.z));
		}

		/// <summary>
		/// Turns by angle degrees about axis in local space.
		/// </summary>
		public void Rotate(Vector3 axis, float angle)
		{
			_localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
		}
	}
}
