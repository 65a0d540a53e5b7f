/*
 * Builds and shows a flat textured quad across the bottom of the UI camera's view, sets up a text
 * mesh over it and lays out a separate character panel quad. Awake does all the layout once: it
 * fetches or adds the mesh components, creates an unlit transparent material, builds the quad
 * through SetUIPlaneMesh and picks the text size and positions from m_bIsKorean. SetTextPosition
 * later shows or hides the character panel and moves the text to the position stored in Awake, so
 * it must not run before Awake.
 */
using UnityEngine;

public class TbUIMesh : MonoBehaviour {
	/// <summary>
	/// Owned by this component and replaced with a new mesh on every SetUIPlaneMesh call after the
	/// first.
	/// </summary>
	private Mesh m_mesh = null;
	private Material m_meshMaterial = null;
	private MeshFilter m_meshFilter = null;
	private MeshRenderer m_meshRenderer = null;
		
	public Camera m_UICamera;
	public Texture2D m_texture;

	public GameObject m_characterPanel;
	public TextMesh m_textMesh;
	private Vector3 m_vOutTextPos1;
	private Vector3 m_vOutTextPos2;
	
	/// <summary>
	/// m_UICamera, m_textMesh and m_characterPanel are dereferenced here, so they must be assigned
	/// in the inspector before Awake runs.
	/// </summary>
	void Awake() {
		m_meshFilter = this.gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter;
		if (m_meshFilter == null) {
			m_meshFilter = this.gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
		}
		
		m_meshRenderer = this.gameObject.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
		if (m_meshRenderer == null) {
			m_meshRenderer = this.gameObject.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
		}
		
		m_meshMaterial = new Material(Shader.Find("Unlit/Transparent"));
		m_meshMaterial.name = "MeshMat";
		m_meshMaterial.color = Color.cyan;
		m_meshMaterial.mainTexture = m_texture;
		
		// The renderer stays hidden until SetUIPlaneMesh has a mesh to draw and enables it.
		m_meshRenderer.enabled = false;
		m_meshRenderer.castShadows = false;
		m_meshRenderer.receiveShadows = false;
		m_meshRenderer.material = m_meshMaterial;
		
		this.gameObject.layer = LayerMask.NameToLayer("2DScene Layer");
		
		Vector3 leftTop;
		Vector3 rightBottom;
		
		// Viewport x runs from 0 to 1 across the screen, so the quad spans the full width from the
		// bottom edge (y 0) up to the height derived here, with both corners at depth 3 in front
		// of the camera.
		leftTop = m_UICamera.ViewportToWorldPoint(new Vector3(0, 223 / TbUIManager.ms_baseScreenSize.y * TbUIManager.ms_fHeightFactor, 3));
		rightBottom = m_UICamera.ViewportToWorldPoint(new Vector3(1, 0, 3));
		// Once SetUIPlaneMesh applies it, this white replaces the cyan given to the material
		// above.
		Color color = Color.white;
				
		SetUIPlaneMesh(leftTop, rightBottom, color);

		m_textMesh.color = new Color(0.196f, 0.196f, 0.196f, 1.0f);
		m_textMesh.font = TbResourceManager.ResourceManager.GetFont();
		
		// When m_bIsKorean is set, the text gets a smaller character size, wider line spacing and
		// two distinct heights; otherwise both stored positions share one height.
		if (TbResourceManager.ResourceManager.m_bIsKorean)
		{
			m_textMesh.renderer.material = m_textMesh.font.material;
			m_textMesh.characterSize = 0.03f;
			m_textMesh.fontSize = 22;
			m_textMesh.lineSpacing = 1.1f;
			m_vOutTextPos1 = m_UICamera.ViewportToWorldPoint(new Vector3(0.5f, 118.5f / TbUIManager.ms_baseScreenSize.y * TbUIManager.ms_fHeightFactor, 1.0f));
			m_vOutTextPos2 = m_UICamera.ViewportToWorldPoint(new Vector3(0.5f, 138.5f / TbUIManager.ms_baseScreenSize.y * TbUIManager.ms_fHeightFactor, 1));
		}
		else
		{
			m_textMesh.renderer.material = m_textMesh.font.material;
			m_textMesh.characterSize = 0.035f;
			m_textMesh.fontSize = 22;
			m_textMesh.lineSpacing = 0.8f;
			m_vOutTextPos1 = m_UICamera.ViewportToWorldPoint(new Vector3(0.5f, 128.5f / TbUIManager.ms_baseScreenSize.y * TbUIManager.ms_fHeightFactor, 1.0f));
			m_vOutTextPos2 = m_vOutTextPos1;
		}

		m_textMesh.alignment = TextAlignment.Center;
		// Both text positions are forced to z -0.1 whatever depth the viewport conversion
		// produced.
		m_vOutTextPos1.z = -0.1f;
		m_vOutTextPos2.z = -0.1f;
		// The panel quad is built at depth 2.9, just in front of this quad's 3; TbUIPlaneMesh
		// builds it at once if its own Awake has run, otherwise a little later.
		TbUIPlaneMesh CharacterPanelMesh = (TbUIPlaneMesh)m_characterPanel.GetComponent(typeof(TbUIPlaneMesh));
		CharacterPanelMesh.SetUIPlaneMesh(m_UICamera.ViewportToWorldPoint(new Vector3(174f / TbUIManager.ms_baseScreenSize.x, 235f / TbUIManager.ms_baseScreenSize.y * TbUIManager.ms_fHeightFactor, 2.9f)), m_UICamera.ViewportToWorldPoint(new Vector3(302f / TbUIManager.ms_baseScreenSize.x, 0, 2.9f)), Color.white);
	}
	
	void Update() {
	}
	
	void Start () {
	}
	
	/// <summary>
	/// Both cases put the text at the first stored position, centred on its middle; only the
	/// character panel's visibility differs, and it is hidden for the narrator.
	/// </summary>
	public void SetTextPosition(bool bNarrator)
	{
		if (bNarrator)
		{
			m_characterPanel.SetActive(false);
			m_textMesh.transform.localPosition = m_vOutTextPos1;
			m_textMesh.alignment = TextAlignment.Center;
			m_textMesh.anchor = TextAnchor.MiddleCenter;
		}
		else
		{
			m_characterPanel.SetActive(true);
			m_textMesh.transform.localPosition = m_vOutTextPos1;
			m_textMesh.alignment = TextAlignment.Center;
			m_textMesh.anchor = TextAnchor.MiddleCenter;
		}
	}
	
	/// <summary>
	/// Builds a fresh four-vertex quad from two opposite corners, then tints and shows it. For
	/// example, leftTop (-2, 1, 3) and rightBottom (2, -1, 3) give the vertices (-2, -1), (-2, 1),
	/// (2, -1) and (2, 1), all at z 3.
	/// </summary>
	public void SetUIPlaneMesh(Vector3 leftTop, Vector3 rightBottom, Color color) {
		if (m_mesh == null) {
			m_mesh = new Mesh();
			m_mesh.subMeshCount = 1;
		}
		else
		{
			m_mesh.Clear();
			m_mesh = new Mesh();
			m_mesh.subMeshCount = 1;
			m_meshFilter.mesh = null;
			m_meshFilter.sharedMesh = null;
		}	
		
		int iVertices = 4;		//정점수
		int iTriangles = 2;		//삼각형수

		Vector3[] vertices = new Vector3[iVertices];
		// Vertices run bottom-left, top-left, bottom-right, top-right; the left pair takes
		// leftTop.z and the right pair takes rightBottom.z.
		vertices[0] = new Vector3(leftTop.x, rightBottom.y, leftTop.z);
		vertices[1] = new Vector3(leftTop.x, leftTop.y, leftTop.z);
		vertices[2] = new Vector3(rightBottom.x, rightBottom.y, rightBottom.z);
		vertices[3] = new Vector3(rightBottom.x, leftTop.y, rightBottom.z);

		Vector2[] uv = new Vector2[iVertices];
		// Each UV matches its vertex's corner, so the texture covers the quad exactly once without
		// flipping.
		uv[0] = new Vector2(0,0);
		uv[1] = new Vector2(0,1);
		uv[2] = new Vector2(1,0);
		uv[3] = new Vector2(1,1);

		int iSize = iTriangles * 3;			// 삼각형갯수 X 3
		int[] triangles = new int[iSize];
		
		iSize = iTriangles * 3;	//삼각형 갯수 X 3
		// Triangles 0-1-3 and 0-3-2 both wind clockwise with x to the right and y up, which Unity
		// treats as the front face for a camera looking along +z.
		triangles[0] = 0;
		triangles[1] = 1;
		triangles[2] = 3;
		triangles[3] = 0;
		triangles[4] = 3;
		triangles[5] = 2;

		m_mesh.vertices = vertices;
		m_mesh.triangles = triangles;
		m_mesh.uv = uv;

		m_mesh.Optimize();

		// Normals and bounds are rebuilt after the vertices are set, so culling uses the new
		// corners.
		m_mesh.RecalculateNormals();
		m_mesh.RecalculateBounds();

		m_meshFilter.sharedMesh = m_mesh;

		//메테리얼에 색지정
		m_meshMaterial.color = color;
		// The renderer is enabled only after both the mesh and the color are in place.
		m_meshRenderer.material = m_meshMaterial;
		m_meshRenderer.enabled = true;
	}
}
