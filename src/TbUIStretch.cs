/*
 * Centres and stretches this object over a viewport rectangle given in 0-to-1 fractions by
 * m_leftTop and m_rightBottom, once on its first Update, and can resize the parent's box collider
 * to match.
 */
using UnityEngine;

public class TbUIStretch : MonoBehaviour {
	private TbUIManager m_UIManager;
	public Vector2 m_leftTop;
	public Vector2 m_rightBottom;
	private Vector2 m_centerPos;
	private bool m_bInit;
	public bool m_bResizeCollider;
	
	void Awake() {
		m_bInit = false;
	}
	
	void Start () {
		m_UIManager = TbUIManager.UIManager;
		// Midpoint of the two corners: (0.2, 0.8) and (0.6, 0.4) give (0.4, 0.6).
		m_centerPos = new Vector2(m_leftTop.x + (m_rightBottom.x - m_leftTop.x) / 2.0f , m_rightBottom.y + (m_leftTop.y - m_rightBottom.y) / 2.0f);
	}
	
	void Update() {
		if (! m_bInit)
		{
			Stretch();
		}
	}
	
	void Stretch() {
		m_bInit = true;
		Vector3 vWorldPos = m_UIManager.UICamera.ViewportToWorldPoint(m_centerPos);
		Vector3 vLeftTop = m_UIManager.UICamera.ViewportToScreenPoint(m_leftTop);
		Vector3 vRightBottom = m_UIManager.UICamera.ViewportToScreenPoint(m_rightBottom);
		
		this.gameObject.transform.position = new Vector3(vWorldPos.x, vWorldPos.y, this.gameObject.transform.position.z);
		// Scale becomes the rectangle's size in screen pixels, so on an 800 by 600 screen the
		// corners (0, 1) and (1, 0) give 800 by 600.
		this.gameObject.transform.localScale = new Vector3(vRightBottom.x - vLeftTop.x, vLeftTop.y - vRightBottom.y, this.gameObject.transform.localScale.z);
		
		if( m_bResizeCollider )
		{
			// When m_bResizeCollider is set, this object needs a parent.
			if(this.transform.parent.GetComponent<BoxCollider>() != null)
			{
				this.transform.parent.GetComponent<BoxCollider>().center = this.gameObject.transform.localPosition;
				this.transform.parent.GetComponent<BoxCollider>().size = new Vector3(this.gameObject.transform.localScale.x, this.gameObject.transform.localScale.y, 1f);
			}
		}
	}
}
