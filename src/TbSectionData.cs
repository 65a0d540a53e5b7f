/*
 * Holds one motion section: a motion id, a start and end index, a velocity from TbMotionInfo, and
 * an optional text, color, mesh and game object. The mesh and game object belong to the section
 * and are disposed of when replaced by a different value.
 */
using UnityEngine;

public class TbSectionData {
	
	
	private bool m_bIsSpot = false;
	
	/// <summary>
	/// Starts at -1 and has no setter.
	/// </summary>
	private int m_iSpotCount = -1;
	
	private Color m_meshColor;
	
	private int m_iMotion;
	private int m_iSectionStart;
	private int m_iSectionEnd;
	private float m_fVelocity;
	private float m_fAppendix;
	
	private GameObject m_Mesh;
	
	private GameObject m_gameObject;
	
	private string m_text;
	
	private bool m_bGestureEnd;
	
	public TbSectionData(){
		m_iMotion = 0;
		m_iSectionStart = 0;
		m_iSectionEnd = 0;
		m_fVelocity = 1f;
		m_fAppendix = 1f;
		m_text = string.Empty;
		m_bGestureEnd = false;
	}
	
	/// <summary>
	/// A spot section starts and ends at the same index.
	/// </summary>
	public TbSectionData(int iMotion, int iStart, bool bIsSpot)
	{
		m_iMotion = iMotion;
		m_iSectionStart = iStart;
		m_iSectionEnd = iStart;
		m_fVelocity = TbMotionInfo.GetMotionVelocity(iMotion);
		m_fAppendix = 1f;
		m_text = string.Empty;
		m_bGestureEnd = false;
		m_bIsSpot = bIsSpot;
	}
	
	public TbSectionData(int iMotion, int iStart, int iEnd)
	{
		m_iMotion = iMotion;
		m_iSectionStart = iStart;
		m_iSectionEnd = iEnd;
		m_fVelocity = TbMotionInfo.GetMotionVelocity(iMotion);
		m_fAppendix = 1f;
		m_text = string.Empty;
		m_bGestureEnd = false;
	}
	
	/// <summary>
	/// Copies motion, range, velocity, appendix and gesture flag only. Text starts empty, and mesh,
	/// object, color and spot flag are not carried over, so the copy owns no scene objects.
	/// </summary>
	public TbSectionData(TbSectionData data){
		m_iMotion = data.m_iMotion;
		m_iSectionStart = data.m_iSectionStart;
		m_iSectionEnd = data.m_iSectionEnd;
		m_fVelocity = data.m_fVelocity;
		m_fAppendix = data.m_fAppendix;
		m_text = string.Empty;
		m_bGestureEnd = data.m_bGestureEnd;
	}
	
	public int Motion{
		get{ return m_iMotion; }
		set{ m_iMotion = value;}
	}
	
	public int Start{
		get{ return m_iSectionStart; }
		set{ m_iSectionStart = value;}
	}
	
	public int End{
		get{ return m_iSectionEnd; }
		set{ m_iSectionEnd = value;}
	}
	
	public float Velocity{
		get{ return m_fVelocity; }
		set{ m_fVelocity = value;}
	}
	
	public float Appendix{
		get{ return m_fAppendix; }
		set{ m_fAppendix = value;}
	}
	
	public GameObject SequenceMesh{
		get{ return m_Mesh; }
		set{ 
			// Assigning a different mesh, including null, first deletes the old one through
			// MeshManager; assigning the same mesh again does nothing.
			if( m_Mesh != value )
			{
				TbWorldManager.WorldManager.MeshManager.DeleteMesh(m_Mesh);
			}
			m_Mesh = value;
		}
	}
	
	public int SpotCount {
		get { return m_iSpotCount; }
	}
	
	public GameObject Object{
		get{ return m_gameObject; }
		set{ 
			// Assigning a different object destroys the old one, so a caller must not keep using
			// it after replacing it.
			if( m_gameObject != value ) {
				UnityEngine.Object.Destroy(m_gameObject); 
			}
			m_gameObject = value;
		}
	}
	
	public Color OriginMeshColor {
		get { return m_meshColor; }
		set { m_meshColor = value; }
	}
	
	public string Text {
		get { return m_text; }
		set { m_text = value; }
	}
	
	public bool GestureEnd {
		get {return m_bGestureEnd; }
		set {m_bGestureEnd = value; }
	}
	
	public bool IsSpot {
		get { return m_bIsSpot; }
		set { m_bIsSpot = value; }
	}
}
