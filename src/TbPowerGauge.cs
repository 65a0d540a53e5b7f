/*
 * Draws a power gauge in the 2D scene: a base bar, a fill mesh, an anchor marker, a
 * stage-dependent band and a button. Awake creates the five child objects. Set records the layout
 * and starts a coroutine that builds the meshes in world space and then raises m_bReady; SetGauge,
 * StartFilling and the Update animation depend on that flag. Pressing the button measures how full
 * the fill mesh is against the base and sends that fraction to the receiver given to Set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TbPowerGauge : MonoBehaviour
{
	/// <summary>
	/// Gauge rectangle in the 2D scene camera's viewport space; Set narrows its y range by the UI
	/// height factor before the coroutine converts it to world space.
	/// </summary>
	Vector3 m_vTopLeftViewport;
	Vector3 m_vBottRightViewport;
	Vector3 m_vTopLeftViewportBtn;
	Vector3 m_vBottRightViewportBtn;

	/// <summary>
	/// m_bInit is raised at the end of Awake and gates the build coroutine; m_bReady is raised only
	/// after that coroutine has built every mesh.
	/// </summary>
	bool m_bInit;
	bool m_bReady;

	bool m_bStart = false;
	float m_fTime = 0f;
	bool m_bIncrease = true;
	/// <summary>
	/// The fill sweeps across the width in m_fStep equal steps, holding each one for just over
	/// m_fSecPerStep seconds.
	/// </summary>
	float m_fStep = 6f;
	float m_fSecPerStep = 0.5f;

	TbUIPlaneMesh m_planeMeshBlank;
	TbUIPlaneMesh m_planeMeshBase;
	TbUIPlaneMesh m_planeMeshChild;
	TbUIPlaneMesh m_planeMeshAnchor;
	TbPlaneMeshButton m_button;

	readonly float m_fGaugeBarHeight = 497f;
	readonly float m_fMarginOfGaugeTop = 20f;
	readonly float m_fMarginOfGaugeBott = 17f;
	float m_fBaseWidth;
	float m_fBaseHeight;
	float m_fGaugeLength;
	float m_fStepCnt = 0f;
	/// <summary>
	/// World z of the fill mesh. It is fixed by the build coroutine and reused, together with
	/// m_vTopLeftWolrd, whenever the fill's vertices move.
	/// </summary>
	float m_fChildDepth;
	Vector3 m_vTopLeftWolrd;
	Camera m_2DSceneCam = null;

	GameObject m_goEventReceiver;
	string m_strEventHandler;

	bool m_bHorizontalGauge;

	float m_fNormalizedMaxGauge;
	float m_fNormalizedMinGauge;

	// Use this for initialization
	void Start () {
		// With the readonly values, the maximum is 477/497 ≈ 0.960 and the minimum is 17/497 ≈
		// 0.034, so SetGauge keeps the fill out of the top and bottom margins.
		m_fNormalizedMaxGauge = 1f - m_fMarginOfGaugeTop/m_fGaugeBarHeight;
		m_fNormalizedMinGauge = m_fMarginOfGaugeBott/m_fGaugeBarHeight;
	}
	
	// Update is called once per frame
	void Update () {
		// Each step moves vertices 2 and 3 (bottom-right and top-right) to x = left +
		// m_fGaugeLength × m_fStepCnt, then counts up or down. The 0.5 offsets make the direction
		// flip at the whole counts 6 and 0. The shown steps therefore run 0,1,…,6,5,…,1,0,1,…,
		// twelve steps per round trip, always along x.
		if (m_bStart)
		{
			if (m_fTime > m_fSecPerStep)
			{
				if (m_bIncrease)
				{
					Vector3 vBottRightReal = m_vBottRightViewport;
					vBottRightReal.x = m_vTopLeftViewport.x + m_fGaugeLength * m_fStepCnt;
					
					Vector3 vWorldBott = m_2DSceneCam.ViewportToWorldPoint(vBottRightReal);
					vWorldBott.z = m_fChildDepth;
					
					m_planeMeshChild.MoveVertices(new int[]{2, 3}, new Vector3[]{vWorldBott, new Vector3(vWorldBott.x, m_vTopLeftWolrd.y, m_fChildDepth)});
					
					m_fStepCnt += 1f;
					m_fTime = 0f;
					
					if (m_fStepCnt > m_fStep - 0.5f)
					{
						m_bIncrease = false;
					}
				}
				else
				{
					Vector3 vBottRightReal = m_vBottRightViewport;
					vBottRightReal.x = m_vTopLeftViewport.x + m_fGaugeLength * m_fStepCnt;
					
					Vector3 vWorldBott = m_2DSceneCam.ViewportToWorldPoint(vBottRightReal);
					vWorldBott.z = m_fChildDepth;
					
					m_planeMeshChild.MoveVertices(new int[]{2, 3}, new Vector3[]{vWorldBott, new Vector3(vWorldBott.x, m_vTopLeftWolrd.y, m_fChildDepth)});
					
					m_fStepCnt -= 1f;
					m_fTime = 0f;
					
					if (m_fStepCnt - 0.5f < 0f)
					{
						m_bIncrease = true;
					}
				}
			}
			
			m_fTime += Time.deltaTime;
		}
	}

	void Awake()
	{
		GameObject go = new GameObject("blank", typeof(TbUIPlaneMesh));
		m_planeMeshBlank = go.GetComponent<TbUIPlaneMesh>();
		go.transform.parent = this.transform;

		GameObject goFillingBase = new GameObject("base", typeof(TbUIPlaneMesh));
		m_planeMeshBase = goFillingBase.GetComponent<TbUIPlaneMesh>();
		goFillingBase.transform.parent = this.transform;

		GameObject goFilling = new GameObject("gauge", typeof(TbUIPlaneMesh));
		m_planeMeshChild = goFilling.GetComponent<TbUIPlaneMesh>();
		goFilling.transform.parent = this.transform;

		GameObject goAnchor = new GameObject("anchor", typeof(TbUIPlaneMesh));
		m_planeMeshAnchor = goAnchor.GetComponent<TbUIPlaneMesh>();
		goAnchor.transform.parent = this.transform;

		GameObject goButton = new GameObject("button", typeof(TbPlaneMeshButton));
		m_button = goButton.GetComponent<TbPlaneMeshButton>();
		// The button reports presses back to this object by the handler name.
		m_button.SetEventReceiver(gameObject, "ButtonHandler");
		goButton.transform.parent = this.transform;

		int iLayer = LayerMask.NameToLayer("2DScene Layer");
		go.layer = goButton.layer = goFilling.layer = goAnchor.layer = goFillingBase.layer = iLayer;

		m_fStepCnt = 0f;
		m_bStart = m_bReady = false;
		m_bIncrease = m_bInit = true;
	}

	/// <summary>
	/// Ignored until the build coroutine has finished. Example: for a gauge spanning viewport x 0.2
	/// to 0.8, fT 0.5 puts the right edge at 0.5, while fT 1 is first clamped to 0.960 and gives
	/// about 0.776.
	/// </summary>
	public void SetGauge(float fT)
	{
		if (!m_bReady)
		{
			return;
		}

		if (fT < m_fNormalizedMinGauge)
		{
			fT = m_fNormalizedMinGauge;
		}
		else if (fT > m_fNormalizedMaxGauge)
		{
			fT = m_fNormalizedMaxGauge;
		}

		if (m_bHorizontalGauge)
		{
			float fRealRight = (m_vBottRightViewport.x - m_vTopLeftViewport.x) * fT + m_vTopLeftViewport.x;
			Vector3 vBottRightReal = m_vBottRightViewport;
			vBottRightReal.x = fRealRight;
			Vector3 vTopRightReal = vBottRightReal;
			// for bound at the top and the bottom...
			vTopRightReal.y = m_vTopLeftViewport.y;
			
			Vector3 vWorldBottRight = m_2DSceneCam.ViewportToWorldPoint(vBottRightReal);
			Vector3 vWorldTopRight = m_2DSceneCam.ViewportToWorldPoint(vTopRightReal);
			vWorldBottRight.z = vWorldTopRight.z = m_fChildDepth;
			
			m_planeMeshChild.MoveVertices(new int[]{2, 3}, new Vector3[]{vWorldBottRight, vWorldTopRight});

			// The moving edge's texture coordinate follows fT, so the texture is cut off at the
			// edge instead of being squeezed into the shorter mesh.
			Vector2[] vUV = new Vector2[2];
			vUV[0] = new Vector2(fT, 1f);
			vUV[1] = new Vector2(fT, 0f);
			m_planeMeshChild.SetUVMap(new int[]{2, 3}, vUV);
		}
		else
		{
			float fRealTop = (m_vTopLeftViewport.y - m_vBottRightViewport.y) * fT + m_vBottRightViewport.y;
			Vector3 vTopLeftReal = m_vTopLeftViewport;
			vTopLeftReal.y = fRealTop;
			Vector3 vTopRightReal = vTopLeftReal;
			// for bound at the right and the bottom...
			vTopRightReal.x = m_vBottRightViewport.x;
			
			Vector3 vWorldTopLeft = m_2DSceneCam.ViewportToWorldPoint(vTopLeftReal);
			Vector3 vWorldTopRight = m_2DSceneCam.ViewportToWorldPoint(vTopRightReal);
			vWorldTopRight.z = vWorldTopLeft.z = m_fChildDepth;
			
			// In the vertical layout, vertices 1 and 3 are the top corners, so only the top edge
			// rises.
			m_planeMeshChild.MoveVertices(new int[]{1, 3}, new Vector3[]{vWorldTopLeft, vWorldTopRight});

			Vector2[] vUV = new Vector2[2];
			vUV[0] = new Vector2(0f, fT);
			vUV[1] = new Vector2(1f, fT);
			m_planeMeshChild.SetUVMap(new int[]{1, 3}, vUV);
		}

		m_planeMeshAnchor.transform.position = m_planeMeshChild.GetTopCenterWorldCoords();
	}

	/// <summary>
	/// Reads the level back from geometry rather than from the last fT: the fill's width or height
	/// is divided by the base's, so a fill half as wide as the base gives 0.5. The value is
	/// forwarded only when both a receiver and a handler name were given.
	/// </summary>
	void ButtonHandler()
	{
		float fValue;

		if (m_bHorizontalGauge)
		{
			fValue = m_planeMeshChild.Size().x/m_fBaseWidth;
		}
		else
		{
			fValue = m_planeMeshChild.Size().y/m_fBaseHeight;
		}
		Debug.Log("power value: " + fValue);

		if (!string.IsNullOrEmpty(m_strEventHandler) && m_goEventReceiver)
		{
			m_goEventReceiver.SendMessage(m_strEventHandler, fValue);
		}
	}

	void SetEventReceiver(GameObject goEventReceiver, string strEventHandler)
	{
		m_goEventReceiver = goEventReceiver;
		m_strEventHandler = strEventHandler;
	}
	
	/// <summary>
	/// Without a cam argument, looks for a child named 2DScene Camera under the object tagged
	/// 2DScene. The world-space work runs in the coroutine, which uses the camera resolved here.
	/// </summary>
	public void Set(Vector3 vTopLeftViewport, Vector3 vBottomRightViewport, Vector3 vTopLeftViewportBtn, Vector3 vBottomRightViewportBtn, bool bHorizontal, int iStage, Camera cam = null, GameObject goEventReceiver = null, string strEventHandler = null)
	{
		m_bHorizontalGauge = bHorizontal;

		SetEventReceiver(goEventReceiver, strEventHandler);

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
		// One step of the filling animation: m_fStep steps span the whole width.
		m_fGaugeLength = (m_vBottRightViewport.x - m_vTopLeftViewport.x) / m_fStep;
		
		// Both y edges move in by the same amount, so the midpoint stays put. With top 0.8, bottom
		// 0.2 and a factor of 0.9, the sum 1.0 becomes 0.9, each edge moves by 0.05, and the
		// result is 0.75 and 0.25.
		float fYAddUp = (m_vTopLeftViewport.y + m_vBottRightViewport.y);
		float fYAddUpReadjusted = (m_vTopLeftViewport.y + m_vBottRightViewport.y) * TbUIManager.ms_fHeightFactor;
		m_vTopLeftViewport.y -= (fYAddUp - fYAddUpReadjusted) * 0.5f;
		m_vBottRightViewport.y += (fYAddUp - fYAddUpReadjusted) * 0.5f;
		
		m_vTopLeftViewportBtn = vTopLeftViewportBtn;
		m_vBottRightViewportBtn = vBottomRightViewportBtn;
		
		StartCoroutine(Set(iStage));
	}

	/// <summary>
	/// Every depth is derived from the clip-plane values. With near 0 and far 8, the base sits at z
	/// 4, the anchor at 2, the fill at 6, and the band and button both at 3.
	/// </summary>
	IEnumerator Set(int iStage)
	{
		while(!m_bInit)
		{
			yield return new WaitForSeconds(0.1f);
		}

		Vector3 vTopLeftWorld = m_2DSceneCam.ViewportToWorldPoint(m_vTopLeftViewport);
		Vector3 vBotRightWorld = m_2DSceneCam.ViewportToWorldPoint(m_vBottRightViewport);

		m_fBaseWidth = vBotRightWorld.x-vTopLeftWorld.x;
		m_fBaseHeight = vTopLeftWorld.y-vBotRightWorld.y;

		float fBaseZ = vBotRightWorld.z = vTopLeftWorld.z = (m_2DSceneCam.nearClipPlane + m_2DSceneCam.farClipPlane)/2f;

		m_planeMeshBase.SetUIPlaneMesh(vTopLeftWorld, vBotRightWorld, Color.white, TbResourceManager.ResourceManager.m_texGameGizmos[(int)Const.RESOURCE_GAME_ICON.COCUS_ICON_POWER_GAUGE_BASIS], false);

		Vector3 vTopLeftTopAnchor = new Vector3(569f/TbUIManager.ms_baseScreenSize.x, 413f/TbUIManager.ms_baseScreenSize.y, 0f);
		Vector3 vBottRightAnchor = new Vector3(711f/TbUIManager.ms_baseScreenSize.x, 387f/TbUIManager.ms_baseScreenSize.y, 0f);
		
		vTopLeftTopAnchor = m_2DSceneCam.ViewportToWorldPoint(vTopLeftTopAnchor);
		vBottRightAnchor = m_2DSceneCam.ViewportToWorldPoint(vBottRightAnchor);
		
		vTopLeftTopAnchor.z = vBottRightAnchor.z = (m_2DSceneCam.nearClipPlane + vTopLeftWorld.z)/2f;
		
		m_planeMeshAnchor.SetUIPlaneMesh(vTopLeftTopAnchor, vBottRightAnchor, Color.white, TbResourceManager.ResourceManager.m_texGameGizmos[(int)Const.RESOURCE_GAME_ICON.COCUS_ICON_POWER_GAUGE_ANCHOR], false);

		m_fChildDepth = (m_2DSceneCam.farClipPlane + vTopLeftWorld.z)/2f;
		m_vTopLeftWolrd = vTopLeftWorld;

		vBotRightWorld.z = m_vTopLeftWolrd.z = vTopLeftWorld.z = m_fChildDepth;

		Color colorZeroAlpha = Color.white;
		colorZeroAlpha.a = 0f;

		// The fill starts transparent and with no size: a zero-width strip on the left edge, or a
		// zero-height strip on the bottom edge. SetGauge then moves the free edge outward.
		if (m_bHorizontalGauge)
		{
			Vector3 vTemp = m_vBottRightViewport;
			vTemp.x = m_vTopLeftViewport.x;
			
			vTemp = m_2DSceneCam.ViewportToWorldPoint(vTemp);
			
			vTemp.z = m_fChildDepth;
			
			m_planeMeshChild.SetUIPlaneMesh(m_vTopLeftWolrd, vTemp, colorZeroAlpha, false);
		}
		else
		{
			Vector3 vTemp = m_vTopLeftViewport;
			vTemp.y = m_vBottRightViewport.y;
			
			vTemp = m_2DSceneCam.ViewportToWorldPoint(vTemp);
			
			vTemp.z = m_fChildDepth;
			
			m_planeMeshChild.SetUIPlaneMesh(vTemp, vBotRightWorld, colorZeroAlpha, false);
		}

		Vector2 vGaugeTopCenter = m_planeMeshChild.GetCenterCoordsAfterSetUIPlaneMesh();

		m_planeMeshAnchor.transform.position = vGaugeTopCenter;

		vBotRightWorld.z = m_vTopLeftWolrd.z = (m_2DSceneCam.farClipPlane + m_fChildDepth)/2f;
		
		Vector3 vStageAreaTopLeftWorld = Vector3.zero;
		Vector3 vStageAreaBotRIghtWorld = Vector3.zero;
		float fHeightWorld = m_vTopLeftWolrd.y - vBotRightWorld.y;
		float fWidthWorld = vBotRightWorld.x - m_vTopLeftWolrd.x;
		float fDepth = (fBaseZ + vTopLeftTopAnchor.z)/2f;
		// iStage picks a band over the middle 65% of the gauge width. The three bands are centred
		// near 0.678 of the height and narrow from stage 0 to stage 2; any other stage leaves both
		// corners at zero.
		switch (iStage)
		{
		case 0:
			vStageAreaTopLeftWorld = new Vector3(m_vTopLeftWolrd.x + 0.17460318f*fWidthWorld, vBotRightWorld.y + 0.8169014f*fHeightWorld, fDepth);
			vStageAreaBotRIghtWorld = new Vector3(m_vTopLeftWolrd.x + 0.82539684f*fWidthWorld, vBotRightWorld.y + 0.5392354f*fHeightWorld, fDepth);
			break;
		case 1:
			vStageAreaTopLeftWorld = new Vector3(m_vTopLeftWolrd.x + 0.17460318f*fWidthWorld, vBotRightWorld.y + 0.77062374f*fHeightWorld, fDepth);
			vStageAreaBotRIghtWorld = new Vector3(m_vTopLeftWolrd.x + 0.82539684f*fWidthWorld, vBotRightWorld.y + 0.58551306f*fHeightWorld, fDepth);
			break;
		case 2:
			vStageAreaTopLeftWorld = new Vector3(m_vTopLeftWolrd.x + 0.17460318f*fWidthWorld, vBotRightWorld.y + 0.7243461f*fHeightWorld, fDepth);
			vStageAreaBotRIghtWorld = new Vector3(m_vTopLeftWolrd.x + 0.82539684f*fWidthWorld, vBotRightWorld.y + 0.63179076f*fHeightWorld, fDepth);
			break;
		default:
			break;
		}
		
		m_planeMeshBlank.SetUIPlaneMesh(vStageAreaTopLeftWorld, vStageAreaBotRIghtWorld, Color.white, TbResourceManager.ResourceManager.m_texGameGizmos[(int)Const.RESOURCE_GAME_ICON.COCUS_ICON_POWER_GAUGE_COMET_N], false);

		vTopLeftWorld = m_2DSceneCam.ViewportToWorldPoint(m_vTopLeftViewportBtn);
		vBotRightWorld = m_2DSceneCam.ViewportToWorldPoint(m_vBottRightViewportBtn);
		
		vTopLeftWorld.z = vBotRightWorld.z = (m_fChildDepth + m_2DSceneCam.nearClipPlane)/2f;
		
		m_button.MakeButton(vTopLeftWorld, vBotRightWorld, Color.white, false, TbResourceManager.ResourceManager.m_texGameGizmos[(int)Const.RESOURCE_GAME_ICON.COCUS_ICON_POWER_GAUGE_BTN_NN], TbResourceManager.ResourceManager.m_texGameGizmos[(int)Const.RESOURCE_GAME_ICON.COCUS_ICON_POWER_GAUGE_BTN_NP], false, true);
		
		// Only the button is rescaled here, because its rectangle skipped the height adjustment in
		// Set.
		Vector3 vScaleTemp = m_button.transform.localScale;
		vScaleTemp.y *= TbUIManager.ms_fHeightFactor;
		m_button.transform.localScale = vScaleTemp;

		m_bReady = true;
	}


	/// <summary>
	/// A second call while the animation runs does nothing; after Pause, it resumes from the
	/// current step and direction.
	/// </summary>
	public void StartFilling()
	{
		if (!m_bStart)
		{
			StartCoroutine(StartFillingCo());
		}
	}

	IEnumerator StartFillingCo()
	{
		while(!m_bReady)
		{
			yield return new WaitForSeconds(0.1f);
		}

		m_bStart = true;
	}

	public void Pause()
	{
		m_bStart = false;
	}

	/// <summary>
	/// Destroying the game object removes every child mesh along with it.
	/// </summary>
	public void Stop()
	{
		m_bStart = false;
		Destroy(gameObject);
	}
}
