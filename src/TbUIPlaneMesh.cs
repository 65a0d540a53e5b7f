/*
 * Draws a rectangular quad with a trigger collider that UI code can size, tint, texture, reshape
 * and fade. Awake fetches or adds the filter, renderer and collider, gives the renderer a white
 * UnlitAlpha material and then sets m_bInit. Each SetUIPlaneMesh overload starts a coroutine that
 * waits for that flag, rebuilds the mesh and shares it with both the filter and the collider. The
 * localizing variant centres the mesh on the object's origin and moves the transform to the
 * rectangle's centre, while the other uses the given corners directly as local vertices. Update
 * drives a timed fade to or from black that SetFade starts.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshCollider))]
public class TbUIPlaneMesh : MonoBehaviour {
	private Mesh m_mesh = null;

	private MeshFilter m_meshFilter = null;
	private MeshRenderer m_meshRenderer = null;
	private MeshCollider m_meshCollider = null;

	/// <summary>
	/// Centre of the last rectangle built, in the same coordinates its vertices were given in.
	/// </summary>
	private Vector3 m_vCenter;
	private Vector2 m_vTopCenter;
	
	/// <summary>
	/// Set at the end of Awake; the build coroutines poll it, and the vertex and UV editors do
	/// nothing until it is true.
	/// </summary>
	private bool m_bInit = false;
	
	public bool IsInit
	{
		get { return m_bInit; }
	}
    /// <summary>
    /// SetFade resets it to false, and it becomes true once alpha reaches the end value.
    /// </summary>
    public bool m_bCompleteFade;			// 페이드 처리가 끝났는지 구분하는 변수
	/// <summary>
	/// 0 means idle, 1 fades from transparent to opaque, and 2 fades out; any other value only
	/// advances the timer.
	/// </summary>
	private int m_iFadeMode;
	private float m_fFadeValue;
	private float m_fTime;					// 시간 누적기
	private float m_fFadeTime;				// 페이드 완료될 제한시간

	void Start()
	{
	}
	
	void Update()
	{
		// The ratio uses the time from before this frame's delta is added. With fFadeTime 2 and
		// 0.25 s frames, the ninth frame reads 2 / 2 = 1 and marks the fade complete, and the
		// tenth reads 2.25 / 2, clamps to 1 and sets the mode back to 0.
		if (m_iFadeMode != 0)
		{
			if (m_iFadeMode == 1)
			{
				m_fFadeValue = m_fTime / m_fFadeTime;
				if (m_fFadeValue > 1.0f)					// 만족시키면 fadeMode는 0으로 만들어줌
				{
					m_fFadeValue = 1.0f;
					m_iFadeMode = 0;
				}
				SetAlpha(m_fFadeValue, Color.black);
				if (m_fFadeValue == 1.0f)
				{
					m_bCompleteFade = true;
				}
			}
			else if (m_iFadeMode == 2)
			{
				// Fading out never resets the mode; once alpha drops below zero the object is
				// deactivated, which stops Update, and SetFade with mode 1 reactivates it.
				m_fFadeValue = 1.0f - m_fTime / m_fFadeTime;
				if (m_fFadeValue < 0.0f)
				{
					m_fFadeValue = 0.0f;
					// 여기에다가 gameobject를 non active시킴
					this.gameObject.SetActive(false);
				}
				SetAlpha(m_fFadeValue, Color.black);
				if (m_fFadeValue == 0.0f)
				{
					m_bCompleteFade = true;
				}
			}
			m_fTime += Time.deltaTime;
		}
	}

	void Awake() {
		m_meshFilter = this.gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter;
		if (m_meshFilter == null) {
			m_meshFilter = this.gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
		}
		
		m_meshRenderer = this.gameObject.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
		if (m_meshRenderer == null) {
			m_meshRenderer = this.gameObject.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
		}
		
		m_meshCollider = this.gameObject.GetComponent(typeof(MeshCollider)) as MeshCollider;
		if (m_meshCollider == null) {
			m_meshCollider = this.gameObject.AddComponent(typeof(MeshCollider)) as MeshCollider;
		}

		// Each instance creates its own material, so tint and fade calls change only this object.
		Material meshMaterial = new Material(Shader.Find("UnlitAlpha"));
		meshMaterial.name = "MeshMat";
		meshMaterial.color = Color.white;

		m_meshRenderer.enabled = false;
		m_meshRenderer.castShadows = false;
		m_meshRenderer.receiveShadows = false;
		m_meshRenderer.material = meshMaterial;

		m_meshCollider.isTrigger = true;
		
		m_bInit = true;
	}

	/// <summary>
	/// If Awake has already run, the coroutine never yields and the mesh is built before this call
	/// returns.
	/// </summary>
	public void SetUIPlaneMesh(Vector3 leftTop, Vector3 rightBottom, Color color, bool bLocalizing = false) {
		if( bLocalizing )
		{
			StartCoroutine( WaitForInitializeLocalizing(leftTop, rightBottom, color, null) );		
		}
		else
		{
			StartCoroutine( WaitForInitialize(leftTop, rightBottom, color, null) );
		}
	}
	
	/// <summary>
	/// Same as the overload above, but also replaces the material's main texture when texture is
	/// not null.
	/// </summary>
	public void SetUIPlaneMesh(Vector3 leftTop, Vector3 rightBottom, Color color, Texture texture, bool bLocalizing = false) {
		if (bLocalizing )
		{
			StartCoroutine( WaitForInitializeLocalizing(leftTop, rightBottom, color, texture) );		
		}
		else
		{
			StartCoroutine( WaitForInitialize(leftTop, rightBottom, color, texture) );
		}
	}
	
	private IEnumerator WaitForInitializeLocalizing(Vector3 leftTop, Vector3 rightBottom, Color color, Texture texture)
	{
		// Polls every 0.1 s instead of every frame until Awake has finished.
		while( ! m_bInit )
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		if (m_mesh == null) {
			m_mesh = new Mesh();
			m_mesh.subMeshCount = 1;
		}
		else
		{
			// A Mesh is a Unity object that garbage collection does not free, so the old mesh is
			// destroyed explicitly and both references to it are cleared.
			m_mesh.Clear();
			Destroy(m_mesh);
			m_mesh = new Mesh();
			m_mesh.subMeshCount = 1;
			m_meshFilter.mesh = null;
			m_meshFilter.sharedMesh = null;
			m_meshCollider.sharedMesh = null;
		}

		// The transform sits at the origin while the mesh is rebuilt and moves to the rectangle's
		// centre at the end.
		this.transform.position = new Vector3(0,0,0);

		// Example: leftTop (-1, 2, 5) and rightBottom (3, 0, 5) give centre (1, 1, 5), width 4 and
		// height 2.
		float fCenterXToGo = (rightBottom.x + leftTop.x) * 0.5f;
		float fCenterYToGo = (leftTop.y + rightBottom.y) * 0.5f;
		float fCenterZToGo = leftTop.z;
		float fWidth = rightBottom.x - leftTop.x;
		float fHeight = leftTop.y - rightBottom.y;
				
		// The depth goes to the transform alone, so the corners are built at z 0.
		leftTop = new Vector3(-fWidth * 0.5f, fHeight * 0.5f, 0.0f);
		// With the example, the corners become (-2, 1, 0) and (2, -1, 0); the right edge keeps any
		// depth difference from the left edge.
		rightBottom = new Vector3(fWidth * 0.5f, -fHeight * 0.5f, rightBottom.z - fCenterZToGo);
		// Taken from the recentred corners, so the centre is (0, 0, 0) and the top centre (0,
		// fHeight / 2).
		CalcCenter(leftTop, rightBottom);
		CalcTopCenter(leftTop, rightBottom);

		int iVertices = 4;		//정점수
		int iTriangles = 2;		//삼각형수

		Vector3[] vertices = new Vector3[iVertices];
		vertices[0] = new Vector3(leftTop.x, rightBottom.y, leftTop.z);
		vertices[1] = new Vector3(leftTop.x, leftTop.y, leftTop.z);
		vertices[2] = new Vector3(rightBottom.x, rightBottom.y, rightBottom.z);
		vertices[3] = new Vector3(rightBottom.x, leftTop.y, rightBottom.z);

		Vector2[] uv = new Vector2[iVertices];
		uv[0] = new Vector2(0,0);
		uv[1] = new Vector2(0,1);
		uv[2] = new Vector2(1,0);
		uv[3] = new Vector2(1,1);

		int iSize = iTriangles * 3;			// 삼각형갯수 X 3
		int[] triangles = new int[iSize];

		iSize = iTriangles * 3;	//삼각형 갯수 X 3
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

		m_mesh.RecalculateNormals();
		m_mesh.RecalculateBounds();

		m_meshFilter.sharedMesh = m_mesh;
		// The collider shares the drawn mesh, so hit tests match the visible rectangle.
		m_meshCollider.sharedMesh = m_mesh;

		//메테리얼에 색지정
		this.renderer.material.color = color;
		// A null texture leaves the material's current texture in place.
		if (texture != null) {
			this.renderer.material.mainTexture = texture;
		}
				
		this.renderer.enabled = true;
		
		// Moving the transform last puts the centred mesh at the requested centre, (1, 1, 5) in
		// the example.
		this.transform.position = new Vector3(fCenterXToGo, fCenterYToGo, fCenterZToGo);
	}
	
	/// <summary>
	/// Builds the same quad as the localizing version but leaves the transform untouched, so the
	/// stored centre is simply the midpoint of the given corners.
	/// </summary>
	private IEnumerator WaitForInitialize(Vector3 leftTop, Vector3 rightBottom, Color color, Texture texture)
	{
		while( ! m_bInit )
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		if (m_mesh == null) {
			m_mesh = new Mesh();
			m_mesh.subMeshCount = 1;
		}
		else
		{
			m_mesh.Clear();
			Destroy(m_mesh);
			m_mesh = new Mesh();
			m_mesh.subMeshCount = 1;
			m_meshFilter.mesh = null;
			m_meshFilter.sharedMesh = null;
			m_meshCollider.sharedMesh = null;
		}
		
		CalcCenter(leftTop, rightBottom);
		CalcTopCenter(leftTop, rightBottom);
		
		int iVertices = 4;		//정점수
		int iTriangles = 2;		//삼각형수

		Vector3[] vertices = new Vector3[iVertices];
		vertices[0] = new Vector3(leftTop.x, rightBottom.y, leftTop.z);
		vertices[1] = new Vector3(leftTop.x, leftTop.y, leftTop.z);
		vertices[2] = new Vector3(rightBottom.x, rightBottom.y, rightBottom.z);
		vertices[3] = new Vector3(rightBottom.x, leftTop.y, rightBottom.z);

		Vector2[] uv = new Vector2[iVertices];
		uv[0] = new Vector2(0,0);
		uv[1] = new Vector2(0,1);
		uv[2] = new Vector2(1,0);
		uv[3] = new Vector2(1,1);

		int iSize = iTriangles * 3;			// 삼각형갯수 X 3
		int[] triangles = new int[iSize];

		iSize = iTriangles * 3;	//삼각형 갯수 X 3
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

		m_mesh.RecalculateNormals();
		m_mesh.RecalculateBounds();

		m_meshFilter.sharedMesh = m_mesh;
		m_meshCollider.sharedMesh = m_mesh;

		//메테리얼에 색지정
		this.renderer.material.color = color;
		if (texture != null) {
			this.renderer.material.mainTexture = texture;
		}
				
		this.renderer.enabled = true;
	}
	
	// 씬이미지 교체
	public void SetSceneImage(Texture texture) {
		this.renderer.material.mainTexture = texture;
	}
	
	private void CalcCenter(Vector3 vLeftTop, Vector3 vRightButtom) {
		// x and y are midpoints, while z comes from the left-top corner only.
		float fCenterX = (vLeftTop.x + vRightButtom.x) * 0.5f;
		float fCenterY = (vLeftTop.y + vRightButtom.y) * 0.5f;
		m_vCenter = new Vector3(fCenterX, fCenterY, vLeftTop.z);
	}
	
	private void CalcTopCenter(Vector3 vLeftTop, Vector3 vRightButtom) {
		// x is the horizontal midpoint and y is the top edge; corners (-2, 1) and (2, -1) give (0,
		// 1).
		float fCenterX = (vLeftTop.x + vRightButtom.x) * 0.5f;
		float fCenterY = vLeftTop.y;
		m_vTopCenter = new Vector2(fCenterX, fCenterY);
	}
	
	// 월드 좌표계에서 가운데 좌표를 얻어옴
	public Vector3 GetCenterCoordsAfterSetUIPlaneMesh() {
		return m_vCenter;
	}
	
	public Vector2 GetTopCenterWorldCoords() {
		return m_vTopCenter;
	}
	
	public void SetColor(Color color) {
		this.renderer.material.color = color;
	}
	
	/// <summary>
	/// Resets the tint to white with the given alpha, unlike the overload below, which keeps a
	/// chosen color.
	/// </summary>
	public void SetAlpha(float fAlpha) {
		Color color = Color.white;
		color.a = fAlpha;
		this.renderer.material.color = color;
	}
	
	public void SetAlpha(float fAlpha, Color fadeColor) {
		Color color = fadeColor;
		color.a = fAlpha;
		this.renderer.material.color = color;
	}
	
	public Color GetColor() {
		return this.renderer.material.color;
	}
	
	/// <summary>
	/// Returns the width and height of the local bounds without the depth; before the first mesh is
	/// built it returns zero.
	/// </summary>
	public Vector2 Size()
	{
		if (m_mesh)
			return m_mesh.bounds.size;
		
		return Vector2.zero;
	}
	
	/// <summary>
	/// Moves vertex indexArr[i] (0 bottom-left, 1 top-left, 2 bottom-right, 3 top-right) to
	/// vNewPos[i]. It does nothing until a mesh is shown or when the two arrays differ in length.
	/// Bounds and the top centre are recomputed, but normals and the stored centre are not.
	/// </summary>
	public void MoveVertices(int[] indexArr, Vector3[] vNewPos)
	{
		if ((m_bInit == false) || (m_meshRenderer.enabled == false)) 
			return ;
		
		int indexLength = indexArr.Length;
		
		if (indexLength != vNewPos.Length)
			return ;
		
		Vector3[] vPos = m_mesh.vertices;
		
		for( int i=0; i < indexLength; i++)
		{
			// Set changes the element in place because array elements are variables, not copies.
			vPos[ indexArr[i] ].Set( vNewPos[i].x, vNewPos[i].y, vNewPos[i].z );
		}
		
		m_mesh.vertices = vPos;
		
		m_mesh.RecalculateBounds();

		// 다시 계산
		CalcTopCenter( vPos[1], vPos[3]);
	}
	
	/// <summary>
	/// Has the same guards as MoveVertices; uv[i] replaces the texture coordinate of vertex
	/// indexArr[i], and positions and bounds are left unchanged.
	/// </summary>
	public void SetUVMap(int[] indexArr, Vector2[] uv)
	{
		if ((m_bInit == false) || (m_meshRenderer.enabled == false)) 
			return ;
		
		int indexLength = indexArr.Length;
		
		if (indexLength != uv.Length)
			return ;
		
		Vector2[] vUV = m_mesh.uv;
		
		for( int i=0; i < indexLength; i++)
		{
			vUV[ indexArr[i] ] = uv[i];
		}
		
		m_mesh.uv = vUV;
	}
	
	/// <summary>
	/// Restarts the timer for the chosen mode; fading out relies on the object already being
	/// active. With fTime 0, the first frame computes 0 / 0, and on the next frame any positive
	/// time over zero passes the clamp and ends the fade.
	/// </summary>
	public void SetFade(int iFadeMode, float fTime)
	{
        Debug.Log("Set Fade :" + iFadeMode);
		m_iFadeMode = iFadeMode;
		m_fFadeTime = fTime;
		m_fTime = 0.0f;
		m_bCompleteFade = false;

		if( m_iFadeMode == 1 ) // fade in
		{
			this.gameObject.SetActive( true );
		}
	}
}
