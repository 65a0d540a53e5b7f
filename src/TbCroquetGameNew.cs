/*
 * Runs a turn-based croquet mini-game between Alice, who is played through on-screen gauges, and
 * the Queen, whose shots are scripted, as a state machine stepped once per frame by Update.
 * Setting StartInit makes the next frame run Init, and SetPlay then sets m_bStart so Update
 * advances through aiming, power, swing, hit, flight, walking-hedgehog and result states, with
 * notice detours in the stage 1 tutorial. Every transition goes through SetNextState, which zeroes
 * the shared timer m_fTime and the button flag and does the one-time setup for the entered state.
 * Gauge presses come back through ButtonHit, and SetProperValue turns them into fixed power and
 * angle values. The hedgehog scripts get a back-reference at Init and report through their own
 * flags, which Update polls, and through the public GoalIn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TbCroquetGameNew : TbBasicEvent
{
	private bool m_bStart;
	
	/// <summary>
	/// Reflects m_bGoalIn, which GoalIn sets and GoToNextStage clears.
	/// </summary>
	public bool IsGoalIn
	{
		get{return m_bGoalIn;}
	}
	
	/// <summary>
	/// Write-only switch: setting it true makes the next Update call Init and do nothing else that
	/// frame; GameOver(false) sets the same field to restart the game.
	/// </summary>
	public bool StartInit
	{
		set{m_bStartInit = value;}
	}
	
	/// <summary>
	/// Current FSM state; only SetNextState performs the entry setup, so assigning this field alone
	/// changes which Update branch runs without preparing the state.
	/// </summary>
	private CROQUET_STATE_NEW m_currentState;
	/// <summary>
	/// State before the last transition; the DISPLAY_NOTICE entry reads it to pick which notice to
	/// show, and OnNoticeEnd reads it to decide where play resumes.
	/// </summary>
	private CROQUET_STATE_NEW m_prevStaste;
	
	/// <summary>
	/// Launch impulse magnitude in HIT_VIEW. ButtonHit briefly stores the raw 0..1 gauge value
	/// here, then SetProperValue replaces it with a stage constant such as 9, 13 or 6; the Queen's
	/// value comes from SetQueenAI.
	/// </summary>
	public float m_fPower;
	/// <summary>
	/// Init copies this into m_fPower; with no initializer it is 0.
	/// </summary>
	private float m_fMinPower;
    private float m_fMaxPower = 14f;
	
	/// <summary>
	/// Launch elevation in degrees, used as a rotation about the X axis on the shot direction; like
	/// m_fPower it holds a raw gauge value only until SetProperValue runs.
	/// </summary>
	public float m_fAngle;
    private float m_fMaxAngle = 70f;
	private float m_fMinAngle = 5f;
	/// <summary>
	/// Normalized time (0..1) in the swing clip at which the ball is struck; SetStartPosition sets
	/// it to 0.3 for Alice or 0.31 for the Queen before every turn.
	/// </summary>
	private float m_fHitTime;
	
	/// <summary>
	/// Per-state timer zeroed by each SetNextState. It is usually seconds, but in SWING_VIEW it
	/// holds the swing clip's normalized time, and in POWER_VIEW it restarts at each gauge
	/// reversal.
	/// </summary>
	private float m_fTime;
	/// <summary>
	/// Seconds the hedgehog has lain still in HIT_VIEW without reaching the net; reaching 2 ends
	/// the shot as too short and resets it to 0.
	/// </summary>
	private float m_fFieldTime;
	/// <summary>
	/// Seconds since play started; no state logic runs until it passes 1.
	/// </summary>
	private float m_fGlobalTime;
	/// <summary>
	/// Length of the result pose animation chosen in the SWING_RESULT_VIEW entry; that state waits
	/// this long plus 0.5 s before the next turn.
	/// </summary>
	private float m_fPoseTime;
	
	private float m_fLinePos;
	
	/// <summary>
	/// Stage 1 to 3. Stage 1 is a single tutorial shot for Alice, and stage 3 with a goal ends the
	/// game.
	/// </summary>
	[SerializeField]
	private int m_iStage;
	/// <summary>
	/// Turns Alice has finished in the current stage without a goal. ChangeTurn increments it,
	/// GoalIn zeroes it, and it sets her points as 3 minus this count.
	/// </summary>
	[SerializeField]
	private int m_iAliceHitNum;
	/// <summary>
	/// Queen's finished turns in the stage; it selects her scripted shot in SetQueenAI.
	/// </summary>
	[SerializeField]
	private int m_iQueenHItNum;
	
	/// <summary>
	/// Accumulated only by GoalIn in stages 2 and 3. CheckWinner compares the two scores, and
	/// Alice's score alone sets the mushroom reward.
	/// </summary>
	private int m_iAliceScore;
	private int m_iQueenScore;
	
	private bool m_bGoalIn;
	/// <summary>
	/// True while stage 1 runs; notices then replace the normal next states. The IDLE entry sets
	/// it, and the last tutorial notice clears it.
	/// </summary>
	private bool m_bIsTutorial;
	
	private bool m_bIncreaseValue;
	
	private bool m_bIsAliceTurn = true;
	/// <summary>
	/// Set by ButtonHit once a gauge value is taken; SetNextState clears it, so each press advances
	/// only one state.
	/// </summary>
	private bool m_bIsBtnHit;
	
	public bool m_bOutofField;
	/// <summary>
	/// Set when the shot stops short of the net; the result entry and OnNoticeEnd clear it again.
	/// </summary>
	private bool m_bTooShort;
	/// <summary>
	/// Direction of the power-gauge sweep: true rises from 0 to 1, false falls back; it flips
	/// whenever the value leaves 0..1.
	/// </summary>
	private bool m_bPingPongPower = true;
	
	/// <summary>
	/// Keeps the swing sound to one play per swing; it is cleared when SWING_VIEW hands over to
	/// HIT_VIEW.
	/// </summary>
	private bool m_bIsSoundPlay;
	private bool m_bIsBGMPlay;
	private bool m_bStartInit;
	
	private bool m_bDisplayNotice;
    /// <summary>
    /// True once ShowNPC has created the spectators; passing it back into ShowNPC stops later calls
    /// from creating them again. Init clears it.
    /// </summary>
    private bool m_bInitNPC;

    /// <summary>
    /// Whether the last angle and power presses landed in the stage's target window; set by
    /// ButtonHit, and both true count as a successful turn in the result.
    /// </summary>
    private bool m_bOkForAngle;
    private bool m_bOkForPower;
    	
	/// <summary>
	/// True while the walking model replaces the ball in HEDGEHOG_WALK.
	/// </summary>
	private bool m_bHedgeHogWalk;
	
	/// <summary>
	/// OVER or UNDER for a press outside the window, written only by CheckInRange on a miss;
	/// SetProperValue reads it only when the matching ok flag is false.
	/// </summary>
	private CROQUET_HIT_STATE m_powerState;
	private CROQUET_HIT_STATE m_angleState;
	
	
	
	/// <summary>
	/// Holds the parent objects of the seven spectator NPCs that ShowNPC creates and places.
	/// </summary>
	public List<GameObject> m_goNPCList;
	
	
	private Vector3 m_vHedgehogDropPos;
	private Vector3 m_vHedgehogDropPos_2;
	/// <summary>
	/// End points of the walking hedgehog's straight path: start is the ball's resting x,z at
	/// height 0.5, and end is one unit further along -x and +z.
	/// </summary>
	private Vector3 m_vHedgehogStart;
	private Vector3 m_vHedgehogEnd;
	
	/// <summary>
	/// Z of the current stage's goal plus 2, set when a stage's first shot is placed; CheckLimit
	/// compares the ball's z against it.
	/// </summary>
	private float m_fLimit;

		
	/// <summary>
	/// Components added onto the two characters in Init; the result logic sets their move target
	/// and start-motion flag, and SetMove(false) stops them.
	/// </summary>
	private TbCroquetAlice m_aliceScrt;
	private TbCroquetQueen m_queenScrt;
	
	/// <summary>
	/// One ball per side: ChangeTurn gives Alice ball 1 and the Queen ball 2, so each side's next
	/// shot starts where its own ball stopped.
	/// </summary>
	private TbCroquetObject m_hedgehogScrt;
	private TbCroquetObject m_hedgehogScrt_2;
	/// <summary>
	/// The active ball's script; Update polls its m_bIsHit, m_bIsHitNet and m_bMoveObj flags to
	/// move through the flight states.
	/// </summary>
	[SerializeField]
	private TbCroquetObject m_currentHedgehogScrt;
	
	private TbNPCharacter m_alice;
	private TbNPCharacter m_queen;
	private TbNPCharacter m_narrator;
	/// <summary>
	/// The character who is hitting this turn; the spectators, the camera and the swing animation
	/// are placed or played relative to it.
	/// </summary>
	public TbNPCharacter m_currentCharacterScrt;
	
	
	
	
	/// <summary>
	/// Name of the clip the IDLE state waits out before moving on; it is set to "swing_ready" on
	/// entry.
	/// </summary>
	private string m_strCurrentMotion;
	
	private GameObject m_goGoal_1;
	private GameObject m_goGoal_2;
	private GameObject m_goGoal_3;
	/// <summary>
	/// Found by name only while the field is null, hidden for the match, and shown again by
	/// GameOver(true).
	/// </summary>
	private GameObject m_goGoalPost;
	
	private GameObject m_goHedgehog;
	private GameObject m_goHedgehog_2;

	/// <summary>
	/// The active ball object, kept in step with m_currentHedgehogScrt by GoToNextStage and
	/// ChangeTurn.
	/// </summary>
	[SerializeField]
	private GameObject m_goCurrentHedgehog;
	private GameObject m_goBtn;
	
	public GameObject m_goNet;

	private GameObject m_goBarricade_1;

	private GameObject m_goHedgehogEffect_bound;
	private GameObject m_goHedgehogEffect_hit;
	private GameObject m_goHedgehogEffect_change;
	
	private GameObject m_goWalkingHedgehog;

	/// <summary>
	/// Child transform used as a target pose: methods move it, then hand it to the camera manager
	/// to interpolate toward.
	/// </summary>
	private Transform m_cameraTrans;
	
	/// <summary>
	/// Gauge widgets created fresh on each of Alice's aim and power phases; their callback is
	/// ButtonHit.
	/// </summary>
	private TbProtractor m_protractor;	
	private TbPowerGauge m_powerGauge;
	
	private TbCharacterTalk m_narratorTalk;
	
	private TbGameUIManager m_gameUIManager;
	
	private Camera m_uiCamera;
	
	/// <summary>
	/// Quads for round, hit-count and score art; m_roundMesh is built by SetUI, and SetTextureForUI
	/// swaps their textures.
	/// </summary>
	private TbUIPlaneMesh m_hitNumMesh;
	private TbUIPlaneMesh m_roundMesh;
	private TbUIPlaneMesh m_scoreMesh;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
        // Init gets a frame to itself: returning here means the first state step sees fully set-up
        // references on the next frame.
        if(m_bStartInit)
		{
			Init();
			m_bStartInit = false;
			return;
		}

		// Nothing runs until SetPlay sets m_bStart; GameOver clears it again.
		if(m_bStart)
		{
			//For Test
			TbTestText.SetText("POWER GAGE : " + m_fPower , 0);
			TbTestText.SetText("ANGLE GAGE : " + m_fAngle , 1);
			TbTestText.SetText("CURRENT STATE : " + m_currentState , 2);
			TbTestText.SetText("LOCAL TIME : " + m_fTime , 3);
			TbTestText.SetText("ALICE SCORE : " + m_iAliceScore , 4);
			TbTestText.SetText("QUEEN SCORE : " + m_iQueenScore , 5);
			TbTestText.SetText("ALICE HITNUM : " + m_iAliceHitNum , 6);
			TbTestText.SetText("QUEEN HITNUM : " + m_iQueenHItNum , 7);
			TbTestText.SetText("GOAL : " + m_bGoalIn , 8);
			
			// Plays page BGM index 3 once on the first started frame after SetPlay's index 4
			// request; Init clears the guard so a restart plays it again.
			if(!m_bIsBGMPlay)
			{
				WorldManager.SoundManager.PlayBGM(WorldManager.BookManager.m_pageBGMLIst[3],true);
				m_bIsBGMPlay = true;
				
			}

			// One-second grace period before any state logic runs.
			if(m_fGlobalTime > 1f)
			{
				if(m_currentState == CROQUET_STATE_NEW.IDLE)
				{
					// A zero timer means IDLE's entry setup has not run in this pass, so it is run
					// here; the increment below then makes later frames wait out the swing_ready
					// clip.
					if(m_fTime != 0f)
					{
						//Play swing_ready motion.
						//after play the motion ang go to next case.
						if(m_fTime > m_currentCharacterScrt.animation[m_strCurrentMotion].length)
						{
							m_prevStaste = m_currentState;

							// Stage 1 always goes to a tutorial notice. Stage 2 shows a notice on
							// the first turn of either side, when either hit count is still 0.
							// Stage 3 goes straight to aiming.
							if(m_iStage == 1)
							{
								m_currentState = CROQUET_STATE_NEW.DISPLAY_NOTICE;

							}
							else if(m_iStage == 2)
							{
								if(m_iAliceHitNum == 0 || m_iQueenHItNum == 0)
								{
									m_currentState = CROQUET_STATE_NEW.DISPLAY_NOTICE;
								}
								else
								{
									m_currentState = CROQUET_STATE_NEW.ANGLE_VIEW;
								}
							}
							else
							{
								m_currentState = CROQUET_STATE_NEW.ANGLE_VIEW;
							}
							
							SetNextState(m_currentState);
							Debug.Log("Go to Next State : " + m_currentState);
							return;
						}
					}
					else
					{
						SetNextState(m_currentState);
					}
					m_fTime += Time.deltaTime;
				
				}
				else if(m_currentState == CROQUET_STATE_NEW.ANGLE_VIEW)
				{
					// Alice waits for a gauge press. The Queen gets her scripted angle and power
					// each frame and swings after 2 seconds, without the power phase.
					if(m_bIsAliceTurn)
					{

						if(m_bIsBtnHit)
						{
							// In the tutorial the aim press leads to a notice, and OnNoticeEnd
							// then opens the power gauge.
							if(m_bIsTutorial)
							{
								m_prevStaste = m_currentState;
								m_currentState = CROQUET_STATE_NEW.DISPLAY_NOTICE;
							}
							else
							{
								m_prevStaste = m_currentState;
								m_currentState = CROQUET_STATE_NEW.POWER_VIEW;
							}
							SetNextState(m_currentState);
							return;
						}
						//Button Check
						//if HIT button pressed, go to next state
					}
					else
					{
						SetQueenAI(m_iStage, m_iQueenHItNum);
						
						//2sec after set angle and power
						if(m_fTime > 2)
						{
							m_currentState = CROQUET_STATE_NEW.SWING_VIEW;
							
							SetNextState(m_currentState);
							return;
						}
						m_fTime += Time.deltaTime;
					}
					
				}
				else if(m_currentState == CROQUET_STATE_NEW.POWER_VIEW)
				{
					if(m_powerGauge)
					{
						// The gauge sweeps 0 to 1 in fCycle seconds, then back, 3 s in stage 1
						// down to 1 s in stage 3. In stage 2 with the sweep rising, 1 s gives 0.5;
						// just past 2 s the value exceeds 1, the direction flips and the timer
						// restarts, so the next frame shows slightly under 1 and falls.
						float fNormalizedTime;
						float fCycle = 0;
						
						if(m_iStage == 1)
						{
							fCycle = 3;
						}
						else if(m_iStage == 2)
						{
							fCycle = 2;
						}
						else
						{
							fCycle = 1;
						}
						
						
                        if(m_bPingPongPower)
                        {
                            fNormalizedTime = m_fTime/fCycle;
                        }
                        else
                        {
                            fNormalizedTime = 1f - m_fTime / fCycle;
                        }
						
						m_powerGauge.SetGauge(fNormalizedTime);
						
						m_fTime += Time.deltaTime;
						
						// The out-of-range value has already been drawn this frame; only later
						// frames use the new direction.
						if(fNormalizedTime > 1f || fNormalizedTime < 0f)
						{
							m_bPingPongPower = !m_bPingPongPower;
							m_fTime = 0;
						}
					}
					
					//Get Power
					//if HIT button is pressed, then save current value
					//Go to next state
					if(m_bIsBtnHit)
					{
						m_prevStaste = m_currentState;
						SetProperValue(m_bOkForAngle,m_bOkForPower,m_iStage);
                        Debug.Log("Power Ok : " + m_bOkForPower + ", Angle OK : " + m_bOkForAngle);
						m_currentState = CROQUET_STATE_NEW.SWING_VIEW;
						SetNextState(m_currentState);
				
					}
			
				}
				else if(m_currentState == CROQUET_STATE_NEW.SWING_VIEW)
				{
					
					// Here the timer tracks the swing clip's normalized time, so m_fHitTime is a
					// fraction of the clip, not seconds.
					if(m_bIsAliceTurn)
					{
						m_fTime = m_alice.animation["swing"].normalizedTime;
					}
					else
					{
						m_fTime = m_queen.animation["swing"].normalizedTime;
					}
					if(m_fTime > 0.4f && !m_bIsSoundPlay)
					{
						WorldManager.SoundManager.Play("EFX_42",false);
						m_bIsSoundPlay = true;	
					}
					
					// At the strike point the animation is frozen, and HIT_VIEW applies the
					// impulse.
					if(m_fTime >= m_fHitTime)
					{
						m_currentCharacterScrt.PauseMotion();
						m_prevStaste = m_currentState;
						m_currentState = CROQUET_STATE_NEW.HIT_VIEW;
						SetNextState(m_currentState);
						m_bIsSoundPlay = false;
						return;
					}

					//Play Stick swing motion
					//When motion ends, chane the state
					
				}
				else if(m_currentState == CROQUET_STATE_NEW.HIT_VIEW)
				{
					//Add hedgehog from old position to saved position
					//Keep moving until hedgehog stop
					//if hedgehog hits the net, save the position and stop.
					if(!m_currentHedgehogScrt.m_bIsHit && m_fTime > 0.07f)
					{
						Quaternion rot = Quaternion.AngleAxis(m_fAngle, Vector3.right);
						m_goCurrentHedgehog.rigidbody.AddForce(rot * Vector3.forward * (-m_fPower),ForceMode.Impulse);
						
						m_goCurrentHedgehog.GetComponent<Rigidbody>().useGravity = true;
						m_currentCharacterScrt.PauseMotion();
						m_currentHedgehogScrt.m_bIsHit = true;
						
						//Set Camera
						SetCamera(m_currentState);
						return;
					}
					
					// After a 1 s flight window, reaching the net moves to FIELD_VIEW. Otherwise,
					// once the ball script clears m_bMoveObj, 2 more seconds at rest end the turn
					// as too short.
					if(m_fTime > 1f)
					{
						if(m_currentHedgehogScrt.m_bIsHitNet)
						{
							m_prevStaste = m_currentState;
							
							m_currentState = CROQUET_STATE_NEW.FIELD_VIEW;
							
							SetNextState(m_currentState);
							return;
						}
						else
						{
							if(!m_currentHedgehogScrt.m_bMoveObj)
							{
								if(m_fFieldTime > 2f)
								{
									Debug.Log("Do not hit the net");
									m_bTooShort = true;
									WorldManager.CameraManager.SetCameraChange(false);
									
									m_prevStaste = m_currentState;
									if(m_bIsTutorial)
									{
										m_currentState = CROQUET_STATE_NEW.DISPLAY_NOTICE;
									}
									else
									{
										m_currentState = CROQUET_STATE_NEW.SWING_RESULT_VIEW;		
									}

									
									SetNextState(m_currentState);
									m_fFieldTime = 0f;
									return;
								}
								m_fFieldTime += Time.deltaTime;
							}
							
						}	
					
					}

					m_fTime += Time.deltaTime;

					
					//Keep the ball moving
					//after time stamp go to another state
					
				}
				else if(m_currentState == CROQUET_STATE_NEW.FIELD_VIEW)
				{
					//1.5sec after field view track off and ball stop, 
					//ball walking with hmm motion
					//after times up then back to original position
					//then start from hmm
					
					if(!m_currentHedgehogScrt.m_bMoveObj)
					{
						//After 1.5 sec stop mo
						if(m_fTime > 1.5f)
						{
							m_currentState = CROQUET_STATE_NEW.HEDGEHOG_WALK;
							
							SetNextState(m_currentState);
							
							return;
						}
						m_fTime += Time.deltaTime;
					}
					
					// A ball that falls below y = -2 has left the field, and the turn goes
					// straight to the result, or to a notice in the tutorial.
					if(m_goCurrentHedgehog.transform.position.y < -2f)
					{
						m_prevStaste = m_currentState;
						if(!m_bIsTutorial)
						{
							m_currentState = CROQUET_STATE_NEW.SWING_RESULT_VIEW;
						}
						else
						{
							m_currentState = CROQUET_STATE_NEW.DISPLAY_NOTICE;
						}
						
						
						SetNextState(m_currentState);
						return;
					}
				}
				else if(m_currentState == CROQUET_STATE_NEW.HEDGEHOG_WALK)
				{
					// For the first second the ball and the "change" effect stay visible. Then the
					// effect is erased by name, and the walking model replaces the ball once.
					if(m_fTime > 1f)
					{
						if(!m_bHedgeHogWalk)
						{
							EraseEffect(false,"change");
							m_goCurrentHedgehog.SetActive(false);
							m_goWalkingHedgehog.SetActive(true);
							
							m_bHedgeHogWalk = true;
						}
						
					}
					if(m_bHedgeHogWalk)
					{
						float fNormalizedTime = 0;
						// The walk takes 3 s after that first second, clamped at 1: at m_fTime 2.5
						// the model is halfway, (2.5 - 1) / 3 = 0.5.
						fNormalizedTime = (m_fTime - 1f)/3;
						if(fNormalizedTime > 1)
							fNormalizedTime = 1;
						
						m_goWalkingHedgehog.transform.position = Vector3.Lerp(m_vHedgehogStart,m_vHedgehogEnd,fNormalizedTime);
						
						if(fNormalizedTime == 1)
						{
							Debug.Log("Finish Hedgehog walking");
							
							m_prevStaste = m_currentState;
							
							//there is no goal in, turn ended
							if(m_iStage < 3 || !m_bGoalIn)
							{
								if(m_bIsTutorial)
								{
									m_currentState = CROQUET_STATE_NEW.DISPLAY_NOTICE;
									}
								else
								{
									m_currentState = CROQUET_STATE_NEW.SWING_RESULT_VIEW;
								}
							}
							else
							{
								if(m_bIsTutorial)
								{
									m_currentState = CROQUET_STATE_NEW.DISPLAY_NOTICE;	
								}
								else
								{
									m_currentState = CROQUET_STATE_NEW.GAME_RESULT_VIEW;		
								}
							}
							m_fTime = 0f;
							m_bHedgeHogWalk = false;
							
							Debug.Log("current State : " + m_currentState);

							m_goWalkingHedgehog.SetActive(false);
							SetNextState(m_currentState);
							return;
						}

					}
					m_fTime += Time.deltaTime;
				
				}
				else if(m_currentState == CROQUET_STATE_NEW.SWING_RESULT_VIEW)
				{
					// Waits out the result pose plus half a second before moving on.
					if(m_fTime > m_fPoseTime+0.5f)
					{
						if(m_bIsAliceTurn)
						{
							m_aliceScrt.SetMove(false);
						}
						else
						{
							
							m_queenScrt.SetMove(false);
						}
						// After a goal the next stage starts with the Queen on ball 2; otherwise
						// the hitter and the ball swap.
						if(m_bGoalIn)
						{
							//Character State
							//set next hedgehog
							GoToNextStage();
						}
						else
						{
							//Character State
							//Change Hitter

							//Set hedgehog & camera
							ChangeTurn();
							
							
						}

						m_prevStaste = m_currentState;
						
						m_currentState = CROQUET_STATE_NEW.IDLE;
						
						SetNextState(m_currentState);
						return;
						
					}
					m_fTime += Time.deltaTime;
				}
				else if(m_currentState == CROQUET_STATE_NEW.GAME_RESULT_VIEW)
				{
					
				}
			}
			m_fGlobalTime += Time.deltaTime;
		}
    }//update

    //For Game Start
    private void Init()
    {
		// for Debug
		m_fAngle = m_fMinAngle;
		// Init restores all per-game state, creates Alice (character ID 2) and the Queen (ID 14),
		// adds the croquet components to them, and finds the balls, goals, net, effects and camera
		// transform among this object's children by name. Each hedgehog script gets a reference
		// back to this object. The game starts in IDLE with Alice on ball 1, and the manual page
		// is chosen by language.
		m_fPower = m_fMinPower;
        m_fHitTime = 0.488f;
        m_iStage = 1;

        m_iAliceHitNum = 0;
        m_iQueenHItNum = 0;

        m_iAliceScore = 0;
        m_iQueenScore = 0;

        m_bGoalIn = false;
        m_bIsTutorial = false;
		
        m_bIncreaseValue = false;
		
		m_bIsBtnHit = false;
		
        m_bIsAliceTurn = true;

        m_bOutofField = false;
        m_bTooShort = false;
		
        m_bPingPongPower = true;
        
        m_bIsSoundPlay = false;
        m_bIsBGMPlay = false;
        
        m_bStartInit = false;
        
        m_bDisplayNotice = false;
        m_bInitNPC = false;

		
		//알리스와 여왕
		m_alice = WorldManager.CharacterManager.CreateNPCCharacter(2,false)as TbNPCharacter;
		m_queen = WorldManager.CharacterManager.CreateNPCCharacter(14,false)as TbNPCharacter;
		
		m_queen.m_goRod.SetActive(false);
		m_goHedgehog = transform.FindChild("Hedgehog_ball_1").gameObject;
		m_goHedgehog_2 = transform.FindChild("Hedgehog_ball_2").gameObject;
		
		m_alice.SetAnimation("idle",1f,false);
		m_queen.SetAnimation("idle",1f,false);
		
		m_aliceScrt = m_alice.gameObject.AddComponent<TbCroquetAlice>();
		m_queenScrt = m_queen.gameObject.AddComponent<TbCroquetQueen>();
		
		m_hedgehogScrt = m_goHedgehog.GetComponent<TbCroquetObject>();
		m_hedgehogScrt.m_gameScrt = this;
		
		m_hedgehogScrt_2 = m_goHedgehog_2.GetComponent<TbCroquetObject>();
		m_hedgehogScrt_2.m_gameScrt = this;
		
		m_gameUIManager = TbGameUIManager.GameUIManager;
		

		m_goGoal_1 = transform.FindChild("Goal_1").gameObject;
		m_goGoal_2 = transform.FindChild("Goal_2").gameObject;
		m_goGoal_3 = transform.FindChild("Goal_3").gameObject;
		m_goNet = transform.FindChild("Net").gameObject;
		
		m_goHedgehogEffect_hit = transform.FindChild("ball_hit").gameObject;
		m_goHedgehogEffect_bound = transform.FindChild("ball_bound").gameObject;
		m_goHedgehogEffect_change = transform.FindChild("ball_change").gameObject;
		
		m_goWalkingHedgehog = transform.FindChild("walkingHedgehog").gameObject;
		// The goal post is looked up in the whole scene only while the field is null, then hidden
		// until GameOver(true) shows it.
		if(!m_goGoalPost)
		{
			m_goGoalPost = GameObject.Find("Goalpost");
			m_goGoalPost.SetActive(false);

		}

		m_cameraTrans = transform.FindChild("cameraTrans");
		
		//for Test
		m_currentState = CROQUET_STATE_NEW.IDLE;
		m_currentCharacterScrt = m_alice;
		m_currentHedgehogScrt = m_hedgehogScrt;
		
		
		//First Hedgehog obj
		m_goCurrentHedgehog = m_goHedgehog;

		m_goBarricade_1 = GameObject.Find("Wall_01");
		
		//UImanager 찾기 && 카메라 찾기
		m_uiCamera = GameObject.FindWithTag("2DScene").transform.FindChild("2DScene Camera").camera;
		
		//Set Manual
		m_gameUIManager.CurrentGameNo = 7;
		// Manual page 2 is used when the resource manager reports Korean, and page 3 otherwise.
		if(TbResourceManager.ResourceManager.m_bIsKorean)
		{
			m_gameUIManager.ViewManual(2);	
		}
		else
		{
			m_gameUIManager.ViewManual(3);
		}
    }
	
	/// <summary>
	/// Places and animates the spectators around the current hitter. On the first call (bInit
	/// false) it creates seven NPCs, IDs 15 to 19 directly and then 20 + 3 = 23 and 21 + 3 = 24,
	/// storing each one's parent object. Every call then places each one at a fixed offset from the
	/// hitter, turns it to face the hitter, and picks a clip from the requested mood.
	/// </summary>
	private void ShowNPC(CROQUET_NPC_STATE state, bool bInit)
	{
        if(!bInit)
        {
            m_goNPCList = new List<GameObject>();
            for(int i = 15; i <= 21; i++)
            {
                int iCharacterID = 0;
                if(i<20)
                {
                    iCharacterID = i;
                }
                else
                {
                    iCharacterID = i + 3;
                }
                TbNPCharacter npc = WorldManager.CharacterManager.CreateNPCCharacter(iCharacterID,false) as TbNPCharacter;
                npc.transform.localPosition = Vector3.zero;
                m_goNPCList.Add(npc.transform.parent.gameObject);
                m_bInitNPC = true;
            }
        }
        // Reached with a null list only when bInit is true but no spectators were ever created.
        if(m_goNPCList == null)
        {
            return;
        }
        foreach(GameObject goCharacter in m_goNPCList)
        {
            TbNPCharacter npcScrt = goCharacter.GetComponentInChildren<TbNPCharacter>();
                
            Vector3 vPos;
            // Offsets are per ID; any ID not listed, which here is 24, takes the last branch, (1,
            // 0, 2.5).
            if(npcScrt.m_iCharacterID == 15)
            {
                vPos = new Vector3(-1.5f,0,1.4f);
            }
            else if(npcScrt.m_iCharacterID == 16)
            {
                vPos = new Vector3(2,0,2);
            }
            else if(npcScrt.m_iCharacterID == 17)
            {
                vPos = new Vector3(-2,0,2);
            }
            else if(npcScrt.m_iCharacterID == 18)
            {
                vPos = new Vector3(-2.5f,0,1.5f);
            }
            else if(npcScrt.m_iCharacterID == 19)
            {
                vPos = new Vector3(2.5f,0,1.5f);
            }
            else if(npcScrt.m_iCharacterID == 23)
            {
                vPos = new Vector3(-1,0,2.5f);
            }
            else
            {
                vPos = new Vector3(1,0,2.5f);
            }
            
            goCharacter.transform.position = m_currentCharacterScrt.transform.position + vPos;
            goCharacter.transform.rotation = Quaternion.LookRotation(m_currentCharacterScrt.transform.position - goCharacter.transform.position, Vector3.up);
            goCharacter.SetActive(true);

            // ALICE_WIN: ID 15 worries, the rest look surprised. QUEEN_WIN: ID 15 talks, 16 to 19
            // cheer, 23 and 24 idle. LOOK: all idle.
            switch(state)
            {
                case CROQUET_NPC_STATE.ALICE_WIN:
                    if(npcScrt.m_iCharacterID == 15)
                    {
                        npcScrt.SetAnimation("worry",1f,false);
                    }
                    else if(npcScrt.m_iCharacterID > 15 && npcScrt.m_iCharacterID < 20)
                    {
                        npcScrt.SetAnimation("surprise",1f,false);
                    }
                    else
                    {
                        npcScrt.SetAnimation("surprise",1f,false);
                    }
                    break;    
                case CROQUET_NPC_STATE.QUEEN_WIN:
                    if(npcScrt.m_iCharacterID == 15)
                    {
                        npcScrt.SetAnimation("talk",1f,false);
                    }
                    else if(npcScrt.m_iCharacterID > 15 && npcScrt.m_iCharacterID < 20)
                    {
                        npcScrt.SetAnimation("cheer",1f,false);
                    }
                    else
                    {
                        npcScrt.SetAnimation("idle",1f,false);
                    }
                    break;
                case CROQUET_NPC_STATE.LOOK:
                    npcScrt.SetAnimation("idle",1f,false);
                    break;
                
            }
        }
    }
    /// <summary>
    /// Starts the match: after the base call, m_bStart lets Update begin stepping states.
    /// </summary>
    public override void SetPlay()
    {
        base.SetPlay();
        m_bStart = true;
		WorldManager.SoundManager.PlayBGM(WorldManager.BookManager.m_pageBGMLIst[4],true);
    }

    /// <summary>
    /// Resumes play after a notice is dismissed. In stage 1 the previous state picks the next one:
    /// after IDLE comes aiming, after aiming comes power, and after the tutorial shot the shot is
    /// reset and stage 2 begins with the Queen. In stage 2 it always goes to aiming. The chosen
    /// state's setup runs through SetNextState at the end.
    /// </summary>
    public override void OnNoticeEnd()
    {
		Debug.Log("End Notice");
        if(m_iStage == 1)
        {
            //play field state or go to next
            switch(m_prevStaste)
            {
                case CROQUET_STATE_NEW.IDLE: //go to angle
                    m_currentState = CROQUET_STATE_NEW.ANGLE_VIEW;
                break;
                case CROQUET_STATE_NEW.ANGLE_VIEW:
                    m_currentState = CROQUET_STATE_NEW.POWER_VIEW;
                break;
                case CROQUET_STATE_NEW.HIT_VIEW:
			
                case CROQUET_STATE_NEW.FIELD_VIEW:
                case CROQUET_STATE_NEW.HEDGEHOG_WALK:
                    // The tutorial shot's cleanup is the same reset the normal result entry
                    // performs, followed by the move to stage 2.
                    m_alice.m_goFlamingo.SetActive(false);
                    m_queen.m_goFlamingo.SetActive(false);
					
					WorldManager.CameraManager.SetCameraChange(false);
					
					m_fPower = 0;
					m_fAngle = 0;
					m_bOutofField = false;
					m_bTooShort = false;
					m_currentHedgehogScrt.m_bFirstBounce = false;
					m_currentHedgehogScrt.m_bIsHitNet = false;
					m_currentHedgehogScrt.m_bIsHit = false;
					m_goCurrentHedgehog.SetActive(false);
					
                	GoToNextStage();
					m_currentState = CROQUET_STATE_NEW.IDLE;
					SetNextState(m_currentState);
                break;
            }
        }
        else if(m_iStage == 2)
        {
            m_currentState = CROQUET_STATE_NEW.ANGLE_VIEW;
        }

        SetNextState(m_currentState);
    }

    /// <summary>
    /// Stops the state machine and returns bNext. True ends the event: it moves the camera to a
    /// fixed overview pose, removes the characters and fires the page's "StoryMove_end" event.
    /// False removes the characters, resets both balls and sets m_bStartInit so the next frame
    /// reruns Init; m_bStart stays false until SetPlay is called again.
    /// </summary>
    public override bool GameOver(bool bNext)
    {
        m_bStart = false;

		Debug.Log("Game Over");
        if(bNext)
        {
            m_alice.m_goFlamingo.SetActive(false);
            m_queen.m_goFlamingo.SetActive(false);
            //Reset Camera
            m_goGoalPost.SetActive(true);
            
            m_cameraTrans.transform.position = new Vector3(0,11,13);
            m_cameraTrans.transform.rotation = Quaternion.Euler(40,180,0);

            WorldManager.CameraManager.FollowSpeed = 5f;
			WorldManager.CameraManager.SetTransformForInterpolate(m_cameraTrans);
            WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE_TRANSFORM;

            TbWorldManager.WorldManager.CharacterManager.DeleteAllCharacter(false,true);
			
			WorldManager.BookManager.CurPageScrt.SetEvent("StoryMove_end");
        }
        else
        {
			TbWorldManager.WorldManager.CharacterManager.DeleteAllCharacter(false,true);
			
            m_hedgehogScrt.SetInit();
             m_hedgehogScrt_2.SetInit();
			
            m_bStartInit = true;
        }
        
        return bNext;
    }

    /// <summary>
    /// Prepares the hitter's turn: shows their flamingo, sets the strike point and places the ball.
    /// On a stage's first shot it also moves and shows only that stage's goal. Goal z is 0, -2 and
    /// -1 for stages 1 to 3, giving limits of 2, 0 and 1. The hitter stands 0.9 along +x from the
    /// ball, and the net sits 2.5 up and 2 toward -z.
    /// </summary>
    private void SetStartPosition(GameObject goHedgehog, int iStage, int iHitNum)
    {
		Debug.Log("Set Start Position :" + goHedgehog.name);
        if(m_bIsAliceTurn)
        {
            m_alice.m_goFlamingo.SetActive(true);
            
            m_fHitTime = 0.3f;
        }
        else
        {
            m_queen.m_goFlamingo.SetActive(true);
            m_fHitTime = 0.31f;
        }

        SetHedgehogTrans(goHedgehog,m_iStage,iHitNum);
		
        //Reset Goal position
        if(iHitNum == 0)
		{
		    if(iStage == 1)
	        {
	            m_goGoal_1.transform.position = new Vector3(0,0.5f,0);
				m_fLimit = m_goGoal_1.transform.position.z + 2f;
	            m_goGoal_1.SetActive(true);
	            m_goGoal_2.SetActive(false);
				m_goGoal_3.SetActive(false);
	        }
	        else if(iStage == 2)
	        {
				m_goGoal_2.transform.position = new Vector3(0,0.5f,-2);
				m_fLimit = m_goGoal_2.transform.position.z + 2f;
	            m_goGoal_1.SetActive(false);
	            m_goGoal_2.SetActive(true);
				m_goGoal_3.SetActive(false);
	        }
			else if(iStage == 3)
			{
				m_goGoal_3.transform.position = new Vector3(0,0.5f,-1);
				m_fLimit = m_goGoal_3.transform.position.z + 2f;
	            m_goGoal_1.SetActive(false);
	            m_goGoal_2.SetActive(false);
				m_goGoal_3.SetActive(true);
			}
			else
			{
				Debug.Log("Invalid stage");
			}
		}
		Debug.Log("Limit pos : " + m_fLimit);
        //Reset character position & rotation
        m_currentCharacterScrt.transform.position = goHedgehog.transform.position + new Vector3(0.9f,-0.1f,0);
        m_currentCharacterScrt.transform.rotation = Quaternion.Euler(0,-90,0);
        
        //Reset net position
        m_goNet.transform.position = goHedgehog.transform.position + new Vector3(0,2.5f,-2);
		
        //Set Camera position & rotation
        SetCamera(CROQUET_STATE_NEW.IDLE);
    }


    /// <summary>
    /// Only a stage's first shot puts the ball back at (0, 0.6, 5). Later shots keep it where it
    /// stopped, with the spin cleared and the facing reset.
    /// </summary>
    private void SetHedgehogTrans(GameObject goHedgehog, int stage, int iHitNum)
    {
        if(iHitNum == 0)
        {
           goHedgehog.transform.position = new Vector3(0,0.6f,5);
        }
        
       goHedgehog.SetActive(true);
        goHedgehog.rigidbody.angularVelocity = Vector3.zero;
       goHedgehog.transform.rotation = Quaternion.Euler(0,-90,0);
    }

    /// <summary>
    /// Moves m_cameraTrans to a pose around the ball or the hitter and has the camera interpolate
    /// there. HIT_VIEW instead switches the camera to follow the ball and plays the hit sound, and
    /// NONE does nothing.
    /// </summary>
    public void SetCamera(CROQUET_STATE_NEW state)
    {
        switch(state)
        {
           case CROQUET_STATE_NEW.IDLE:
                Debug.Log(state);
                // Behind the ball at +z, looking back toward -z along the shot line.
                m_cameraTrans.position = m_goCurrentHedgehog.transform.position + new Vector3(0,1,1.6f);
                m_cameraTrans.rotation = Quaternion.Euler(10,180,0);

                WorldManager.CameraManager.FollowSpeed = 5f;

                WorldManager.CameraManager.SetTransformForInterpolate(m_cameraTrans);
                WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE_TRANSFORM;
            break;

            case CROQUET_STATE_NEW.ANGLE_VIEW:
            case CROQUET_STATE_NEW.POWER_VIEW:
                Debug.Log(state);
                // Side view from -x, level with the ball, used for both gauges.
                m_cameraTrans.position = m_goCurrentHedgehog.transform.position + new Vector3(-1,0.3f,0);
                m_cameraTrans.rotation = Quaternion.Euler(-5,90,0);

                WorldManager.CameraManager.FollowSpeed = 5f;

                WorldManager.CameraManager.SetTransformForInterpolate(m_cameraTrans);
                WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE_TRANSFORM;
            break;

            case CROQUET_STATE_NEW.SWING_VIEW:
                Debug.Log(state);
                // Closer angled view with a fast follow speed, so the camera keeps up with the
                // short swing.
                m_cameraTrans.position = m_goCurrentHedgehog.transform.position + new Vector3(-1,0.7f,-1);
                m_cameraTrans.rotation = Quaternion.Euler(10,60,0);

                WorldManager.CameraManager.FollowSpeed = 20f;

                WorldManager.CameraManager.SetTransformForInterpolate(m_cameraTrans);
                WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE_TRANSFORM;
            break;
            
            case CROQUET_STATE_NEW.HIT_VIEW:
                Debug.Log(state);
                //Camera state follow sub
                WorldManager.SoundManager.Play("EFX_43",false);
				
                WorldManager.CameraManager.Target = m_goCurrentHedgehog;
                WorldManager.CameraManager.FollowSpeed = 3;
                WorldManager.CameraManager.FollowType = 1;
                WorldManager.CameraManager.FollowHeight = 1;
                WorldManager.CameraManager.FollowDis = 1f;
                WorldManager.CameraManager.CameraState = CAMERA_STATE.FOLLOW_SUB;

            break;
            case CROQUET_STATE_NEW.SWING_RESULT_VIEW:
                Debug.Log(state);
                // In front of the hitter, looking along +z to frame the result pose.
                m_cameraTrans.position = m_currentCharacterScrt.transform.position + new Vector3(0,1,-2.2f);
                m_cameraTrans.rotation = Quaternion.Euler(10,0,0);

                WorldManager.CameraManager.FollowSpeed = 20f;

                WorldManager.CameraManager.SetTransformForInterpolate(m_cameraTrans);
                WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE_TRANSFORM;
            break;

            case CROQUET_STATE_NEW.NONE:
            break;
        }
    }
    
    
    //For FSM 
    private void SetNextState(CROQUET_STATE_NEW state)
    {
        // SetNextState performs the entry work of each state after zeroing the shared timer and
        // clearing the button flag. Every state change in this class runs through it, so Update's
        // branches can rely on a fresh timer.
        m_fTime = 0;
        m_bIsBtnHit = false;
        
        switch(state)
        {
            case CROQUET_STATE_NEW.DISPLAY_NOTICE:
                // The stage 1 notices follow the tutorial order: after IDLE, after aiming, and
                // after the shot, which also ends tutorial mode. Stage 2 shows one notice chosen
                // by whose turn it is.
                if(m_iStage == 1)
                {
                    switch(m_prevStaste)
                    {
                        case CROQUET_STATE_NEW.IDLE:
                            m_gameUIManager.ViewNotice(0,1);
                            break;
                        case CROQUET_STATE_NEW.ANGLE_VIEW:
                            m_gameUIManager.ViewNotice(2,3);
                            break;
                        case CROQUET_STATE_NEW.HIT_VIEW:
                        case CROQUET_STATE_NEW.FIELD_VIEW:
                        case CROQUET_STATE_NEW.HEDGEHOG_WALK:
                            m_gameUIManager.ViewNotice(4,4);
                            m_bIsTutorial = false;
                            break;
                    }
                }
                else if(m_iStage == 2)
                {
                    if(!m_bIsAliceTurn)
                    {
                        m_gameUIManager.ViewNotice(5,5);
                    }
                    else
                    {
                        m_gameUIManager.ViewNotice(6,6);
                    }
                    break;
                }
                break;
            case CROQUET_STATE_NEW.IDLE:
                // Stage 1 builds the round banner through SetUI. SetTextureForUI below needs
                // m_roundMesh, so this has to run before any later IDLE entry. Later stages bring
                // out the spectators and clear the ok flags left from the previous turn.
                if(m_iStage == 1)
                {
                    m_bIsTutorial = true;
                    SetUI();
                }
                else
                {
                    ShowNPC(CROQUET_NPC_STATE.LOOK, m_bInitNPC);
                    m_bIsTutorial = false;
                    
                    m_bOkForAngle = false;
                    m_bOkForPower = false;
                }
                // The ball's motion and drag are cleared so a ball that stopped off its rest state
                // does not carry motion into the next shot.
                m_currentHedgehogScrt.gameObject.GetComponent<Rigidbody>().drag = 0;
                m_currentHedgehogScrt.gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
                m_currentHedgehogScrt.gameObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                
                if(m_bIsAliceTurn)
                {
					// Alice's first shot of a stage shows that stage's round art, texture index 32
					// + stage - 1, so stage 2 uses 33.
					if(m_iAliceHitNum == 0)
					{
						SetTextureForUI(1,m_iStage);
					}
                    SetStartPosition(m_goCurrentHedgehog,m_iStage,m_iAliceHitNum);
                        
                    m_alice.SetAnimation("swing_ready",1f,false);
                    m_strCurrentMotion = "swing_ready";
                }
                else
                {
                    SetStartPosition(m_goCurrentHedgehog,m_iStage,m_iQueenHItNum);
					
                    
                    m_queen.SetAnimation("swing_ready",1f,false);
                    m_strCurrentMotion = "swing_ready";
                    
                }

            break;
            case CROQUET_STATE_NEW.ANGLE_VIEW:
                if(m_bIsAliceTurn)
                {
                    // A new protractor object is made each aiming phase. Its needle period is 3, 2
                    // or 1 s by stage, the same as the power gauge.
                    GameObject goProtractor = new GameObject("angleNeedle",typeof(TbProtractor));
                    m_protractor = goProtractor.GetComponent<TbProtractor>();
                    
                    float fCircleTime = 0;
                    if(m_iStage == 1)
                    {
                        fCircleTime = 3;
                    }
                    else if(m_iStage == 2)
                    {
                        fCircleTime = 2;
                    }
                    else
                    {
                        fCircleTime = 1;
                    }
						
                    // Positions are base-screen pixel coordinates divided by the base screen size,
                    // so they scale with resolution. The stage index passed in is 0-based.
                    // ButtonHit is the handler named to receive the chosen value.
                    m_protractor.Set(
                        new Vector3(395f / TbUIManager.ms_baseScreenSize.x, 447f / TbUIManager.ms_baseScreenSize.y, 0),       // 각도계 CenterPoint(각도계의 중앙축을 중심으로 회전함)
                        new Vector3(699f / TbUIManager.ms_baseScreenSize.x, 143f / TbUIManager.ms_baseScreenSize.y, 0),       // NeedleHandle(각도를 조절하기 위해 LineDrag할 때 마우스가 있어야 하는 곳)
                        new Vector3(910f / TbUIManager.ms_baseScreenSize.x, 243f / TbUIManager.ms_baseScreenSize.y, 0),       // protractorBgr(각도 표시판) sprite 크기
                        new Vector3(1078f / TbUIManager.ms_baseScreenSize.x, 69f / TbUIManager.ms_baseScreenSize.y, 0),       // 각도 바늘(NeedleSprite) 크기
                        m_iStage - 1,
                        fCircleTime,
                        null,
                        gameObject,
                        "ButtonHit"
                    );
                    m_protractor.StartTickTock();
                }  
                m_currentCharacterScrt.SetAnimation("swing_idle", 1f, false);
                m_strCurrentMotion = "swing_idle";
                
                SetCamera(state);
            break;
            case CROQUET_STATE_NEW.POWER_VIEW:
                // The Queen skips this phase, so the power gauge is created only for Alice.
                if(m_bIsAliceTurn)
                {
                    GameObject goPowerGauge = new GameObject("powerGauge", typeof(TbPowerGauge));
                    m_powerGauge = goPowerGauge.GetComponent<TbPowerGauge>();
                    
		            m_powerGauge.Set(
						new Vector3(1099f / TbUIManager.ms_baseScreenSize.x, 566f / TbUIManager.ms_baseScreenSize.y, 0),       // PowerGauge CenterPoint(파워 게이지 조절되는 중앙 축)
			            new Vector3(1225f / TbUIManager.ms_baseScreenSize.x, 69f / TbUIManager.ms_baseScreenSize.y, 0),        // PowerGauge Needle(Handle이 움직이면 NeedleSprite도 이에 따라 움직임), Needle이 중앙 위치해있을 때 power는 0
						new Vector3(910f / TbUIManager.ms_baseScreenSize.x, 243f / TbUIManager.ms_baseScreenSize.y, 0),       // powerBgr(파워 게이지 표시판)에 대한 크기
					    new Vector3(1078f / TbUIManager.ms_baseScreenSize.x, 69f / TbUIManager.ms_baseScreenSize.y, 0),       // NeedleSprite 크기
					    false,
					    m_iStage -1,
					    null,
						gameObject,
						"ButtonHit"
					);
                }
                break;

            case CROQUET_STATE_NEW.SWING_VIEW:
                if(m_bIsAliceTurn)
                {
                    // Both widgets exist by this point on Alice's turn, because SWING_VIEW follows
                    // POWER_VIEW for her.
                    m_powerGauge.Stop();
                    m_protractor.StopTickTock();
                }
                SetCamera(state);
                
                m_currentCharacterScrt.SetAnimation("swing",1f,false);
                m_goNet.SetActive(true);            
                break;

            case CROQUET_STATE_NEW.HIT_VIEW:
                StartEffect(2);
			
				
				
                Debug.Log("Hit View : " + m_currentHedgehogScrt.m_bIsHit);
                // Marks the ball as moving so HIT_VIEW's rest check waits until the ball script
                // clears the flag.
                m_currentHedgehogScrt.m_bMoveObj = true;
                break;
            
            case CROQUET_STATE_NEW.FIELD_VIEW:
                Debug.Log("Set Field View");
                
                // The ball is restored to the position and velocity its script saved, and the
                // camera switch is turned on for the field view.
                m_goCurrentHedgehog.transform.position = m_currentHedgehogScrt.m_vSavedPos;
                m_goCurrentHedgehog.GetComponent<Rigidbody>().velocity = m_currentHedgehogScrt.m_vSavedVelocity;
			    
                WorldManager.CameraManager.SetCameraChange(true);
               break;
            
            case CROQUET_STATE_NEW.HEDGEHOG_WALK:
                Debug.Log("Set HedgeHog walk state");
                // The walk starts at the ball's resting x,z at height 0.5 and heads one unit
                // toward -x and +z. The model faces along that path, and effect 3 spawns the
                // "change" clone named so HEDGEHOG_WALK can erase it.
                m_vHedgehogStart = new Vector3(m_goCurrentHedgehog.transform.position.x,0.5f,m_goCurrentHedgehog.transform.position.z);
                m_goWalkingHedgehog.transform.position = m_vHedgehogStart;
                m_vHedgehogEnd = m_vHedgehogStart + new Vector3(-1,0,1);
                m_goWalkingHedgehog.transform.rotation = Quaternion.LookRotation(m_vHedgehogEnd - m_vHedgehogStart, Vector3.up);
                StartEffect(3);
                
                break;
            case CROQUET_STATE_NEW.SWING_RESULT_VIEW:
                SetCamera(state);
                m_alice.m_goFlamingo.SetActive(false);
                m_queen.m_goFlamingo.SetActive(false);
				
                WorldManager.CameraManager.SetCameraChange(false);
                EraseEffect(true);
                

               m_currentCharacterScrt.transform.rotation = Quaternion.Euler(0,180,0);
                // A turn succeeds on a goal or when both presses were in range. Success shows the
                // hitter's celebration with the rival beside them. A miss resets that ball to its
                // stage start, hides it, and sets the hitter's move target to the goal's x,y at z
                // = -2.
                if(m_bGoalIn || (m_bOkForAngle && m_bOkForPower))
                {
					 if(m_bIsAliceTurn)
                    {
                    	Debug.Log("Alice Win!!");
                        
                        m_gameUIManager.ViewMidResult(true,4);
                        m_alice.SetAnimation("win",1f,false);

                        WorldManager.SoundManager.Play("EFX_45",false);

                      ActiveCharacterForResult(m_alice,m_queen,2);
					    m_queen.SetAnimation("angry",1f,false);
						
						// The pose length also goes to the character script as its animation time.
						m_fPoseTime = m_aliceScrt.m_fAniTime = m_alice.animation["win"].length;
                    }
                    else
                    {
                    	Debug.Log("Queen Win!!");
                		
                		m_queen.SetAnimation("laugh",1f,false);
                        WorldManager.SoundManager.Play("EFX_60",false);
                    	ActiveCharacterForResult(m_queen,m_alice,1);
                        m_alice.SetAnimation("lose",1f,false);
						WorldManager.SoundManager.Play("EFX_56",false);
                        
						m_fPoseTime = m_queenScrt.m_fAniTime = m_queen.animation["laugh"].length;
                    }
                }
                else
                {
                    SetHedgehogTrans(m_goCurrentHedgehog,m_iStage,0);
                        m_goCurrentHedgehog.SetActive(false);    
                    if(m_bIsAliceTurn)
                    {
                        m_gameUIManager.ViewMidResult(false,4);
                        if(m_iStage == 1)
                        {
                            m_aliceScrt.m_vMovePos = new Vector3(m_goGoal_1.transform.position.x,m_goGoal_1.transform.position.y,-2);
                        }
                        else if(m_iStage == 2)
                        {
                            m_aliceScrt.m_vMovePos = new Vector3(m_goGoal_2.transform.position.x,m_goGoal_2.transform.position.y,-2);
                        }
                        else
                        {
                          m_aliceScrt.m_vMovePos = new Vector3(m_goGoal_3.transform.position.x,m_goGoal_3.transform.position.y,-2);  
                        }
                        
                        m_aliceScrt.m_bSetStartMotion = false;
                        
						ActiveCharacterForResult(m_alice,m_queen,3);
                        
						m_alice.SetAnimation("lose",1f,false);
                        m_queen.SetAnimation("laugh",1f,false);
						
						WorldManager.SoundManager.Play("EFX_60",false);
						WorldManager.SoundManager.Play("EFX_56",false);
                        
						m_fPoseTime = m_alice.animation["lose"].length;
                    }
                    else
                    {
                        m_queenScrt.m_vMovePos = m_goCurrentHedgehog.transform.position;
                        
                        if(m_iStage == 1)
                        {
                     	   m_queenScrt.m_vMovePos = new Vector3(m_goGoal_1.transform.position.x,m_goGoal_1.transform.position.y,-2);
                        }
                        else if(m_iStage == 2)
                        {
                     	   m_queenScrt.m_vMovePos = new Vector3(m_goGoal_2.transform.position.x,m_goGoal_2.transform.position.y,-2);
                        }		
                        else
                        {
                     	   m_queenScrt.m_vMovePos = new Vector3(m_goGoal_3.transform.position.x,m_goGoal_3.transform.position.y,-2);
                        }
                        
                        m_queenScrt.m_bSetStartMotion = false;
						// Mode 2 makes the spectators react as for an Alice win when the Queen
						// misses; Alice's own miss uses mode 3, the idle look.
						ActiveCharacterForResult(m_queen,m_alice,2);
                        m_alice.SetAnimation("pleasure",1f,false);
                        m_queen.SetAnimation("angry",1f,false);
						
						WorldManager.SoundManager.Play("EFX_59",false);
                        
						m_fPoseTime = m_queen.animation["angry"].length;
                    }
                }

					// Shared shot cleanup: clears the shot values, the field flags and the ball's
					// hit, net and bounce flags before the next turn.
					m_fPower = 0;
					m_fAngle = 0;
					m_bOutofField = false;
					m_bTooShort = false;
					m_currentHedgehogScrt.m_bFirstBounce = false;
					m_currentHedgehogScrt.m_bIsHitNet = false;
					m_currentHedgehogScrt.m_bIsHit = false;
					m_goCurrentHedgehog.SetActive(false);
                break;
            case CROQUET_STATE_NEW.GAME_RESULT_VIEW:
                WorldManager.CameraManager.SetCameraChange(false);
                EraseEffect(true);
                
				m_queen.m_goRod.SetActive(true);
                
                // CheckWinner gives ties to the Queen.
                if(CheckWinner())
                {
                    WorldManager.SoundManager.Play("EFX_10",false);
                    SetGameResult(m_alice,m_queen);
                    m_gameUIManager.ViewFinalResult(true);
                }
                else
                {
                    WorldManager.SoundManager.Play("EFX_11",false);
                    SetGameResult(m_queen,m_alice);
                    m_gameUIManager.ViewFinalResult(false);
                }
                break;

        }   
    }

	/// <summary>
	/// Starts the next stage with the Queen hitting ball 2 and Alice hidden; the hit counters were
	/// already zeroed by GoalIn.
	/// </summary>
	private void GoToNextStage()
	{
        Debug.Log("Go to the Next Stage : " + m_iStage);
		m_iStage++;
		m_bGoalIn = false;
		m_bIsAliceTurn = false;
		m_alice.gameObject.SetActive(false);
		m_currentCharacterScrt = m_queen;
		
		
		//Init hedgehog2
		m_goCurrentHedgehog = m_goHedgehog_2;
		m_currentHedgehogScrt = m_hedgehogScrt_2;
	}
	
	/// <summary>
	/// Ends a turn without a goal. It counts the finished turn for the side that just hit, gives
	/// the other side their own ball, and shows only the new hitter.
	/// </summary>
	private void ChangeTurn()
	{
        Debug.Log("Change Turn : previous turn : " + m_bIsAliceTurn);
		//First Change Character - turn
		//Change to another hedgehog
		if(m_bIsAliceTurn)
		{
			m_iAliceHitNum++;
			m_currentCharacterScrt = m_queen;
			//Change Hitter
			m_goCurrentHedgehog = m_goHedgehog_2;
			m_currentHedgehogScrt = m_hedgehogScrt_2;
			
			//Character Change
			m_alice.gameObject.SetActive(false);
			m_queen.gameObject.SetActive(true);
		}
		else
		{
			m_iQueenHItNum++;
			m_currentCharacterScrt = m_alice;
			m_goCurrentHedgehog = m_goHedgehog;
			m_currentHedgehogScrt = m_hedgehogScrt;
			//Character Change
			m_alice.gameObject.SetActive(true);
			m_queen.gameObject.SetActive(false);
		}
		
        m_bIsAliceTurn = !m_bIsAliceTurn;
        Debug.Log("Change Turn : current turn : " + m_bIsAliceTurn);

	}
	
	/// <summary>
	/// True when the active ball is short of m_fLimit along z: in stage 2 the limit is 0, so a ball
	/// at z = -0.5 returns true.
	/// </summary>
	private bool CheckLimit(bool bIsAliceTurn)
	{
		
		//if goes over the limit, say out.
		if(m_currentHedgehogScrt.transform.position.z < m_fLimit)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Tests a 0..1 gauge value against the open window for the stage and gauge. A value exactly on
	/// the lower bound counts as UNDER and one on the upper bound as OVER. Windows narrow each
	/// stage: aiming runs from 0.345–0.77 in stage 1 to 0.455–0.636 in stage 3. Other states or
	/// stages return false without recording a direction.
	/// </summary>
	private bool CheckInRange(float fValue, CROQUET_STATE_NEW state)
	{
		switch(m_iStage)
		{
		case(1):
			if(state == CROQUET_STATE_NEW.ANGLE_VIEW)
			{
                    if(fValue > 0.345f && fValue < 0.77f)
                    {
                        return true;
                    }
                    else if(fValue >= 0.77f)
                    {
						m_angleState = CROQUET_HIT_STATE.OVER;
					}
					else
					{
						m_angleState = CROQUET_HIT_STATE.UNDER;
					}
			}
			else if(state == CROQUET_STATE_NEW.POWER_VIEW)
			{
                    if(fValue > 0.539f && fValue < 0.817f)
                    {
                        return true;
                    }
                    else if(fValue >= 0.817f)
                    {
						m_powerState = CROQUET_HIT_STATE.OVER;
					}
					else
					{
						m_powerState = CROQUET_HIT_STATE.UNDER;
					}
			}
			break;
		case(2):
			if(state == CROQUET_STATE_NEW.ANGLE_VIEW)
			{
                    if(fValue > 0.425f && fValue < 0.695f)
                    {
                        return true;
                    }
                    else if(fValue >= 0.695f)
                    {
						m_angleState = CROQUET_HIT_STATE.OVER;
					}
					else
					{
						m_angleState = CROQUET_HIT_STATE.UNDER;
					}
			}
			else if(state == CROQUET_STATE_NEW.POWER_VIEW)
			{
                    if(fValue > 0.585 && fValue < 0.771f)
                    {
						
                        return true;
                    }
					else if(fValue >= 0.771f)
					{
						m_powerState = CROQUET_HIT_STATE.OVER;
					}
					else
					{
						m_powerState = CROQUET_HIT_STATE.UNDER;
					}
			}
			break;
		case(3):
			if(state == CROQUET_STATE_NEW.ANGLE_VIEW)
			{
                    if(fValue > 0.455f && fValue < 0.636f)
                    {
                        return true;
                    }
                    else if(fValue >= 0.636f)
                    {
						m_angleState = CROQUET_HIT_STATE.OVER;
					}
					else
					{
						m_angleState = CROQUET_HIT_STATE.UNDER;
					}
			}
			else if(state == CROQUET_STATE_NEW.POWER_VIEW)
			{
                    if(fValue > 0.632f && fValue < 0.724f)
                    {
                        return true;
                    }
                    else if(fValue >= 0.724f)
                    {
						m_powerState = CROQUET_HIT_STATE.OVER;
					}
					else
					{
						m_powerState = CROQUET_HIT_STATE.UNDER;
					}
			}
			break;
		}
		return false;
	}

	/// <summary>
	/// Callback for both gauges. It pauses the protractor, stores the raw value, and records
	/// whether the value landed in range. Calls in any state other than aiming or power are
	/// ignored, so only valid presses set m_bIsBtnHit and let Update advance.
	/// </summary>
	public void ButtonHit(float fNormalizedValue)
	{
		m_protractor.PauseTickTock();
		
		Debug.Log("Value : " + fNormalizedValue);
		Debug.Log("NormalizedValue : " + fNormalizedValue);
		
		if(m_currentState == CROQUET_STATE_NEW.ANGLE_VIEW)
		{
			m_fAngle = fNormalizedValue;
			
			if(CheckInRange(fNormalizedValue,m_currentState))
            {
                m_bOkForAngle = true;
            WorldManager.SoundManager.Play("EFX_76_gunLoad1",false);
			}
			else
			{
				m_bOkForAngle = false;
			}
		}
		else if(m_currentState == CROQUET_STATE_NEW.POWER_VIEW)
		{
			if(CheckInRange(fNormalizedValue,m_currentState))
            {
                m_bOkForPower = true;
            WorldManager.SoundManager.Play("EFX_76_gunLoad2",false);
			}
			else
			{
				m_bOkForPower = false;
			}
			m_fPower = fNormalizedValue;
		}
		else
		{
			Debug.Log("Invalid State for Gage");
			return;
		}
		
		m_bIsBtnHit = true;
	}

	/// <summary>
	/// Records a goal. Points count only in stages 2 and 3, and only while the ball is in
	/// FIELD_VIEW. Alice scores 3 minus her missed turns, 3, 2, 1, then 0 and negative; the Queen
	/// always gets 1. The goal flag and the reset of both hit counters happen in every case.
	/// </summary>
	public void GoalIn()
	{
        Debug.Log("GoalIn!!!!!!!!!!!");
		if(m_iStage != 1 && m_currentState == CROQUET_STATE_NEW.FIELD_VIEW)
        {
            if(m_bIsAliceTurn)
            {
                m_iAliceScore += (3-m_iAliceHitNum);
            }
            else
            {
                m_iQueenScore ++;
            }
        }


		m_bGoalIn = true;
		m_iAliceHitNum = 0;
		m_iQueenHItNum = 0;

	}

    /// <summary>
    /// Places the other character 1.5 along +x and 1 along +z from the main one, facing it. Mode 1
    /// shows the spectators as for a Queen win, 2 as for an Alice win, and any other value the idle
    /// look.
    /// </summary>
    public void ActiveCharacterForResult(TbNPCharacter main, TbNPCharacter sub, int iNPCMode = 1)
    {
    	sub.transform.position = main.transform.position + new Vector3(1.5f,0,1);
    	sub.transform.rotation = Quaternion.LookRotation(main.transform.position - sub.transform.position, Vector3.up);
    	sub.gameObject.SetActive(true);

        if(iNPCMode == 1)
        {
            Debug.Log("Queen Win");
            ShowNPC(CROQUET_NPC_STATE.QUEEN_WIN, m_bInitNPC);
        }
        else if(iNPCMode == 2)
        {
            ShowNPC(CROQUET_NPC_STATE.ALICE_WIN, m_bInitNPC);
            Debug.Log("Alice Win");
        }
        else
        {
            ShowNPC(CROQUET_NPC_STATE.LOOK, m_bInitNPC);
        }
    }

    /// <summary>
    /// Sets the Queen's shot from a fixed table by stage and her missed turns, 0 to 2; her opening
    /// shot is always power 14. Beyond two misses, or outside stages 1 to 3, the previous values
    /// stay, which the last result entry set to 0.
    /// </summary>
    private void SetQueenAI(int iStage, int iHitNum )
    {
        switch(iStage)
        {
            case 1:
                if(iHitNum == 0)
                {
                    m_fPower = 14;
                    m_fAngle = 55;
                }
                else if(iHitNum == 1)
                {
                    m_fPower = 6;
                    m_fAngle = 60;
                }
                else if(iHitNum == 2)
                {
                    m_fPower = 8;
                    m_fAngle = 50;
                }
                break;

            case 2:
                if(iHitNum == 0)
                {
                    m_fPower = 14;
                    m_fAngle = 60;
                }
                else if(iHitNum == 1)
                {
                    m_fPower = 5;
                    m_fAngle = 60;
                }
                else if(iHitNum == 2)
                {
                    m_fPower = 11;
                    m_fAngle = 65;
                }
                break;
            case 3:
                if(iHitNum == 0)
                {
                    m_fPower = 14;
                    m_fAngle = 60;
                }
                else if(iHitNum == 1)
                {
                    m_fPower = 7;
                    m_fAngle = 60;
                }
                else if(iHitNum == 2)
                {
                    m_fPower = 12;
                    m_fAngle = 62;
                }
                break;
        }
    }
    
    /// <summary>
    /// Stages the final scene: the winner stands at (0, 0.5, 0) facing yaw 180, with the loser 2
    /// along +x and 1.3 along +z facing them. The camera frames the winner. The mushroom reward
    /// depends only on Alice's score: above 5 gives 3, above 3 gives 2, else 1. A 3 + 2 game is 5
    /// and gives 2.
    /// </summary>
    private void SetGameResult(TbNPCharacter winner, TbNPCharacter loser)
    {
        m_alice.m_goFlamingo.SetActive(false);
        m_queen.m_goFlamingo.SetActive(false);

        winner.gameObject.SetActive(true);
        loser.gameObject.SetActive(true);
        winner.transform.position = new Vector3(0,0.5f,0);
        winner.transform.rotation = Quaternion.Euler(0,180,0);
        loser.transform.position = winner.transform.position + new Vector3(2,0,1.3f);
        loser.transform.rotation = Quaternion.LookRotation(winner.transform.position - loser.transform.position, Vector3.up);

        if(winner == m_alice)
        {
            WorldManager.SoundManager.Play("EFX_44",false);
            winner.SetAnimation("win",1f,false);
            loser.SetAnimation("angry",1f,false);
            ShowNPC(CROQUET_NPC_STATE.ALICE_WIN, m_bInitNPC);
        }
        else
        {
            WorldManager.SoundManager.Play("EFX_39",false);
            WorldManager.SoundManager.Play("EFX_56",false);
            WorldManager.SoundManager.Play("EFX_60",false);
            winner.SetAnimation("laugh",1f,false);
            loser.SetAnimation("lose",1f,false);
            ShowNPC(CROQUET_NPC_STATE.QUEEN_WIN, m_bInitNPC);
        }
        
        
        m_goGoal_3.SetActive(false);

        m_cameraTrans.position = winner.transform.position + new Vector3(-0.6f,0.7f,-1.6f);
        m_cameraTrans.rotation = Quaternion.Euler(5,20,0);

        WorldManager.CameraManager.FollowSpeed = 20f;

        WorldManager.CameraManager.SetTransformForInterpolate(m_cameraTrans);
        WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE_TRANSFORM;
		
        if(m_iAliceScore > 5)
        {
            WorldManager.BookManager.SetMushroom(3);
        }
        else if(m_iAliceScore > 3)
        {
            WorldManager.BookManager.SetMushroom(2);
        }
        else
        {
            WorldManager.BookManager.SetMushroom(1);
        }
    }

    private bool CheckWinner()
    {
        if(m_iAliceScore > m_iQueenScore)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Spawns a copy of an effect at the active ball: 1 for bounce, 2 for hit, anything else for
    /// change. The template is switched on only for the copy so the clone starts active, and the
    /// tag lets EraseEffect find all clones. The change clone sits 0.3 further along +z at height
    /// 0.6.
    /// </summary>
    public void StartEffect(int iHedgeHogState)
    {
        GameObject goEffect;
        if(iHedgeHogState == 1)
        {
            goEffect = m_goHedgehogEffect_bound;
        }
        else if(iHedgeHogState == 2)
        {
            goEffect = m_goHedgehogEffect_hit ;
        }
        else
        {
            goEffect = m_goHedgehogEffect_change;
        }

        goEffect.SetActive(true);
        
        GameObject goClone = Instantiate(goEffect) as GameObject;
        goClone.tag = "CroquetEffect";
		
		//change effect position
		if(iHedgeHogState == 3)
		{
			goClone.name = "change";
			goClone.transform.position = new Vector3(m_goCurrentHedgehog.transform.position.x,0.6f,m_goCurrentHedgehog.transform.position.z + 0.3f);
			
		}
		else
		{
        goClone.transform.position = m_goCurrentHedgehog.transform.position;
		}
        goEffect.SetActive(false);
    }

    /// <summary>
    /// With bAll it destroys every tagged effect clone; otherwise it destroys the object found by
    /// name, which HEDGEHOG_WALK uses for the "change" clone.
    /// </summary>
    private void EraseEffect(bool bAll, string name = null)
    {
        if(bAll)
        {
            GameObject[] goEffect = GameObject.FindGameObjectsWithTag("CroquetEffect");
            foreach(GameObject temp in goEffect)
            {
                Destroy(temp);
            }
        }
        else
        {
            GameObject goEffect = GameObject.Find(name);
            Destroy(goEffect);
        }
    }

	/// <summary>
	/// Turns the in-range flags into fixed launch values for the stage. A hit uses the in-range
	/// value; a miss uses the over or under value recorded by CheckInRange. In stage 2, an in-range
	/// angle and an over power give angle 55 and power 14. A stage outside 1 to 3 leaves all values
	/// at 1.
	/// </summary>
	private void SetProperValue(bool bAngle, bool bPower, int iStage)
    {
        float fInRangePower = 1;
        float fOverPower = 1;
        float fUnderPower = 1;
        float fInRangeAngle = 1;
        float fOverAngle = 1;
        float fUnderAngle = 1;

        switch(iStage)
        {
            case 1:
                fInRangePower = 9; 
                fOverPower = 13;
                fUnderPower = 6;
                fInRangeAngle = 55; 
                fOverAngle = 70;
                fUnderAngle = 15;
                break;
            case 2:
                fInRangePower = 11; 
                fOverPower = 14;
                fUnderPower = 6;
                fInRangeAngle = 55; 
                fOverAngle = 72;
                fUnderAngle = 20;
                break;
            case 3:
                fInRangePower = 11; 
                fOverPower = 14;
                fUnderPower = 6;
                fInRangeAngle = 62; 
                fOverAngle = 72;
                fUnderAngle = 25;
                break;
        }

        if(bAngle)
        {
            m_fAngle = fInRangeAngle;
        }
        else if(m_angleState == CROQUET_HIT_STATE.OVER)
        {
            m_fAngle = fOverAngle;
        }
        else
        {   
             m_fAngle = fUnderAngle;
        }
        if(bPower)
        {
            m_fPower = fInRangePower;
        }
        else if(m_powerState == CROQUET_HIT_STATE.OVER)
        {
            m_fPower = fOverPower;
        }
        else
        {
            m_fPower = fUnderPower;
        }

    }
	
	
	/// <summary>
	/// Builds the round banner as a quad between two viewport points on the UI camera. It scales
	/// the height by the screen height factor, puts it on the 2D layer, and hides it after 2
	/// seconds.
	/// </summary>
	private void SetUI()
	{
		Vector3 vUI = TbUIManager.ms_baseScreenSize;
		
		GameObject goRoundMesh = new GameObject("round",typeof(TbUIPlaneMesh));
        m_roundMesh = goRoundMesh.GetComponent<TbUIPlaneMesh>();
        m_roundMesh.SetUIPlaneMesh(m_uiCamera.ViewportToWorldPoint(new Vector3(299/vUI.x, 507/vUI.y, 1)),m_uiCamera.ViewportToWorldPoint(new Vector3(981/vUI.x, 293/vUI.y, 1)),Color.white,TbResourceManager.ResourceManager.m_texGameGizmos[32],true);
		Vector3 vTemp = goRoundMesh.transform.localScale;
		vTemp.y *= TbUIManager.ms_fHeightFactor;
		goRoundMesh.transform.localScale = vTemp;
		goRoundMesh.layer = LayerMask.NameToLayer("2DScene Layer");
		
		StartCoroutine(SetRoundNoticeActiveAfterTime(2f));
	}
	
	/// <summary>
	/// Shows the round banner again and swaps textures by mode. Mode 1 uses index 32 + iValue - 1
	/// on the round banner and hides it after 2 s. Modes 2 and 3 use index 27 + iValue - 1 on the
	/// hit-count and score meshes.
	/// </summary>
	private void SetTextureForUI(int iMode, int iValue)
	{
		if(!m_roundMesh.gameObject.activeSelf)
		{
			m_roundMesh.gameObject.SetActive(true);	
		}
		
		switch(iMode)
		{
		case(1):
			m_roundMesh.SetSceneImage(TbResourceManager.ResourceManager.m_texGameGizmos[32+iValue-1]);
			StartCoroutine(SetRoundNoticeActiveAfterTime(2f));
			break;
		case(2):
			m_hitNumMesh.SetSceneImage(TbResourceManager.ResourceManager.m_texGameGizmos[27+iValue-1]);
			break;
		case(3):
			m_scoreMesh.SetSceneImage(TbResourceManager.ResourceManager.m_texGameGizmos[27+iValue-1]);
			break;
		}
	}
	
	/// <summary>
	/// Hides the round banner after the delay; each call schedules its own hide.
	/// </summary>
	IEnumerator SetRoundNoticeActiveAfterTime(float fTime = 1f)
	{
		yield return new WaitForSeconds(fTime);
		m_roundMesh.gameObject.SetActive(false);
	}
	
	private void ResetHedgeHogStatus(GameObject goHedgeHog)
	{
		
	}
}
