using System.Collections;
using UnityEngine;

/// <summary>
/// The croquet angle meter, laid out like TbPowerGauge: a square dial, the stage's good window
/// as a wedge, a needle and a button. The needle pivots on the dial's bottom-left corner and
/// reads 0 lying flat to the right and 1 standing upright (90 degrees). StartTickTock swings it
/// 0 to 1 and back, one leg per sweep time, and the button sends its value to the receiver.
/// It uses the power gauge's textures: base, anchor as needle, stage band as window, button.
/// </summary>
public class TbProtractor : MonoBehaviour
{
	Vector3 m_vTopLeftViewport;
	Vector3 m_vBottRightViewport;
	Vector3 m_vTopLeftViewportBtn;
	Vector3 m_vBottRightViewportBtn;

	bool m_bInit;
	bool m_bReady;

	bool m_bStart = false;
	bool m_bPause = false;
	bool m_bIncrease = true;
	float m_fTime = 0f;
	float m_fCircleTime = 1f;
	float m_fValue = 0f;

	TbUIPlaneMesh m_planeMeshDial;
	TbUIPlaneMesh m_planeMeshRange;
	TbUIPlaneMesh m_planeMeshNeedle;
	TbPlaneMeshButton m_button;

	Camera m_2DSceneCam = null;
	float m_fRadius;

	GameObject m_goEventReceiver;
	string m_strEventHandler;

	// Good windows of TbCroquetGameNew.CheckInRange for the angle, by zero-based stage.
	readonly float[] m_fRangeMin = { 0.345f, 0.425f, 0.455f };
	readonly float[] m_fRangeMax = { 0.77f, 0.695f, 0.636f };

	void Awake()
	{
		GameObject goDial = new GameObject("dial", typeof(TbUIPlaneMesh));
		m_planeMeshDial = goDial.GetComponent<TbUIPlaneMesh>();
		goDial.transform.parent = this.transform;

		GameObject goRange = new GameObject("range", typeof(TbUIPlaneMesh));
		m_planeMeshRange = goRange.GetComponent<TbUIPlaneMesh>();
		goRange.transform.parent = this.transform;

		GameObject goNeedle = new GameObject("needle", typeof(TbUIPlaneMesh));
		m_planeMeshNeedle = goNeedle.GetComponent<TbUIPlaneMesh>();
		goNeedle.transform.parent = this.transform;

		GameObject goButton = new GameObject("button", typeof(TbPlaneMeshButton));
		m_button = goButton.GetComponent<TbPlaneMeshButton>();
		m_button.SetEventReceiver(gameObject, "ButtonHandler");
		goButton.transform.parent = this.transform;

		int iLayer = LayerMask.NameToLayer("2DScene Layer");
		goDial.layer = goRange.layer = goNeedle.layer = goButton.layer = iLayer;

		m_bStart = m_bReady = m_bPause = false;
		m_bIncrease = m_bInit = true;
	}

	void Update()
	{
		if (m_bStart && !m_bPause)
		{
			// One leg per sweep time: 0 to 1, then 1 to 0.
			m_fTime += Time.deltaTime;
			while (m_fTime >= m_fCircleTime)
			{
				m_fTime -= m_fCircleTime;
				m_bIncrease = !m_bIncrease;
			}

			float fT = m_fTime / m_fCircleTime;
			m_fValue = m_bIncrease ? fT : 1f - fT;
			SetNeedle(m_fValue);
		}
	}

	/// <summary>
	/// The first two corners are the dial's box and the last two the button's, as viewport
	/// coordinates. iStage (0 to 2) picks the window drawn; fCircleTime is the seconds per leg.
	/// With no camera, the "2DScene Camera" under the object tagged "2DScene" is used.
	/// </summary>
	public void Set(Vector3 vTopLeftViewport, Vector3 vBottomRightViewport, Vector3 vTopLeftViewportBtn, Vector3 vBottomRightViewportBtn, int iStage, float fCircleTime, Camera cam = null, GameObject goEventReceiver = null, string strEventHandler = null)
	{
		m_goEventReceiver = goEventReceiver;
		m_strEventHandler = strEventHandler;
		m_fCircleTime = fCircleTime > 0f ? fCircleTime : 1f;

		if (cam == null)
		{
			GameObject goScene2D = GameObject.FindGameObjectWithTag("2DScene");
			if (goScene2D)
			{
				m_2DSceneCam = goScene2D.transform.FindChild("2DScene Camera").camera;
			}
		}
		else
		{
			m_2DSceneCam = cam;
		}

		m_vTopLeftViewport = vTopLeftViewport;
		m_vBottRightViewport = vBottomRightViewport;

		// The same height readjustment as TbPowerGauge.Set, so a square box stays square.
		float fYAddUp = (m_vTopLeftViewport.y + m_vBottRightViewport.y);
		float fYAddUpReadjusted = (m_vTopLeftViewport.y + m_vBottRightViewport.y) * TbUIManager.ms_fHeightFactor;
		m_vTopLeftViewport.y -= (fYAddUp - fYAddUpReadjusted) * 0.5f;
		m_vBottRightViewport.y += (fYAddUp - fYAddUpReadjusted) * 0.5f;

		m_vTopLeftViewportBtn = vTopLeftViewportBtn;
		m_vBottRightViewportBtn = vBottomRightViewportBtn;

		StartCoroutine(Set(iStage));
	}

	IEnumerator Set(int iStage)
	{
		while (!m_bInit)
		{
			yield return new WaitForSeconds(0.1f);
		}

		Vector3 vTopLeftWorld = m_2DSceneCam.ViewportToWorldPoint(m_vTopLeftViewport);
		Vector3 vBotRightWorld = m_2DSceneCam.ViewportToWorldPoint(m_vBottRightViewport);

		// Depths as in TbPowerGauge: dial in the middle of the clip range, needle halfway to the
		// near plane, window between them, button where the gauge's button goes.
		float fBaseZ = vBotRightWorld.z = vTopLeftWorld.z = (m_2DSceneCam.nearClipPlane + m_2DSceneCam.farClipPlane) / 2f;
		float fNeedleZ = (m_2DSceneCam.nearClipPlane + fBaseZ) / 2f;
		float fRangeZ = (fBaseZ + fNeedleZ) / 2f;
		float fButtonZ = ((m_2DSceneCam.farClipPlane + fBaseZ) / 2f + m_2DSceneCam.nearClipPlane) / 2f;

		m_planeMeshDial.SetUIPlaneMesh(vTopLeftWorld, vBotRightWorld, Color.white, TbResourceManager.ResourceManager.m_texGameGizmos[(int)Const.RESOURCE_GAME_ICON.COCUS_ICON_POWER_GAUGE_BASIS], false);

		Vector3 vPivot = new Vector3(vTopLeftWorld.x, vBotRightWorld.y, fNeedleZ);
		m_fRadius = vBotRightWorld.x - vTopLeftWorld.x;

		// The window is a quad bent into a fan from the pivot: vertex 0 at the pivot, 1 on the
		// upper edge, 3 in the middle and 2 on the lower edge of the arc.
		int iIndex = Mathf.Clamp(iStage, 0, m_fRangeMin.Length - 1);
		m_planeMeshRange.SetUIPlaneMesh(vTopLeftWorld, vBotRightWorld, Color.white, TbResourceManager.ResourceManager.m_texGameGizmos[(int)Const.RESOURCE_GAME_ICON.COCUS_ICON_POWER_GAUGE_COMET_N], false);
		Vector3 vRangePivot = new Vector3(vPivot.x, vPivot.y, fRangeZ);
		m_planeMeshRange.MoveVertices(new int[]{0, 1, 3, 2}, new Vector3[]{
			vRangePivot,
			vRangePivot + Direction(m_fRangeMax[iIndex]) * m_fRadius,
			vRangePivot + Direction((m_fRangeMin[iIndex] + m_fRangeMax[iIndex]) / 2f) * m_fRadius,
			vRangePivot + Direction(m_fRangeMin[iIndex]) * m_fRadius});

		// The needle is built lying along +x from its own origin, which sits on the pivot, and is
		// turned about z.
		float fHalfWidth = m_fRadius * 0.04f;
		m_planeMeshNeedle.transform.position = vPivot;
		m_planeMeshNeedle.SetUIPlaneMesh(new Vector3(0f, fHalfWidth, 0f), new Vector3(m_fRadius, -fHalfWidth, 0f), Color.white, TbResourceManager.ResourceManager.m_texGameGizmos[(int)Const.RESOURCE_GAME_ICON.COCUS_ICON_POWER_GAUGE_ANCHOR], false);
		SetNeedle(0f);

		vTopLeftWorld = m_2DSceneCam.ViewportToWorldPoint(m_vTopLeftViewportBtn);
		vBotRightWorld = m_2DSceneCam.ViewportToWorldPoint(m_vBottRightViewportBtn);
		vTopLeftWorld.z = vBotRightWorld.z = fButtonZ;

		m_button.MakeButton(vTopLeftWorld, vBotRightWorld, Color.white, false, TbResourceManager.ResourceManager.m_texGameGizmos[(int)Const.RESOURCE_GAME_ICON.COCUS_ICON_POWER_GAUGE_BTN_NN], TbResourceManager.ResourceManager.m_texGameGizmos[(int)Const.RESOURCE_GAME_ICON.COCUS_ICON_POWER_GAUGE_BTN_NP], false, true);

		Vector3 vScaleTemp = m_button.transform.localScale;
		vScaleTemp.y *= TbUIManager.ms_fHeightFactor;
		m_button.transform.localScale = vScaleTemp;

		m_bReady = true;
	}

	/// <summary>
	/// Calls made before Set has built the meter wait until it is ready.
	/// </summary>
	public void StartTickTock()
	{
		if (!m_bStart)
		{
			StartCoroutine(StartTickTockCo());
		}
	}

	IEnumerator StartTickTockCo()
	{
		while (!m_bReady)
		{
			yield return new WaitForSeconds(0.1f);
		}

		m_fTime = 0f;
		m_bIncrease = true;
		m_bStart = true;
	}

	/// <summary>
	/// Freezes the needle where it is and hides the button, so it neither answers nor covers the
	/// power gauge's button in the same place. Repeated calls change nothing.
	/// </summary>
	public void PauseTickTock()
	{
		m_bPause = true;
		m_button.SetEnable = false;
		m_button.gameObject.SetActive(false);
	}

	/// <summary>
	/// Destroys the whole meter, children included.
	/// </summary>
	public void StopTickTock()
	{
		m_bStart = false;
		Destroy(gameObject);
	}

	void ButtonHandler(GameObject goButton)
	{
		if (!m_bStart || m_bPause)
		{
			return;
		}

		Debug.Log("angle value: " + m_fValue);

		// A destroyed receiver tests false, so no message goes to it.
		if (!string.IsNullOrEmpty(m_strEventHandler) && m_goEventReceiver)
		{
			m_goEventReceiver.SendMessage(m_strEventHandler, m_fValue);
		}
	}

	private void SetNeedle(float fValue)
	{
		m_planeMeshNeedle.transform.rotation = Quaternion.Euler(0f, 0f, fValue * 90f);
	}

	// Unit vector in the dial's plane for a reading: 0 along +x, 1 along +y.
	private Vector3 Direction(float fValue)
	{
		float fRad = fValue * 90f * Mathf.Deg2Rad;
		return new Vector3(Mathf.Cos(fRad), Mathf.Sin(fRad), 0f);
	}
}
