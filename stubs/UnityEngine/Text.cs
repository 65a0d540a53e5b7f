// Stand-in for Unity's TextMesh, Font, TextAnchor and TextAlignment (UnityEngine): text is held, not laid out or
// drawn. Written from the game's callers.
namespace UnityEngine
{
	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

	public enum TextAlignment { Left = 0, Center = 1, Right = 2 }

	/// <summary>A font with its material (made with the font, as Unity's font assets carry one).</summary>
	public sealed class Font : Object
	{
		private Material m_material;

		public Font() : this("") { }

		public Font(string name)
		{
			this.name = name;
			m_material = new Material(Shader.Find("GUI/Text Shader"));
			m_material.name = "Font Material";
		}

		public Material material { get { return m_material; } set { m_material = value; } }
	}

	/// <summary>Drawn by the MeshRenderer beside it, which AddComponent adds as Unity does.</summary>
	[RequireComponent(typeof(MeshRenderer))]
	public sealed class TextMesh : Component
	{
		private string m_text = "";
		private Font m_font;
		private int m_fontSize;
		private float m_characterSize = 1f;
		private float m_lineSpacing = 1f;
		private float m_offsetZ;
		private TextAnchor m_anchor = TextAnchor.UpperLeft;
		private TextAlignment m_alignment = TextAlignment.Left;
		private Color m_color = Color.white;

		public string text { get { return m_text; } set { m_text = value; } }
		public Font font { get { return m_font; } set { m_font = value; } }
		public int fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
		public float characterSize { get { return m_characterSize; } set { m_characterSize = value; } }
		public float lineSpacing { get { return m_lineSpacing; } set { m_lineSpacing = value; } }
		public float offsetZ { get { return m_offsetZ; } set { m_offsetZ = value; } }
		public TextAnchor anchor { get { return m_anchor; } set { m_anchor = value; } }
		public TextAlignment alignment { get { return m_alignment; } set { m_alignment = value; } }
		public Color color { get { return m_color; } set { m_color = value; } }
	}
}
