// Stand-in for Unity 4's engine: Renderer, SpriteRenderer, Sprite, Material, Shader and textures (state only, nothing drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		internal bool _enabled = true;
		Material _sharedMaterial;
		Material _instance;

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		/// <summary>
		/// This renderer's own material: made on first get as a copy of the shared one, then used as the shared one.
		/// </summary>
		public Material material
		{
			get
			{
				if ((object)_instance == null)
				{
					_instance = (object)_sharedMaterial == null ? new Material() : new Material(_sharedMaterial);
					_instance.name = ((object)_sharedMaterial == null ? "Default" : _sharedMaterial.name) + " (Instance)";
					_sharedMaterial = _instance;
				}
				return _instance;
			}
			set
			{
				_sharedMaterial = value;
				_instance = value;
			}
		}

		public Material sharedMaterial
		{
			get { return _sharedMaterial; }
			set
			{
				_sharedMaterial = value;
				_instance = null;
			}
		}

		/// <summary>
		/// A unit box at the object's position scaled by its lossy scale.
		/// </summary>
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, abs(transform.lossyScale)); }
		}

		internal static Vector3 abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }

		internal override void copyTo(Component copy)
		{
			Renderer r = (Renderer)copy;
			r._enabled = _enabled;
			r._sharedMaterial = _sharedMaterial;
		}
	}

	/// <summary>
	/// The renderer 2D Toolkit's meshes use.
	/// </summary>
	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		Sprite _sprite;
		Color _color = Color.white;

		public Sprite sprite
		{
			get { return _sprite; }
			set { _sprite = value; }
		}

		public Color color
		{
			get { return _color; }
			set { _color = value; }
		}

		/// <summary>
		/// The sprite's bounds placed at the object and scaled by its lossy scale; empty without a sprite.
		/// </summary>
		public override Bounds bounds
		{
			get
			{
				Vector3 p = transform.position;
				if ((object)_sprite == null)
					return new Bounds(p, Vector3.zero);
				Vector3 s = transform.lossyScale;
				Bounds b = _sprite.bounds;
				return new Bounds(p + Vector3.Scale(b.center, s), abs(Vector3.Scale(b.size, s)));
			}
		}

		internal override void copyTo(Component copy)
		{
			base.copyTo(copy);
			SpriteRenderer r = (SpriteRenderer)copy;
			r._sprite = _sprite;
			r._color = _color;
		}
	}

	public class Sprite : Object
	{
		Bounds _bounds;

		/// <summary>
		/// A blank sprite (missing art) of the given size in world units, centred on its pivot.
		/// </summary>
		public Sprite(float width = 1f, float height = 1f)
		{
			_bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0f));
		}

		public Bounds bounds { get { return _bounds; } }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
		readonly Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();

		/// <summary>
		/// A blank material (missing art).
		/// </summary>
		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			_colors = new Dictionary<string, Color>(source._colors);
			_floats = new Dictionary<string, float>(source._floats);
			_vectors = new Dictionary<string, Vector4>(source._vectors);
		}

		/// <summary>
		/// The "_Color" property, white until set.
		/// </summary>
		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture { get; set; }

		public void SetColor(string propertyName, Color color) { _colors[propertyName] = color; }
		public void SetFloat(string propertyName, float value) { _floats[propertyName] = value; }
		public void SetVector(string propertyName, Vector4 vector) { _vectors[propertyName] = vector; }

		public Color GetColor(string propertyName)
		{
			Color c;
			return _colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, float> _globalFloats = new Dictionary<string, float>();

		public static void SetGlobalFloat(string propertyName, float value) { _globalFloats[propertyName] = value; }

		internal static void reset() { _globalFloats.Clear(); }
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public class Texture : Object
	{
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public int width { get; set; }
		public int height { get; set; }
		public int depth { get; set; }
	}
}
