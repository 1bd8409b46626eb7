// Stand-in for Unity 4's engine: GameObject (components, activation, tags and layers, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal Transform _transform;
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal string _tag = "Untagged";
		internal int _layer;
		/// <summary>
		/// Set by DontDestroyOnLoad; honoured only while this object is a root.
		/// </summary>
		internal bool _keepOnLoad;
		/// <summary>
		/// The root of a prefab asset (EngineHost.newPrefab): it and its children are not in the scene.
		/// </summary>
		internal bool _prefabAsset;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			EngineHost._objects.Add(this);
			Transform t = new Transform();
			EngineHost.attach(this, t);
			_transform = t;
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }

		public string tag
		{
			get { return _tag; }
			set { _tag = value; }
		}

		public int layer
		{
			get { return _layer; }
			set { _layer = value; }
		}

		public bool activeSelf { get { return _activeSelf; } }

		/// <summary>
		/// Active itself and all its parents, and in the scene (a prefab asset is never active).
		/// </summary>
		public bool activeInHierarchy
		{
			get
			{
				Transform t = _transform;
				while (true)
				{
					GameObject go = t.gameObject;
					if (!go._activeSelf)
						return false;
					if ((object)t._parent == null)
						return !go._prefabAsset;
					t = t._parent;
				}
			}
		}

		/// <summary>
		/// Active itself and all its parents, in the scene or in a prefab asset (what the component
		/// lookups check).
		/// </summary>
		internal bool activeInChain
		{
			get
			{
				for (Transform t = _transform; (object)t != null; t = t._parent)
				{
					if (!t.gameObject._activeSelf)
						return false;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value)
				return;
			List<GameObject> tree = EngineHost.collect(this);
			bool[] was = EngineHost.activeStates(tree);
			_activeSelf = value;
			EngineHost.applyActivation(tree, was);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			EngineHost.attach(this, c);
			MonoBehaviour b = c as MonoBehaviour;
			if ((object)b != null && !EngineHost._building && activeInHierarchy)
				EngineHost.awaken(b);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components)
			{
				if (type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in _components)
			{
				if (c is T)
					return (T)(object)c;
			}
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			foreach (Component c in _components)
			{
				if (c is T)
					result.Add((T)(object)c);
			}
			return result.ToArray();
		}

		/// <summary>
		/// Depth first through active objects only, this one included.
		/// </summary>
		public T GetComponentInChildren<T>()
		{
			if (!activeInChain)
				return default(T);
			T found = GetComponent<T>();
			if (found != null)
				return found;
			foreach (Transform child in _transform._children)
			{
				found = child.gameObject.GetComponentInChildren<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			foreach (GameObject go in EngineHost.collect(this))
			{
				if (!includeInactive && !go.activeInChain)
					continue;
				foreach (Component c in go._components)
				{
					if (c is T)
						result.Add((T)(object)c);
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// This object or the nearest parent holding one, active objects only.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = _transform; (object)t != null; t = t._parent)
			{
				if (!t.gameObject.activeInChain)
					continue;
				T found = t.gameObject.GetComponent<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }

		public void SendMessage(string methodName)
		{
			EngineHost.sendMessage(this, methodName, false, null);
		}

		public void SendMessage(string methodName, object value)
		{
			EngineHost.sendMessage(this, methodName, true, value);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			EngineHost.sendMessage(this, methodName, true, value, options == SendMessageOptions.RequireReceiver);
		}

		/// <summary>
		/// The first active scene object with the tag, in creation order; null if none.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineHost._objects)
			{
				if (!go._destroyed && go._tag == tag && go.activeInHierarchy)
					return go;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> result = new List<GameObject>();
			foreach (GameObject go in EngineHost._objects)
			{
				if (!go._destroyed && go._tag == tag && go.activeInHierarchy)
					result.Add(go);
			}
			return result.ToArray();
		}
	}
}
