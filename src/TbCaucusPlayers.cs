/*
 * Moves one racer around a looping track and tracks its laps. Each frame, Update advances along a
 * Catmull-Rom spline through 34 track points found by name in the scene. It then places the racer
 * on a middle, left or right lane anchor, and turns lane input and obstacle hits into speed and
 * animation changes. CheckCollision only flags a hit; the next Update resolves it through
 * CollisionHandling, which may pause movement for the length of an animation. Laps are counted
 * from the angle around the world origin between the start point and the current position, and
 * LateUpdate asks the manager for a winner once the count reaches its maximum. Init, run from
 * Awake or InitValues, must come before SetStartPosition.
 */
using UnityEngine;

public class TbCaucusPlayers : MonoBehaviour
{
	/// <summary>
	/// ID 2 becomes ALICE, gets the follow camera and the full collision reactions; 5 to 8 become
	/// RAT, EAGLE, DUCK and PARROT. Any other value sets no character state and no max speed.
	/// </summary>
	public int m_iCharacterID;
	/// <summary>
	/// Index of the current spline segment. UpdatePosition wraps it to 0 on reaching m_iPosCount -
	/// 3, which is 31 with 34 points.
	/// </summary>
	private int m_iCurPos;
	private int m_iPosCount;
	/// <summary>
	/// Laps done. CalcRunningAngle raises it when the angle wraps, and LateUpdate compares it with
	/// the manager's maximum.
	/// </summary>
	public int m_iTurnningCount;
	/// <summary>
	/// Set by CheckCollision: 1 Stone, 2 Puddle, 3 Mushroom_1, 4 Mushroom_2.
	/// </summary>
	private int m_iCollisionType;

	public TbCaucusGame m_manager;

	/// <summary>
	/// TbNPCharacter on this same object, used for animations and jumps.
	/// </summary>
	private TbNPCharacter m_player;
	private TbNPCharacter m_character;

	private CAUCAS_CHA_STATE m_playerState;
	/// <summary>
	/// Holds a lane (MIDDLE, LEFT, RIGHT) or a CHANGE_TO_ state while the racer slides between
	/// lanes.
	/// </summary>
	private CAUCAS_POS_STATE m_playerPosState;
	private CAUCAS_POS_STATE m_prevPosState;

	public CAUCAS_CHA_STATE PlayerState
	{
		get { return m_playerState; }
		set { m_playerState = value; }
	}

	public CAUCAS_POS_STATE PlayerPosState
	{
		get { return m_playerPosState; }
		set { m_playerPosState = value; }
	}

	public CAUCAS_POS_STATE PrevPosState
	{
		get { return m_prevPosState; }
		set { m_prevPosState = value; }
	}

	/// <summary>
	/// Public, but Init replaces it with 34 positions read from TrackPos_0 to TrackPos_33.
	/// </summary>
	public Vector3[] m_vPositionArray;
	private Vector3 m_vPlayerPosition;
	/// <summary>
	/// Spline point of the first segment, before any per-character offset; CalcRunningAngle
	/// measures lap angles from it.
	/// </summary>
	private Vector3 m_vStartPosition;

	public TbNPCharacter Character
	{
		set { m_character = value; }
	}

	private bool m_bStartRunning;
	/// <summary>
	/// Pending hit, set by CheckCollision and cleared by Update once handled.
	/// </summary>
	private bool m_bCollision;
	/// <summary>
	/// While set, the racer does not move, and m_fLocalTime counts up to m_fStopTime.
	/// </summary>
	private bool m_bIsStop;
	/// <summary>
	/// Once set, Update forces max speed and speed rate to zero every frame; this class only ever
	/// sets it.
	/// </summary>
	public bool m_bStuckByMushroom;
	public bool m_bActByCollision;
	/// <summary>
	/// Blocks another Stone fall until LateUpdate has counted 10 seconds.
	/// </summary>
	private bool m_bFallDown;

	public bool IsRunning
	{
		set
		{
			m_bStartRunning = value;
		}

		get
		{
			return m_bStartRunning;
		}
	}

	private float m_fGlobalTime;		// 전체 진행 시간
	private float m_fAccumTime;			// 구간별 진행 시간
	/// <summary>
	/// With the defaults it is 1.0 / 1.0 = 1.0; m_fAccumTime grows by deltaTime * m_fSpeed, so one
	/// segment takes 1 / m_fSpeed seconds.
	/// </summary>
	private float m_fUnitTime;			// 구간별 시간간격
	private float m_fUnitLength;		// 구간별 거리간격
	private float m_fSpeed;				// 속도
	private float m_fVelocity;			// 진행속도
	private float m_fChangeSpeedRate;
	/// <summary>
	/// Lerp factor from m_fMinSpeed to m_fMaxSpeed, raised each moving frame by Update.
	/// </summary>
	private float m_fSpeedRate;
	private float m_fMaxSpeed;
	private float m_fMinSpeed;
	/// <summary>
	/// Length of the current pause; zero means no timed pause.
	/// </summary>
	private float m_fStopTime;
	private float m_fLocalTime;
	/// <summary>
	/// Time spent in a side lane, compared with m_fRecoverTime (1.5 s).
	/// </summary>
	private float m_fLocalTime2;
	private float m_fRecoverTime;
	private float m_fRunningAngle;		// 진행각
	private float m_fPrevRunningAngle;	// 이전 진행각
	public float m_fTotalAngle;		// 전체 진행각도

	private float m_fUnCollisionTime;
	/// <summary>
	/// Last animation started by SetPlayerMotionForSpeed, so the same one is not restarted every
	/// frame.
	/// </summary>
	private string m_prevMotion;
	private Transform m_playerMidTrans;
	private Transform m_playerLeftTrans;
	private Transform m_playerRightTrans;

	public GameObject m_goDustEffect;
	public GameObject m_goJumpEffect;
	public GameObject m_goBumpEffect;
	public GameObject m_goDownEffect;
	public GameObject m_goPuddleEffect;

	void Awake()
	{
		Init();
	}

	void Update()
	{
		// A pending hit takes the whole frame; a pause comes next; only otherwise does the racer
		// move.
		if (m_bStartRunning)
		{
			if (m_bCollision)
			{
				CollisionHandling();
				m_bCollision = false;
			}
			else if (m_bIsStop)
			{
				// The pause ends on the first frame m_fLocalTime passes m_fStopTime; for example,
				// a 1.2 s falldown clip ends the pause after about 1.2 s of frames.
				if (m_fStopTime != 0.0f && m_fStopTime < m_fLocalTime)
				{
					m_bIsStop = false;
					m_fMinSpeed = 0.0f;
					m_fLocalTime = 0.0f;
					m_fStopTime = 0.0f;

					// After a Stone fall the racer walks again with its max speed restored. Min
					// speed and rate are already zero, so it speeds up from rest.
					if (m_iCollisionType == 1)
					{
						m_player.SetAnimation("walk", 1.0f, false);
						SetMaxSpeedForCharacter(m_iCharacterID);
						m_bActByCollision = false;
						return;
					}

					// After a mushroom bump the racer stands idle and stays stuck from then on.
					if (m_iCollisionType == 3 || m_iCollisionType == 4)
					{
						m_player.SetAnimation("idle", 1.0f, false);
						m_bStuckByMushroom = true;
						m_bActByCollision = false;
					}
				}
				m_fLocalTime += Time.deltaTime;
			}
			else
			{
				if (m_bStuckByMushroom)
				{
					m_fMaxSpeed = 0.0f;
					m_fSpeedRate = 0.0f;
				}

				// Speed is Mathf.Lerp(min, max, rate); for example, a puddle gives min 0.2 and max
				// 2.0, so a rate of 0.5 gives 1.1.
				m_fSpeed = SetPlayerSpeed(m_fMinSpeed, m_fMaxSpeed, m_fSpeedRate);
				SetPlayerMotionForSpeed(m_fSpeed);
				UpdatePosition();

				// ID 2 ramps the rate by 0.5 per second and the others by 0.3. The rate can pass 1
				// by one step before being clamped next frame, but Mathf.Lerp clamps its factor
				// anyway.
				if (2 == m_iCharacterID)
				{
					if (m_fSpeedRate > 1.0f)
						m_fSpeedRate = 1.0f;
					else
						m_fSpeedRate += Time.deltaTime * 0.5f;
				}
				else
				{
					if (m_fSpeedRate > 1.0f)
						m_fSpeedRate = 1.0f;
					else
						m_fSpeedRate += Time.deltaTime * 0.3f;
				}

				// Non-ALICE racers slide back to the middle after more than 1.5 s in a side lane.
				if (m_playerState != CAUCAS_CHA_STATE.ALICE)
				{
					if (m_playerPosState == CAUCAS_POS_STATE.LEFT || m_playerPosState == CAUCAS_POS_STATE.RIGHT)
					{
						if (m_fLocalTime2 > m_fRecoverTime)
						{
							m_playerPosState = CAUCAS_POS_STATE.CHANGE_TO_MIDDLE;
							m_fLocalTime2 = 0.0f;
							return;
						}
						m_fLocalTime2 += Time.deltaTime;
					}
				}
			}
		}
	}

	void LateUpdate()
	{
		if (m_bStartRunning)
		{
			// Exact equality, so the check fires on the frame the lap count reaches the manager's
			// maximum; the return skips the fall-down timer for that frame.
			if (m_iTurnningCount == m_manager.m_iMaxTurnningCount)
			{
				m_manager.CheckWinner();
				m_bStartRunning = false;
				return;
			}
			m_fGlobalTime += Time.deltaTime;
		}

		if (m_bFallDown)
		{
			// Counted even when not running, so the 10 s guard runs out during pauses too.
			m_fUnCollisionTime += Time.deltaTime;
			if (m_fUnCollisionTime > 10.0f)
			{
				m_bFallDown = false;
				m_fUnCollisionTime = 0.0f;
			}
		}
	}

	// 초기값 세팅
	private void Init()
	{
		m_fGlobalTime = 0.0f;
		m_iCurPos = 0;
		m_fSpeed = 1.5f;
		m_fUnitLength = 1.0f;
		m_fVelocity = 1.0f;
		// Seconds per segment at speed 1.
		m_fUnitTime = m_fUnitLength / m_fVelocity;
		m_fMaxSpeed = 0.0f;
		m_fMinSpeed = 0.0f;
		m_fStopTime = 0.0f;
		m_fRecoverTime = 1.5f;
		m_fRunningAngle = 0.0f;
		m_iTurnningCount = 0;
		m_fPrevRunningAngle = 0.0f;
		m_player = transform.GetComponent<TbNPCharacter>();

		m_vPositionArray = new Vector3[34];

		// GameObject.Find returns null for a missing name, so a missing anchor or track point
		// throws here.
		m_playerMidTrans = GameObject.Find("PosMiddle").transform;
		m_playerLeftTrans = GameObject.Find("PosLeft").transform;
		m_playerRightTrans = GameObject.Find("PosRight").transform;

		m_iPosCount = m_vPositionArray.Length;
		for (int i = 0; i < m_iPosCount; ++i)
			m_vPositionArray[i] = GameObject.Find("TrackPos_" + i.ToString()).transform.position;
	}

	// 각 캐릭터 시작 포지션 설정
	public void SetStartPosition()
	{
		Debug.Log("Set Player Start Position : " + m_iCharacterID);

		// 보간경로 설정
		Vector3 [] vPosArray;
		// Builds the spline control points for segment m_iCurPos + 1; a factor of 0 gives that
		// segment's start point.
		TbCalcSpline.SetSplineArray(out vPosArray, m_vPositionArray, m_iCurPos + 1);
		TbCalcSpline.CalcCatmul(vPosArray, out m_vPlayerPosition, 0.0f);
		
		// Faces from track point 0 toward the spline start.
		Quaternion qRot = Quaternion.LookRotation(m_vPlayerPosition - m_vPositionArray[0], Vector3.up);
		
		transform.parent.localPosition = Vector3.zero;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		m_vStartPosition = m_vPlayerPosition;
		// Each character's offset matches the one SetPositionForPlayerState adds every frame, so
		// the racer does not jump when it starts moving.
		switch (m_iCharacterID)
		{
		case 2:
			transform.position = m_vPlayerPosition;
			m_playerState = CAUCAS_CHA_STATE.ALICE;
			// The follow camera is set up only for the ALICE racer.
			TbWorldManager.WorldManager.CameraManager.FollowType = 2;
			TbWorldManager.WorldManager.CameraManager.FollowDis = 3.0f;
			TbWorldManager.WorldManager.CameraManager.FollowSpeed = 3.0f;
			TbWorldManager.WorldManager.CameraManager.FollowHeight = 1.5f;
			TbWorldManager.WorldManager.CameraManager.Target = gameObject;
			TbWorldManager.WorldManager.CameraManager.CameraState = CAMERA_STATE.FOLLOW;
			break;
		case 5:
			m_vPlayerPosition = m_vPlayerPosition + new Vector3(0.6f, 0.0f, -0.1f);
			transform.position = m_vPlayerPosition;
			m_playerState = CAUCAS_CHA_STATE.RAT;
			break;
		case 6:
			m_vPlayerPosition = m_vPlayerPosition + new Vector3(-0.4f, 0.0f, 0.5f);
			transform.position = m_vPlayerPosition;
			m_playerState = CAUCAS_CHA_STATE.EAGLE;
			break;
		case 7:
			m_vPlayerPosition = m_vPlayerPosition + new Vector3(1.0f, 0.0f, 0.5f);
			transform.position = m_vPlayerPosition;
			m_playerState = CAUCAS_CHA_STATE.DUCK;
			break;
		case 8:
			m_vPlayerPosition = m_vPlayerPosition + new Vector3(-0.1f, 0.0f, 1.0f);
			transform.position = m_vPlayerPosition;
			m_playerState = CAUCAS_CHA_STATE.PARROT;
			break;
		default:
			break;
		}
		transform.rotation = qRot;

		m_playerPosState = CAUCAS_POS_STATE.MIDDLE;

		SetMaxSpeedForCharacter(m_iCharacterID);
	}

	// 이펙트 초기화
	public void InitCharacterEffect()
	{
		// Moves the dust effect under the manager's alice object, 0.2 above its origin.
		if (null != m_goDustEffect && null != m_goJumpEffect && null != m_manager)
		{
			m_goDustEffect.transform.parent = m_manager.m_alice.transform;
			m_goDustEffect.transform.localPosition = new Vector3(0.0f, 0.2f, 0.0f);
		}
	}

	public void SetCharacterEffect(int iMode, bool bOn)
	{
		GameObject go = null;
		Vector3 pos = Vector3.zero;

		// Mode 1 toggles the one lasting dust effect; modes 2 to 5 clone an effect prefab.
		switch (iMode)
		{
		case 1:		// Dust
			m_goDustEffect.SetActive(bOn);
			break;
		case 2:		// Jump
			go = Instantiate(m_goJumpEffect) as GameObject;
			pos = transform.position + Vector3.up * 0.1f;
			break;
		case 3:		// Puddle
			go = Instantiate(m_goPuddleEffect) as GameObject;
			pos = transform.position;
			break;
		case 4:		// Down
			go = Instantiate(m_goDownEffect) as GameObject;
			pos = transform.position;
			break;
		case 5:		// Bump
			go = Instantiate(m_goBumpEffect) as GameObject;
			pos = transform.position + Vector3.up * 0.5f;
			break;
		default:
			break;
		}
		// Showing a one-shot effect hides the dust and places the clone at the chosen spot.
		if (1 != iMode && bOn)
		{
			m_goDustEffect.SetActive(false);

			go.SetActive(true);
			go.transform.position = pos;
		}

	}
	
	// bool Type Effect
	public void SetCharacterEffect(bool bJump, bool bOn)
	{
		// A jump always spawns a clone; the dust is then shown only when bOn is false.
		if (bJump == true)
		{
			GameObject goJumpClone = Instantiate(m_goJumpEffect) as GameObject;
			goJumpClone.transform.position = transform.position + Vector3.up * 0.1f;
			goJumpClone.SetActive(true);
			m_goDustEffect.SetActive(!bOn);
		}
		else
			m_goDustEffect.SetActive(bOn);
	}

	private void UpdatePosition()
	{
		// Once a segment's time is used up, moves to the next one and restarts the fraction. Past
		// segment 30 it returns to 0, which makes the track a loop.
		if (m_fAccumTime > m_fUnitTime)
		{
			m_iCurPos++;
			if (m_iCurPos >= m_iPosCount - 3)
			{
				m_iCurPos = 0;
				m_fAccumTime = 0.0f;
			}
			else
			{
				m_fAccumTime = 0.0f;
			}
		}

		// Fraction through the segment; for example, an accumulated 0.25 with a unit time of 1.0
		// gives 0.25.
		float fRate = m_fAccumTime / m_fUnitTime;

		if (fRate > 1.0f)  fRate = 1.0f;
		if (fRate < 0.0f)  fRate = 0.0f;

		// PlayerState에 따른 Position을 다르게 설정해 줌
		Vector3[] array;
		TbCalcSpline.SetSplineArray(out array, m_vPositionArray, m_iCurPos + 1);
		TbCalcSpline.CalcCatmul(array, out m_vPlayerPosition, fRate);
		
		// Turns smoothly from one segment's direction to the next one's as the fraction grows.
		Quaternion qRot1 = Quaternion.LookRotation(array[2] - array[1], Vector3.up);
		Quaternion qRot2 = Quaternion.LookRotation(array[3] - array[2], Vector3.up);
		Quaternion qRot = Quaternion.Slerp(qRot1, qRot2, fRate);
		
		// Must run before the lane step: it moves the lane anchors, which the lane step then
		// copies into the racer's position.
		SetPositionForPlayerState(m_playerState, m_vPlayerPosition, qRot);
		
		SetPositionForPlayerPosState(m_playerPosState);
		m_fTotalAngle = CalcRunningAngle(transform.position);
		// Advanced after positioning, so the time counted this frame takes effect next frame.
		m_fAccumTime += Time.deltaTime * m_fSpeed;
	}

	private void SetPositionForPlayerState(CAUCAS_CHA_STATE state, Vector3 vPos, Quaternion qRot)
	{
		// Shifts the spline point by the character's fixed world offset, puts the middle anchor
		// there, and sets the side anchors along the facing's right axis: 0.8 apart for ALICE, 0.7
		// for the others.
		switch (state)
		{
		case CAUCAS_CHA_STATE.ALICE:
			m_playerMidTrans.transform.position = m_vPlayerPosition;
			m_playerLeftTrans.transform.localPosition = m_playerMidTrans.transform.position - qRot * Vector3.right * 0.8f;
			m_playerRightTrans.transform.localPosition = m_playerMidTrans.transform.position + qRot * Vector3.right * 0.8f;
			break;
		case CAUCAS_CHA_STATE.RAT:
			m_vPlayerPosition = m_vPlayerPosition + new Vector3(0.6f, 0.0f, -0.1f);
			m_playerMidTrans.transform.position = m_vPlayerPosition;
			m_playerLeftTrans.transform.localPosition = m_playerMidTrans.transform.position - qRot * Vector3.right * 0.7f;
			m_playerRightTrans.transform.localPosition = m_playerMidTrans.transform.position + qRot * Vector3.right * 0.7f;
			break;
		case CAUCAS_CHA_STATE.EAGLE:
			m_vPlayerPosition = m_vPlayerPosition + new Vector3(-0.4f, 0.0f, 0.5f);
			m_playerMidTrans.transform.position = m_vPlayerPosition;
			m_playerLeftTrans.transform.localPosition = m_playerMidTrans.transform.position - qRot * Vector3.right * 0.7f;
			m_playerRightTrans.transform.localPosition = m_playerMidTrans.transform.position + qRot * Vector3.right * 0.7f;
			break;
		case CAUCAS_CHA_STATE.DUCK:
			m_vPlayerPosition = m_vPlayerPosition + new Vector3(1.0f, 0.0f, 0.5f);
			m_playerMidTrans.transform.position = m_vPlayerPosition;
			m_playerLeftTrans.transform.localPosition = m_playerMidTrans.transform.position - qRot * Vector3.right * 0.7f;
			m_playerRightTrans.transform.localPosition = m_playerMidTrans.transform.position + qRot * Vector3.right * 0.7f;
			break;
		case CAUCAS_CHA_STATE.PARROT:
			m_vPlayerPosition = m_vPlayerPosition + new Vector3(-0.1f, 0.0f, 1.0f);
			m_playerMidTrans.transform.position = m_vPlayerPosition;
			m_playerLeftTrans.transform.localPosition = m_playerMidTrans.transform.position - qRot * Vector3.right * 0.7f;
			m_playerRightTrans.transform.localPosition = m_playerMidTrans.transform.position + qRot * Vector3.right * 0.7f;
			break;
		default:
			break;
		}

		transform.rotation = qRot;
	}

	// PosState에 따른 Position을 다르게 설정해 줌
	public void SetPositionForPlayerPosState(CAUCAS_POS_STATE state)
	{
		switch (state)
		{
		// The lerp factor grows by 0.5 per second from 0, so each step covers a larger part of the
		// gap that remains. Within 0.1 units (squared distance 0.01) the racer snaps to the anchor
		// and the lane settles.
		case CAUCAS_POS_STATE.CHANGE_TO_MIDDLE:
			transform.position = Vector3.Lerp(transform.position, m_playerMidTrans.position, m_fChangeSpeedRate);
			
			m_fChangeSpeedRate += Time.deltaTime * 0.5f;
			
			if (((transform.position) - (m_playerMidTrans.position)).sqrMagnitude <= 0.01f)
			{
				transform.position = m_playerMidTrans.position;
				m_fChangeSpeedRate = 0.0f;
				m_playerPosState = CAUCAS_POS_STATE.MIDDLE;
			}
			break;
		case CAUCAS_POS_STATE.CHANGE_TO_LEFT:
			transform.position = Vector3.Lerp(gameObject.transform.position, m_playerLeftTrans.position, m_fChangeSpeedRate);
			
			m_fChangeSpeedRate += Time.deltaTime * 0.5f;
			
			if (((gameObject.transform.position) - (m_playerLeftTrans.position)).sqrMagnitude <= 0.01f)
			{
				transform.position = m_playerLeftTrans.position;
				m_fChangeSpeedRate = 0.0f;
				m_playerPosState = CAUCAS_POS_STATE.LEFT;
			}
			break;
		case CAUCAS_POS_STATE.CHANGE_TO_RIGHT:
			transform.position = Vector3.Lerp(gameObject.transform.position, m_playerRightTrans.position, m_fChangeSpeedRate);
			
			m_fChangeSpeedRate += Time.deltaTime * 0.5f;
			
			if (((gameObject.transform.position) - (m_playerRightTrans.position)).sqrMagnitude <= 0.01f)
			{
				transform.position = m_playerRightTrans.position;
				m_fChangeSpeedRate = 0.0f;
				m_playerPosState = CAUCAS_POS_STATE.RIGHT;
			}
			break;
		// Settled lanes copy the anchor each frame, so the racer follows the anchors as they move.
		case CAUCAS_POS_STATE.MIDDLE:
			transform.position = m_playerMidTrans.position;
			break;
		case CAUCAS_POS_STATE.LEFT:
			transform.position = m_playerLeftTrans.position;
			break;
		case CAUCAS_POS_STATE.RIGHT:
			transform.position = m_playerRightTrans.position;
			break;

		}
	}
	
	public void SetMaxSpeedForCharacter(int iCharacterID)
	{
		// Unknown IDs leave m_fMaxSpeed as it was.
		switch (iCharacterID)
		{
		case 2:
			m_fMaxSpeed = 2.0f;
			break;
		case 5:
			m_fMaxSpeed = 1.45f;
			break;
		case 6:
			m_fMaxSpeed = 1.6f;
			break;
		case 7:
			m_fMaxSpeed = 1.25f;
			break;
		case 8:
			m_fMaxSpeed = 1.15f;
			break;
		default:
			break;
		}
	}
	
	public void Input(CAUCAS_POS_STATE state)
	{
		// Input is ignored while a lane change is under way, so a change always finishes before
		// the next one starts.
		if (m_playerPosState != CAUCAS_POS_STATE.CHANGE_TO_MIDDLE && m_playerPosState != CAUCAS_POS_STATE.CHANGE_TO_LEFT && m_playerPosState != CAUCAS_POS_STATE.CHANGE_TO_RIGHT)
		{
			m_prevPosState = m_playerPosState;
			m_playerPosState = DecidePlayerState(state);
			m_fChangeSpeedRate = 0.0f;
			// The sound plays only when the lane state really changes, not when pressing toward a
			// side the racer is already on.
			if (m_prevPosState != m_playerPosState)
			{
				TbWorldManager.WorldManager.SoundManager.Play("EFX_17_02", false);
			}
		}
	}

	public CAUCAS_POS_STATE DecidePlayerState(CAUCAS_POS_STATE state)
	{
		// Moving toward a side goes one lane at a time: RIGHT from LEFT heads to the middle, and
		// from MIDDLE to the right. Any other input, or a previous state that is not a settled
		// lane, returns LEFT.
		CAUCAS_POS_STATE newState = CAUCAS_POS_STATE.LEFT;
		switch(state)
		{
		case CAUCAS_POS_STATE.RIGHT:
			switch (m_prevPosState)
			{
			case CAUCAS_POS_STATE.LEFT:
				newState = CAUCAS_POS_STATE.CHANGE_TO_MIDDLE;
				break;
			case CAUCAS_POS_STATE.MIDDLE:
				newState = CAUCAS_POS_STATE.CHANGE_TO_RIGHT;
				break;
			case CAUCAS_POS_STATE.RIGHT:
				newState = CAUCAS_POS_STATE.RIGHT;
				break;
			}
			break;
		case CAUCAS_POS_STATE.LEFT:
			switch (m_prevPosState)
			{
			case CAUCAS_POS_STATE.LEFT:
				newState = CAUCAS_POS_STATE.LEFT;
				break;
			case CAUCAS_POS_STATE.MIDDLE:
				newState = CAUCAS_POS_STATE.CHANGE_TO_LEFT;
				break;
			case CAUCAS_POS_STATE.RIGHT:
				newState = CAUCAS_POS_STATE.CHANGE_TO_MIDDLE;
				break;
			}
			break;
		default:
			Debug.Log("Invalid Input");
			break;
		}

		return newState;
	}

	private float SetPlayerSpeed(float fMin, float fMax, float fRate)
	{
		float speed = 0.0f;

		// Mathf.Lerp clamps fRate to 0..1.
		speed = Mathf.Lerp(fMin, fMax, fRate);

		return speed;
	}

	public bool CheckCollision(string sType)
	{
		// A known hit is only flagged here. Update handles it on the next frame and then clears the
		// flag. Any other type flags nothing.
		if (sType == "Stone") { m_iCollisionType = 1; m_bCollision = true; return true; }
		else if (sType == "Puddle") { m_iCollisionType = 2; m_bCollision = true; return true; }
		else if (sType == "Mushroom_1") { m_iCollisionType = 3; m_bCollision = true; return true; }
		else if (sType == "Mushroom_2") { m_iCollisionType = 4; m_bCollision = true; return true; }

		return false;
	}

	private void CollisionHandling()
	{
		if (false == m_bCollision)
			return;

		// Only ID 2 falls, splashes or bumps; the others jump or sidestep instead.
		if (2 == m_iCharacterID)	
		{
			if (m_iCollisionType == 1)
			{
				if (false == m_bFallDown)
				{
					SetCharacterEffect(4, true);
					SetCharacterEffect(1, false);
					m_player.SetAnimation("falldown", 1.0f, false);
					// The pause lasts as long as the legacy Animation's falldown clip.
					m_fStopTime = m_player.animation["falldown"].length;
					m_bIsStop = true;
					m_fMinSpeed = 0.0f;
					m_fSpeedRate = 0.0f;
					m_bActByCollision = true;
					m_bFallDown = true;

					if (TbResourceManager.ResourceManager.m_bIsKorean)
						TbWorldManager.WorldManager.SoundManager.Play("EFX_75", false);
					else
						TbWorldManager.WorldManager.SoundManager.Play("EFX_75_eng", false);
				}

			}
			else if (m_iCollisionType == 2)
			{
				// A puddle causes no pause: the speed restarts from 0.2 and ramps back toward the
				// max.
				SetCharacterEffect(3, true);
				m_fMinSpeed = 0.2f;
				SetMaxSpeedForCharacter(m_iCharacterID);
				m_fSpeedRate = 0.0f;
			}
			else
			{
				// Both mushroom types bump and pause for the bump clip's length; Update then marks
				// the racer stuck.
				SetCharacterEffect(5, true);
				m_bIsStop = true;
				m_player.SetAnimation("bump", 1.0f, false);
				m_fStopTime = m_player.animation["bump"].length;
				m_fMinSpeed = 0.0f;
				m_fSpeedRate = 0.0f;
				m_bActByCollision = true;
			}
		}
		else
		{
			// A Stone makes other racers jump. Mushroom_1 sends them toward the left anchor and
			// Mushroom_2 toward the right, whatever their current lane.
			if (m_iCollisionType == 1)
			{
				m_player.Jump();
			}
			else if (m_iCollisionType == 3)
			{
				m_playerPosState = CAUCAS_POS_STATE.CHANGE_TO_LEFT;
			}
			else if (m_iCollisionType == 4)
			{
				m_playerPosState = CAUCAS_POS_STATE.CHANGE_TO_RIGHT;
			}

			SetMaxSpeedForCharacter(m_iCharacterID);
		}
	}
	private void SetPlayerMotionForSpeed(float fSpeed)
	{
		string motion = null;

		// Thresholds: exactly 0 is idle, below 0.7 is walk, anything else is run; for example, 1.1
		// runs.
		if (fSpeed == 0.0f)
		{
			motion = "idle";

		}
		else if (fSpeed < 0.7f)
		{
			motion = "walk";

		}
		else
		{
			motion = "run";
		}

		if (m_prevMotion != motion)
		{
			m_player.SetAnimation(motion, 1.0f, false);
			m_prevMotion = motion;

			// For ALICE, the dust shows only while running.
			if (2 == m_iCharacterID)
			{
				if ("run" == motion)
				{
					SetCharacterEffect(1, true);
					
				}
				else
				{
					SetCharacterEffect(1, false);
				}
			}
		}
	}
	
	public void StartRunning(bool bStart)
	{
		// Same effect as the IsRunning setter.
		m_bStartRunning = bStart;
	}
	
	public float CalcRunningAngle(Vector3 vPos)
	{
		float fTotalAngle = 0;

		// Keeps the previous frame's angle so a wrap past 360 can be seen.
		if (m_fPrevRunningAngle != m_fRunningAngle)
		{
			m_fPrevRunningAngle = m_fRunningAngle;
		}
		
		// Vector3.Angle treats both points as vectors from the world origin, so it gives 0 to 180
		// around the origin.
		m_fRunningAngle = Vector3.Angle(m_vStartPosition, vPos);
		// On one side of the start direction the angle is mirrored, which gives a full 0 to 360
		// sweep.
		if (ClockwisePositiveXZPanel(m_vStartPosition, Vector3.zero, vPos) > 0.0f)
		{
			m_fRunningAngle = 360.0f - m_fRunningAngle;
		}
		// A drop of over 300 degrees means the racer crossed the start direction, for example 355
		// to 3 (-352). This is ignored in the first 10 s, so the start does not count as a lap.
		if (m_fRunningAngle - m_fPrevRunningAngle < -300 && m_fGlobalTime > 10.0f)
		{
			m_iTurnningCount += 1;
			
			if (gameObject.name.Contains("alice"))
				m_manager.SetLapTexture(m_iTurnningCount);
		}
		
		// For example, 2 laps and 90 degrees gives 810, which the manager can use to compare
		// racers.
		fTotalAngle = 360 * m_iTurnningCount + m_fRunningAngle;
		return fTotalAngle;
	}
	
	// 점의 판별식.
	private float ClockwisePositiveXZPanel(Vector3 a, Vector3 b, Vector3 c)
	{
		// Half the signed area of triangle a, b, c in the XZ plane; its sign tells which side of
		// line a-b the point c lies on.
		return ((a.x - c.x) * (b.z - c.z) - (a.z - c.z) * (b.x - c.x)) / 2;
	}

	public void InitValues()
	{
		// Resets timers, speeds, the segment and the lap count, and reads the track points again.
		// Running, pause, stuck and speed rate flags keep their values.
		Init();
	}
}
