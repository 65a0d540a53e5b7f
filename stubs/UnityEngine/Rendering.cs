// Stand-in for Unity's Renderer, MeshRenderer, SkinnedMeshRenderer, Material, Shader, Texture, Texture2D, Projector,
// RenderSettings and Gizmos (UnityEngine): nothing is drawn; the values the scripts set are held and read back.
// Written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		private Shader() { }

		/// <summary>Any name gives a shader of that name, the same one for the same name.</summary>
		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader s;
			// A name not yet seen makes and keeps a new shader here, so Find never gives null for
			// a non-null name; Unity's Shader.Find gives null for a shader it cannot find.
			if (!s_shaders.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				s_shaders[name] = s;
			}
			return s;
		}
	}

	public class Texture : Object
	{
		internal int m_width, m_height;
		private TextureWrapMode m_wrapMode = TextureWrapMode.Repeat;
		private FilterMode m_filterMode = FilterMode.Bilinear;

		protected Texture() { }

		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
		public TextureWrapMode wrapMode { get { return m_wrapMode; } set { m_wrapMode = value; } }
		public FilterMode filterMode { get { return m_filterMode; } set { m_filterMode = value; } }
	}

	/// <summary>Holds its size and format; no pixels are kept.</summary>
	public sealed class Texture2D : Texture
	{
		private readonly TextureFormat m_format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

		/// <summary>
		/// The mipmap flag is ignored and no mip levels or pixels exist here, while Unity's
		/// Texture2D builds a mip chain when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width;
			m_height = height;
			m_format = format;
		}

		public TextureFormat format { get { return m_format; } }
	}

	/// <summary>Properties live in dictionaries by name; "_Color" and "_MainTex" back color and mainTexture.</summary>
	public class Material : Object
	{
		private Shader m_shader;
		private Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		private Dictionary<string, float> m_floats = new Dictionary<string, float>();
		private Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		private Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
		private Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();
		private int m_renderQueue = -1;

		/// <summary>A new material has a white "_Color" and an empty "_MainTex", as the common shaders do.</summary>
		public Material(Shader shader)
		{
			m_shader = shader;
			// These two entries are set whatever the shader is, and the shader's own properties
			// are not read, whereas a Unity material takes its property list and defaults from its
			// shader.
			m_colors["_Color"] = Color.white;
			m_textures["_MainTex"] = null;
		}

		public Material(Material source)
		{
			if (source == null) throw new ArgumentNullException("source");
			name = source.name;
			m_shader = source.m_shader;
			CopyProperties(source);
			m_renderQueue = source.m_renderQueue;
		}

		public Shader shader { get { return m_shader; } set { m_shader = value; } }

		/// <summary>
		/// An unset queue (-1) reads as a fixed 2000 in this stub, while Unity reports the queue
		/// its shader asks for, which differs for transparent shaders (3000).
		/// </summary>
		public int renderQueue { get { return m_renderQueue < 0 ? 2000 : m_renderQueue; } set { m_renderQueue = value; } }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public Color GetColor(string propertyName) { Color c; return m_colors.TryGetValue(propertyName, out c) ? c : Color.clear; }
		public void SetColor(string propertyName, Color color) { m_colors[propertyName] = color; }
		public float GetFloat(string propertyName) { float f; return m_floats.TryGetValue(propertyName, out f) ? f : 0f; }
		public void SetFloat(string propertyName, float value) { m_floats[propertyName] = value; }
		public Texture GetTexture(string propertyName) { Texture t; return m_textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetTexture(string propertyName, Texture texture) { m_textures[propertyName] = texture; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return m_offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_offsets[propertyName] = offset; m_textures.TryAdd(propertyName, null); }
		public Vector2 GetTextureScale(string propertyName) { Vector2 v; return m_scales.TryGetValue(propertyName, out v) ? v : Vector2.one; }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_scales[propertyName] = scale; m_textures.TryAdd(propertyName, null); }

		/// <summary>True for a property this material holds (set, or given by the constructor).</summary>
		public bool HasProperty(string propertyName)
		{
			// Here a name counts once any Set call has stored it (SetTextureOffset and
			// SetTextureScale add a texture entry too), so SetFloat("_Foo", 1) makes
			// HasProperty("_Foo") true; Unity's HasProperty asks the shader and stays false for a
			// name the shader lacks.
			return m_colors.ContainsKey(propertyName) || m_floats.ContainsKey(propertyName) || m_textures.ContainsKey(propertyName);
		}

		private void CopyProperties(Material mat)
		{
			m_colors = new Dictionary<string, Color>(mat.m_colors);
			m_floats = new Dictionary<string, float>(mat.m_floats);
			m_textures = new Dictionary<string, Texture>(mat.m_textures);
			m_offsets = new Dictionary<string, Vector2>(mat.m_offsets);
			m_scales = new Dictionary<string, Vector2>(mat.m_scales);
		}

		internal override Object CloneAsset()
		{
			Material copy = new Material(this);
			copy.name = name + "(Clone)";
			return copy;
		}
	}

	/// <summary>Holds its materials; its material and materials are its own copies, made on first access as Unity does.</summary>
	public class Renderer : Component
	{
		private bool m_enabled = true;
		private bool m_castShadows = true;
		private bool m_receiveShadows = true;
		private Material[] m_materials = new Material[0];

		// Which slots hold this renderer's own copies (not copied by Instantiate: a copy makes its own again).
		[NonSerialized] private bool[] m_owned;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool castShadows { get { return m_castShadows; } set { m_castShadows = value; } }
		public bool receiveShadows { get { return m_receiveShadows; } set { m_receiveShadows = value; } }

		public Material sharedMaterial
		{
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set { SetSlot(0, value); }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_materials.Clone(); }
			set
			{
				m_materials = value != null ? (Material[])value.Clone() : new Material[0];
				m_owned = null;
			}
		}

		/// <summary>This renderer's own copy of its first material; one is made with a default shader if it has none.</summary>
		public Material material
		{
			get { return Own(0); }
			set { SetSlot(0, value); }
		}

		public Material[] materials
		{
			get
			{
				if (m_materials.Length == 0) Own(0);
				Material[] list = new Material[m_materials.Length];
				for (int i = 0; i < list.Length; i++) list[i] = Own(i);
				return list;
			}
		}

		/// <summary>The world-space box of the mesh drawn (a point at the position when there is none).</summary>
		public Bounds bounds
		{
			get
			{
				Mesh mesh = DrawnMesh;
				Matrix4x4 m = transform.localToWorldMatrix;
				if (mesh == null) return new Bounds(transform.position, Vector3.zero);
				Bounds local = mesh.bounds;
				Vector3 lo = local.min, hi = local.max;
				Bounds world = new Bounds(m.MultiplyPoint3x4(lo), Vector3.zero);
				for (int i = 1; i < 8; i++)
					world.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
				return world;
			}
		}

		internal virtual Mesh DrawnMesh { get { return null; } }

		private void SetSlot(int index, Material value)
		{
			if (m_materials.Length <= index)
			{
				Array.Resize(ref m_materials, index + 1);
				if (m_owned != null) Array.Resize(ref m_owned, index + 1);
			}
			m_materials[index] = value;
			if (m_owned != null) m_owned[index] = false;
		}

		private Material Own(int index)
		{
			if (m_owned == null || m_owned.Length < m_materials.Length) Array.Resize(ref m_owned, Math.Max(m_materials.Length, index + 1));
			if (m_owned[index] && m_materials[index] != null) return m_materials[index];
			Material shared = index < m_materials.Length ? m_materials[index] : null;
			Material own = shared != null ? new Material(shared) : new Material(Shader.Find("Diffuse"));
			own.name = (shared != null ? shared.name : "Default-Diffuse") + " (Instance)";
			SetSlot(index, own);
			m_owned[index] = true;
			return own;
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override Mesh DrawnMesh
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				return f != null ? f.sharedMesh : null;
			}
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		private Mesh m_sharedMesh;

		public Mesh sharedMesh { get { return m_sharedMesh; } set { m_sharedMesh = value; } }

		internal override Mesh DrawnMesh { get { return m_sharedMesh; } }
	}

	public sealed class Projector : Behaviour
	{
		private bool m_orthographic;
		private float m_orthographicSize = 10f;
		private float m_nearClipPlane = 0.1f;
		private float m_farClipPlane = 100f;
		private Material m_material;

		public bool orthographic { get { return m_orthographic; } set { m_orthographic = value; } }
		public float orthographicSize { get { return m_orthographicSize; } set { m_orthographicSize = value; } }
		public float nearClipPlane { get { return m_nearClipPlane; } set { m_nearClipPlane = value; } }
		public float farClipPlane { get { return m_farClipPlane; } set { m_farClipPlane = value; } }
		public Material material { get { return m_material; } set { m_material = value; } }
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; }
		public static float fogDensity { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }

		static RenderSettings() { ResetState(); }

		internal static void ResetState()
		{
			fog = false;
			fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
			fogDensity = 0.01f;
			fogStartDistance = 0f;
			fogEndDistance = 300f;
			Gizmos.ResetState();
		}
	}

	/// <summary>Nothing is drawn: the drawing calls are no-ops; color and matrix are held.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }

		internal static void ResetState()
		{
			color = Color.white;
			matrix = Matrix4x4.identity;
		}
	}
}
