// Stands in for the part of Unity 4's engine that drives the game: the frame loop, messages, scene loads.
// EngineHost itself is not a Unity class: it is the control the host example and the tests use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Not part of Unity: resets the world, steps frames, registers scene builders and prefabs, sets the
	/// Resources root, the PlayerPrefs file, the mouse and keys for the host example and tests.
	/// </summary>
	public static class EngineHost
	{
		internal sealed class PendingInvoke
		{
			internal readonly MonoBehaviour owner;
			internal readonly string methodName;
			internal readonly float due;

			internal PendingInvoke(MonoBehaviour owner, string methodName, float due)
			{
				this.owner = owner;
				this.methodName = methodName;
				this.due = due;
			}
		}

		sealed class PendingDestroy
		{
			internal Object target;
			internal float due;
		}

		/// <summary>
		/// Every live GameObject (scene and prefab assets) in creation order.
		/// </summary>
		internal static readonly List<GameObject> _objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		internal static readonly List<Camera> _cameras = new List<Camera>();
		internal static readonly List<Collider2D> _colliders2D = new List<Collider2D>();
		internal static readonly List<Collider> _colliders = new List<Collider>();
		internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		internal static readonly List<PendingInvoke> _invokes = new List<PendingInvoke>();
		static readonly List<PendingDestroy> _destroys = new List<PendingDestroy>();

		/// <summary>
		/// A scene builder is running: Awake and OnEnable of new objects wait until it returns.
		/// </summary>
		internal static bool _building;

		static readonly List<string> _sceneNames = new List<string>();
		static readonly Dictionary<string, Action> _sceneBuilders = new Dictionary<string, Action>();
		static readonly Dictionary<string, Object> _prefabs = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static string _pendingLoad;
		static readonly List<AsyncOperation> _pendingAsync = new List<AsyncOperation>();

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> _receivers = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		static string _resourcesRoot = defaultResourcesRoot();
		static string _playerPrefsFile;

		static string defaultResourcesRoot() { return Path.Combine(AppContext.BaseDirectory, "Resources"); }

		// ---- the control API ----

		/// <summary>
		/// LogError messages and exceptions caught in messages, coroutines and invokes, in order.
		/// </summary>
		public static List<string> errors { get; } = new List<string>();

		public static bool quitRequested { get; internal set; }

		/// <summary>
		/// The folder Resources.Load reads text files from; default "Resources" beside the running assembly.
		/// </summary>
		public static string resourcesRoot
		{
			get { return _resourcesRoot; }
			set { _resourcesRoot = value; }
		}

		/// <summary>
		/// Where PlayerPrefs.Save writes; setting it clears PlayerPrefs and loads the file if it exists.
		/// Null: memory only.
		/// </summary>
		public static string playerPrefsFile
		{
			get { return _playerPrefsFile; }
			set
			{
				_playerPrefsFile = value;
				PlayerPrefs.clear();
				if (value != null && File.Exists(value))
					PlayerPrefs.load(value);
			}
		}

		/// <summary>
		/// Destroys every object without messages and forgets scenes, prefabs, time, input and errors.
		/// PlayerPrefs memory is cleared and playerPrefsFile set back to null (the file stays on disk).
		/// </summary>
		public static void reset()
		{
			foreach (GameObject go in _objects)
			{
				go._destroyed = true;
				foreach (Component c in go._components)
					c._destroyed = true;
			}
			_objects.Clear();
			_behaviours.Clear();
			_cameras.Clear();
			_colliders2D.Clear();
			_colliders.Clear();
			foreach (Coroutine c in _coroutines)
				c._done = true;
			_coroutines.Clear();
			_invokes.Clear();
			_destroys.Clear();
			_building = false;
			_sceneNames.Clear();
			_sceneBuilders.Clear();
			_prefabs.Clear();
			_pendingLoad = null;
			_pendingAsync.Clear();
			Time.reset();
			Input.reset();
			Application._loadedLevel = -1;
			Application._loadedLevelName = "";
			quitRequested = false;
			errors.Clear();
			LayerMask.reset();
			Shader.reset();
			_playerPrefsFile = null;
			PlayerPrefs.clear();
			_resourcesRoot = defaultResourcesRoot();
		}

		/// <summary>
		/// One frame: time, input, Start, Update, coroutines, Invokes, LateUpdate, end-of-frame coroutines,
		/// destroys, then a pending scene load.
		/// </summary>
		public static void step(float deltaTime)
		{
			Time.advance(deltaTime);
			Input.latch();
			startPass();
			foreach (MonoBehaviour b in _behaviours.ToArray())
			{
				if (b._started && b._messages.update != null && isLive(b))
					call(b, b._messages.update);
			}
			foreach (Coroutine c in _coroutines.ToArray())
			{
				if (!c._done && c.ready())
					c.advance();
			}
			invokePass();
			foreach (MonoBehaviour b in _behaviours.ToArray())
			{
				if (b._started && b._messages.lateUpdate != null && isLive(b))
					call(b, b._messages.lateUpdate);
			}
			foreach (Coroutine c in _coroutines.ToArray())
			{
				if (!c._done && c._wait == Coroutine.Wait.EndOfFrame)
					c.advance();
			}
			destroyPass();
			_coroutines.RemoveAll(c => c._done);
			if (_pendingLoad != null)
			{
				string name = _pendingLoad;
				_pendingLoad = null;
				loadScene(name);
			}
		}

		/// <summary>
		/// Scenes are numbered in the order they are registered.
		/// </summary>
		public static void registerScene(string name, Action builder)
		{
			if (!_sceneNames.Contains(name))
				_sceneNames.Add(name);
			_sceneBuilders[name] = builder;
		}

		/// <summary>
		/// Loads now: roots not kept by DontDestroyOnLoad are destroyed, the builder runs, then new active
		/// objects get Awake and OnEnable (parents before children).
		/// </summary>
		public static void loadScene(string name)
		{
			foreach (GameObject go in _objects.ToArray())
			{
				if (!go._destroyed && (object)go._transform._parent == null && !go._prefabAsset && !go._keepOnLoad)
					destroyNow(go);
			}
			compact();
			Application._loadedLevel = _sceneNames.IndexOf(name);
			Application._loadedLevelName = name;
			Action builder;
			if (_sceneBuilders.TryGetValue(name, out builder) && builder != null)
			{
				_building = true;
				try
				{
					builder();
				}
				finally
				{
					_building = false;
				}
			}
			foreach (GameObject go in _objects.ToArray())
			{
				if (!go._destroyed && (object)go._transform._parent == null)
					awakenTree(go);
			}
			foreach (AsyncOperation op in _pendingAsync)
				op._isDone = true;
			_pendingAsync.Clear();
		}

		public static void registerPrefab(string path, Object prefab)
		{
			_prefabs[path] = prefab;
		}

		/// <summary>
		/// A prefab asset: outside the scene (no messages, not found by lookups, kept through loads);
		/// objects parented under it become part of it. Instantiate makes scene copies.
		/// </summary>
		public static GameObject newPrefab(string name)
		{
			GameObject go = new GameObject(name);
			go._prefabAsset = true;
			return go;
		}

		/// <summary>
		/// The mouse for this and the following frames, until changed.
		/// </summary>
		public static void setMouse(Vector3 screenPosition, bool buttonHeld)
		{
			Input._hostPosition = screenPosition;
			Input._hostHeld = buttonHeld;
		}

		/// <summary>
		/// The key is down in the next frame only.
		/// </summary>
		public static void pressKey(KeyCode key)
		{
			Input._hostKeys.Add(key);
		}

		/// <summary>
		/// Components of type T on active scene objects, in creation order.
		/// </summary>
		public static List<T> findAll<T>() where T : Component
		{
			List<T> result = new List<T>();
			foreach (GameObject go in _objects)
			{
				if (go._destroyed || !go.activeInHierarchy)
					continue;
				foreach (Component c in go._components)
				{
					T t = c as T;
					if ((object)t != null)
						result.Add(t);
				}
			}
			result.Sort((a, b) => a._id.CompareTo(b._id));
			return result;
		}

		// ---- the engine's own workings ----

		internal static Object findPrefab(string path)
		{
			Object prefab;
			return _prefabs.TryGetValue(path, out prefab) ? prefab : null;
		}

		internal static int sceneCount { get { return _sceneNames.Count; } }
		internal static string sceneName(int index) { return _sceneNames[index]; }

		internal static void requestLoad(string name, AsyncOperation op)
		{
			_pendingLoad = name;
			if (op != null)
				_pendingAsync.Add(op);
		}

		/// <summary>
		/// Adds a component to an object without any message.
		/// </summary>
		internal static void attach(GameObject go, Component c)
		{
			c._gameObject = go;
			go._components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if ((object)b != null)
			{
				b._messages = MessageMethods.of(b.GetType());
				_behaviours.Add(b);
			}
			else if (c is Camera)
				_cameras.Add((Camera)c);
			else if (c is Collider2D)
				_colliders2D.Add((Collider2D)c);
			else if (c is Collider)
				_colliders.Add((Collider)c);
		}

		static bool isLive(MonoBehaviour b)
		{
			return !b._destroyed && b._enabled && b._gameObject.activeInHierarchy;
		}

		/// <summary>
		/// Start for every enabled behaviour on an active object that has not started, again for those
		/// that these Starts bring.
		/// </summary>
		static void startPass()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (MonoBehaviour b in _behaviours.ToArray())
				{
					if (b._started || !b._awoken || !isLive(b))
						continue;
					b._started = true;
					any = true;
					if (b._messages.start == null)
						continue;
					IEnumerator routine = call(b, b._messages.start) as IEnumerator;
					if (routine != null)
						startCoroutine(b, routine, null);
				}
			}
		}

		static void invokePass()
		{
			List<PendingInvoke> due = new List<PendingInvoke>();
			foreach (PendingInvoke i in _invokes)
			{
				if (i.due <= Time.time)
					due.Add(i);
			}
			foreach (PendingInvoke i in due.OrderBy(p => p.due).ToList())
			{
				if (!_invokes.Remove(i))
					continue;
				MonoBehaviour b = i.owner;
				if (b._destroyed || !b._gameObject.activeInHierarchy)
					continue;
				MethodInfo m = findMethod(b.GetType(), i.methodName);
				if (m == null)
				{
					Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + i.methodName + " couldn't be called.");
					continue;
				}
				call(b, m);
			}
		}

		internal static void queueDestroy(Object obj, float t)
		{
			PendingDestroy d = new PendingDestroy();
			d.target = obj;
			d.due = Time.time + t;
			_destroys.Add(d);
		}

		static void destroyPass()
		{
			for (int i = 0; i < _destroys.Count; )
			{
				PendingDestroy d = _destroys[i];
				if (d.due > Time.time)
				{
					i++;
					continue;
				}
				_destroys.RemoveAt(i);
				destroyNow(d.target);
			}
			compact();
		}

		static void compact()
		{
			_objects.RemoveAll(o => o._destroyed);
			_behaviours.RemoveAll(o => o._destroyed);
			_cameras.RemoveAll(o => o._destroyed);
			_colliders2D.RemoveAll(o => o._destroyed);
			_colliders.RemoveAll(o => o._destroyed);
			_invokes.RemoveAll(i => i.owner._destroyed);
		}

		/// <summary>
		/// Destroys at once: OnDisable (if enabled and active) and OnDestroy (if awoken); a GameObject takes its
		/// children with it and leaves its parent.
		/// </summary>
		internal static void destroyNow(Object obj)
		{
			if (obj._destroyed)
				return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if ((object)go != null)
			{
				List<GameObject> tree = collect(go);
				foreach (GameObject g in tree)
					deactivate(g);
				foreach (GameObject g in tree)
				{
					foreach (Component c in g._components.ToArray())
					{
						MonoBehaviour b = c as MonoBehaviour;
						if ((object)b != null && b._awoken && !b._destroyed && b._messages.onDestroy != null)
							call(b, b._messages.onDestroy);
					}
				}
				foreach (GameObject g in tree)
				{
					g._destroyed = true;
					foreach (Component c in g._components)
						c._destroyed = true;
				}
				Transform t = go._transform;
				if ((object)t._parent != null)
				{
					t._parent._children.Remove(t);
					t._parent = null;
				}
			}
			else if ((object)comp != null)
			{
				if (comp is Transform)
					return;
				MonoBehaviour b = comp as MonoBehaviour;
				if ((object)b != null)
				{
					stopCoroutines(b);
					if (b._enableSent)
					{
						b._enableSent = false;
						if (b._messages.onDisable != null)
							call(b, b._messages.onDisable);
					}
					if (b._awoken && b._messages.onDestroy != null)
						call(b, b._messages.onDestroy);
				}
				comp._destroyed = true;
				comp._gameObject._components.Remove(comp);
			}
			else
				obj._destroyed = true;
		}

		/// <summary>
		/// The object and everything under it, parents before children.
		/// </summary>
		internal static List<GameObject> collect(GameObject root)
		{
			List<GameObject> result = new List<GameObject>();
			collectInto(root, result);
			return result;
		}

		static void collectInto(GameObject go, List<GameObject> result)
		{
			result.Add(go);
			foreach (Transform child in go._transform._children)
				collectInto(child.gameObject, result);
		}

		internal static bool[] activeStates(List<GameObject> objects)
		{
			bool[] states = new bool[objects.Count];
			for (int i = 0; i < states.Length; i++)
				states[i] = objects[i].activeInHierarchy;
			return states;
		}

		/// <summary>
		/// Sends the messages for every object whose activeInHierarchy differs from what it was.
		/// </summary>
		internal static void applyActivation(List<GameObject> objects, bool[] was)
		{
			for (int i = 0; i < objects.Count; i++)
			{
				GameObject go = objects[i];
				if (go._destroyed)
					continue;
				bool now = go.activeInHierarchy;
				if (now == was[i])
					continue;
				if (now)
					awakenObject(go);
				else
					deactivate(go);
			}
		}

		static void deactivate(GameObject go)
		{
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if ((object)b == null || b._destroyed)
					continue;
				stopCoroutines(b);
				if (b._enableSent)
				{
					b._enableSent = false;
					if (b._messages.onDisable != null)
						call(b, b._messages.onDisable);
				}
			}
		}

		/// <summary>
		/// Awake (once) then OnEnable (if enabled) for each behaviour of an active object; while a scene is
		/// being built, behaviours not yet awake wait.
		/// </summary>
		static void awakenObject(GameObject go)
		{
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if ((object)b == null || b._destroyed)
					continue;
				if (!go.activeInHierarchy)
					return;
				if (!b._awoken && _building)
					continue;
				awaken(b);
			}
		}

		internal static void awaken(MonoBehaviour b)
		{
			if (!b._awoken)
			{
				b._awoken = true;
				if (b._messages.awake != null)
					call(b, b._messages.awake);
			}
			if (b._enabled && !b._enableSent && !b._destroyed && b._gameObject.activeInHierarchy)
			{
				b._enableSent = true;
				if (b._messages.onEnable != null)
					call(b, b._messages.onEnable);
			}
		}

		static void awakenTree(GameObject go)
		{
			if (go._destroyed || !go.activeInHierarchy)
				return;
			awakenObject(go);
			foreach (Transform child in go._transform._children.ToArray())
				awakenTree(child.gameObject);
		}

		/// <summary>
		/// A fresh Instantiate copy: Awake and OnEnable at once if active (not while a scene is built).
		/// </summary>
		internal static void activateNew(GameObject root)
		{
			if (!_building)
				awakenTree(root);
		}

		internal static void enabledChanged(MonoBehaviour b)
		{
			if (b._enabled)
			{
				if (b._awoken && !b._enableSent && b._gameObject.activeInHierarchy)
				{
					b._enableSent = true;
					if (b._messages.onEnable != null)
						call(b, b._messages.onEnable);
				}
			}
			else if (b._enableSent)
			{
				b._enableSent = false;
				if (b._messages.onDisable != null)
					call(b, b._messages.onDisable);
			}
		}

		internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner._gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine, methodName);
			_coroutines.Add(c);
			c.advance();
			return c;
		}

		internal static void stopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in _coroutines)
			{
				if ((object)c._owner == owner)
					c._done = true;
			}
		}

		/// <summary>
		/// Calls a method with no parameters, logging what it throws; returns what it returns.
		/// </summary>
		static object call(MonoBehaviour b, MethodInfo m)
		{
			try
			{
				return m.Invoke(b, null);
			}
			catch (TargetInvocationException e)
			{
				logException(e.InnerException);
				return null;
			}
		}

		internal static void logException(Exception e)
		{
			Debug.LogError(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
		}

		/// <summary>
		/// An instance method with no parameters, any access, most-derived declaration first; null if none.
		/// </summary>
		internal static MethodInfo findMethod(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!_methods.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo>();
				_methods[type] = byName;
			}
			MethodInfo m;
			if (byName.TryGetValue(name, out m))
				return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (m != null)
					break;
			}
			byName[name] = m;
			return m;
		}

		/// <summary>
		/// SendMessage's candidates: the first method of that name with no parameter and the first with one.
		/// </summary>
		static MethodInfo[] findReceiver(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!_receivers.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				_receivers[type] = byName;
			}
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found))
				return found;
			found = new MethodInfo[2];
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
						continue;
					int count = m.GetParameters().Length;
					if (count < 2 && found[count] == null)
						found[count] = m;
				}
			}
			byName[name] = found;
			return found;
		}

		/// <summary>
		/// Calls the method on every MonoBehaviour of an active object, enabled or not; logs an error if none
		/// has it and a receiver is required. A returned IEnumerator is not started.
		/// </summary>
		internal static void sendMessage(GameObject go, string methodName, bool hasValue, object value, bool requireReceiver = true)
		{
			if (!go.activeInHierarchy)
				return;
			bool received = false;
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if ((object)b == null || b._destroyed)
					continue;
				MethodInfo[] found = findReceiver(b.GetType(), methodName);
				MethodInfo m;
				object[] args;
				if (hasValue && found[1] != null || found[0] == null && found[1] != null)
				{
					m = found[1];
					Type p = m.GetParameters()[0].ParameterType;
					args = new object[] { hasValue ? value : (p.IsValueType ? Activator.CreateInstance(p) : null) };
				}
				else if (found[0] != null)
				{
					m = found[0];
					args = null;
				}
				else
					continue;
				received = true;
				try
				{
					m.Invoke(b, args);
				}
				catch (TargetInvocationException e)
				{
					logException(e.InnerException);
				}
				catch (ArgumentException e)
				{
					logException(e);
				}
			}
			if (!received && requireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	/// <summary>
	/// Whether SendMessage logs an error when no behaviour of the object has the method.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	/// <summary>
	/// The message methods a MonoBehaviour type has (null where it has none), looked up once per type.
	/// </summary>
	internal sealed class MessageMethods
	{
		static readonly Dictionary<Type, MessageMethods> _cache = new Dictionary<Type, MessageMethods>();

		internal MethodInfo awake, start, update, lateUpdate, onEnable, onDisable, onDestroy;

		internal static MessageMethods of(Type type)
		{
			MessageMethods m;
			if (_cache.TryGetValue(type, out m))
				return m;
			m = new MessageMethods();
			m.awake = EngineHost.findMethod(type, "Awake");
			m.start = EngineHost.findMethod(type, "Start");
			m.update = EngineHost.findMethod(type, "Update");
			m.lateUpdate = EngineHost.findMethod(type, "LateUpdate");
			m.onEnable = EngineHost.findMethod(type, "OnEnable");
			m.onDisable = EngineHost.findMethod(type, "OnDisable");
			m.onDestroy = EngineHost.findMethod(type, "OnDestroy");
			_cache[type] = m;
			return m;
		}
	}
}
