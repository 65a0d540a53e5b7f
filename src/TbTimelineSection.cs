using UnityEngine;

/// <summary>
/// One bar on a timeline track: a coloured quad from LeftTop to RightBottom, in the world space of
/// the section camera, on the object's own layer. Bars of a track are linked through Next and
/// Prev. Set the corners and the colour, then call CreateSection.
/// </summary>
public class TbTimelineSection : MonoBehaviour
{
	private Vector3 m_vLeftTop;
	private Vector3 m_vRightBottom;
	private Color m_color = Color.white;

	private TbUIPlaneMesh m_planeMesh;

	private TbTimelineSection m_next;
	private TbTimelineSection m_prev;

	public Vector3 LeftTop
	{
		set { m_vLeftTop = value; }
	}

	public Vector3 RightBottom
	{
		set { m_vRightBottom = value; }
	}

	public TbTimelineSection Next
	{
		get { return m_next; }
		set { m_next = value; }
	}

	public TbTimelineSection Prev
	{
		get { return m_prev; }
		set { m_prev = value; }
	}

	/// <summary>
	/// Takes effect on the next CreateSection, or at once on a bar already built.
	/// </summary>
	public void SetColor(Color color)
	{
		m_color = color;
		if (m_planeMesh != null && m_planeMesh.IsInit)
		{
			m_planeMesh.SetColor(color);
		}
	}

	/// <summary>
	/// Builds or rebuilds the quad. The object is moved to the centre of the two corners, which
	/// are world positions; a parent such as the section container keeps its world scale.
	/// </summary>
	public void CreateSection()
	{
		if (m_planeMesh == null)
		{
			m_planeMesh = gameObject.AddComponent<TbUIPlaneMesh>();
		}
		m_planeMesh.SetUIPlaneMesh(m_vLeftTop, m_vRightBottom, m_color, true);
	}

	/// <summary>
	/// Destroys the bar at the end of the frame. Its links are left as they are, so a caller
	/// walking the list can still read Next.
	/// </summary>
	public void DeleteSection()
	{
		Destroy(gameObject);
	}
}
