/*
 * Base for characters that move along a path of points. It holds the point array, timing values
 * and the progress flags that TbCharacterManager reads to start and reset movers. Most movement
 * methods are empty virtual hooks for subclasses. Init must run before SetSplineArray, because
 * Init creates the four-slot control array. SetSplineArray copies four neighbouring path points
 * into that array, and CalcBSpline then evaluates a smooth curve over them for a parameter from 0
 * to 1.
 */
using UnityEngine;

public class TbBasicMover : TbCharacter
{
	public TbSketchObject m_sketchObj;
	public Vector3[] m_vPositionArray;
	public Vector3[] m_vSplineArray;
	public Vector3 m_vOrginPosition;
	public Vector3 m_vPosition; //원점 
	public bool m_bInterpolation = false; //progress is used.. 
	/// <summary>
	/// The manager's Update resets every mover to its start only once all movers have this set.
	/// </summary>
	public bool m_bFinished; 
	public int m_iCurPos = 0; //Gives the current starting xyz position index
	public int m_iCurSection = 0; //This value is only used for arrows. 0 means to start, 1 means to end.
	public int m_iPosCount;
	public float m_fStartTime = 0.0f;
	public float m_fTime;
	public float m_fVelocity;
	public float m_fDistance;
	public float m_fTotalTime;
	public float m_fSectionTime;
	public float m_fUnitTime;
	/// <summary>
	/// While set, the manager's Update never calls StartMove on this mover.
	/// </summary>
	public bool m_bException;

	/// <summary>
	/// StartCharacter compares this value across movers, and StartCharacterGesture writes 0 to the
	/// field directly.
	/// </summary>
	public float StartTime { 
		get { return m_fStartTime; }
		set { m_fStartTime = value; }
	}

	public override void Init ()
	{
		base.Init ();
		m_bInterpolation = false;
		m_vSplineArray = new Vector3[4];
	}

	//============
	// GET / SET 부분
	//============
	public virtual void ConnectSketchObject (TbSketchObject sketchObject, bool bChange = false, int iInitialMotion = (int)TbMotionInfo.MotionIndex.IDLE)
	{
	}

	public virtual void DeleteSketchObject (TbSketchObject sketchObject) //delete sketch
	{
	}

	//============
	// 움직임제어 부분
	//============
	public virtual void StartMove ()
	{
	}

	public virtual void WarpMove (int iPos, int iSection)
	{
	}

	public virtual void PauseMove (string motionName = null)
	{
	}

	public virtual void UpdateMove (float fDt)
	{
	}

	//============
	// moving data 부분
	//============
	public virtual void AddSectionData (int iMotion, float fHeight = 0.0f, bool bGestureEnd = true)
	{
	}

	public virtual void SetCurrentSectionData ()
	{
	}

	public virtual void StartPosition (int iPos = 0)
	{
	}

	//Pause Mode for characters(using Play and PauseCharacter(true)
	public virtual void PauseCharacter ()
	{
	}


	/// <summary>
	/// Needs idx of at least 1, since it reads idx - 1. When idx is Length - 2 or more, the array
	/// keeps the previous segment. With 6 points, idx 3 copies points 2, 3, 4 and 5, and idx 4
	/// changes nothing.
	/// </summary>
	protected void SetSplineArray (int idx)
	{
		if (idx < m_vPositionArray.Length - 2) {
			m_vSplineArray [0].Set (m_vPositionArray [idx - 1].x, m_vPositionArray [idx - 1].y, m_vPositionArray [idx - 1].z);
			m_vSplineArray [1].Set (m_vPositionArray [idx].x, m_vPositionArray [idx].y, m_vPositionArray [idx].z);
			m_vSplineArray [2].Set (m_vPositionArray [idx + 1].x, m_vPositionArray [idx + 1].y, m_vPositionArray [idx + 1].z);
			m_vSplineArray [3].Set (m_vPositionArray [idx + 2].x, m_vPositionArray [idx + 2].y, m_vPositionArray [idx + 2].z);
		}
	}

	/// <summary>
	/// Uniform cubic B-spline: the four weights are each divided by 6 and add up to 1. At fU = 0
	/// the weights are 1/6, 4/6, 1/6 and 0, so the result is (P0 + 4P1 + P2) / 6, near P1 but not
	/// on it. At fU = 1 they are 0, 1/6, 4/6 and 1/6, which matches fU = 0 for idx + 1, so
	/// consecutive segments join without a jump.
	/// </summary>
	protected void CalcBSpline (Vector3[] splineArray, out Vector3 result, float fU)
	{
		float n = 1.0f / 6.0f;
		// (1 - u) cubed weights the first point.
		float n1 = (1.0f - fU) * (1.0f - fU) * (1.0f - fU);
		float n2 = fU * fU;
		float n3 = n2 * fU;
		result.x = splineArray [0].x * (n1 * n) + splineArray [1].x * ((3.0f * n3 - 6.0f * n2 + 4) * n) + splineArray [2].x * ((-3.0f * n3 + 3.0f * n2 + 3.0f * fU + 1) * n) + splineArray [3].x * (n3 * n);
		result.y = splineArray [0].y * (n1 * n) + splineArray [1].y * ((3.0f * n3 - 6.0f * n2 + 4) * n) + splineArray [2].y * ((-3.0f * n3 + 3.0f * n2 + 3.0f * fU + 1) * n) + splineArray [3].y * (n3 * n);
		result.z = splineArray [0].z * (n1 * n) + splineArray [1].z * ((3.0f * n3 - 6.0f * n2 + 4) * n) + splineArray [2].z * ((-3.0f * n3 + 3.0f * n2 + 3.0f * fU + 1) * n) + splineArray [3].z * (n3 * n);
	}
}
