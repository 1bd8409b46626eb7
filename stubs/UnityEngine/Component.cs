// Stand-in for Unity 4's engine: Component and Behaviour (the parts of an object, and enabling them).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject._transform; } }

		internal override string getName() { return _gameObject.name; }
		internal override void setName(string value) { _gameObject.name = value; }

		public string tag
		{
			get { return _gameObject.tag; }
			set { _gameObject.tag = value; }
		}

		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }

		public AudioSource audio { get { return _gameObject.GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return _gameObject.GetComponent<Renderer>(); } }
		public Camera camera { get { return _gameObject.GetComponent<Camera>(); } }
		public Collider2D collider2D { get { return _gameObject.GetComponent<Collider2D>(); } }

		public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }

		/// <summary>
		/// Instantiate: copies this built-in component's state onto a fresh one of the same type.
		/// </summary>
		internal virtual void copyTo(Component copy)
		{
		}
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		/// <summary>
		/// A MonoBehaviour on an active object gets OnEnable/OnDisable when this changes.
		/// </summary>
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				MonoBehaviour b = this as MonoBehaviour;
				if ((object)b != null && !_destroyed)
					EngineHost.enabledChanged(b);
			}
		}
	}
}
