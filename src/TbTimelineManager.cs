using UnityEngine;

/// <summary>
/// Timeline of the section tracks, a child of WorldManager. The ruler runs from LeftTopPos to
/// RightBottomPos (objects in the UI camera's world) and shows m_fWindowTime seconds, starting at
/// GetCurrentStartTime. Tracks map a time t to the x of LeftTopPos plus GetDistance times
/// (t - start) / (end - start). The section camera scrolls the window: TbCameraEvent on it reports
/// CamMove while it moves and CamReleased when it stops, and the start time follows the camera's
/// x offset from CamSectionOriginPos, its position when this manager started.
/// </summary>
public class TbTimelineManager : TbBasic
{
	public GameObject m_goLeftTopPos;
	public GameObject m_goRightBottomPos;

	/// <summary>
	/// Seconds shown across the ruler; kept above 0, since tracks divide by the window length.
	/// </summary>
	public float m_fWindowTime = 30.0f;

	private float m_fCurrentStartTime = 0.0f;
	private Vector3 m_vCamSectionOriginPos;
	private TbCharacterTrack m_aliceTrack;

	/// <summary>
	/// Left end of the ruler. Without an inspector value, a child named "LeftTopPos" is used.
	/// </summary>
	public GameObject LeftTopPos
	{
		get
		{
			if (m_goLeftTopPos == null)
			{
				Transform child = transform.FindChild("LeftTopPos");
				if (child != null)
					m_goLeftTopPos = child.gameObject;
			}
			return m_goLeftTopPos;
		}
	}

	/// <summary>
	/// Right end of the ruler. Without an inspector value, a child named "RightBottomPos" is used.
	/// </summary>
	public GameObject RightBottomPos
	{
		get
		{
			if (m_goRightBottomPos == null)
			{
				Transform child = transform.FindChild("RightBottomPos");
				if (child != null)
					m_goRightBottomPos = child.gameObject;
			}
			return m_goRightBottomPos;
		}
	}

	/// <summary>
	/// Read before this manager's Start (a track built early), it initialises the manager first.
	/// </summary>
	public Vector3 CamSectionOriginPos
	{
		get
		{
			if (!m_bInitialized)
				Init();
			return m_vCamSectionOriginPos;
		}
	}

	void Start()
	{
		if (!m_bInitialized)
			Init();
	}

	public override void Init()
	{
		if (m_fWindowTime <= 0.0f)
			m_fWindowTime = 1.0f;

		Camera sectionCamera = SectionCamera();
		if (sectionCamera != null)
			m_vCamSectionOriginPos = sectionCamera.transform.position;

		m_fCurrentStartTime = 0.0f;
		m_bInitialized = true;
	}

	/// <summary>
	/// Lays out Alice's sections as bars on her track, which the first call creates: its identifier row
	/// on the track layer, where the track camera shows it at the ruler's height.
	/// </summary>
	public void ArrangeAliceTrack(TbAlice alice)
	{
		if (m_aliceTrack == null)
		{
			TbUIManager uiManager = TbUIManager.UIManager;
			GameObject goIdentifier = new GameObject("AliceTrack");
			goIdentifier.layer = LayerMask.NameToLayer("Track Layer");
			goIdentifier.transform.parent = uiManager.TrackLayerRoot.transform;
			goIdentifier.transform.position = uiManager.TrackCamera.ScreenToWorldPoint(uiManager.UICamera.WorldToScreenPoint(
				(LeftTopPos.transform.position + RightBottomPos.transform.position) * 0.5f));
			m_aliceTrack = new TbCharacterTrack(0, goIdentifier, alice);
		}

		m_aliceTrack.ClearSectionData();
		m_aliceTrack.ArrangeSection();
	}

	public float GetCurrentStartTime()
	{
		return m_fCurrentStartTime;
	}

	public float GetCurrentEndTime()
	{
		return m_fCurrentStartTime + m_fWindowTime;
	}

	/// <summary>
	/// Length of the ruler along x in the UI camera's world; 0 without both ends.
	/// </summary>
	public float GetDistance()
	{
		if (LeftTopPos == null || RightBottomPos == null)
			return 0.0f;
		return RightBottomPos.transform.position.x - LeftTopPos.transform.position.x;
	}

	/// <summary>
	/// The window follows the section camera: moving it right by the section-space width of the
	/// ruler shows the next m_fWindowTime seconds.
	/// </summary>
	public void CamMove(GameObject goCamera)
	{
		float fWidth = GetSectionDistance();
		if (fWidth == 0.0f)
			return;

		float fOffset = goCamera.transform.position.x - CamSectionOriginPos.x;
		m_fCurrentStartTime = fOffset * m_fWindowTime / fWidth;
	}

	/// <summary>
	/// A window dragged before time 0 springs back: the camera returns to its origin x and the
	/// window starts at 0.
	/// </summary>
	public void CamReleased(GameObject goCamera)
	{
		CamMove(goCamera);

		if (m_fCurrentStartTime < 0.0f)
		{
			m_fCurrentStartTime = 0.0f;
			Vector3 vPos = goCamera.transform.position;
			goCamera.transform.position = new Vector3(CamSectionOriginPos.x, vPos.y, vPos.z);
		}
	}

	/// <summary>
	/// Ruler length in the section camera's world: its ends go through the screen as the tracks
	/// project their bars.
	/// </summary>
	private float GetSectionDistance()
	{
		TbUIManager uiManager = TbUIManager.UIManager;
		Camera sectionCamera = SectionCamera();
		if (uiManager == null || uiManager.UICamera == null || sectionCamera == null
		    || LeftTopPos == null || RightBottomPos == null)
			return 0.0f;

		Vector3 vLeft = uiManager.UICamera.WorldToScreenPoint(LeftTopPos.transform.position);
		Vector3 vRight = uiManager.UICamera.WorldToScreenPoint(RightBottomPos.transform.position);
		return sectionCamera.ScreenToWorldPoint(vRight).x - sectionCamera.ScreenToWorldPoint(vLeft).x;
	}

	private Camera SectionCamera()
	{
		if (TbUIManager.UIManager == null)
			return null;
		return TbUIManager.UIManager.SectionCamera;
	}
}
