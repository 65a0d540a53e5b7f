/*
 * Moves a camera along a path taken from a connected TbSketchObject, placing it on a B-spline
 * through camera path points and aiming it at a spline through matching target points. Init
 * creates a disabled Camera and registers it with the camera manager. ConnectSketchObject must
 * then load the path, since StartCamera and both UpdateCamera overloads read the path arrays and
 * the object's rotation. StartCamera sets the first pose; after that, UpdateCamera(fDt) advances
 * by time and speed, or UpdateCamera(fU, nCurPos) places the camera at a position chosen by the
 * caller. HiddenObjects makes scene objects between camera and target semi-transparent, and
 * ShowHiddenObjects resets their shader and empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class TbSketchCamera : TbBasic
{
	public bool m_bCameraStart;

    private Camera m_camera;

    public Camera Camera
    {
        get { return m_camera; }
    }

	/// <summary>
	/// Path points returned by CreateCameraPath, relative to m_vOriginPos; StartCamera may write
	/// one extra point at index m_iCamaraPos.
	/// </summary>
	private Vector3[] m_vCameraPathArray;
	private Vector3[] m_vTargetPathArray;

	/// <summary>
	/// Four consecutive path points passed to the spline functions; allocated once in Init and
	/// overwritten in place.
	/// </summary>
	private Vector3[] m_vCameraSplineArray;
	private Vector3[] m_vTargetSplineArray;

	public Vector3 m_vOriginPos;
	private Vector3 m_vCameraPos;
	private Vector3 m_vTargetPos;

	private TbSketchObject m_sketchObj;

	public Vector2 m_vClickedPos;
	public Vector2 m_vReleasedPos;

	/// <summary>
	/// Speed input for UpdateCamera(fDt): divided by 60 and clamped to [-5, 5], and a negative
	/// value plays the path backwards.
	/// </summary>
	public float m_fMoveDt;
	public float m_fAccel;

	/// <summary>
	/// Progress within the current segment, from 0 up to m_fCameraUnitTime, which StartCamera sets
	/// to 1.
	/// </summary>
	private float m_fCameraTime;
	private float m_fCameraUnitTime;

	public float m_fCameraDistance;

	/// <summary>
	/// Number of usable path points; StartCamera may shorten it to nEnd + 1. m_iCurCameraPos is the
	/// index of the second point of the current four-point window.
	/// </summary>
	private int m_iCamaraPos;
	private int m_iCurCameraPos;

	public List<GameObject> m_hiddenObjectList;

	/// <summary>
	/// Segment index for which HiddenObjects last ran, so the raycast runs once per segment change.
	/// </summary>
	public int m_iHiddenPos;

    private TbSketchManager m_sketchManager;

    public TbSketchManager SketchManager
    {
        get { return m_sketchManager; }
    }

    void Start()
    {
        Init();
    }

	public override void Init()
	{
		m_vOriginPos = new Vector3(0.0f, 0.0f, 0.0f);

		m_bCameraStart = false;

		m_vCameraSplineArray = new Vector3[4];
		m_vTargetSplineArray = new Vector3[4];

        m_vClickedPos = new Vector2(0.0f, 0.0f);
        m_vReleasedPos = new Vector2(0.0f, 0.0f);

		m_vCameraPos = new Vector3(0.0f, 0.0f, 0.0f);
		m_vTargetPos = new Vector3(0.0f, 0.0f, 0.0f);

		m_sketchObj = null;

		m_fMoveDt = 0.0f;
		m_fAccel = 0.0f;

		m_fCameraTime = 0.0f;
		m_fCameraUnitTime = 0.0f;

		m_iCamaraPos = 0;
		m_iCurCameraPos = 0;

		m_camera = gameObject.AddComponent<Camera>();

        m_camera.far = 1000;
        // Stays off until other code enables it; depth -0.5 makes it render before cameras with a
        // higher depth.
        m_camera.enabled = false;

		m_camera.depth = -0.5f;

		m_camera.cullingMask = ~((1 << LayerMask.NameToLayer("GUI Layer")) | (1 << LayerMask.NameToLayer("Section Layer")) | (1 << LayerMask.NameToLayer("Track Layer"))
								| (1 << LayerMask.NameToLayer("Tick Layer")) | (1 << LayerMask.NameToLayer("Cave Layer")) | (1 << LayerMask.NameToLayer("2DScene Layer")));

		// Requires CameraManager to have a current camera when Init runs.
		m_camera.backgroundColor = WorldManager.CameraManager.CurrentCamera.backgroundColor;

        WorldManager.CameraManager.m_sketchTbCamera = this;

		m_hiddenObjectList = new List<GameObject>();

        m_sketchManager = WorldManager.SketchManager;

        m_bInitialized = true;
	}

	public void ConnectSketchObject(TbSketchObject sketchObj)
	{
		m_sketchObj = sketchObj;

		// The return value is the point count, and the out parameters replace both path arrays.
		m_iCamaraPos = m_sketchObj.CreateCameraPath(m_sketchObj.m_vDrawPositionList, out m_vCameraPathArray, out m_vTargetPathArray);

		m_vOriginPos = m_sketchObj.m_vOriginPos;
	}

	public void StartCamera(int nStart, int nEnd)
	{
		// Does nothing when the path is empty. Indices nStart to nStart + 3 must exist in both
		// arrays.
		if(m_iCamaraPos > 0)
		{
			m_fCameraTime = 0.0f;

			m_iCurCameraPos = 1;
			m_fCameraUnitTime = 1.0f;

			m_fCameraDistance = 0.0f;

			m_vCameraSplineArray[0].Set(m_vCameraPathArray[nStart].x, m_vCameraPathArray[nStart].y, m_vCameraPathArray[nStart].z);
			m_vCameraSplineArray[1].Set(m_vCameraPathArray[nStart + 1].x, m_vCameraPathArray[nStart + 1].y, m_vCameraPathArray[nStart + 1].z);
			m_vCameraSplineArray[2].Set(m_vCameraPathArray[nStart + 2].x, m_vCameraPathArray[nStart + 2].y, m_vCameraPathArray[nStart + 2].z);
			m_vCameraSplineArray[3].Set(m_vCameraPathArray[nStart + 3].x, m_vCameraPathArray[nStart + 3].y, m_vCameraPathArray[nStart + 3].z);

			m_vTargetSplineArray[0].Set(m_vTargetPathArray[nStart].x, m_vTargetPathArray[nStart].y, m_vTargetPathArray[nStart].z);
			m_vTargetSplineArray[1].Set(m_vTargetPathArray[nStart + 1].x, m_vTargetPathArray[nStart + 1].y, m_vTargetPathArray[nStart + 1].z);
			m_vTargetSplineArray[2].Set(m_vTargetPathArray[nStart + 2].x, m_vTargetPathArray[nStart + 2].y, m_vTargetPathArray[nStart + 2].z);
			m_vTargetSplineArray[3].Set(m_vTargetPathArray[nStart + 3].x, m_vTargetPathArray[nStart + 3].y, m_vTargetPathArray[nStart + 3].z);

			// The object's rotation applied to world up; every spline point is lifted one unit
			// along it.
			Vector3 vUp = m_sketchObj.m_rotation * Vector3.up;

			TbCalcSpline.CalcBSpline(m_vCameraSplineArray, out m_vCameraPos, 0.0f);

			m_vCameraPos = m_vCameraPos + vUp;

			Vector3 vDiff = new Vector3(0.0f, 0.0f, 0.0f);

			// For a full run, adds one point past the end along the last direction. Example: last
			// two points (0,0,0) and (1,0,0) give (1.4,0,0). This needs at least two points. For a
			// partial run, the count is cut so updates stop at nEnd.
			if(nEnd == 0 || m_iCamaraPos == nEnd)
			{
				vDiff = m_vCameraPathArray[m_iCamaraPos - 1] - m_vCameraPathArray[m_iCamaraPos - 2];
				m_vCameraPathArray[m_iCamaraPos] = m_vCameraPathArray[m_iCamaraPos - 1] + vDiff.normalized * 0.4f;
			}
			else
			{
				m_iCamaraPos = nEnd + 1;
			}

			if(nStart == 0)
			{
				m_vTargetPos.Set(m_vTargetPathArray[1].x, m_vTargetPathArray[1].y, m_vTargetPathArray[1].z);
			}
			else
			{
				// Later updates continue from the window that follows nStart.
				m_iCurCameraPos = nStart + 1;
				m_vTargetPos.Set(m_vTargetPathArray[m_iCurCameraPos].x, m_vTargetPathArray[m_iCurCameraPos].y, m_vTargetPathArray[m_iCurCameraPos].z);
			}

			m_vTargetPos = m_vTargetPos + vUp;

			vDiff = m_vCameraPos - m_vTargetPos;

			// Pulls the camera 1.5 units back, along the line from target to camera.
			m_camera.transform.position = m_vCameraPos + vDiff.normalized * 1.5f + m_vOriginPos;

			m_camera.transform.LookAt(m_vTargetPos + m_vOriginPos, vUp);

			HiddenObjects(m_vCameraSplineArray[1] + m_vOriginPos, m_vTargetSplineArray[1] + m_vOriginPos);
		}
	}

	public void UpdateCamera(float fDt)
	{
		// Example: m_fMoveDt 120 gives double speed; 600 gives 10, clamped to 5.
		m_fAccel = m_fMoveDt / 60.0f;
		if(m_fAccel < -5.0f)
			m_fAccel = -5.0f;
		else if(m_fAccel > 5.0f)
			m_fAccel = 5.0f;

		fDt = fDt * m_fAccel;

		// At the end of a segment, moves to the next one. At the last segment the time is set to
		// -0.1, so the next call steps back to the end of the previous segment, which holds the
		// camera near the end of the path.
		if(m_fCameraTime > m_fCameraUnitTime)
		{
			m_fCameraTime = 0.0f;

			m_iCurCameraPos++;

			if(m_iCurCameraPos >= (m_iCamaraPos - 1))
			{
				m_fCameraTime = -0.1f;
				return;
			}
		}
		else if(m_fCameraTime < 0.0f)
		{
			// Going backwards past the start of a segment jumps to the end of the previous one; at
			// segment 1 the camera stops there.
			if(m_iCurCameraPos > 1)
			{
				m_fCameraTime = m_fCameraUnitTime;
				m_iCurCameraPos--;
			}
			else
			{
				m_fCameraTime = 0.0f;
				m_iCurCameraPos = 1;
				return;
			}
		}

		float fU = 0.0f;

		// Because the unit time is 1, fU equals the segment time clamped to [0, 1].
		fU = m_fCameraTime / m_fCameraUnitTime;

		if(fU > 1.0f)
			fU = 1.0f;
		else if(fU < 0.0f)
			fU = 0.0f;

		// The window needs indices from m_iCurCameraPos - 1 to m_iCurCameraPos + 2; if this check
		// fails, the previous window is used again.
		if(m_iCamaraPos - 1 > m_iCurCameraPos)
		{
			m_vCameraSplineArray[0].Set(m_vCameraPathArray[m_iCurCameraPos - 1].x, m_vCameraPathArray[m_iCurCameraPos - 1].y, m_vCameraPathArray[m_iCurCameraPos - 1].z);
			m_vCameraSplineArray[1].Set(m_vCameraPathArray[m_iCurCameraPos].x, m_vCameraPathArray[m_iCurCameraPos].y, m_vCameraPathArray[m_iCurCameraPos].z);
			m_vCameraSplineArray[2].Set(m_vCameraPathArray[m_iCurCameraPos + 1].x, m_vCameraPathArray[m_iCurCameraPos + 1].y, m_vCameraPathArray[m_iCurCameraPos + 1].z);
			m_vCameraSplineArray[3].Set(m_vCameraPathArray[m_iCurCameraPos + 2].x, m_vCameraPathArray[m_iCurCameraPos + 2].y, m_vCameraPathArray[m_iCurCameraPos + 2].z);

			m_vTargetSplineArray[0].Set(m_vTargetPathArray[m_iCurCameraPos - 1].x, m_vTargetPathArray[m_iCurCameraPos - 1].y, m_vTargetPathArray[m_iCurCameraPos - 1].z);
			m_vTargetSplineArray[1].Set(m_vTargetPathArray[m_iCurCameraPos].x, m_vTargetPathArray[m_iCurCameraPos].y, m_vTargetPathArray[m_iCurCameraPos].z);
			m_vTargetSplineArray[2].Set(m_vTargetPathArray[m_iCurCameraPos + 1].x, m_vTargetPathArray[m_iCurCameraPos + 1].y, m_vTargetPathArray[m_iCurCameraPos + 1].z);
			m_vTargetSplineArray[3].Set(m_vTargetPathArray[m_iCurCameraPos + 2].x, m_vTargetPathArray[m_iCurCameraPos + 2].y, m_vTargetPathArray[m_iCurCameraPos + 2].z);
		}

		Vector3 vUp = m_sketchObj.m_rotation * Vector3.up;

		TbCalcSpline.CalcCatmul(m_vTargetSplineArray, out m_vTargetPos, fU);
		m_vTargetPos = m_vTargetPos + vUp;
		TbCalcSpline.CalcBSpline(m_vCameraSplineArray, out m_vCameraPos, fU);
		m_vCameraPos = m_vCameraPos + vUp;

		Vector3 vDiff = m_vCameraPos - m_vTargetPos;

		m_camera.transform.position = m_vCameraPos + vDiff.normalized * 2.5f + m_vOriginPos;

		m_camera.transform.LookAt(m_vTargetPos + m_vOriginPos, vUp);

		// Time advances after the pose is set, so each frame shows the time from before that
		// frame's step.
		m_fCameraTime = m_fCameraTime + fDt;
	}

	/// <summary>
	/// Caller-driven placement; nCurPos must be at least 1 and less than m_iCamaraPos - 1,
	/// otherwise nothing changes. Unlike the time-based overload, it adds m_fCameraDistance.
	/// </summary>
	public void UpdateCamera(float fU, int nCurPos)
	{
		if(nCurPos < m_iCamaraPos - 1)
		{
			m_vCameraSplineArray[0].Set(m_vCameraPathArray[nCurPos - 1].x, m_vCameraPathArray[nCurPos - 1].y, m_vCameraPathArray[nCurPos - 1].z);
			m_vCameraSplineArray[1].Set(m_vCameraPathArray[nCurPos].x, m_vCameraPathArray[nCurPos].y, m_vCameraPathArray[nCurPos].z);
			m_vCameraSplineArray[2].Set(m_vCameraPathArray[nCurPos + 1].x, m_vCameraPathArray[nCurPos + 1].y, m_vCameraPathArray[nCurPos + 1].z);
			m_vCameraSplineArray[3].Set(m_vCameraPathArray[nCurPos + 2].x, m_vCameraPathArray[nCurPos + 2].y, m_vCameraPathArray[nCurPos + 2].z);

			m_vTargetSplineArray[0].Set(m_vTargetPathArray[nCurPos - 1].x, m_vTargetPathArray[nCurPos - 1].y, m_vTargetPathArray[nCurPos - 1].z);
			m_vTargetSplineArray[1].Set(m_vTargetPathArray[nCurPos].x, m_vTargetPathArray[nCurPos].y, m_vTargetPathArray[nCurPos].z);
			m_vTargetSplineArray[2].Set(m_vTargetPathArray[nCurPos + 1].x, m_vTargetPathArray[nCurPos + 1].y, m_vTargetPathArray[nCurPos + 1].z);
			m_vTargetSplineArray[3].Set(m_vTargetPathArray[nCurPos + 2].x, m_vTargetPathArray[nCurPos + 2].y, m_vTargetPathArray[nCurPos + 2].z);

			Vector3 vUp = m_sketchObj.m_rotation * Vector3.up;

			TbCalcSpline.CalcCatmul(m_vTargetSplineArray, out m_vTargetPos, fU);
			m_vTargetPos = m_vTargetPos + vUp;
			TbCalcSpline.CalcBSpline(m_vCameraSplineArray, out m_vCameraPos, fU);
			m_vCameraPos = m_vCameraPos + vUp;

			Vector3 vDiff = m_vCameraPos - m_vTargetPos;

			m_camera.transform.position = m_vCameraPos + vDiff.normalized * (2.5f + m_fCameraDistance) + m_vOriginPos;

			m_camera.transform.LookAt(m_vTargetPos + m_vOriginPos, vUp);

			if(m_iHiddenPos != nCurPos)
			{
				// Uses the last points of the window, two points ahead of nCurPos, so objects are
				// hidden before the camera reaches them.
				HiddenObjects(m_vCameraSplineArray[3] + m_vOriginPos, m_vTargetSplineArray[3] + m_vOriginPos);
				m_iHiddenPos = nCurPos;
			}
		}
	}

	/// <summary>
	/// Moves the camera using the last computed spline points without evaluating them again; the
	/// view direction does not change.
	/// </summary>
	public void UpdateCameraDistance(float fDistance)
	{
		m_fCameraDistance = fDistance;

		Vector3 vDiff = m_vCameraPos - m_vTargetPos;
		m_camera.transform.position = m_vCameraPos + vDiff.normalized * (2.5f + m_fCameraDistance) + m_vOriginPos;
	}

	public void HiddenObjects(Vector3 cameraPos, Vector3 targetPos)
	{
		float fDistance = 0.0f;

        // Sets both points to height 0.1 so the ray runs horizontally above the ground.
        cameraPos.y = targetPos.y = 0.1f;
		Vector3 vLookVector = cameraPos - targetPos;

		// Extends to where the camera actually stands, using the same 2.5 + distance offset as the
		// camera placement.
		cameraPos = cameraPos + vLookVector.normalized * (2.5f + m_fCameraDistance);

		fDistance = (cameraPos - targetPos).magnitude;

		// Casts from the target toward the camera and checks only SceneLayer colliders.
		RaycastHit[] hitInfoList = Physics.RaycastAll(targetPos, vLookVector.normalized, fDistance, 1 << LayerMask.NameToLayer("SceneLayer"));

		for(int i = 0; i < hitInfoList.Length; i++)
		{
			bool bAdd;
			GameObject pObject = hitInfoList[i].collider.gameObject;

			bAdd = true;
			// Objects already in the list are skipped, so their material is not changed a second
			// time.
			for(int j = 0; j < m_hiddenObjectList.Count; j++)
			{
				if(m_hiddenObjectList[j] == pObject)
				{
					bAdd = false;
					break;
				}
			}

			if(bAdd)
			{
				Renderer pRenderer = hitInfoList[i].collider.renderer;

                // Colliders without a renderer are neither changed nor listed.
                if (pRenderer)
				{
					pRenderer.material.shader = Shader.Find("Transparent/Diffuse");
					Color tempColor = pRenderer.material.color;
					tempColor.a = 0.4f;
					pRenderer.material.color = tempColor;

					m_hiddenObjectList.Add(pObject);

					// Draws only in the editor's Scene view.
					Debug.DrawLine(cameraPos, targetPos, Color.red);
				}
			}
		}
	}

	public void ShowHiddenObjects()
	{
		if(m_hiddenObjectList.Count > 0)
		{
			for(int i = 0; i < m_hiddenObjectList.Count; i++)
			{
				// Assigns Unlit/Texture to each listed object; clearing the list lets
				// HiddenObjects hide the same objects again later.
				m_hiddenObjectList[i].renderer.material.shader = Shader.Find("Unlit/Texture");
			}

			m_hiddenObjectList.Clear();
		}
	}
}
