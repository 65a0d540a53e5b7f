/*
 * Moves the racing player along a looping track built from 36 scene marker positions, advancing
 * one segment per accumulated unit of time and sampling a spline between markers each frame.
 * SetReady(true) arms a one-shot setup in the next Update (Init, StartPosition, camera follow),
 * after which the per-frame logic runs only while the referee's event is playing. Collisions
 * reported through CheckCollision halt movement for an animation's length via PlayerSpeedControl,
 * then speed ramps back toward 1. Swipes or Input pick lane changes through DecidePlayerState, and
 * UpdatePosition glides the player to the left, middle or right anchor and re-parents it there.
 */
using UnityEngine;

public class TbRacingPlayerMove : MonoBehaviour 
{
	private bool   m_bMoveLeft;
	private bool   m_bMoveRight;
	private bool   m_bJump;
	private bool   m_bInput;
	private bool   m_bIsJump;
	private bool   m_bPlayerCollision;
	public bool    m_bStuckMushroom;
	private bool   m_bSetReady;
	
	private Transform m_vPlayerLeft;
	private Transform m_vPlayerRight;
	public Transform m_vPlayerMiddle;
	
	private PLAYER_POSITION m_playerState;
	private PLAYER_POSITION m_prevState;
	
	private Vector3 m_vTouchStart;
	private Vector3 m_vTouchEnd;
	public Vector3[] m_vPositionArray;
	private Vector3 m_vPlayerPosition;
	
	private TbRacingRefree m_refree;
	
	/// <summary>
	/// Number of track markers, fixed at 36 by Init; StartPosition does nothing if it is below 1.
	/// </summary>
	private int    m_iPosCount;
	private int    m_iCurPos;
	private int    m_iInputType;
	private int    m_iCollisionType;
	
	/// <summary>
	/// Progress within the current segment; UpdatePosition advances the segment once it passes
	/// m_fUnitTime.
	/// </summary>
	private float  m_fAccumTime;
	private float  m_fUnitTime;
	private float  m_fUnitLength;
	private float  m_fSpeed;
	private float  m_fVelocity;
	private float  m_fMinSpeed;
	/// <summary>
	/// Shared by two timers: the acceleration ramp when moving, and elapsed stop time during a
	/// collision. CheckCollision and PlayerSpeedControl reset it to 0 so each use starts fresh.
	/// </summary>
	private float  m_fSpeedRate;
	private float  m_fChangeSpeedRate;
	
	private TbCharacter m_player;
	
	//--------------------------------------------------
	// Property
	//--------------------------------------------------
	public bool PlayerCollision
	{
		set { m_bPlayerCollision = value;}
	}
	
	//--------------------------------------------------
	// Method
	//--------------------------------------------------
	
	void Init()
	{
		Debug.Log ("Player Init");
		
		// The "as" cast yields null if the current page event is not a TbRacingRefree, and the
		// next line would then throw.
		m_refree = (TbWorldManager.WorldManager.BookManager.CurPageScrt.m_currentEvent) as TbRacingRefree;
		
		m_iCurPos = 0;
		m_player = m_refree.m_alice;
		m_fSpeed = 1.5f;
		m_fUnitLength = 1f;
		m_fVelocity = 1f;
		// With length 1 and velocity 1 each track segment lasts one unit of accumulated time.
		m_fUnitTime = m_fUnitLength / m_fVelocity;
		
		m_fSpeedRate = 0f;
		m_fChangeSpeedRate = 0f;
		m_fMinSpeed = 0f;
		
		m_bInput = false;
		m_iInputType = 0;

		m_bIsJump = false;
		m_bPlayerCollision = false;
		
		m_vPlayerMiddle = m_refree.m_vPlayerMiddle;
		m_vPlayerLeft = m_refree.m_vPlayerLeft;
		m_vPlayerRight = m_refree.m_vPlayerRight;

		// Parenting to the middle anchor makes the player follow it as UpdatePosition moves the
		// anchor.
		this.gameObject.transform.parent = m_vPlayerMiddle;
		m_playerState = PLAYER_POSITION.MIDDLE;
		
		m_vPositionArray = new Vector3[36];
		m_iPosCount = m_vPositionArray.Length;
		
		for (int i=0; i<m_iPosCount; i++)
		{
			// Markers must be named TrackPos_0 to TrackPos_35; GameObject.Find returns null for a
			// missing one, so reading .transform would throw.
			m_vPositionArray[i] = GameObject.Find("TrackPos_" + i).transform.position;
		}
		
		// Clearing the flag makes the setup in Update run once per SetReady(true).
		m_bSetReady = false;
	}
	
	void Awake()
	{
	}
	
	void Start()
	{	
	}
	
	void Update () 
	{	
		if (m_bSetReady)
		{
			Debug.Log ("Player Ready!");
			Init();
			
			StartPosition();
			
			TbWorldManager.WorldManager.CameraManager.FollowType = 2;
			TbWorldManager.WorldManager.CameraManager.FollowDis = 3f;
			TbWorldManager.WorldManager.CameraManager.FollowSpeed = 3f;
			TbWorldManager.WorldManager.CameraManager.FollowHeight = 1.5f;
			TbWorldManager.WorldManager.CameraManager.Target = m_vPlayerMiddle.gameObject;
			TbWorldManager.WorldManager.CameraManager.CameraState = CAMERA_STATE.FOLLOW;
		}

		if (m_refree != null && m_refree.m_bIsPlayingEvent)
		{
			// 충돌시
			if (m_bPlayerCollision)
			{
				// 부딪혔을 때
				if (m_iCollisionType == 1)
				{
					// During a collision the player is not moved; PlayerSpeedControl returns 0
					// when the stop ends, so the recovery ramp begins from a minimum speed of 0.
					m_fMinSpeed = PlayerSpeedControl(0f, 1f, true, m_player.animation["falldown"].length);
				}
				// 버섯뛰기 뛰었을 때
				else if (m_iCollisionType == 2)
				{
					m_fMinSpeed = PlayerSpeedControl
						(0f, 1f, true, m_player.animation["bump"].length);
				}
			}
			
			// 충돌이 없을 때
			else
			{
				// 버섯에 안걸렸을 때
				if (!m_bStuckMushroom)
				{
				// Speed eases from m_fMinSpeed to 1 as m_fSpeedRate grows: it climbs by deltaTime
				// while speed is under 0.1, then by half that, and is pinned at 1 once full speed
				// is reached.
				m_fSpeed = Mathf.Lerp(m_fMinSpeed, 1f, m_fSpeedRate);
					m_player.SetMoveMotionSpeed(m_fSpeed);
				
					if (m_fSpeed < 0.1f)
					{
						m_fSpeedRate += Time.deltaTime;
					}
					else if (m_fSpeed >= 1f)
					{
						m_fSpeedRate = 1f;
					}
					else
					{
						m_fSpeedRate += Time.deltaTime * 0.5f;
					}
				}
				else
				{
					// Stuck on a mushroom the player stops, but UpdatePosition still runs so lane
					// changes keep animating.
					m_fSpeed = 0f;
					m_player.SetMoveMotionSpeed(m_fSpeed);
				}
					
				UpdatePosition();
			}
		}
		
	}
	
	void StartPosition()
	{
		if (m_iPosCount < 1)
		{
			return;
		}
		
		Debug.Log ("Set Player Start Position");
		Vector3[] vSplinePos;
		// Control points are taken around m_iCurPos + 1; sampling at 0 gives the start point of
		// the first segment.
		TbCalcSpline.SetSplineArray(out vSplinePos, m_vPositionArray, m_iCurPos + 1);
		TbCalcSpline.CalcCatmul(vSplinePos, out m_vPlayerPosition, 0f);
		
		// Faces the player from the first marker toward the computed start point.
		Quaternion rot = Quaternion.LookRotation(m_vPlayerPosition - m_vPositionArray[0], Vector3.up);
		
		this.gameObject.transform.localPosition = Vector3.zero;
		m_vPlayerMiddle.transform.position = m_vPlayerPosition;
		m_vPlayerMiddle.transform.rotation = rot;
	}
	
	void UpdatePosition()
	{
		if (m_fAccumTime > m_fUnitTime)
		{
			m_iCurPos++;
			// The lap wraps when m_iCurPos reaches 33 (36 - 3); if the referee reports the game
			// over, the player is declared winner and this frame's movement is skipped.
			if (m_iCurPos >= m_iPosCount - 3)
			{
				m_refree.AddTurningCount(1);

				if(m_refree.CheckEndGame())
				{
					m_refree.SetWinner("Alice");
					return;
				}
				m_iCurPos = 0;
				m_fAccumTime = 0f;
			}
			else
			{
				m_fAccumTime = 0f;
			}
		}

		// Fraction of the current segment, clamped to 0..1 for the spline and rotation blend.
		float fRate = m_fAccumTime / m_fUnitTime;
		
		if (fRate > 1f)
		{
			fRate = 1f; 
		}
		else if (fRate < 0f)
		{
			fRate = 0f;
		}
		
		Vector3[] vSplinePosition;
		TbCalcSpline.SetSplineArray(out vSplinePosition, m_vPositionArray, m_iCurPos + 1);
		
		TbCalcSpline.CalcCatmul(vSplinePosition, out m_vPlayerPosition, fRate);
		
		// Heading blends from the direction of point 1 to 2 toward that of point 2 to 3, so the
		// turn is smooth across the segment; the array must hold at least four points.
		Quaternion rot1 = Quaternion.LookRotation(vSplinePosition[2] - vSplinePosition[1], Vector3.up);
		Quaternion rot2 = Quaternion.LookRotation(vSplinePosition[3] - vSplinePosition[2], Vector3.up);
		Quaternion rot = Quaternion.Slerp(rot1, rot2, fRate);	
		
		m_vPlayerMiddle.transform.rotation = rot;	
		m_vPlayerLeft.transform.rotation = rot;
		m_vPlayerRight.transform.rotation = rot;		
		
		m_vPlayerMiddle.transform.position = m_vPlayerPosition;
		// Side anchors sit 1 unit left and right of the middle anchor along its rotated right
		// axis.
		m_vPlayerLeft.transform.localPosition = m_vPlayerMiddle.transform.position - (rot * Vector3.right) * 1f;
		m_vPlayerRight.transform.localPosition = m_vPlayerMiddle.transform.position + (rot * Vector3.right) * 1f;
		
		if (m_playerState == PLAYER_POSITION.MIDDLE)
		{
		}
		else if (m_playerState == PLAYER_POSITION.LEFT)
		{
		}
		else if (m_playerState == PLAYER_POSITION.RIGHT)
		{
		}
		else if (m_playerState == PLAYER_POSITION.CHANGE_TO_MIDDLE)
		{
			// Lerp's t grows by half of deltaTime per frame; Lerp clamps t at 1, so at 60 fps the
			// player reaches the anchor within about 120 frames.
			this.gameObject.transform.position = 
				Vector3.Lerp(this.gameObject.transform.position, m_vPlayerMiddle.position, m_fChangeSpeedRate);
			m_fChangeSpeedRate += Time.deltaTime * 0.5f;
			
			// A squared distance of 0.01 means within 0.1 units; the player then snaps under the
			// target anchor and the lane state settles.
			if ((this.gameObject.transform.position - m_vPlayerMiddle.position).sqrMagnitude <= 0.01f)
			{
				this.gameObject.transform.parent = m_vPlayerMiddle;
				m_fChangeSpeedRate = 0f;
				m_playerState = PLAYER_POSITION.MIDDLE;
			}
		}
		else if (m_playerState == PLAYER_POSITION.CHANGE_TO_LEFT) 
		{
			this.gameObject.transform.position = 
				Vector3.Lerp(this.gameObject.transform.position, m_vPlayerLeft.position, m_fChangeSpeedRate);
			m_fChangeSpeedRate += Time.deltaTime * 0.5f;
			
			if ((this.gameObject.transform.position - m_vPlayerLeft.position).sqrMagnitude <= 0.01f)
			{
				this.gameObject.transform.parent = m_vPlayerLeft;
				m_fChangeSpeedRate = 0f;
				m_playerState = PLAYER_POSITION.LEFT;
			}
		}
		else if (m_playerState == PLAYER_POSITION.CHANGE_TO_RIGHT) 
		{
			this.gameObject.transform.position = 
				Vector3.Lerp(this.gameObject.transform.position, m_vPlayerRight.position, m_fChangeSpeedRate);
			m_fChangeSpeedRate += Time.deltaTime * 0.5f;
			
			if ((this.gameObject.transform.position - m_vPlayerRight.position).sqrMagnitude <= 0.01f)
			{
				this.gameObject.transform.parent = m_vPlayerRight;
				m_fChangeSpeedRate = 0f;
				m_playerState = PLAYER_POSITION.RIGHT;
			}
		}
		
		// At speed 1 and 60 fps this adds 0.025 per frame, so one segment takes about 40 frames.
		float fPlayerDelta = Time.deltaTime * 1.5f;
		m_fAccumTime += fPlayerDelta * m_fSpeed;
	}
	
	void On_TouchStart(Gesture gesture)
	{
		m_vTouchStart = gesture.position;
	}
	
	void On_TouchDown(Gesture gesture)
	{	
	}
	
	void On_TouchUp(Gesture gesture)
	{
		m_vTouchEnd = gesture.position;
		
		if (m_refree != null && m_refree.m_bIsPlayingEvent)
		{
			// Swipes are ignored while a lane change is still in progress.
			if (m_playerState != PLAYER_POSITION.CHANGE_TO_LEFT 
				&& m_playerState != PLAYER_POSITION.CHANGE_TO_MIDDLE 
				&& m_playerState != PLAYER_POSITION.CHANGE_TO_RIGHT)
			{
				m_bInput = true;
				m_iInputType = DecideInput();
			}	
		}
	}
	
	int DecideInput()
	{
		int result = 0;
		
		// The vector points from the touch end back to the start, so an upward swipe gives an
		// angle near 90, a rightward swipe near 180 and a leftward swipe near 0 degrees from
		// Vector3.right.
		Vector3 v = m_vTouchStart - m_vTouchEnd;
		float angle = Vector3.Angle(v, Vector3.right);
		
		// 점프
		if (m_vTouchStart.y - m_vTouchEnd.y < 0  && angle > 60 && angle < 120)
		{
			m_player.Jump();
			Debug.Log ("Player Jump");
		}
		// 우측
		else if (m_vTouchStart.x - m_vTouchEnd.x < 0 && angle >= 160 && angle <= 180)
		{
			// The current lane is stored first because DecidePlayerState reads m_prevState to pick
			// the transition.
			m_prevState = m_playerState;
			m_playerState = DecidePlayerState(PLAYER_POSITION.RIGHT);
		}
		// 좌측
		else if (m_vTouchStart.x - m_vTouchEnd.x > 0 && angle <= 20 && angle >= 0)
		{
			m_prevState = m_playerState;
			m_playerState = DecidePlayerState(PLAYER_POSITION.LEFT);
		}
		
		m_fChangeSpeedRate = 0f;
		m_vTouchStart = Vector3.zero;
		m_vTouchEnd = Vector3.zero;
		
		// Always returns 0; the chosen action is applied through the calls above.
		return result;
	}
	
	/// <summary>
	/// Non-touch entry point with the same in-transition guard as On_TouchUp.
	/// </summary>
	public void Input(PLAYER_POSITION pos)
	{
		if (m_playerState != PLAYER_POSITION.CHANGE_TO_LEFT 
			&& m_playerState != PLAYER_POSITION.CHANGE_TO_MIDDLE 
			&& m_playerState != PLAYER_POSITION.CHANGE_TO_RIGHT)
		{
			m_prevState = m_playerState;
			m_playerState = DecidePlayerState(pos);
			
			m_fChangeSpeedRate = 0f;
			m_vTouchStart = Vector3.zero;
			m_vTouchEnd = Vector3.zero;
		}
	}
	
	PLAYER_POSITION DecidePlayerState(PLAYER_POSITION input)
	{
		// NONE is returned for any input other than LEFT or RIGHT, or when m_prevState is not a
		// settled lane.
		PLAYER_POSITION result = PLAYER_POSITION.NONE;
		
		if (input == PLAYER_POSITION.RIGHT) 
		{
			// A swipe right from the left lane returns to the middle; from the middle it starts
			// moving right; already right it stays.
			if (m_prevState == PLAYER_POSITION.LEFT)
			{
				result = PLAYER_POSITION.CHANGE_TO_MIDDLE;
			}
			else if (m_prevState == PLAYER_POSITION.MIDDLE)
			{
				result = PLAYER_POSITION.CHANGE_TO_RIGHT;
			}
			else if (m_prevState == PLAYER_POSITION.RIGHT) 
			{
				result = PLAYER_POSITION.RIGHT;
			}
		}
		else if (input == PLAYER_POSITION.LEFT) 
		{
			if (m_prevState == PLAYER_POSITION.RIGHT)
			{
				result = PLAYER_POSITION.CHANGE_TO_MIDDLE;
			}
			else if (m_prevState == PLAYER_POSITION.MIDDLE)
			{
				result = PLAYER_POSITION.CHANGE_TO_LEFT;
			}
			else if (m_prevState == PLAYER_POSITION.LEFT)
			{
				result = PLAYER_POSITION.LEFT;
			}
		}
		return result;
	}
	
	public void CheckCollision(string sType)
	{
		// Resetting m_fSpeedRate restarts it as the stop timer for PlayerSpeedControl; an
		// unrecognized type keeps the previous m_iCollisionType.
		m_bPlayerCollision = true;
		m_fSpeedRate = 0f;
		
		if (sType == "Stone")
		{
			m_iCollisionType = 1;
		}
		else if (sType == "Mushroom")
		{
			m_iCollisionType = 2;
		}
	}
	
	// fStopTime = 이벤트 타임
	public float PlayerSpeedControl(float fMin, float fMax = 1f, bool isStop = false, float fStopTime = 0)
	{
		// stone or mushroom
		if (isStop)
		{
			// The rate is 0 only on the first frame of a stop, so the fall or bump animation
			// starts once.
			if (m_fSpeedRate == 0)
			{
				if (m_iCollisionType == 1)
				{
					m_player.SetAnimation("falldown", 1f, false);
				}
				else if (m_iCollisionType == 2)
				{
					m_player.SetAnimation("bump", 1f, false);
				}
			}
			
				
			// While stop time is below fStopTime the player stays at speed 0 and time accumulates;
			// once it is reached the collision clears and the rate is reset for the acceleration
			// ramp.
			if (m_fSpeedRate < fStopTime)
			{
				m_fSpeed = 0f;
				m_fSpeedRate += Time.deltaTime;
			}
			else
			{
				m_bPlayerCollision = false;
				m_fSpeedRate = 0f;
				if (m_iCollisionType == 1)
				{
					m_player.SetAnimation(5);
				}
				else
				{
					m_player.SetAnimation("idle", 1f, false);
				}
				return 0f;
			}
		}
		else
		{
			// Without a stop the speed holds at fMin until m_fSpeedRate reaches fStopTime.
			if (m_fSpeedRate < fStopTime)
			{
				m_fSpeed = fMin;
			}
			else 
			{
				m_bPlayerCollision = false;
				m_fSpeedRate = 0f;
				return fMin;
			}
		}
		
		return fMin;
	}
	
	public void SetReady(bool bReady)
	{
		// Update runs the one-shot setup on the next frame this flag is true.
		m_bSetReady = bReady;
	}
}
