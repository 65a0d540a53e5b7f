// Stand-in for Unity's Mesh and MeshFilter (UnityEngine): the geometry is held (bounds and normals are computed
// for real) and nothing is drawn. Written from the game's callers.
using System;

namespace UnityEngine
{
	/// <summary>Arrays go in and come out as copies, as in Unity; setting the vertices also recomputes the bounds.</summary>
	public sealed class Mesh : Object
	{
		private Vector3[] m_vertices = new Vector3[0];
		private Vector3[] m_normals = new Vector3[0];
		private Vector2[] m_uv = new Vector2[0];
		private Vector2[] m_uv2 = new Vector2[0];
		private Color[] m_colors = new Color[0];
		private int[] m_triangles = new int[0];
		private int m_subMeshCount = 1;
		private Bounds m_bounds;

		public Mesh() { }

		public Vector3[] vertices
		{
			get { return (Vector3[])m_vertices.Clone(); }
			set
			{
				m_vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
				RecalculateBounds();
			}
		}

		public Vector3[] normals { get { return (Vector3[])m_normals.Clone(); } set { m_normals = Copy(value); } }
		public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = Copy(value); } }
		public Vector2[] uv2 { get { return (Vector2[])m_uv2.Clone(); } set { m_uv2 = Copy(value); } }
		public Color[] colors { get { return (Color[])m_colors.Clone(); } set { m_colors = Copy(value); } }
		public int[] triangles { get { return (int[])m_triangles.Clone(); } set { m_triangles = Copy(value); } }
		public int subMeshCount { get { return m_subMeshCount; } set { m_subMeshCount = value; } }
		public Bounds bounds { get { return m_bounds; } set { m_bounds = value; } }

		private static T[] Copy<T>(T[] value) { return value != null ? (T[])value.Clone() : new T[0]; }

		public void Clear()
		{
			m_vertices = new Vector3[0];
			m_normals = new Vector3[0];
			m_uv = new Vector2[0];
			m_uv2 = new Vector2[0];
			m_colors = new Color[0];
			m_triangles = new int[0];
			m_bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0) { m_bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_vertices[0], Vector3.zero);
			for (int i = 1; i < m_vertices.Length; i++) b.Encapsulate(m_vertices[i]);
			m_bounds = b;
		}

		/// <summary>Each vertex gets the average of the normals of the triangles that use it (weighted by their area).</summary>
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_vertices.Length];
			for (int t = 0; t + 2 < m_triangles.Length; t += 3)
			{
				int a = m_triangles[t], b = m_triangles[t + 1], c = m_triangles[t + 2];
				if (a < 0 || b < 0 || c < 0 || a >= n.Length || b >= n.Length || c >= n.Length) continue;
				Vector3 face = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]);
				n[a] += face;
				n[b] += face;
				n[c] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_normals = n;
		}

		/// <summary>Nothing to reorder for a renderer that draws nothing.</summary>
		public void Optimize() { }

		internal Mesh Duplicate(string newName)
		{
			Mesh copy = (Mesh)CloneAsset();
			copy.name = newName;
			return copy;
		}
	}

	/// <summary>mesh is this filter's own copy of sharedMesh, made on first access as Unity does.</summary>
	public sealed class MeshFilter : Component
	{
		private Mesh m_sharedMesh;
		[NonSerialized] private bool m_owned;

		public Mesh sharedMesh
		{
			get { return m_sharedMesh; }
			set { m_sharedMesh = value; m_owned = false; }
		}

		public Mesh mesh
		{
			get
			{
				if (m_owned && m_sharedMesh != null) return m_sharedMesh;
				m_sharedMesh = m_sharedMesh != null ? m_sharedMesh.Duplicate(m_sharedMesh.name + " Instance") : new Mesh();
				m_owned = true;
				return m_sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}
}
