/*
 * Drives a Unity main camera and a disabled "Sub Camera" through eased moves, follows, zooms and
 * hand-offs, chosen by a CAMERA_STATE value. Callers first set the inputs: a target object, a
 * destination transform, a point list or follow parameters. They then assign CameraState, and each
 * frame LateUpdate dispatches on that state to one mover. The mover eases the camera and, on
 * arrival, usually sets the state to NONE and raises m_bFinishToInterpolate for callers to poll.
 * The movers share m_fTime, the saved origin pose and the m_bIsSave guard, and the state-change
 * handler resets the flag and the timer on entry to most states. Per-page TbCamera marker objects
 * are created under this object and tracked in a list whose IsInit values gate initialization in
 * Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class TbCameraManager : TbBasic
{
	/// <summary>
	/// StartSketchCamera calls StartCamera on this object and sets its m_iHiddenPos to -1 when a
	/// drawing hand-off begins.
	/// </summary>
	public TbSketchCamera m_sketchTbCamera;

	private Camera m_subCamera;
	private Camera m_sketchCamera;

	/// <summary>
	/// Camera that the movers position. Assigning through CurrentCamera also fires OnChangeCamera;
	/// assigning this field directly, as Awake does, does not.
	/// </summary>
	private Camera m_currentCamera;

	private Camera m_prevCamera;

	/// <summary>
	/// Starts as the main camera's object, which Awake gives the effect components. CreateTbCamera
	/// then replaces it with each newly built TbCamera marker, and ChangeCameraObject treats that
	/// marker as its destination pose.
	/// </summary>
	public GameObject m_goCurrentCameraObj;
	/// <summary>
	/// The object named "Sub Camera", found in Awake. SwapCameraObject exchanges this reference
	/// with the current object reference.
	/// </summary>
	public GameObject m_goPrevCameraObj;

	/// <summary>
	/// Every TbCamera marker created and not yet removed. Update requires all of them to report
	/// IsInit before initialization completes, and an empty list counts as ready.
	/// </summary>
	private List<TbCamera> m_cameraObjectList;
	public TbCamera m_currentTbCameraScript;

	private GameObject m_goTarget;
	
	/// <summary>
	/// Pose recorded when a transition starts. BACK_TO_ORIGIN eases back to it, and the drawing
	/// sketch hand-off returns the main camera to it.
	/// </summary>
	private Vector3 m_vOriginCameraPos;
	private Quaternion m_OriginCameraRotation;
	private float m_fOriginFieldOfView;

	/// <summary>
	/// Destination for INTERPOLATE_TRANSFORM and INTERPOLATE_WITH_TARGETTING, set with
	/// SetTransformForInterpolate.
	/// </summary>
	private Transform m_transformForInterpolate;
	private List<Transform> m_transListForInterpolate;

	/// <summary>
	/// Control points for INTERPOLATE_THROUGH, copied from the list given to SetPositionArray.
	/// </summary>
	private Vector3[] m_vPositionArray;

	private bool m_bIsInterpolate;
	private bool m_bSetFollowCamera;

	private bool m_bSaveOriginCameraPos;

	private bool m_bDrawingCamera;

	/// <summary>
	/// Guards the origin-pose recording so it happens once per transition. Finishing movers clear
	/// it, and LateUpdate clears it every frame while the state is NONE.
	/// </summary>
	private bool m_bIsSave;

	/// <summary>
	/// A mover raises this when its transition completes. On_ChangeCameraState clears it on entry
	/// to most states, and callers poll it.
	/// </summary>
	public bool m_bFinishToInterpolate;

	private CAMERA_STATE m_cameraState;
	private CAMERA_STATE m_prevCameraState;
	
	private Vector3 m_vOffset;
	
	/// <summary>
	/// Start pose for the fixed-duration moves. They interpolate from this fixed pose rather than
	/// from the camera's current one, so progress is linear in time.
	/// </summary>
	private Vector3 m_vFromVec;
	private Quaternion m_qFromRot;

	private Vector3 m_currentCameraPos;

	/// <summary>
	/// Direction code for Follow (1 to 4) and FollowObejct (1 to 8).
	/// </summary>
	private int m_iFollowType;
	private float m_fFollowDis;
	private float m_fFollowSpeed;
	private float m_fFollowHeight;

	/// <summary>
	/// Elapsed time shared by INTERPOLATE_TRANSFORM, INTERPOLATE_WITH_TARGETTING and
	/// INTERPOLATE_THROUGH. LateUpdate dispatches on a single state, so only one of them advances
	/// it at a time.
	/// </summary>
	private float m_fTime;

	private CAMERA_MODE m_cameraMode;

	private int m_iIndex;

	/// <summary>
	/// Index of the spline segment INTERPOLATE_THROUGH is currently playing.
	/// </summary>
	private int m_iCurCameraPos;

	/// <summary>
	/// Ease rate for ChangeCameraObject: each frame closes Time.deltaTime * 3 of the remaining gap,
	/// which is 5% at 60 frames per second.
	/// </summary>
	private float m_fSpeed = 3;
	private float m_fMinZoom = 20;
	private float m_fMaxZoom = 100;

	private bool m_bIsPassStart = true;

	/// <summary>
	/// Seconds of m_fTime spent on each spline segment; m_fTime advances at fSpeed times real time.
	/// Reset to 2 when a spline run ends.
	/// </summary>
	private float m_fUnitTime = 2.0f;

	/// <summary>
	/// Raised by the CurrentCamera setter with the newly assigned camera, even when it is the same
	/// camera.
	/// </summary>
	public delegate void ChangeCameraHandler(Camera currentCamera);
	public static ChangeCameraHandler OnChangeCamera;

	/// <summary>
	/// Raised by the CameraState setter with the new and the previous state. The event is static,
	/// so every manager instance shares its subscribers.
	/// </summary>
	public delegate void ChangeCameraStateHandler(CAMERA_STATE curState, CAMERA_STATE prevState);
	public static ChangeCameraStateHandler OnChangeCameraState;

	#region property
	public List<Transform> TransList
	{
		get{return m_transListForInterpolate;}
		set{m_transListForInterpolate = value;}
	}

	public CAMERA_STATE CameraState
	{
		// Assigning the current state again, unless it is NONE, passes through NONE and re-enters,
		// so the event fires once more with NONE as the previous state. For example, re-setting
		// INTERPOLATE_TRANSFORM while in it reports (INTERPOLATE_TRANSFORM, NONE), and the handler
		// restarts the timer at 0. Assigning NONE while already in NONE does nothing.
		set
		{
			if(m_cameraState != value)
			{
				m_prevCameraState = m_cameraState;
				m_cameraState = value;

				if(OnChangeCameraState != null)
					OnChangeCameraState(m_cameraState, m_prevCameraState);
			}
			else if(value != CAMERA_STATE.NONE)
			{
				m_cameraState = CAMERA_STATE.NONE;
				CameraState = value;
			}
		}

		get
		{
			return m_cameraState;
		}
	}

	public int FollowType
	{
		set{m_iFollowType = value;}
	}

	public float FollowDis
	{
		set{m_fFollowDis = value;}
		get{return m_fFollowDis;}
	}

	public float FollowSpeed
	{
		set{m_fFollowSpeed = value;}
	}

	public float FollowHeight
	{
		set{m_fFollowHeight = value;}
		get{return m_fFollowHeight;}
	}

	public GameObject Target
	{
		set{m_goTarget = value;}
		get{return m_goTarget;}
	}

	public CAMERA_MODE Mode
	{
		set{m_cameraMode = value;}
	}

	public Camera CurrentCamera
	{
		// Fires OnChangeCamera on every assignment.
		set
		{
			m_currentCamera = value;

			if(OnChangeCamera != null)
				OnChangeCamera(value);
		}

		get{return m_currentCamera;}
	}

	public Camera PrevCamera
	{
		set{m_prevCamera = value;}
		get{return m_prevCamera;}
	}

	public Camera SubCamera
	{
		get{return m_subCamera;}
	}

	public float UnitTime
	{
		set{m_fUnitTime = value;}
		get{return m_fUnitTime;}
	}

	public float CamTime
	{
		get{return m_fTime;}
		set {m_fTime = value;}
	}

	public int CurCameraPos
	{
		get{return m_iCurCameraPos;}
		set{m_iCurCameraPos = value;}
	}

	#endregion

	#region initialize
	void Awake ()
	{	
		// Fixes the main camera as current and the scene object "Sub Camera" as both sub and
		// previous camera, disabled. The object named "Cube" becomes the default target.
		m_goCurrentCameraObj = Camera.main.gameObject;
		m_goPrevCameraObj = GameObject.Find("Sub Camera");
		m_currentCamera = Camera.main;
		m_subCamera = m_prevCamera = GameObject.Find("Sub Camera").GetComponent<Camera>();
		m_goTarget = GameObject.Find("Cube");
		m_subCamera.enabled = m_prevCamera.enabled = false;
		m_cameraObjectList = new List<TbCamera>();
		m_transListForInterpolate = new List<Transform>();

		
		// Both camera objects get the same four image effects, disabled, so the Set* toggles below
		// find a component on either camera.
		DepthOfField34 dof_c1 = m_goCurrentCameraObj.AddComponent<DepthOfField34>();
		GlobalFog gf_c1 = m_goCurrentCameraObj.AddComponent<GlobalFog>();
		GlowEffect ge_c1 = m_goCurrentCameraObj.AddComponent<GlowEffect>();
		MotionBlur mb_c1 = m_goCurrentCameraObj.AddComponent<MotionBlur>();
		mb_c1.enabled = false;
		ge_c1.enabled = false;
		gf_c1.enabled = false;
		dof_c1.enabled = false;
		DepthOfField34 dof_c2 = m_goPrevCameraObj.AddComponent<DepthOfField34>();
		GlobalFog gf_c2= m_goPrevCameraObj.AddComponent<GlobalFog>();
		GlowEffect ge_c2 = m_goPrevCameraObj.AddComponent<GlowEffect>();
		MotionBlur mb_c2 = m_goPrevCameraObj.AddComponent<MotionBlur>();
		mb_c2.enabled = false;
		ge_c2.enabled = false;
		gf_c2.enabled = false;
		dof_c2.enabled = false;
	}

	void Start ()
	{
		Init ();
	}
	#endregion
	
	#region update
	void Update ()
	{
		TbTestText.SetText("m_bInterPolated : " + m_bFinishToInterpolate, TbTestText.SCENE.CAMERA);

		// Initialization completes only after every TbCamera in the list reports IsInit; the check
		// repeats each frame until it does.
		if(!m_bInitialized)
		{
			bool bInitialized = true;
			for(int i = 0; i < m_cameraObjectList.Count; i++)
			{
				TbCamera cameraObject = m_cameraObjectList[i];
				bInitialized = bInitialized && cameraObject.IsInit;
			}
			if(bInitialized)
			{
				m_bInitialized = true;
				Debug.Log("TbCameraManager initialized");
			}
		}


	}
	#endregion
	
	#region late-update
	void LateUpdate ()
	{
		// Each frame runs the one mover matching the current state. LateUpdate runs after Update,
		// so targets moved in Update are already at this frame's position. ROTATE, ZOOM_IN and
		// ZOOM_OUT do nothing here.
		switch(m_cameraState)
		{
			case CAMERA_STATE.INTERPOLATE : 
				ChangeCameraObject(true);
				break;

			case CAMERA_STATE.INTERPOLATE_SKETCH : 
				SketchCameraTransition(Time.deltaTime);
				break;

			case CAMERA_STATE.INTERPOLATE_TRANSFORM : 
				Interpolation(m_transformForInterpolate, m_fFollowSpeed);
				break;

			case CAMERA_STATE.INTERPOLATE_TARGET_CHANGE : 
				ChangeTarget(m_fFollowSpeed);
				break;
		
			case CAMERA_STATE.MOVE : 
				// MOVE maps to zooming in and ZOOM to zooming out, both at speed 0.3.
				Zoom(m_goTarget, 0.3f, true);
				break;
		
			case CAMERA_STATE.ROTATE : 
				break;
			
			case CAMERA_STATE.ZOOM : 
				Zoom(m_goTarget, 0.3f, false);
				break;
			
			case CAMERA_STATE.FOLLOW : 
				// Page 1 follows at a fixed speed of 4 instead of the configured FollowSpeed.
				if(WorldManager.BookManager.CurPage == 1)
					Follow(m_goTarget, m_fFollowDis, m_iFollowType, 4.0f, m_fFollowHeight);
				else
					Follow(m_goTarget, m_fFollowDis, m_iFollowType, m_fFollowSpeed, m_fFollowHeight);
				break;
						
			case CAMERA_STATE.FOLLOW_SUB:
				FollowObejct(m_subCamera, m_goTarget, m_fFollowDis, m_iFollowType, m_fFollowSpeed, m_fFollowHeight);
				break;

			case CAMERA_STATE.FPS : 
				Fps(m_goTarget);
				break;
			
			case CAMERA_STATE.CHANGE : 
				SetCameraChange();
				break;
			
			case CAMERA_STATE.INTERPOLATE_WITH_TARGETTING:
				CameraMoveWithTargetting(m_transformForInterpolate, m_fFollowSpeed);
				break;

			case CAMERA_STATE.NONE: 
				// Idle frames clear the save guard so the next transition records a fresh origin
				// pose.
				m_bIsSave = false;
				break;

			case CAMERA_STATE.BACK_TO_ORIGIN:
				Interpolation();
				break;
			
			case CAMERA_STATE.INTERPOLATE_THROUGH:
				InterpolationThroughCatmul(m_cameraMode, m_fFollowSpeed);
				break;
			
			case CAMERA_STATE.ZOOM_IN:
				break;

			case CAMERA_STATE.ZOOM_OUT:
				break;
			
			default : 
				break;
		}
	}
	#endregion

	#region init state
	/// <summary>
	/// Builds the Sketch marker, then records the main camera's pose as origin through
	/// ChangeCameraObject(false), which moves nothing, and enters IDLE. The handler is subscribed
	/// after that switch, so it does not see the IDLE change. Because the event is static, each
	/// Init call adds one more subscription.
	/// </summary>
	public override void Init()
	{
		CreateTbCameraForScene(0, 1);
		ChangeCameraObject(false);
		
		CameraState = CAMERA_STATE.IDLE;

		m_bIsSave = false;

		OnChangeCameraState += On_ChangeCameraState;
	}
	#endregion

	#region Create, manage camera
	/// <summary>
	/// Builds the marker for a page. iEvent matters only for page 1, where it picks the closer
	/// pose; page 9 and any page without a case get the PageEnd marker. Earlier markers stay in the
	/// list; only the current script reference is replaced.
	/// </summary>
	public void CreateTbCameraForScene(int iPage, int iEvent = 0)
	{
		if(m_currentTbCameraScript != null)
		{
			m_currentTbCameraScript = null;
		}

		switch(iPage)
		{
		case 0:
			CreateTbCamera("Sketch", new Vector3(0.0f, 15.5f, 2.0f), Quaternion.Euler(85, 180, 0));
			break;
		case 1:
			if(iEvent == 0)
				CreateTbCamera("Page1", new Vector3(0.0f, 11.0f, 13.0f), Quaternion.Euler(40, 180, 0));
			else
				CreateTbCamera("Page1", new Vector3(0.0f, 8.0f, 9.0f), Quaternion.Euler(40, 180, 0));
			break;
		case 2:
			CreateTbCamera("Page2", new Vector3(0.0f, -7.0f, 0.0f), Quaternion.Euler(90, 0, 0));
			break;
		case 3:
			CreateTbCamera("Page3", new Vector3(0.0f, 11.0f, 13.0f), Quaternion.Euler(40, 180, 0));
			break;
		case 4:
			CreateTbCamera("Page4", new Vector3(0.0f, 11.0f, 13.0f), Quaternion.Euler(40, 180, 0));
			break;
		case 5:
			CreateTbCamera("Page5", new Vector3(0.0f, 11.0f, 13.0f), Quaternion.Euler(40, 180, 0));
			break;
		case 6:
			CreateTbCamera("Page6", new Vector3(0.0f, 11.0f, 13.0f), Quaternion.Euler(40, 180, 0));
			break;
		case 7:
			CreateTbCamera("Page7", new Vector3(0.0f, 11.0f, 13.0f), Quaternion.Euler(40, 180, 0));
			break;
		case 8:
			CreateTbCamera("Page8", new Vector3(0.0f, 11.0f, 13.0f), Quaternion.Euler(40, 180, 0));
			break;
		case 10:
			CreateTbCamera("Page10", new Vector3(0.0f, 11.0f, 13.0f), Quaternion.Euler(40, 180, 0));
			break;
		case 11:
			CreateTbCamera("Page11", new Vector3(0.0f, 11.0f, 13.0f), Quaternion.Euler(40, 180, 0));
			break;

		default: 
			CreateTbCamera("PageEnd", new Vector3(0.0f, 13.0f, 9.0f), Quaternion.Euler(60, 180, 0));
			break;
		}
	}

	/// <summary>
	/// Mirrors the page-to-name mapping of CreateTbCameraForScene, so an unmatched page removes the
	/// PageEnd marker.
	/// </summary>
	public void DeleteTbCameraForScene(int iPage)
	{
		switch(iPage)
		{
		case 0:
			RemoveTbCameraObject("Sketch");
			break;
		case 1:
			RemoveTbCameraObject("Page1");
			break;
		case 2:
			RemoveTbCameraObject("Page2");
			break;
		case 3:
			RemoveTbCameraObject("Page3");
			break;
		case 4:
			RemoveTbCameraObject("Page4");
			break;
		case 5:
			RemoveTbCameraObject("Page5");
			break;
		case 6:
			RemoveTbCameraObject("Page6");
			break;
		case 7:
			RemoveTbCameraObject("Page7");
			break;
		case 8:
			RemoveTbCameraObject("Page8");
			break;
		case 10:
			RemoveTbCameraObject("Page10");
			break;
		case 11:
			RemoveTbCameraObject("Page11");
			break;

		default: 
			RemoveTbCameraObject("PageEnd");
			break;
		}
	}

	/// <summary>
	/// Creates the marker object with a TbCamera component and parents it under this manager. It
	/// becomes the current destination for ChangeCameraObject.
	/// </summary>
	public void CreateTbCamera(string strCameraName, Vector3 pos, Quaternion angle)
	{
		m_goCurrentCameraObj = new GameObject(strCameraName, new System.Type[]{typeof(TbCamera)});
		m_currentTbCameraScript = m_goCurrentCameraObj.GetComponent<TbCamera>();

		m_cameraObjectList.Add(m_currentTbCameraScript);

		m_goCurrentCameraObj.transform.parent = transform;
		m_currentTbCameraScript.m_strName = strCameraName;
		m_goCurrentCameraObj.transform.position = pos;
		m_goCurrentCameraObj.transform.rotation = angle;
	}

	/// <summary>
	/// Removes only the first marker with the given name; a name with no match leaves the list
	/// unchanged.
	/// </summary>
	public void RemoveTbCameraObject(string strCameraName)
	{
		for(int i = 0; i < m_cameraObjectList.Count; i++)
		{
			TbCamera camera = m_cameraObjectList[i];
			if(camera.m_strName == strCameraName)
			{
				Destroy(camera.gameObject);
				m_cameraObjectList.RemoveAt(i);
				return;
			}
		}
	}

	/// <summary>
	/// An index outside the list makes the indexer throw ArgumentOutOfRangeException.
	/// </summary>
	public void RemoveTbCameraObject(int iIndex)
	{
		Destroy(m_cameraObjectList[iIndex].gameObject);
		m_cameraObjectList.RemoveAt(iIndex);
	}

	/// <summary>
	/// Destroys every marker's object, then empties the list; a null list is skipped.
	/// </summary>
	public void ClearCameraList()
	{
		if(m_cameraObjectList != null)
		{
			for(int i = 0; i < m_cameraObjectList.Count; i++)
			{
				Destroy(m_cameraObjectList[i].gameObject);
			}
			m_cameraObjectList.Clear();
		}
	}
	#endregion
	
	#region Camera Convert
	/// <summary>
	/// Enables exactly one of the current and sub cameras. In the CHANGE state LateUpdate calls
	/// this every frame with the default, keeping the sub camera active, and nothing in that state
	/// leaves CHANGE by itself.
	/// </summary>
	public void SetCameraChange(bool isSubActive = true)
	{
		if(m_subCamera != null)
		{
			if(isSubActive)
			{
				m_currentCamera.camera.enabled = false;
				m_subCamera.camera.enabled = true;
			}
			else
			{
				m_currentCamera.camera.enabled = true;
				m_subCamera.camera.enabled = false;
			}
		}
	}

	/// <summary>
	/// Exchanges only the two GameObject references; no camera is enabled, disabled or moved.
	/// </summary>
	public void SwapCameraObject()
	{
		GameObject temp = m_goCurrentCameraObj;
		m_goCurrentCameraObj = m_goPrevCameraObj;
		m_goPrevCameraObj = temp;
	}

	/// <summary>
	/// Eases the current camera toward the marker held in m_goCurrentCameraObj. With false it only
	/// records the origin pose.
	/// </summary>
	public void ChangeCameraObject(bool bIsInterpolate)
	{
		if(!m_bIsSave)
		{
			m_vOriginCameraPos = m_currentCamera.transform.position;
			m_OriginCameraRotation = m_currentCamera.transform.rotation;
			m_bIsSave = true;
		}

		// Lerping from the current pose each frame gives exponential easing: the camera covers a
		// fixed fraction of what remains, so it slows as it nears the marker.
		if(bIsInterpolate)
		{
			m_currentCamera.transform.position = Vector3.Lerp(m_currentCamera.transform.position, m_goCurrentCameraObj.transform.position, Time.deltaTime * m_fSpeed);
			m_currentCamera.transform.rotation = Quaternion.Lerp(m_currentCamera.transform.rotation, m_goCurrentCameraObj.transform.rotation, Time.deltaTime * m_fSpeed);

			// Field of view is only raised toward 60; a wider view is left unchanged until the
			// snap below.
			if(m_currentCamera.fieldOfView < 60)
			{
				m_currentCamera.fieldOfView = Mathf.Lerp(m_currentCamera.fieldOfView, 60, Time.deltaTime * m_fSpeed);
			}
		}

		if(bIsInterpolate)
		{
			// Within 0.01 units the pose snaps to the marker and the field of view to 60, which
			// ends the transition.
			if(Vector3.Distance(m_goCurrentCameraObj.transform.position, m_currentCamera.transform.position) < 0.01f)
			{
				CameraState = CAMERA_STATE.NONE;
				m_currentCamera.transform.position = m_goCurrentCameraObj.transform.position;
				m_currentCamera.transform.rotation = m_goCurrentCameraObj.transform.rotation;
				m_currentCamera.fieldOfView = 60;
				m_bIsSave = false;

				m_bFinishToInterpolate = true;
			}
		}
	}

	#endregion

	#region Sketch on Main Camera

	/// <summary>
	/// With bdrawCamera true and a new target, starts the sketch TbCamera, stores the target and
	/// records the main camera's pose; INTERPOLATE_SKETCH then carries the main camera to it. With
	/// bdrawCamera false the transition takes its return branch, moving the stored sketch camera
	/// back onto the main one. Passing the camera already stored skips all setup, including the
	/// drawing flag, and only re-enters the state.
	/// </summary>
	public void StartSketchCamera(Camera target, bool bdrawCamera = false, int iStart = 0, int iEnd = 0, bool bIsInterpolate = true)
	{
		if(m_sketchCamera != target)
		{
			m_bDrawingCamera = bdrawCamera;

			if(m_bDrawingCamera)
			{
				m_sketchTbCamera.StartCamera(iStart, iEnd);
				m_sketchTbCamera.m_iHiddenPos = -1;

				m_sketchCamera = target;
				m_vOriginCameraPos = m_currentCamera.transform.position;
				m_OriginCameraRotation = m_currentCamera.transform.rotation;
			}
		}

		CameraState = CAMERA_STATE.INTERPOLATE_SKETCH;
	}

	/// <summary>
	/// Hands control back instantly: the main camera takes the sketch camera's pose and is enabled.
	/// m_sketchCamera stays stored, so a later StartSketchCamera with the same camera skips setup.
	/// </summary>
	public void EndSketchCamera()
	{
		m_currentCamera.transform.position = m_sketchCamera.transform.position;
		m_currentCamera.transform.rotation = m_sketchCamera.transform.rotation;
		m_sketchCamera.enabled = false;
		m_currentCamera.enabled = true;
	}

	/// <summary>
	/// Runs each frame in INTERPOLATE_SKETCH; the drawing flag set by StartSketchCamera chooses the
	/// direction.
	/// </summary>
	private void SketchCameraTransition(float fDt)
	{
		// Drawing branch: the main camera eases toward the sketch camera, position at 3 and
		// rotation at 4 times Time.deltaTime. Within about 0.03 units (squared distance 0.001) it
		// hands over: the sketch camera takes the reached pose and is enabled, while the disabled
		// main camera jumps back to the saved origin.
		if(m_bDrawingCamera)
		{
			m_currentCamera.transform.position = Vector3.Slerp(m_currentCamera.transform.position, m_sketchCamera.transform.position, 
				3.0f * Time.deltaTime);
			m_currentCamera.transform.rotation = Quaternion.Slerp(m_currentCamera.transform.rotation, m_sketchCamera.transform.rotation, 
				4.0f * Time.deltaTime);
			if((m_currentCamera.transform.position - m_sketchCamera.transform.position).sqrMagnitude < 0.001f)
			{
				CameraState = CAMERA_STATE.NONE;
				m_currentCamera.enabled = false;
				m_sketchCamera.transform.position = m_currentCamera.transform.position;
				m_sketchCamera.transform.rotation = m_currentCamera.transform.rotation;

				m_currentCamera.transform.position = m_vOriginCameraPos;
				m_currentCamera.transform.rotation = m_OriginCameraRotation;

				m_sketchCamera.enabled = true;

				m_bFinishToInterpolate = true;
			}
		}
		else
		{
			// Return branch: the sketch camera eases onto the main camera instead, with a looser
			// stop of about 0.1 units (squared 0.01). The main camera is then re-enabled, and the
			// sketch camera is disabled and cleared.
			m_sketchCamera.transform.position = Vector3.Slerp(m_sketchCamera.transform.position, m_currentCamera.transform.position, 
				3.0f * Time.deltaTime);
			m_sketchCamera.transform.rotation = Quaternion.Slerp(m_sketchCamera.transform.rotation, m_currentCamera.transform.rotation, 
				4.0f * Time.deltaTime);

			if((m_sketchCamera.transform.position - m_currentCamera.transform.position).sqrMagnitude < 0.01f)
			{
				CameraState = CAMERA_STATE.NONE;
				m_sketchCamera.transform.position = m_currentCamera.transform.position;
				m_sketchCamera.transform.rotation = m_currentCamera.transform.rotation;

				m_currentCamera.enabled = true;
				m_sketchCamera.enabled = false;
				m_sketchCamera = null;

				m_bFinishToInterpolate = true;
			}
		}

	}
	#endregion

	#region Interpolate with orther transform
	/// <summary>
	/// Call this before entering INTERPOLATE_TRANSFORM or INTERPOLATE_WITH_TARGETTING; both
	/// interpolate from the pose captured here toward trans.
	/// </summary>
	public void SetTransformForInterpolate(Transform trans)
	{
		m_vFromVec = m_currentCamera.transform.position;
		m_qFromRot = m_currentCamera.transform.rotation;

		m_transformForInterpolate = trans;
	}

	/// <summary>
	/// Moves from the saved start pose to newTransform over 3 / fSpeed seconds, with fU = m_fTime *
	/// fSpeed / 3; at fSpeed 1.5, fU reaches 1 after 2 seconds. fU is computed before m_fTime
	/// advances, so it lags one frame. At fSpeed 0 it stays 0 and the move never ends. A null
	/// transform leaves the state running with nothing moved.
	/// </summary>
	private void Interpolation(Transform newTransform, float fSpeed)
	{	
		if(newTransform != null)
		{		
			if(!m_bIsSave)
			{
				m_vOriginCameraPos = m_currentCamera.transform.position;
				m_OriginCameraRotation = m_currentCamera.transform.rotation;
				m_bIsSave = true;
			}

			float fCheckU = m_fTime * fSpeed;
			float fU = fCheckU / 3f;
			if(fU > 1f)
			{
				fU = 1f;
			}
			else
			{
				m_fTime += Time.deltaTime;
			}

			TbTestText.SetText("fU = " + fU + " Speed = " + fSpeed, TbTestText.SCENE.MAIN);

			m_currentCamera.transform.position = Vector3.Lerp (m_vFromVec, newTransform.position, fU);
			m_currentCamera.transform.rotation = Quaternion.Slerp (m_qFromRot, newTransform.rotation, fU);
			
			// Ending switches to NONE first, then resets the save guard and m_fTime.
			if(fU == 1f)
			{
				CameraState = CAMERA_STATE.NONE;
				m_bIsSave = false;
				
				m_bFinishToInterpolate = true;

				m_fTime = 0;
			}
		}
	}

	/// <summary>
	/// BACK_TO_ORIGIN eases toward the saved origin at 3 times Time.deltaTime and snaps within
	/// about 0.03 units. Vector3.Slerp treats positions as vectors from the world origin, so the
	/// path arcs around that origin instead of running straight.
	/// </summary>
	private void Interpolation()
	{
		m_currentCamera.transform.position = Vector3.Slerp(m_currentCamera.transform.position, m_vOriginCameraPos, 3.0f * Time.deltaTime);
		m_currentCamera.transform.rotation = Quaternion.Slerp(m_currentCamera.transform.rotation, m_OriginCameraRotation, 3.0f * Time.deltaTime);

		if((m_currentCamera.transform.position - m_vOriginCameraPos).sqrMagnitude < 0.001f)
		{
			CameraState = CAMERA_STATE.NONE;
			
			m_currentCamera.transform.position = m_vOriginCameraPos;
			m_currentCamera.transform.rotation = m_OriginCameraRotation;
			m_bFinishToInterpolate = true;
		}
	}
	#endregion

	#region Interpolate through points
	public void AddTransform(Transform trans)
	{
		m_transListForInterpolate.Add(trans);
	}

	private void InterpolationThrough(Transform newTransform, float fSpeed)
	{
		if(newTransform != null)
		{
			float fCheckU = m_fTime * fSpeed;
			float fU = fCheckU / 3f;
			if(fU > 1f)
			{
				fU = 1f;
			}
			else
			{
				m_fTime += Time.deltaTime;
			}

			Debug.Log("FU : " + fU);
			
			m_currentCamera.transform.position = Vector3.Lerp (m_vFromVec, newTransform.position, fU);
			m_currentCamera.transform.rotation = Quaternion.Slerp (m_qFromRot, newTransform.rotation, fU);
			if(fU == 1f)
			{
				m_fTime = 0;
				m_bIsPassStart = true;
			}
		}
	}

	/// <summary>
	/// A null or empty list leaves the previous array in place; otherwise the list is copied.
	/// </summary>
	public void SetPositionArray(List<Vector3> positionList)
	{
		if(positionList != null && positionList.Count > 0)
			m_vPositionArray = positionList.ToArray();
	}

	/// <summary>
	/// Plays the spline one segment at a time. Each segment lasts m_fUnitTime of m_fTime, which
	/// grows by Time.deltaTime * fSpeed, so at fSpeed 1 and UnitTime 2 a segment takes 2 seconds.
	/// </summary>
	private void InterpolationThroughCatmul(CAMERA_MODE mode, float fSpeed)
	{
		// When a segment's time runs out, the next one starts at time 0 and leftover time is
		// dropped. The run ends when the index reaches Length - 3: with 6 points, segments 0, 1
		// and 2 play, about 6 seconds at the defaults. The ending frame returns before placing the
		// camera.
		if(m_fTime > m_fUnitTime)
		{
			m_iCurCameraPos++;
			
			if(m_iCurCameraPos >= m_vPositionArray.Length - 3)
			{
				CameraState = CAMERA_STATE.NONE;
				m_iCurCameraPos = 0;
				m_bFinishToInterpolate = true;

				m_fTime = 0;
				// A custom UnitTime lasts for one run only.
				m_fUnitTime = 2;

				Debug.Log("m_bFinishToInterpolate : " + m_bFinishToInterpolate);
				
				return;
			}
			m_fTime = 0;
		}

		float fU = m_fTime / m_fUnitTime;

		if(fU > 1)
			fU = 1;
		else if(fU < 0)
			fU = 0;

		
		Vector3[] vArray;
		
		// SetSplineArray fills vArray from the point array and m_iCurCameraPos + 1. CalcCatmul
		// then evaluates vArray at fU into m_currentCameraPos, which becomes the camera position.
		TbCalcSpline.SetSplineArray(out vArray, m_vPositionArray, m_iCurCameraPos + 1);
		TbCalcSpline.CalcCatmul(vArray, out m_currentCameraPos, fU);	
		
		m_currentCamera.transform.position = m_currentCameraPos;
		// LOOK blends the heading of the chord from vArray[1] to vArray[2] into that of vArray[2]
		// to vArray[3] across the segment. TARGET eases toward facing m_goTarget at 2 * fSpeed *
		// Time.deltaTime. Any other mode leaves rotation untouched.
		if (mode == CAMERA_MODE.LOOK)
		{
			Quaternion qFrom = Quaternion.LookRotation(vArray[2] - vArray[1], Vector3.up);
			Quaternion qTo = Quaternion.LookRotation(vArray[3] - vArray[2], Vector3.up);
			m_currentCamera.transform.rotation = Quaternion.Slerp(qFrom, qTo, fU);
		}
		else if (mode == CAMERA_MODE.TARGET)
		{
			if(m_goTarget != null)
			{
				Quaternion wantedRotation = Quaternion.LookRotation(m_goTarget.transform.position - m_currentCamera.transform.position);
				m_currentCamera.transform.rotation = Quaternion.Slerp(m_currentCamera.transform.rotation, wantedRotation, Time.deltaTime * 2f * fSpeed);
			}
		}

		m_fTime += Time.deltaTime * fSpeed;
	}
	#endregion

	#region Follow target

	/// <summary>
	/// Eases toward a point fDistance from the target along the target's own axes (1 in front, 2
	/// behind, 3 to its left, 4 to its right), raised by fHeight. Any other code leaves the offset
	/// at zero, so the camera heads to fHeight straight above the target. Position and rotation
	/// both ease at Time.deltaTime * fSpeed, and the look direction is taken after the move.
	/// </summary>
	private void Follow(GameObject goTarget, float fDistance, int iDirectionFrom, float fSpeed, float fHeight = 2.0f)
	{
		if(goTarget == null)
		{
			return;
		}

		if(!m_bIsSave)
		{
			m_OriginCameraRotation = m_currentCamera.transform.rotation;
			m_vOriginCameraPos = m_currentCamera.transform.position;
			m_bIsSave = true;
		}
		
		Vector3 vPos;
		vPos = new Vector3();
		switch(iDirectionFrom)
		{
		case 1 :
			vPos = goTarget.transform.position + goTarget.transform.forward * fDistance;
			break;
		case 2 :
			vPos = goTarget.transform.position - goTarget.transform.forward * fDistance;
			break;
		case 3 :
			vPos = goTarget.transform.position - goTarget.transform.right * fDistance;
			break;
		case 4 :
			vPos = goTarget.transform.position + goTarget.transform.right * fDistance;
			break;
		default :
			break;
		}
		vPos += new Vector3(0, fHeight, 0);

		m_currentCamera.transform.position = Vector3.Lerp(m_currentCamera.transform.position, vPos, Time.deltaTime * fSpeed);

		Quaternion wantedRotation = Quaternion.LookRotation(goTarget.transform.position - m_currentCamera.transform.position);
		m_currentCamera.transform.rotation = Quaternion.Slerp(m_currentCamera.transform.rotation, wantedRotation, Time.deltaTime * fSpeed);
	}

	/// <summary>
	/// Like Follow, but for the given camera and with world-axis offsets, so the target's own
	/// rotation is ignored. Codes 5 to 8 are diagonals using 0.66 of fDistance on both x and z,
	/// about 0.93 of fDistance horizontally. Rotation snaps to face the target instead of easing.
	/// The origin pose it records is the main camera's, not cam's.
	/// </summary>
	private void FollowObejct(Camera cam, GameObject goTarget, float fDistance, int iDirectionFrom, float fSpeed, float fHeight)
	{
		if(goTarget == null)
		{
			return;
		}
		
		if(!m_bIsSave)
		{
			m_OriginCameraRotation = m_currentCamera.transform.rotation;
			m_vOriginCameraPos = m_currentCamera.transform.position;
			m_bIsSave = true;
		}
		
		Vector3 vPos;
		vPos = new Vector3();
		switch(iDirectionFrom)
		{
		case 1 :
			vPos = goTarget.transform.position + new Vector3(0, fHeight, fDistance);
			break;
		case 2 :
			vPos = goTarget.transform.position + new Vector3(0, fHeight, -fDistance);
			break;
		case 3 :
			vPos = goTarget.transform.position + new Vector3(-fDistance, fHeight, 0);
			break;
		case 4 :
			vPos = goTarget.transform.position + new Vector3(fDistance, fHeight, 0);
			break;
		case 5 :
			vPos = goTarget.transform.position + new Vector3(fDistance * 0.66f, fHeight, fDistance * 0.66f);
			break;
		case 6 :
			vPos = goTarget.transform.position + new Vector3(fDistance * 0.66f, fHeight, -fDistance * 0.66f);
			break;
		case 7 :
			vPos = goTarget.transform.position + new Vector3(-fDistance * 0.66f, fHeight, fDistance * 0.66f);
			break;
		case 8 :
			vPos = goTarget.transform.position + new Vector3(-fDistance * 0.66f, fHeight, -fDistance * 0.66f);
			break;
		default :
			break;
		}
		
		cam.transform.position = Vector3.Lerp(cam.transform.position, vPos, Time.deltaTime * fSpeed);
		
		Quaternion wantedRotation = Quaternion.LookRotation(goTarget.transform.position - cam.transform.position);
		cam.transform.rotation = wantedRotation;
	}

	/// <summary>
	/// Turns the current camera toward m_goTarget without moving it, at Time.deltaTime * 2 *
	/// fSpeed. A zero speed is replaced by 1 so the turn still progresses. In
	/// INTERPOLATE_TARGET_CHANGE this repeats every frame, and no code here leaves that state.
	/// </summary>
	private void ChangeTarget(float fSpeed = 1f)
	{
		if(m_goTarget != null)
		{
			if(fSpeed == 0)
			{
				fSpeed = 1;
			}

			Quaternion wantedRotation = Quaternion.LookRotation(m_goTarget.transform.position - m_currentCamera.transform.position);
			m_currentCamera.transform.rotation = Quaternion.Slerp(m_currentCamera.transform.rotation, wantedRotation, Time.deltaTime * 2 * fSpeed);
		}
	}
	#endregion

	#region Interpolate while target during
	/// <summary>
	/// Moves from the saved start position to newTransform on the same 3 / fSpeed schedule as
	/// Interpolation, while ChangeTarget at its default speed of 1 keeps turning toward m_goTarget;
	/// newTransform's rotation is not used. On arrival it hands over to INTERPOLATE_TARGET_CHANGE
	/// without raising the finish flag. It resets m_fTime itself because the handler does not reset
	/// it for that state.
	/// </summary>
	private void CameraMoveWithTargetting(Transform newTransform, float fSpeed)
	{
		if(newTransform != null)
		{		
			if(!m_bIsSave)
			{
				m_vOriginCameraPos = m_currentCamera.transform.position;
				m_OriginCameraRotation = m_currentCamera.transform.rotation;
				m_bIsSave = true;
			}
			
			float fCheckU = m_fTime * fSpeed;
			float fU = fCheckU / 3f;
			if(fU > 1f)
			{
				fU = 1f;
			}
			else
			{
				m_fTime += Time.deltaTime;
			}

			TbTestText.SetText("fU = " + fU + " Speed = " + fSpeed, TbTestText.SCENE.MAIN);
			
			m_currentCamera.transform.position = Vector3.Slerp (m_vFromVec, newTransform.position, fU);
			
			ChangeTarget();

			if(fU == 1f)
			{
				CameraState = CAMERA_STATE.INTERPOLATE_TARGET_CHANGE;
				m_bIsSave = false;

				m_fTime = 0;
			}
		}
	}

	#endregion

	/// <summary>
	/// Starts easing back to the saved origin pose through BACK_TO_ORIGIN.
	/// </summary>
	public void SetPrevCameraTransform()
	{
		CameraState = CAMERA_STATE.BACK_TO_ORIGIN;
	}

	#region Zoom In/ Out
	/// <summary>
	/// goTarget must be set. Zooming in eases toward the target and stops within 2 units. Zooming
	/// out steps fSpeed / 5 (0.06 at 0.3) per frame and stops at 20 units, so its rate depends on
	/// frame rate. The finish flag rises once the camera has stopped.
	/// </summary>
	private void Zoom(GameObject goTarget, float fSpeed, bool isZoomIn)
	{
		Vector3 vec = m_currentCamera.transform.position - goTarget.transform.position;

		if(isZoomIn)
		{
			if(Vector3.Distance(m_currentCamera.transform.position, goTarget.transform.position) > 2)
			{
				m_currentCamera.transform.position = Vector3.Lerp(m_currentCamera.transform.position, goTarget.transform.position, Time.deltaTime * fSpeed);
				
				m_currentCamera.transform.LookAt(goTarget.transform);
			}
			else
			{
				m_bFinishToInterpolate = true;
			}
		}
		else
		{
			if(Vector3.Distance(m_currentCamera.transform.position, goTarget.transform.position) < 20)
			{
				m_currentCamera.transform.position += (Vector3.Normalize(m_currentCamera.transform.position - goTarget.transform.position) * (fSpeed / 5));
				
				m_currentCamera.transform.LookAt(goTarget.transform);
			}
			else
			{
				m_bFinishToInterpolate = true;
			}
		}
	}
	#endregion

	#region Move Camera by distance
	private void Move(Vector3 vDirection, float fSpeed)
	{
		Vector3 vec = m_currentCamera.transform.TransformDirection(vDirection);
		
		m_currentCamera.transform.position += vec * fSpeed;
		
	}
	#endregion

	#region Rotate Camera Left/ Right
	private void Rotate(Vector3 vAxis, float fAngle, float fSpeed)
	{
		Vector3 vec = m_currentCamera.transform.TransformDirection(vAxis);
		
		Quaternion rotTemp = Quaternion.AngleAxis(fAngle, vec);
		Quaternion currentRotTemp = m_currentCamera.transform.rotation;
		m_currentCamera.transform.rotation = Quaternion.Lerp(currentRotTemp, rotTemp, Time.deltaTime * fSpeed);
	}
	#endregion

	#region FPS mode
	/// <summary>
	/// Snaps the current camera onto the target's pose every frame; a null target leaves the camera
	/// where it is.
	/// </summary>
	private void Fps(GameObject goTarget)
	{
		if(goTarget == null)
		{
			return;
		}
		
		m_currentCamera.transform.position = goTarget.transform.position;
		m_currentCamera.transform.rotation = goTarget.transform.rotation;
		
	}
	#endregion

	/// <summary>
	/// The current camera must carry the effect, or GetComponent returns null here. Awake added one
	/// to the main and sub camera objects.
	/// </summary>
	public void SetDepthOfField(bool bIsSet)
	{
		if(bIsSet)
		{
			m_currentCamera.GetComponent<DepthOfField34>().enabled = true;
		}
		else
		{
			m_currentCamera.GetComponent<DepthOfField34>().enabled = false;
		}
	}

	public void SetGlobalFog(bool bIsSet)
	{
		if(bIsSet)
		{
			m_currentCamera.GetComponent<GlobalFog>().enabled = true;
		}
		else
		{
			m_currentCamera.GetComponent<GlobalFog>().enabled = false;
		}
	}

	public void SetGlow(bool bIsSet)
	{
		if(bIsSet)
		{
			m_currentCamera.GetComponent<GlowEffect>().enabled = true;
		}
		else
		{
			m_currentCamera.GetComponent<GlowEffect>().enabled = false;
		}
	}

	public void SetMotionBlur(bool bIsSet)
	{
		if(bIsSet)
		{
			m_currentCamera.GetComponent<MotionBlur>().enabled = true;
		}
		else
		{
			m_currentCamera.GetComponent<MotionBlur>().enabled = false;
		}
	}

	/// <summary>
	/// Turns off all four effects on the current camera, which must carry each one.
	/// </summary>
	public void OffAllEffects()
	{
		m_currentCamera.GetComponent<DepthOfField34>().enabled = false;
		m_currentCamera.GetComponent<GlobalFog>().enabled = false;
		m_currentCamera.GetComponent<MotionBlur>().enabled = false;
		m_currentCamera.GetComponent<GlowEffect>().enabled = false;
	}

	/// <summary>
	/// Runs on every reported state change. Entering an interpolating, move or zoom state, NONE or
	/// IDLE clears the finish flag and resets m_fTime. Code that finishes a transition therefore sets
	/// CameraState to NONE first and raises m_bFinishToInterpolate afterwards, or this handler
	/// would clear it again.
	/// </summary>
	private void On_ChangeCameraState(CAMERA_STATE curState, CAMERA_STATE prevState)
	{
		Debug.Log("ChangeCamera! : " + curState);
		if(curState == CAMERA_STATE.INTERPOLATE || curState == CAMERA_STATE.INTERPOLATE_SKETCH || 
			curState == CAMERA_STATE.INTERPOLATE_TRANSFORM || curState == CAMERA_STATE.NONE ||
			curState == CAMERA_STATE.IDLE || curState == CAMERA_STATE.INTERPOLATE_THROUGH ||
			curState == CAMERA_STATE.BACK_TO_ORIGIN || curState == CAMERA_STATE.INTERPOLATE_WITH_TARGETTING ||
			curState == CAMERA_STATE.MOVE || curState == CAMERA_STATE.ZOOM)
		{
			m_bFinishToInterpolate = false;

			m_fTime = 0;
		}
	}
}
