/*
 * Runs a four-stage mimic minigame between two NPCs as a state machine polled from Update. Each
 * stage the cheshire character walks a path, a notice and a gesture demo play, the player has
 * m_fLimitTime seconds to enter the matching gesture, then alice walks her path. After the fourth
 * stage both walk a final route, a notice is shown, and the run is replayed behind fades before
 * the result. SetNextState performs each state's one-time entry actions, while Update only
 * advances timers, reads completion flags and picks the next state. OnNoticeEnd and GetGesture
 * only set flags that Update reads, and Init (triggered through StartInit) must run before SetPlay
 * because it creates the characters, movers, camera anchor and fader.
 */
using UnityEngine;

public class TbCheshireCatGame : TbBasicEvent
{
	public TbNPCharacter m_alice;
	public TbNPCharacter m_cheshire;
	
	private bool m_bStartGame = false;
	/// <summary>
	/// Set through StartInit or by GameOver(false); Update consumes it once, calling Init and
	/// skipping the rest of that frame.
	/// </summary>
	private bool m_bStartInit = false;
	
	private bool m_bSuccess = false;
	private bool m_bStartCountDisplay = false;
	private bool m_bGestureDecided = false;
	/// <summary>
	/// Keeps the final notice in GAME_RESULT_PREVIEW from being shown more than once.
	/// </summary>
	private bool m_bNoticeDis = false;
	/// <summary>
	/// Set when the replay ends, so the second REPLAY_FADE_IN leads to GAME_RESULT instead of
	/// another replay.
	/// </summary>
	private bool m_bFinished = false;
	/// <summary>
	/// Seconds spent in the current state, accumulated from Time.deltaTime and reset to 0 on most
	/// transitions.
	/// </summary>
	private float m_fTime = 0;
	private float m_fGlobalTime = 0;
	/// <summary>
	/// Seconds the player has in GESTURE before the turn counts as a miss.
	/// </summary>
	private float m_fLimitTime = 5.0f;
	/// <summary>
	/// Length of the current gesture demo clip; GESTURE_ANIMATE waits about twice this.
	/// </summary>
	private float m_fAnimeTime = 0;
	
	/// <summary>
	/// Count of correct gestures, from 0 to 4; GAME_RESULT treats more than 1 as a win.
	/// </summary>
	private int m_iScore = 0;
	/// <summary>
	/// Holds 1 to 4 during play and becomes 5 after the fourth alice turn, which ends the stages.
	/// </summary>
	private int m_iStage = 0;
	
	/// <summary>
	/// Last gesture passed to GetGesture; it is not cleared between stages, only the decided flag
	/// is.
	/// </summary>
	private string m_strGestureName = null;
	
	private CHESHIRE_GAME_STATE m_currentState = CHESHIRE_GAME_STATE.IDLE;
	private TbGameUIManager m_gameUIManager;
	
	public bool StartInit
	{
		set { m_bStartInit = value; }
	}
	
	private TbCheshireCatMove m_cheshireScrt;
	private TbCheshireCatMove m_aliceScrt;
	
	public GameObject m_goCheshireMoves;
	public GameObject m_goAliceMoves;
	private GameObject[] m_goGestureAnimeArray;
	private GameObject m_goCurrentAnime;
	
	private Transform m_cameraTrans;
	
	private TbUIPlaneMesh m_fader;
	
	// Use this for initialization
	private void Start ()
	{
		// Collects the tagged gesture demo objects once and hides them; SetNextState later
		// activates one by name.
		m_goGestureAnimeArray = GameObject.FindGameObjectsWithTag("CheshireGame");
		Debug.Log("Gesture Anime Count : " + m_goGestureAnimeArray.Length);
		foreach(GameObject go in m_goGestureAnimeArray)
		{
			go.SetActive(false);
		}
	}
	
	// Update is called once per frame
	private void Update ()
	{
		TbTestText.SetText("CURRENT STATE : " + m_currentState, 0);
		TbTestText.SetText("LOCAL TIME : " + m_fTime, 1);
		
		if(m_bStartInit)
		{
			Init();
			m_bStartInit = false;
			return;
		}
		
		// Nothing below runs until SetPlay sets m_bStartGame.
		if(!m_bStartGame)
			return;
		
		switch(m_currentState)
		{
		case CHESHIRE_GAME_STATE.IDLE:
			break;
		case CHESHIRE_GAME_STATE.CHESHIRE_DANCEING:
			// Alice is turned toward the walking cheshire every frame; leaving the state depends
			// only on the walk finishing, not on the timer.
			ALookAtB(m_alice, m_cheshire);
			if(m_cheshire.m_bFinished)
			{
				m_currentState = CHESHIRE_GAME_STATE.DISPLAY_NOTICE;
				SetNextState(m_currentState);
				m_fTime = 0;
				return;
			}
			m_fTime += Time.deltaTime;
			break;
		case CHESHIRE_GAME_STATE.DISPLAY_NOTICE:
			// Set by OnNoticeEnd; after the notice closes the state waits one more second before
			// the demo.
			if(m_bStartCountDisplay)
			{
				if(m_fTime > 1)
				{
					m_currentState = CHESHIRE_GAME_STATE.GESTURE_ANIMATE;
					SetNextState(m_currentState);
					m_fTime = 0;
					m_bStartCountDisplay = false;
					return;
				}
				m_fTime += Time.deltaTime;
			}
			break;
		case CHESHIRE_GAME_STATE.GESTURE_ANIMATE:
			// For example, a 1.5 s clip is stopped and hidden once m_fTime exceeds 2.99 s.
			if(m_fTime > (m_fAnimeTime * 2 - 0.01f))
			{
				m_goCurrentAnime.GetComponent<Animation>().Stop();
				m_goCurrentAnime.SetActive(false);
				m_goCurrentAnime = null;
				m_currentState = CHESHIRE_GAME_STATE.GESTURE;
				SetNextState(m_currentState);
				m_fTime = 0;
				return;
			}
			m_fTime += Time.deltaTime;
			break;
		case CHESHIRE_GAME_STATE.GESTURE:
			// Keeps the sketch input in gesture mode on every frame of this state.
			WorldManager.SketchManager.SketchState = TBSKETCH_STATE.TSS_GESTURE;
			if(m_bGestureDecided)
			{
				// A wrong gesture only plays a sound and clears the flag; the timer keeps running,
				// so the player may retry until the limit.
				if(JudgeGesture())
				{
					WorldManager.SoundManager.Play("EFX_08", false);
					m_gameUIManager.ViewMidResult(true, 4f);
					WorldManager.SketchManager.ShowGestureButton();
					
					m_bSuccess = true;
					m_bGestureDecided = false;
					m_iScore ++;
					m_currentState = CHESHIRE_GAME_STATE.ALICE_DANCING;
					SetNextState(m_currentState);
			
					return;
				}
				else
				{
					Debug.Log("Fail to input gesture");
					WorldManager.SoundManager.Play("EFX_09", false);
					m_bGestureDecided = false;
				}
			}
			// A timeout awards no point and hands the turn to alice just as a success would.
			if(m_fTime > m_fLimitTime)
			{
				Debug.Log("Time over");
				m_gameUIManager.ViewMidResult(false, 4f);
				m_fTime = 0;
				
				m_currentState = CHESHIRE_GAME_STATE.ALICE_DANCING;
				SetNextState(m_currentState);
				
				WorldManager.SketchManager.ShowGestureButton();
				m_bSuccess = false;
					
				return;
			}
			m_fTime += Time.deltaTime;
			break;
		case CHESHIRE_GAME_STATE.ALICE_DANCING:
			ALookAtB(m_cheshire, m_alice);
			if(m_alice.m_bFinished)
			{
				// After the fourth alice walk the stage becomes 5 and the final preview starts
				// instead of a fifth round.
				m_iStage++;
				if(m_iStage == 5)
					m_currentState = CHESHIRE_GAME_STATE.GAME_RESULT_PREVIEW;
				else
					m_currentState = CHESHIRE_GAME_STATE.CHESHIRE_DANCEING;
				SetNextState(m_currentState);
				m_fTime = 0;
				return;
			}
			m_fTime += Time.deltaTime;
			break;
		case CHESHIRE_GAME_STATE.REPLAY_FADE_OUT:
			// Both fade states wait for the fader's completion flag before moving on.
			if(m_fader.m_bCompleteFade)
			{
				m_currentState = CHESHIRE_GAME_STATE.REPLAY_FADE_IN;
				SetNextState(m_currentState);
			}
			break;
		case CHESHIRE_GAME_STATE.REPLAY_FADE_IN:
			if(m_fader.m_bCompleteFade)
			{
				// The first fade-in leads to the replay; after the replay sets m_bFinished, the
				// second one leads to the result.
				if(m_bFinished)
				{
					m_currentState = CHESHIRE_GAME_STATE.GAME_RESULT;
				}
				else
				{
					m_currentState = CHESHIRE_GAME_STATE.REPLAY;
				}
				SetNextState(m_currentState);
			}
			break;
		case CHESHIRE_GAME_STATE.REPLAY:
			if(m_alice.m_bFinished && m_cheshire.m_bFinished)
			{
				m_bFinished = true;
				m_currentState = CHESHIRE_GAME_STATE.REPLAY_FADE_OUT;
				SetNextState(m_currentState);
			}
			break;
		case CHESHIRE_GAME_STATE.GAME_RESULT_PREVIEW:
			// Waits for both final walks to end and then shows notice 6 once; OnNoticeEnd takes
			// the game onward.
			if(m_alice.m_bFinished && m_cheshire.m_bFinished && !m_bNoticeDis)
			{
				m_gameUIManager.ViewNotice(6, 6);
				m_bNoticeDis = true;
			}
			break;
		case CHESHIRE_GAME_STATE.GAME_RESULT:
			break;
		}
	}
	
	/// <summary>
	/// Closing a notice starts the one-second count in DISPLAY_NOTICE or begins the replay fade in
	/// GAME_RESULT_PREVIEW; in any other state it is ignored.
	/// </summary>
	public override void OnNoticeEnd()
	{
		if(m_currentState == CHESHIRE_GAME_STATE.DISPLAY_NOTICE)
		{
			m_bStartCountDisplay = true;
		}
		else if(m_currentState == CHESHIRE_GAME_STATE.GAME_RESULT_PREVIEW)
		{
			m_currentState = CHESHIRE_GAME_STATE.REPLAY_FADE_OUT;
			SetNextState(m_currentState);
		}
	}
	
	/// <summary>
	/// Starts stage 1 with the cheshire's walk and the game music.
	/// </summary>
	public override void SetPlay()
	{
		base.SetPlay();
		
		m_bStartGame = true;
		m_iStage = 1;
		m_currentState = CHESHIRE_GAME_STATE.CHESHIRE_DANCEING;
		SetNextState(m_currentState);
		
		WorldManager.SoundManager.PlayBGM(WorldManager.BookManager.m_pageBGMLIst[5], true);
	}
	
	/// <summary>
	/// Called right after m_currentState is set; runs the one-time entry actions of the new state.
	/// </summary>
	private void SetNextState(CHESHIRE_GAME_STATE state)
	{
		if(state == CHESHIRE_GAME_STATE.CHESHIRE_DANCEING)
		{
			// Clearing the finished flag and waypoint first makes Update wait for this new walk
			// rather than the previous one.
			m_cheshire.m_bFinished = false;
			m_cheshire.m_curWayPoint = null;
			m_cheshireScrt.SetCurrentStage(m_iStage);
			m_cheshireScrt.SetStartPoint();
			m_cheshireScrt.StartCharacterMove();
		}
		else if(state == CHESHIRE_GAME_STATE.DISPLAY_NOTICE)
		{
			// Stages 1 to 3 pass stage - 1 twice, so stage 2 gives ViewNotice(1, 1); stage 4 gives
			// ViewNotice(3, 4).
			if(m_iStage == 4)
				m_gameUIManager.ViewNotice(m_iStage - 1, m_iStage);
			else
				m_gameUIManager.ViewNotice(m_iStage - 1, m_iStage - 1);
		}
		else if(state == CHESHIRE_GAME_STATE.GESTURE_ANIMATE)
		{
			m_gameUIManager.ViewNotice(5, 5);
			WorldManager.SketchManager.ShowGestureButton();
			
			string strAnimeName = string.Empty;
			// The stage selects the demo object by name; the first object in the array with that
			// name is used.
			switch(m_iStage)
			{
			case 1:
				strAnimeName = "finger_run";
				break;
			case 2:
				strAnimeName = "finger_jump";
				break;
			case 3:
				strAnimeName = "finger_dance";
				break;
			case 4:
				strAnimeName = "finger_shaketail";
				break;
			}
			foreach(GameObject go in m_goGestureAnimeArray)
			{
				if(go.name == strAnimeName)
				{
					m_goCurrentAnime = go;
					break;
				}
			}
			Debug.Log("m_currentAnime name : " + m_goCurrentAnime.name);
			
			// The clip length is stored for the timeout check in Update.
			m_fAnimeTime = m_goCurrentAnime.GetComponent<Animation>().clip.length;
			m_goCurrentAnime.SetActive(true);
			m_goCurrentAnime.GetComponent<Animation>().Play();
		}
		else if(m_currentState == CHESHIRE_GAME_STATE.GESTURE)
		{
			// Discards any gesture entered before the window opened, so only input made during
			// GESTURE is judged.
			m_bGestureDecided = false;
		}
		else if(m_currentState == CHESHIRE_GAME_STATE.ALICE_DANCING)
		{
			m_alice.m_bFinished = false;
			m_alice.m_curWayPoint = null;
			m_aliceScrt.SetCurrentStage(m_iStage);
			m_aliceScrt.SetStartPoint();
			m_aliceScrt.StartCharacterMove();
		}
		else if(m_currentState == CHESHIRE_GAME_STATE.REPLAY_FADE_OUT)
		{
			m_fader.SetFade(1, 2f);
		}
		else if(m_currentState == CHESHIRE_GAME_STATE.REPLAY_FADE_IN)
		{
			// On the first fade-in both characters are put back on the paths for the current stage
			// value (5 here) while the screen is covered; their moves start only on entering
			// REPLAY.
			if(!m_bFinished)
			{
				m_cheshire.m_bFinished = false;
				m_cheshire.m_curWayPoint = null;
				m_cheshireScrt.SetCurrentStage(m_iStage);
				m_cheshireScrt.SetStartPoint();
				m_alice.m_bFinished = false;
				m_alice.m_curWayPoint = null;
				m_aliceScrt.SetCurrentStage(m_iStage);
				m_aliceScrt.SetStartPoint();
				m_cheshireScrt.SetCharacterPositionToStartPoint();
				m_aliceScrt.SetCharacterPositionToStartPoint();
				SetCamera(m_currentState);
			}
			else
			{
				// On the second fade-in the characters are placed in fixed result poses and the
				// result camera is used.
				m_alice.transform.position = new Vector3(-4.1f, 0.5f, 4.2f);
				m_alice.transform.rotation = Quaternion.identity;
				
				m_cheshire.transform.position = new Vector3(-5f, 0.5f, 4.2f);
				m_cheshire.transform.rotation = Quaternion.identity;
				
				SetCamera(CHESHIRE_GAME_STATE.GAME_RESULT);
			}
			
			m_fader.SetFade(2, 2f);
		}
		else if(m_currentState == CHESHIRE_GAME_STATE.REPLAY)
		{
			WorldManager.SoundManager.PlayBGM(WorldManager.BookManager.m_pageBGMLIst[10], true);
			m_cheshireScrt.StartCharacterMove();
			m_aliceScrt.StartCharacterMove();
		}
		else if(m_currentState == CHESHIRE_GAME_STATE.GAME_RESULT_PREVIEW)
		{
			// The final walk always uses the stage 6 paths, whatever m_iStage holds.
			m_cheshire.m_bFinished = false;
			m_cheshire.m_curWayPoint = null;
			m_cheshireScrt.SetCurrentStage(6);
			m_cheshireScrt.SetStartPoint();
			m_alice.m_bFinished = false;
			m_alice.m_curWayPoint = null;
			m_aliceScrt.SetCurrentStage(6);
			m_aliceScrt.SetStartPoint();
			m_cheshireScrt.StartCharacterMove();
			m_aliceScrt.StartCharacterMove();
		}
		else if(m_currentState == CHESHIRE_GAME_STATE.GAME_RESULT)
		{
			WorldManager.SoundManager.PlayBGM(WorldManager.BookManager.m_pageBGMLIst[5], true);
			SetMushroom(m_iScore);
			// Two or more correct gestures out of four count as a win.
			if(m_iScore > 1)
			{
				WorldManager.SoundManager.Play("EFX_10", false);
				m_gameUIManager.ViewFinalResult(true);
				m_alice.SetAnimation("win", 1f, false);
				m_cheshire.SetAnimation("pleasure", 1f, false);
				m_cheshire.transform.rotation = Quaternion.Euler(0f, 45f, 0f);
			}
			else
			{
				WorldManager.SoundManager.Play("EFX_11", false);
				m_gameUIManager.ViewFinalResult(false);
				m_alice.SetAnimation("lose", 1f, false);
				m_cheshire.SetAnimation("idle_1_stretch", 1f, false);
				m_cheshire.transform.rotation = Quaternion.Euler(0f, -45f, 0f);
			}
		}
	}
	
	private void SetCamera(CHESHIRE_GAME_STATE state)
	{
		switch(state)
		{
		case CHESHIRE_GAME_STATE.IDLE:
			m_cameraTrans.position = new Vector3(0, 1.2f, 2.5f);
			m_cameraTrans.rotation = Quaternion.Euler(-5f, 180f, 0f);

			WorldManager.CameraManager.FollowSpeed = 5;
			WorldManager.CameraManager.SetTransformForInterpolate(m_cameraTrans);
			WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE_TRANSFORM;
			break;
		case CHESHIRE_GAME_STATE.GESTURE:
			if(m_iStage == 1)
			{
			}
			break;
		case CHESHIRE_GAME_STATE.ALICE_DANCING:
			break;
		case CHESHIRE_GAME_STATE.CHESHIRE_DANCEING:
			break;
		case CHESHIRE_GAME_STATE.REPLAY_FADE_IN:
			m_cameraTrans.position = new Vector3(0f, 5f, 5.5f);
			m_cameraTrans.rotation = Quaternion.Euler(30f, 180f, 0f);
			
			WorldManager.CameraManager.FollowSpeed = 5f;
			WorldManager.CameraManager.SetTransformForInterpolate(m_cameraTrans);
			WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE_TRANSFORM;
			break;
		case CHESHIRE_GAME_STATE.GAME_RESULT:
			m_cameraTrans.position = new Vector3(-4.25f, 1f, 5.8f);
			m_cameraTrans.rotation = Quaternion.Euler(0f, 190f, 0f);
			
			WorldManager.CameraManager.FollowSpeed = 30f;
			WorldManager.CameraManager.SetTransformForInterpolate(m_cameraTrans);
			WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE_TRANSFORM;
			break;
		}
	}
	
	/// <summary>
	/// True moves the camera to the overview, removes the characters and fires the page's end
	/// event; false removes the characters and schedules Init for the next frame with play stopped,
	/// so SetPlay must be called again. Returns bNext.
	/// </summary>
	public override bool GameOver(bool bNext)
	{
		if(bNext)
		{
			m_cameraTrans.position = new Vector3(0.0f, 11.0f, 13.0f);
			m_cameraTrans.rotation = Quaternion.Euler(40, 180, 0);
	
			WorldManager.CameraManager.FollowSpeed = 5;
			WorldManager.CameraManager.SetTransformForInterpolate(m_cameraTrans);
			WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE_TRANSFORM;
			
			WorldManager.CharacterManager.DeleteAllCharacter(false, false);
			WorldManager.BookManager.CurPageScrt.SetEvent("StoryMove_end");
		}
		else
		{
			WorldManager.CharacterManager.DeleteAllCharacter(false, false);
			m_bStartInit = true;
			m_bStartGame = false;
		}
		return bNext;
	}
	
	/// <summary>
	/// Maps the score to a mushroom count: 4 gives 3, 3 gives 2, and 0 to 2 give 1.
	/// </summary>
	private void SetMushroom(int iScore)
	{
		if(iScore > 3)
			WorldManager.BookManager.SetMushroom(3);
		else if(iScore > 2)
			WorldManager.BookManager.SetMushroom(2);
		else
			WorldManager.BookManager.SetMushroom(1);
	}
	
	/// <summary>
	/// Creates the two NPCs, attaches a mover to each, places them and the camera, prepares the
	/// fader and opens the manual. It resets the per-run flags and score but not m_iStage, which
	/// SetPlay sets.
	/// </summary>
	public override void Init ()
	{
		Debug.Log("Cheshire Init");
		m_alice = WorldManager.CharacterManager.CreateNPCCharacter(2, false) as TbNPCharacter;
		m_cheshire = WorldManager.CharacterManager.CreateNPCCharacter(12, false) as TbNPCharacter;
		
		m_bSuccess = false;
		m_bStartCountDisplay = false;
		m_bGestureDecided = false;
		m_bNoticeDis = false;
		m_bFinished = false;
		m_iScore = 0;
		
		m_aliceScrt = m_alice.gameObject.AddComponent<TbCheshireCatMove>();
		m_aliceScrt.m_currentCharacterScrt = m_alice;
		// IDs 2 and 12 match the ones TbCheshireCatMove checks to pick alice's or the cheshire's
		// move root.
		m_aliceScrt.m_iCharacterID = 2;
		m_aliceScrt.m_gameScrt = this;
		m_goAliceMoves = transform.FindChild("AliceMove").gameObject;
		
		m_cheshireScrt = m_cheshire.gameObject.AddComponent<TbCheshireCatMove>();
		m_cheshireScrt.m_currentCharacterScrt = m_cheshire;
		m_cheshireScrt.m_iCharacterID = 12;
		m_cheshireScrt.m_gameScrt = this;
		m_goCheshireMoves = transform.FindChild("CheshireMove").gameObject;
		
		m_alice.transform.position = new Vector3(-1.0f, 0.5f, -0.8f);
		m_alice.transform.localRotation = Quaternion.Euler(0, 90, 0);
		m_cheshire.transform.position = new Vector3(1.14f, 1.55f, -1.3f);
		
		m_alice.SetAnimation("idle");
		m_cheshire.SetAnimation("idle");
		
		m_cameraTrans = transform.FindChild("cameraTrans");
		m_currentState = CHESHIRE_GAME_STATE.IDLE;
		SetCamera(m_currentState);
		
		GameObject uiScene = GameObject.FindGameObjectWithTag("2DScene");
		Camera cam = uiScene.transform.FindChild("2DScene Camera").gameObject.camera;
		
		m_fader = uiScene.transform.FindChild("FadeEffector").GetComponent<TbUIPlaneMesh>();
		// Sizes the fader to the 2D camera's viewport corners only when it is not already
		// complete, then hides it.
		if(!m_fader.m_bCompleteFade)
			m_fader.SetUIPlaneMesh(cam.ViewportToWorldPoint(new Vector2(0, 1)),
										cam.ViewportToWorldPoint(new Vector2(1, 0)),
										Color.black);
		m_fader.gameObject.SetActive(false);
		
		m_gameUIManager = TbGameUIManager.GameUIManager;
		m_gameUIManager.CurrentGameNo = 6;
		m_gameUIManager.ViewManual(2);
	}
	
	/// <summary>
	/// Stores the entered gesture; Update judges it on the next frame spent in GESTURE.
	/// </summary>
	public void GetGesture(string gesture)
	{
		m_strGestureName = gesture;
		m_bGestureDecided = true;
	}
	
	/// <summary>
	/// Compares the stored gesture with the answer for the current stage, so stage 2 expects
	/// "jump"; no gesture yet, or a stage outside 1 to 4, gives false.
	/// </summary>
	public bool JudgeGesture()
	{
		if(m_strGestureName == null)
			return false;
		
		string strCorrectAnswer = string.Empty;
		switch(m_iStage)
		{
		case 1:
			strCorrectAnswer = "run";
			break;
		case 2:
			strCorrectAnswer = "jump";
			break;
		case 3:
			strCorrectAnswer = "dance";
			break;
		case 4:
			strCorrectAnswer = "shaketail";
			break;
		default:
			return false;
		}
		
		if(strCorrectAnswer == m_strGestureName)
			return true;
		return false;
	}
	
	/// <summary>
	/// Turns A to face B around the vertical axis only: the pitch from LookRotation is dropped, so
	/// a height difference does not tilt A.
	/// </summary>
	private void ALookAtB(TbNPCharacter A, TbNPCharacter B)
	{
		Quaternion targetRotation = Quaternion.LookRotation(
			B.transform.position - A.transform.position, Vector3.up);
		targetRotation = Quaternion.Euler(0f, targetRotation.eulerAngles.y, targetRotation.eulerAngles.z);
		A.transform.rotation = targetRotation;
	}
}
