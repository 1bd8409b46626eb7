// Stand-in for Unity 4's engine: Object (null once destroyed, Instantiate, Destroy, DontDestroyOnLoad).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's Object, where a destroyed object compares equal to null, and its
	/// Instantiate and Destroy. Instantiate hands off to Cloner, which rebuilds the source's whole
	/// GameObject hierarchy, even when a component is passed. While rebuilding, it records each
	/// original-to-copy pair in a map. It then copies serialized fields, pointing references that
	/// land inside the hierarchy at their copies. Finally it activates the new root and returns the
	/// copy of the passed object. Any other Object gets only a shallow copy, and Destroy only
	/// queues the object with EngineHost.
	/// </summary>
	public class Object
	{
		static int _nextId;

		/// <summary>
		/// Creation order: ties in lookups are broken by it.
		/// </summary>
		internal int _id;
		internal bool _destroyed;
		string _name = "";

		public Object()
		{
			_id = ++_nextId;
		}

		public string name
		{
			get { return getName(); }
			set { setName(value); }
		}

		internal virtual string getName() { return _name; }
		internal virtual void setName(string value) { _name = value; }

		/// <summary>
		/// A destroyed object compares equal to null, as in Unity.
		/// </summary>
		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null || x._destroyed;
			bool yNull = (object)y == null || y._destroyed;
			if (xNull || yNull)
				return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return exists != null; }

		/// <summary>
		/// Plain reference identity, so a destroyed object does not Equals null here even though ==
		/// says it is null; Unity's own Equals follows the same null rule as ==.
		/// </summary>
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original)
		{
			return Cloner.instantiate(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.instantiate(original, true, position, rotation);
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		/// <summary>
		/// Takes effect at the end of the frame in which t seconds (scaled time) have passed.
		/// </summary>
		public static void Destroy(Object obj, float t)
		{
			if ((object)obj == null)
				return;
			EngineHost.queueDestroy(obj, t);
		}

		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }

		/// <summary>
		/// Keeps the object's root through scene loads while it stays a root.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component)
				go = ((Component)target).gameObject;
			if ((object)go != null)
				go._transform.root().gameObject._keepOnLoad = true;
		}

		internal Object shallowCopy()
		{
			Object copy = (Object)MemberwiseClone();
			copy._id = ++_nextId;
			copy._destroyed = false;
			return copy;
		}
	}

	/// <summary>
	/// Instantiate's deep copy: objects, components, their serialized fields, with references into the
	/// copied hierarchy pointed at the copy.
	/// </summary>
	internal static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, bool> _serializable = new Dictionary<Type, bool>();
		static readonly HashSet<Type> _unityStructs = new HashSet<Type>
		{
			typeof(Vector2), typeof(Vector3), typeof(Vector4), typeof(Quaternion), typeof(Color), typeof(Color32),
			typeof(Bounds), typeof(Rect), typeof(LayerMask)
		};

		internal static Object instantiate(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if ((object)original == null)
				throw new ArgumentException("The thing you want to instantiate is null.");
			GameObject source = original as GameObject;
			if ((object)source == null && original is Component)
				source = ((Component)original).gameObject;
			if ((object)source == null)
			{
				Object asset = original.shallowCopy();
				asset.name = original.name + "(Clone)";
				return asset;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> sources = new List<Component>();
			GameObject root = copyObject(source, null, map, sources);
			root.name = source.name + "(Clone)";
			Transform t = root._transform;
			t._localPosition = placed ? position : source._transform.position;
			t._localRotation = placed ? rotation : source._transform.rotation;
			t._localScale = source._transform._localScale;
			foreach (Component c in sources)
				copyState(c, (Component)map[c], map);
			EngineHost.activateNew(root);
			return map[original];
		}

		static GameObject copyObject(GameObject source, GameObject parent, Dictionary<Object, Object> map, List<Component> sources)
		{
			GameObject go = new GameObject(source.name);
			go._activeSelf = source._activeSelf;
			go._tag = source._tag;
			go._layer = source._layer;
			map[source] = go;
			map[source._transform] = go._transform;
			Transform st = source._transform, t = go._transform;
			t._localPosition = st._localPosition;
			t._localRotation = st._localRotation;
			t._localScale = st._localScale;
			if ((object)parent != null)
			{
				t._parent = parent._transform;
				parent._transform._children.Add(t);
			}
			foreach (Component c in source._components)
			{
				if (c is Transform)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				EngineHost.attach(go, copy);
				map[c] = copy;
				sources.Add(c);
			}
			foreach (Transform child in st._children.ToArray())
				copyObject(child.gameObject, go, map, sources);
			return go;
		}

		static void copyState(Component source, Component copy, Dictionary<Object, Object> map)
		{
			Behaviour b = source as Behaviour;
			if ((object)b != null)
				((Behaviour)copy)._enabled = b._enabled;
			if (source is MonoBehaviour)
				copyFields(source, copy, source.GetType(), typeof(MonoBehaviour), map);
			else
				source.copyTo(copy);
		}

		/// <summary>
		/// Copies the fields Unity serializes (public or [SerializeField], not static, readonly, const or
		/// [NonSerialized]) declared on type and its bases up to stopAt; other fields keep the copy's own value.
		/// </summary>
		static void copyFields(object source, object copy, Type type, Type stopAt, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in fieldsOf(type, stopAt))
				f.SetValue(copy, copyValue(f.GetValue(source), f.FieldType, map));
		}

		static FieldInfo[] fieldsOf(Type type, Type stopAt)
		{
			FieldInfo[] result;
			if (_fields.TryGetValue(type, out result))
				return result;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != stopAt && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
						continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
						continue;
					if (!isSerializable(f.FieldType))
						continue;
					list.Add(f);
				}
			}
			result = list.ToArray();
			_fields[type] = result;
			return result;
		}

		static bool isList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		static bool isSerializable(Type t)
		{
			bool result;
			if (_serializable.TryGetValue(t, out result))
				return result;
			if (t.IsPrimitive || t == typeof(string) || t.IsEnum || _unityStructs.Contains(t) || typeof(Object).IsAssignableFrom(t))
				result = true;
			else if (t.IsArray)
				result = t.GetArrayRank() == 1 && isElement(t.GetElementType());
			else if (isList(t))
				result = isElement(t.GetGenericArguments()[0]);
			else
				result = isCustom(t);
			_serializable[t] = result;
			return result;
		}

		static bool isElement(Type t)
		{
			return !t.IsArray && !isList(t) && isSerializable(t);
		}

		/// <summary>
		/// A [System.Serializable] class or struct of the game's own (not the framework's collections).
		/// </summary>
		static bool isCustom(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType
				&& !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static object copyValue(object value, Type type, Dictionary<Object, Object> map)
		{
			if (value == null)
				return null;
			Object o = value as Object;
			if ((object)o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if (type.IsArray)
			{
				Array a = (Array)value;
				Type e = type.GetElementType();
				Array copy = Array.CreateInstance(e, a.Length);
				for (int i = 0; i < a.Length; i++)
					copy.SetValue(copyValue(a.GetValue(i), e, map), i);
				return copy;
			}
			if (isList(type))
			{
				IList list = (IList)value;
				Type e = type.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list)
					copy.Add(copyValue(item, e, map));
				return copy;
			}
			if (isCustom(type))
			{
				object copy = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true)
					: RuntimeHelpers.GetUninitializedObject(type);
				copyFields(value, copy, type, typeof(object), map);
				return copy;
			}
			return value;
		}
	}
}
