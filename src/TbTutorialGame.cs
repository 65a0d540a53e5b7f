/*
 * Runs a scripted tutorial. An intro narration leads into path drawing, then lessons for walk, run
 * and jump gestures, then a timed stepping-stone crossing. Update is a per-frame state machine
 * driven by m_bStart, m_bIsPlay and m_tutorialState, with m_iStage (1 to 4) choosing texts,
 * animations and gestures. Public entry points feed it: SetPlay, SetStart, GetGesture, GetMessage
 * and SetCharacterData, which splits Alice's drawn path into motion sections and copies it for the
 * rabbit. The rabbit follows a spline a few points ahead of Alice. Jump scores arrive through
 * ScoreReceiver, and the crossing ends in GameOver.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TbTutorialGame : TbBasicEvent {

    public GameObject   m_goEvent;

    private TbAlice     m_alice;
    public TbNPCharacter m_rabbit;
    private TbNPCharacter m_rabbit2;
    public TbNPCharacter m_narrator;

    private TbSketchObject m_sketchObj;
    private TbGameUIManager m_gameUIManager;
    private TbTimingController m_timingController;
    private TbCharacterTalk m_narratorTalk;

    /// <summary>
    /// Read-only view of the state machine so other objects can check which phase the tutorial is
    /// in.
    /// </summary>
    public TUTORIAL_STATE TutorialState
    {
        get { return m_tutorialState; }
    }

    private float           m_fGlobalTime;
    private float           m_fMessageTime;
    private float           m_fAniPlayTime;
    private float           m_fPlayTime;
    private float           m_fAnimeTime;
    private float m_fRabbitTime;
    private float m_fManualTime;
    private float m_fWalkTime;
    private float m_fRunTime;
    /// <summary>
    /// True from SetStart until GameOver; gates every gameplay branch of Update.
    /// </summary>
    public bool             m_bIsPlay;
    /// <summary>
    /// Set by SetPlay and cleared once the intro wait ends, so the intro branch runs before any
    /// gameplay branch.
    /// </summary>
    private bool m_bStart;
    private bool            m_bGestureDecided;
    /// <summary>
    /// Public and never set here; when true, the intro skips the start narration and path setup and
    /// only waits 1.5 s before stopping the narrator.
    /// </summary>
    public bool m_bIsRedraw;
    private bool m_bSuccessGesture;
    /// <summary>
    /// While true, Update moves the rabbit every frame whatever the tutorial state; PauseRabbit and
    /// the end-of-path swap clear it.
    /// </summary>
    private bool m_bMoveRabbit;
    private bool m_bCloseBtnClicked;
    private List<string>    m_startText;
    private List<string>    m_walkText;
    private List<string>    m_runSuccessText;
    private List<string>    m_jumpSuccessText;
    private List<string>    m_steppingSuccessText;
    public  List<string>    m_redrawText;
    private List<string>    m_runFailText;
    private List<string>    m_jumpFailText;
    private List<string>    m_steppingFailText;
    public  int             m_iLimitPointCount;
    /// <summary>
    /// Lesson index: 1 walk, 2 run, 3 jump, 4 stepping stones. It is advanced at the end of each
    /// MOVE phase.
    /// </summary>
    private int             m_iStage;
    private int             m_iPlayCount;
    /// <summary>
    /// Counts wrong gestures in the current lesson; on the third wrong gesture the character moves
    /// on anyway.
    /// </summary>
    private int             m_iFailCount;
    /// <summary>
    /// Starts at -1 so the STEPPING branch matches no case and Alice stays put until the first good
    /// or perfect jump.
    /// </summary>
    private int             m_iJumpCnt;
    private int             m_iRabbitPosIndex;

    private TUTORIAL_STATE m_tutorialState;
    private GameObject[]    m_tutorialAnime;
    private GameObject m_currentAnime;

    private TbUIManager.TUTORIAL_RESULT m_tutorialResult;

    private GameObject      m_goStone;
    public  GameObject      m_goJewels;
    public  GameObject[]    m_effects;

    private string          m_gestureString;
    private Vector3         m_vInitPos;
    private Vector3         m_vFirstStonePos;
    private Vector3         m_vSecondStonePos;
    private Vector3         m_vThirdStonePos;
    private Vector3         m_vFinalPos;

    private Vector3         m_vRabbitPos;
    /// <summary>
    /// World-space copy of Alice's path points, built in SetCharacterData and sampled by
    /// UpdateRabbitPosition.
    /// </summary>
    private Vector3[]       m_vRabbitPositionArray;

    public GameObject m_goTouchEnd;

    private float m_fJumpStartTime;

    private string m_currentRabbitMotion;

    private void Start()
    {
        Init();
    }

    private void Update()
    {
        if (m_bStart)
        {
            if (!m_bIsRedraw)
            {
                // A zero timer marks the first frame of a wait: the block fires once, then the
                // increment below makes the timer non-zero until it is reset.
                if (m_fMessageTime == 0)
                {
                    NarrationTalking(true, m_startText);
                    m_gameUIManager.ViewNotice((int)NOTICE_TYPE.NT_NONE, (int)NOTICE_OBJECT.NO_DRAW0);
                    WorldManager.CameraManager.CreateTbCameraForScene(SceneLevel.SL_Level1, SceneStage.SS1_Stage1);
                    WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE;
                }

                m_fMessageTime += Time.deltaTime;
                // After 4 s the narration closes and path drawing opens: sketch mode, end-point
                // target, sketch point and jewels are all enabled at once.
                if (m_fMessageTime > 4f)
                {
                    NarrationTalking(false);
                    WorldManager.SketchManager.SketchState = TBSKETCH_STATE.TSS_PATH;
                    m_goTouchEnd.SetActive(true);
                    m_alice.m_goSketchPoint.transform.parent.gameObject.SetActive(true);
                    m_goJewels.SetActive(true);
                    m_bStart = false;
                    m_fMessageTime = 0;
                }
            }
            else
            {
                // Redraw wait: only the timer and the narrator stop are handled here.
                m_fMessageTime += Time.deltaTime;
                if (m_fMessageTime > 1.5f)
                {
                    NarrationTalking(false);
                    m_fMessageTime = 0;
                    m_bStart = false;
                }
            }
        }
        else if(m_bIsPlay)
        {
            if(m_bMoveRabbit)
            {
                UpdateRabbitPosition();
            }
            if (m_tutorialState == TUTORIAL_STATE.EXPLAIN)
            {
                // Until the close button message arrives, stage 1 shows the tutorial manual.
                // m_fManualTime is never reset, so the manual opens only once; m_bCloseBtnClicked
                // is never cleared, so later EXPLAIN phases go straight to narration.
                if(!m_bCloseBtnClicked)
                {
                    if(m_iStage == 1)
                    {
                        if(m_fManualTime == 0)
                        {
                            m_gameUIManager.ViewManual((int)MANUAL_TYPE.MT_TUTORIAL);
                        }

                        m_fManualTime += Time.deltaTime;
                    }
                }
                else
                {
                    if (m_fMessageTime == 0)
                    {
                        m_goTouchEnd.SetActive(false);
                        // The text for stages 2 to 4 depends on how the previous lesson ended, so
                        // m_bSuccessGesture from the last GESTURE phase must still be set here.
                        switch (m_iStage)
                        {
                            case 1:
                                // Entering the walk lesson hides the first crowd NPC, switches to
                                // the page's second BGM and reveals the stone placed by
                                // SetCharacterData.
                                WorldManager.BookManager.CurPageScrt.m_crowdNPCList[0].m_character.gameObject.SetActive(false);
                                WorldManager.SoundManager.PlayBGM(WorldManager.BookManager.m_pageBGMLIst[1], true);
                                NarrationTalking(true, m_walkText);
                                m_goStone.SetActive(true);
                                break;
                            case 2:
                                if (m_bSuccessGesture)
                                    NarrationTalking(true, m_runSuccessText);
                                else
                                    NarrationTalking(true, m_runFailText);
                                break;
                            case 3:
                                if (m_bSuccessGesture)
                                    NarrationTalking(true, m_jumpSuccessText);
                                else
                                    NarrationTalking(true, m_jumpFailText);
                                break;
                            case 4:
                                if (m_bSuccessGesture)
                                    NarrationTalking(true, m_steppingSuccessText);
                                else
                                    NarrationTalking(true, m_steppingFailText);
                                break;
                            default:
                                break;
                        }
                    }

                    m_fMessageTime += Time.deltaTime;
                    if (m_fMessageTime > 4f)
                    {
                        // Stages 1 to 3 go on to a demonstration animation. Stage 4 has no gesture
                        // lesson: it switches the camera to follow Alice and starts the timing
                        // game.
                        if (m_iStage < 4)
                        {
                            WorldManager.SketchManager.ShowGestureButton();
                            m_tutorialState = TUTORIAL_STATE.ANI_PLAY;
                        }
                        else
                        {
                            m_gameUIManager.ViewNotice((int)NOTICE_TYPE.NT_RESULT, (int)NOTICE_OBJECT.NO_DRAW1);
                            m_tutorialState = TUTORIAL_STATE.STEPPING;
                            WorldManager.CameraManager.EndSketchCamera();
                            WorldManager.CameraManager.CameraState = CAMERA_STATE.FOLLOW;
                            WorldManager.CameraManager.Target = m_alice.gameObject;
                            WorldManager.CameraManager.FollowType = 2;
                            WorldManager.CameraManager.FollowDis = 3.0f;
                            WorldManager.CameraManager.FollowHeight = 4.0f;
                            
                            InitSteppingGame();
                        }
                        // Runs on both paths, so narration is stopped and the timer cleared before
                        // the next phase reads it as zero.
                        NarrationTalking(false);
                        m_fMessageTime = 0;
                    }
                }
            }
            else if (m_tutorialState == TUTORIAL_STATE.ANI_PLAY)
            {
                // First frame of ANI_PLAY: the demonstration is picked by matching a
                // stage-specific name against the objects tagged "Tutorial" that Init collected
                // and hid.
                if (m_fAniPlayTime == 0)
                {
                    string animeName = string.Empty;
                    switch (m_iStage)
                    {
                        case 1:
                            animeName = "finger_straightwalk";
                            break;
                        case 2:
                            animeName = "finger_zigzagwalk";
                            break;
                        case 3:
                            animeName = "finger_jump";
                            break;

                    }
                    foreach (GameObject anime in m_tutorialAnime)
                    {
                        if (anime.name == animeName)
                        {
                            m_currentAnime = anime;
                            break;
                        }
                    }

                    Debug.Log("m_currentAnime name : " + m_currentAnime.name);
                    m_fAnimeTime = m_currentAnime.GetComponent<Animation>().clip.length;
                    m_currentAnime.SetActive(true);
                    m_currentAnime.GetComponent<Animation>().Play();
                }

                m_fAniPlayTime += Time.deltaTime;
                // The clip is shown for twice its length before gesture input opens. A 1.5 s clip,
                // for example, moves the state to GESTURE after just over 3 s.
                if (m_fAniPlayTime > m_fAnimeTime * 2)
                {
                    m_currentAnime.GetComponent<Animation>().Stop();
                    m_currentAnime.SetActive(false);
                    m_currentAnime = null;
                    m_tutorialState = TUTORIAL_STATE.GESTURE;
                    m_fAniPlayTime = 0;
                }
            }
            else if (m_tutorialState == TUTORIAL_STATE.GESTURE)
            {
                // Set every frame while in GESTURE, so the sketch stays in gesture mode whatever
                // other code changes it to.
                WorldManager.SketchManager.SketchState = TBSKETCH_STATE.TSS_GESTURE;
                // GetGesture raises this flag; it is consumed here once and cleared below, so each
                // submitted gesture is judged exactly once.
                if (m_bGestureDecided)
                {
                    if (JudgeGesture())
                    {
                        m_tutorialResult = TbUIManager.TUTORIAL_RESULT.GOOD;
                        MoveCharacter();
                        m_tutorialState = TUTORIAL_STATE.MOVE;
                        WorldManager.SketchManager.ShowGestureButton();
                        m_bSuccessGesture = true;
                        m_iFailCount = 0;

                        WorldManager.SoundManager.Play("EFX_08");
                    }
                    else
                    {
                        WorldManager.SoundManager.Play("EFX_09");

                        // Retry rule: the first and second wrong gestures only raise the count;
                        // the third, found with the count already at 2, moves the character on
                        // with m_bSuccessGesture false. RETRY is shown in every wrong-gesture
                        // case, including the forced move.
                        if (m_iFailCount < 2)
                        {
                            m_iFailCount++;
                        }
                        else
                        {
                            Debug.Log("Fail to input gesture");
                            MoveCharacter();
                            m_iFailCount = 0;
                            m_tutorialState = TUTORIAL_STATE.MOVE;
                            WorldManager.SketchManager.ShowGestureButton();
                            m_iFailCount = 0;
                            m_bSuccessGesture = false;
                        }
                        m_tutorialResult = TbUIManager.TUTORIAL_RESULT.RETRY;
                    }

                    WorldManager.UIManager.SetActiveTutorialGameScore(m_tutorialResult, true);
                    m_bGestureDecided = false;
                    // Resetting the timer on every judged gesture makes the 10 s limit count from
                    // the latest attempt, not from the start of the phase.
                    m_fPlayTime = 0;
                }

                m_fPlayTime += Time.deltaTime;
                // With no accepted gesture for 10 s, the lesson moves on as a failure, like the
                // third wrong gesture.
                if (m_fPlayTime > 10.0f)
                {
                    Debug.Log("Time over");
                    MoveCharacter();
                    m_fPlayTime = 0;
                    m_tutorialState = TUTORIAL_STATE.MOVE;
                    WorldManager.SketchManager.ShowGestureButton();
                    m_iFailCount = 0;
                    m_tutorialResult = TbUIManager.TUTORIAL_RESULT.RETRY;
                    WorldManager.UIManager.SetActiveTutorialGameScore(m_tutorialResult, true);
                    m_bSuccessGesture = false;
                }
            }
            else if (m_tutorialState == TUTORIAL_STATE.MOVE)
            {
                // m_fAniPlayTime is reused as the move timer; ANI_PLAY left it at zero.
                m_fAniPlayTime += Time.deltaTime;
                // Walk and run lessons last for the section times computed in SetCharacterData.
                // After that, Alice and the rabbit are paused and the saved rabbit motion time is
                // kept for the next resume.
                if (m_iStage == 1 || m_iStage == 2)
                {
                    float duration = 0f;
                    if (m_iStage == 1)
                    {
                        duration = m_fWalkTime;
                    }
                    else
                    {
                        duration = m_fRunTime;
                    }

                    if (m_fAniPlayTime > duration)
                    {
                        m_alice.PauseCharacter();
                        PauseRabbit(true, m_currentRabbitMotion);
                        ++m_iStage;
                        m_fAniPlayTime = 0;
                        m_tutorialState = TUTORIAL_STATE.EXPLAIN;
                    }

                }
                else
                {
                    // The jump lesson instead waits for Alice to report she has finished. Nothing
                    // is paused here, so the rabbit keeps moving into the stepping phase.
                    if (m_alice.m_bFinished)
                    {
                        Debug.Log("Finished Move");
                        m_fAniPlayTime = 0;
                        m_tutorialState = TUTORIAL_STATE.EXPLAIN;

                        ++m_iStage;
                    }
                }
            }
            else if (m_tutorialState == TUTORIAL_STATE.STEPPING)
            {
                // Each successful jump raises m_iJumpCnt, which picks the segment Alice travels.
                // Lerp clamps t to 1, so after a jump she rests on the target stone until the next
                // score. Example: with a JumpingTime of 0.5 s, 0.25 s after a jump t is 0.5 and
                // she is halfway.
                switch (m_iJumpCnt)
                {
                    case 0:
                        float tStep1 = (Time.time - m_fJumpStartTime) / m_alice.JumpingTime;
                        m_alice.transform.position = Vector3.Lerp(m_vInitPos, m_vFirstStonePos, tStep1);
                        // The first segment's facing direction is flattened to the horizontal
                        // plane, so a height difference between her start point and the first
                        // stone does not tilt her.
                        m_alice.transform.rotation = Quaternion.LookRotation(new Vector3(m_vFirstStonePos.x, 0f, m_vFirstStonePos.z) - new Vector3(m_vInitPos.x, 0f, m_vInitPos.z));
                        break;
                    case 1:
                        float tStep2 = (Time.time - m_fJumpStartTime) / m_alice.JumpingTime;
                        m_alice.transform.position = Vector3.Lerp(m_vFirstStonePos, m_vSecondStonePos, tStep2);
                        m_alice.transform.rotation = Quaternion.LookRotation(m_vSecondStonePos - m_vFirstStonePos);
                        break;
                    case 2:
                        float tStep3 = (Time.time - m_fJumpStartTime) / m_alice.JumpingTime;
                        m_alice.transform.position = Vector3.Lerp(m_vSecondStonePos, m_vThirdStonePos, tStep3);
                        m_alice.transform.rotation = Quaternion.LookRotation(m_vThirdStonePos - m_vSecondStonePos);
                        break;
                    case 3:
                        float tStep4 = (Time.time - m_fJumpStartTime) / m_alice.JumpingTime;
                        m_alice.transform.position = Vector3.Lerp(m_vThirdStonePos, m_vFinalPos, tStep4);
                        m_alice.transform.rotation = Quaternion.LookRotation(m_vFinalPos - m_vThirdStonePos);
                        // Reaching the final position ends the tutorial. GameOver clears
                        // m_bIsPlay, so this branch does not run again.
                        if (tStep4 >= 1f)
                        {
                            GameOver(true);
                        }
                        break;
                }
            }
        }
    }

    #region IGame, TbBasicEvent

    /// <summary>
    /// Gathers everything the tutorial uses: Alice from the character manager, new rabbit and
    /// narrator NPCs, the narrator's talk component, localized texts, scene children under
    /// m_goEvent, and a timing controller added to this object. It also resets the counters the
    /// state machine tests against zero or -1.
    /// </summary>
    public override void Init()
    {
        m_alice = WorldManager.CharacterManager.CurCharacter as TbAlice;
        m_rabbit = WorldManager.CharacterManager.CreateNPCCharacter((int)NPCS.RABBIT, false) as TbNPCharacter;
        m_narrator = WorldManager.CharacterManager.CreateNPCCharacter((int)NPCS.NARRATOR, false) as TbNPCharacter;
        m_narratorTalk = m_narrator.transform.GetComponent<TbCharacterTalk>();

        m_startText = new List<string>();
        m_walkText = new List<string>();
        m_runSuccessText = new List<string>();
        m_runFailText = new List<string>();
        m_jumpSuccessText = new List<string>();
        m_jumpFailText = new List<string>();
        m_steppingSuccessText = new List<string>();
        m_steppingFailText = new List<string>();
        m_redrawText = new List<string>();

        if (!TbResourceManager.ResourceManager.m_bIsKorean)
        {
            m_startText.Add("Alice! Follow the rabbit! Draw a line on the ground from start to end to get all the jewels.");
            m_walkText.Add("Alice, let’s learn how to walk so that you can follow the rabbit!");
            m_runSuccessText.Add("Wow! Great job! You are now ready to run. If you walk, you would miss the rabbit. Shall we run?");
            m_runFailText.Add("Too bad. Come on! If you walk, you would miss the rabbit. Shall we run?");
            m_jumpSuccessText.Add("Wow! You’re so fast! Shall we jump? There is a big stone in the front. Shall we jump over it?");
            m_jumpFailText.Add("No, Way. But, We should follow after the rabit! There is a big stone in the front. Shall we jump over it?");
            m_steppingSuccessText.Add("Wow! You can hop like a rabbit! Shall we cross over the stepping-stone?");
            m_steppingFailText.Add("Hurry up! Come on! The rabbit is by the brook! Shall we cross over the stepping-stone?");
            m_redrawText.Add("Draw a path again, please.");
        }
        else
        {
            m_startText.Add("앨리스! 토끼를 따라가요! 가고 싶은 대로 그려볼래요?");
            m_walkText.Add("앨리스! 토끼를 쫓아가려면, 우선 걷는 법을 배워 볼까요?");
            m_runSuccessText.Add("와! 너무 잘했어요! 이제 뛸 준비가 된 거에요! 걸어서는 토끼를 놓칠거에요. 자, 뛰어볼까요!");
            m_runFailText.Add("아쉬워요. 다시 힘을 내서 토끼를 쫓아가요. 걸어서는 토끼를 놓칠거에요. 자, 뛰어볼까요!");
            m_jumpSuccessText.Add("와! 정말 빠른데요! 다음은 점프를 해볼까요? 앞에 큰 돌이 있네요. 점프해서 넘어볼까요?");
            m_jumpFailText.Add("아 이런, 그래도 토끼를 쫓아가 보자구요. 앞에 큰 돌이 있네요. 점프해서 넘어볼까요?");
            m_steppingSuccessText.Add("우와! 토끼처럼 폴짝폴짝! 이제 징검다리까지 왔네요! 앗! 토끼가 개울 너머에 있어요! 징검다리를 건너볼까요?");
            m_steppingFailText.Add("아까워요. 다시 힘을 내서 토끼를 쫓아가요. 앗! 토끼가 개울 너머에 있어요! 징검다리를 건너볼까요?");
            m_redrawText.Add("경로를 다시 그려 주세요");
        }

        GameObject    tutorialEvent = m_goEvent.transform.FindChild("Tutorial").gameObject;
        m_gameUIManager = TbGameUIManager.GameUIManager;

        // Demonstration animations are found by tag and hidden right away; ANI_PLAY shows them one
        // at a time.
        m_tutorialAnime = GameObject.FindGameObjectsWithTag("Tutorial");
        foreach (GameObject anime in m_tutorialAnime)
        {
            anime.SetActive(false);
        }

        Debug.Log("m_tutorialAnime : " + m_tutorialAnime.Length);

        m_fGlobalTime       = 0;
        m_fMessageTime      = 0;
        m_fAniPlayTime      = 0;
        m_fPlayTime         = 0;
        m_fManualTime = 0;
        m_fAnimeTime = 0;

        m_iStage            = 1;
        m_iPlayCount        = 0;
        // -1 keeps the STEPPING branch idle until ScoreReceiver records the first jump.
        m_iJumpCnt          = -1;
        m_tutorialState = TUTORIAL_STATE.IDLE;
        
        m_timingController = gameObject.AddComponent<TbTimingController>();
        m_timingController.Character = m_alice;
        // The timing controller gets this object's method name as a string, so renaming
        // ScoreReceiver would silently break jump scoring.
        m_timingController.ScoreReceiver = "ScoreReceiver";

        GameObject stepPos = m_goEvent.transform.FindChild("StepPos").gameObject;
        // Stone positions are read in world space from named children, so moving those children in
        // the scene moves the jump targets.
        m_vFirstStonePos = stepPos.transform.FindChild("firstStep").position;
        m_vSecondStonePos = stepPos.transform.FindChild("secondStep").position;
        m_vThirdStonePos = stepPos.transform.FindChild("thirdStep").position;
        m_vFinalPos = stepPos.transform.FindChild("finalStep").position;

        m_goStone = m_goEvent.transform.FindChild("Stone").gameObject;

        m_goTouchEnd = m_goEvent.transform.FindChild("TouchEnd").gameObject;
        m_goTouchEnd.SetActive(false);

        // These public fields are overwritten from m_goEvent's children, so Inspector assignments
        // to them do not survive Init.
        m_goJewels = m_goEvent.transform.FindChild("JewelPos").gameObject;
        Transform effects = m_goEvent.transform.FindChild("Effects");
        m_effects = new GameObject[effects.childCount];
        for (int i = 0; i < effects.childCount; i++)
        {
            m_effects[i] = effects.GetChild(i).gameObject;
        }

        m_iLimitPointCount = 25;
        m_gameUIManager.CurrentGameNo = (int)SCORE_TYPE.ST_TUTORIAL;
    }

    #endregion TbBasicEvent

    /// <summary>
    /// Places the rabbit three path points ahead of Alice, using her current index and segment
    /// parameter u. Once that index passes Length - 3, this rabbit is parked at height 1500 and
    /// hidden, the crowd rabbit found in SetStart is shown, and rabbit movement stops. Example:
    /// with 30 points, Alice at index 25 gives 28 &gt; 27, which triggers the swap.
    /// </summary>
    private void UpdateRabbitPosition()
    {
        float u = m_alice.m_fTmpU;
        int iPosIndex = m_alice.m_iCurPos + 3;
        m_currentRabbitMotion = GetAnimation(iPosIndex);
        // While Alice is on her first two points the rabbit idles; after that it plays the motion
        // of the section containing its own index.
        if (m_alice.m_iCurPos < 2)
        {
            m_rabbit.SetAnimation("idle", 1f, false);
        }
        else
        {
            m_rabbit.SetAnimation(m_currentRabbitMotion, 1f, false);
        }

        if (iPosIndex > m_vRabbitPositionArray.Length - 3)
        {
            m_rabbit.transform.parent.gameObject.SetActive(false);
            m_rabbit2.gameObject.SetActive(true);
            m_rabbit.transform.parent.position = new Vector3(0.0f, 1500f, 0.0f);
            m_bMoveRabbit = false;
        }
        else
        {
            Vector3[] splinePos;
            TbCalcSpline.SetSplineArray(out splinePos, m_vRabbitPositionArray, iPosIndex);

            TbCalcSpline.CalcCatmul(splinePos, out m_vRabbitPos, u);
            // Facing is blended between the directions of the two neighbouring spline segments by
            // u, so the rabbit turns smoothly across control points.
            Quaternion frontRot = Quaternion.LookRotation(splinePos[2] - splinePos[1], Vector3.up);
            Quaternion backRot = Quaternion.LookRotation(splinePos[3] - splinePos[2], Vector3.up);
            Quaternion rot = Quaternion.Slerp(frontRot, backRot, u);
            m_rabbit.transform.position = m_vRabbitPos;
            m_rabbit.transform.rotation = rot;
        }
    }

    #region 게임 진행

    public override void SetPlay()
    {
        base.SetPlay();
        Debug.Log("Play Tutorial game");
        m_bStart = true;
    }

    /// <summary>
    /// Starts the lessons. It finds the crowd NPC whose name contains "Rabbit" and hides it; if
    /// several match, the last one found wins. That NPC reappears when the following rabbit runs
    /// out of path.
    /// </summary>
    public void SetStart()
    {
        m_alice.m_goSketchPoint.transform.parent.gameObject.SetActive(false);
        m_bIsPlay = true;
        m_tutorialState = TUTORIAL_STATE.EXPLAIN;
        m_bMoveRabbit = true;

        foreach (TbNPCControlPoint npc in WorldManager.BookManager.CurPageScrt.m_crowdNPCList)
        {
            if (npc.m_character.name.Contains("Rabbit"))
            {
                m_rabbit2 = npc.m_character;
            }
        }

        if (m_rabbit2 != null)
        {
            m_rabbit2.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing if the narrator has no talk component. The text list is read only when
    /// starting, and stopping only happens while the narrator is talking.
    /// </summary>
    public void NarrationTalking(bool bStart, List<string> strTextList = null)
    {
        if (m_narratorTalk == null)
        {
            return;
        }

        if (bStart)
        {
            m_narratorTalk.SetMessage(strTextList);
            m_narratorTalk.StartTalk();
        }
        else
        {
            if (m_narratorTalk.IsTalking)
            {
                m_narratorTalk.StopTalk();
            }
        }
    }

    /// <summary>
    /// Splits Alice's sketch into four motion sections sized by thirds of the point count. With 30
    /// points, iSectionCount is 10: walk 0–9, run 9–19, jump 19–23, run 23–29. Neighbouring
    /// sections share a boundary index. Walk and run durations from this split time the MOVE phase
    /// of stages 1 and 2.
    /// </summary>
    public void SetCharacterData()
    {
        m_alice.m_sectionData.Clear();

        int iPointCount = m_alice.m_sketchObj.Count;
        Debug.Log("m_vPositionArray Count : " + iPointCount);
        int iSectionCount = iPointCount / 3;

        TbSectionData walkData = new TbSectionData((int)TbMotionInfo.GetMotionIndex("walk"), 0, iSectionCount - 1);
        TbSectionData runData = new TbSectionData((int)TbMotionInfo.GetMotionIndex("run"), iSectionCount - 1, iSectionCount * 2 - 1);
        TbSectionData jumpData = new TbSectionData((int)TbMotionInfo.GetMotionIndex("jump"), iSectionCount * 2 - 1, iSectionCount * 2 + 3);
        TbSectionData runData2 = new TbSectionData((int)TbMotionInfo.GetMotionIndex("run"), iSectionCount * 2 + 3, iPointCount - 1);

        m_alice.m_sectionData.Add(walkData);
        m_alice.m_sectionData.Add(runData);
        m_alice.m_sectionData.Add(jumpData);
        m_alice.m_sectionData.Add(runData2);

        m_fWalkTime = TbMotionInfo.GetSectionTime(walkData, m_alice);
        m_fRunTime = TbMotionInfo.GetSectionTime(runData, m_alice);
        
        //스테핑스톤 배치
        m_goStone.transform.localScale = new Vector3(0.35f, 0.35f, 0.35f);
        // The stone sits on path point iSectionCount * 2 + 2 (point 22 with 30 points), inside the
        // jump section, converted to world space by adding the parent position. It stays hidden
        // until the walk lesson begins.
        m_goStone.transform.position = m_alice.m_vPositionArray[iSectionCount * 2 + 2] + m_alice.transform.parent.position;
        m_goStone.SetActive(false);
        
        // The rabbit gets its own world-space copy of the path so its spline is not affected by
        // the parent's transform.
        m_vRabbitPositionArray = new Vector3[m_alice.m_vPositionArray.Length];
        for (int i = 0; i < m_alice.m_vPositionArray.Length; i++)
        {
            m_vRabbitPositionArray[i] = m_alice.m_vPositionArray[i] + m_alice.transform.parent.position;
        }
    }

    /// <summary>
    /// Stores the recognized gesture name. The flag stays raised until the GESTURE branch of Update
    /// consumes it.
    /// </summary>
    public void GetGesture(string gesture)
    {
        m_gestureString = gesture;
        m_bGestureDecided = true;
    }

    /// <summary>
    /// A gesture is correct only if its string exactly matches the current lesson's motion name.
    /// Stage 4 and any other stage return false.
    /// </summary>
    public bool JudgeGesture()
    {
        if (m_gestureString == null)
            return false;

        string gestureType = string.Empty;

        switch (m_iStage)
        {
            case 1:
                gestureType = "walk";
                break;
            case 2:
                gestureType = "run";
                break;
            case 3:
                gestureType = "jump";
                break;
            default:
                return false;
        }
        if (gestureType == m_gestureString)
            return true;

        return false;
    }

    /// <summary>
    /// Stage 1 uses PauseMove(null); later stages use PauseCharacter. Either way the rabbit resumes
    /// its saved motion at the time stored by PauseRabbit.
    /// </summary>
    public void MoveCharacter()
    {
        if (m_iStage == 1)
        {
            m_alice.PauseMove(null);
        }
        else
        {
            m_alice.PauseCharacter();
        }

        PauseRabbit(false, m_currentRabbitMotion);
    }

    public void InitSteppingGame()
    {
        m_timingController.SetActive(gameObject, false);
        m_timingController.SetJumpCrouchHide();
        m_timingController.UseToJump = true;
        // Hit zone sizes are scaled from the base screen width. Example: if the base width were
        // 1280 and the screen 1920 wide, Large would be 900 and Small 675.
        m_timingController.Large = Screen.width * (600f/TbUIManager.ms_baseScreenSize.x);
        m_timingController.Small = Screen.width * (450f/TbUIManager.ms_baseScreenSize.x);
        m_alice.SetAnimation("idle", 1f, false);
        m_timingController.Run();
        // Alice's position when the timing game starts becomes the start point for the first jump
        // segment in Update.
        m_vInitPos = m_alice.transform.position;
    }

    /// <summary>
    /// Perfect and good scores both start a jump and restart the jump clock. A bad score pauses the
    /// controller and resumes it 1.5 s later. The fourth successful jump brings the count from -1
    /// to 3 and stops the controller, leaving Update to finish the last segment.
    /// </summary>
    private void ScoreReceiver(TIMING_SCORE score)
    {
        switch (score)
        {
            case TIMING_SCORE.PERFECT:
                m_iJumpCnt++;
                m_fJumpStartTime = Time.time;
                break;
            case TIMING_SCORE.GOOD:
                m_iJumpCnt++;
                m_fJumpStartTime = Time.time;
                break;
            case TIMING_SCORE.BAD:
                m_timingController.Pause();
                StartCoroutine(TimingControllerContinue(1.5f));
                break;
        }
        if (m_iJumpCnt == 3)
        {
            m_timingController.Stop();
        }
    }

    /// <summary>
    /// Coroutine used by ScoreReceiver so the timing game continues after a delay without blocking
    /// the frame.
    /// </summary>
    private IEnumerator TimingControllerContinue(float fTime)
    {
        yield return new WaitForSeconds(fTime);
        m_timingController.Continue();
    }

    /// <summary>
    /// Takes a screen position, casts a ray from the main camera, and tests it only against the
    /// first BoxCollider under the end-point object.
    /// </summary>
    public bool IsHitEndPoint(Vector3 position)
    {
        Ray ray = Camera.main.ScreenPointToRay(position);
        RaycastHit hit;

        if (m_goTouchEnd.transform.GetComponentInChildren<BoxCollider>().collider.Raycast(ray, out hit, float.PositiveInfinity))
        {
            Debug.Log("Hit");
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the motion name of the first section whose range contains the index, with start
    /// excluded and end included, so a shared boundary belongs to the earlier section. It returns
    /// an empty string when no section matches and null when no sections exist.
    /// </summary>
    private string GetAnimation(int iPosIndex)
    {
        if (m_alice.m_sectionData.Count < 1)
        {
            return null;
        }

        string name = string.Empty;
        foreach (TbSectionData data in m_alice.m_sectionData)
        {
            int start = data.Start;
            int end = data.End;

            if(iPosIndex > start && iPosIndex <= end)
            {
                name = TbMotionInfo.GetMotionString(data.Motion);
                break;
            }
        }

        return name;
    }

    /// <summary>
    /// Unlike GetAnimation, both bounds are excluded here. With walk 0–9 and run 9–19, index 9
    /// matches neither section and yields -1, while GetAnimation returns walk.
    /// </summary>
    private int GetAnimationIndex(int iPosIndex)
    {
        if (m_alice.m_sectionData.Count < 1)
        {
            return -1;
        }

        int node = -1;
        foreach (TbSectionData data in m_alice.m_sectionData)
        {
            int start = data.Start;
            int end = data.End;

            if (iPosIndex > start && iPosIndex < end)
            {
                node = data.Motion;
                break;
            }
        }

        return node;
    }

    #endregion 게임 진행

    #region GameOver

    /// <summary>
    /// Ends the tutorial: it stops play, idles the state machine, releases the camera, destroys the
    /// stone and fires the page's "StoryMove_end" event. The return value is false in every case.
    /// </summary>
    public override bool GameOver(bool bNext)
    {
        Debug.Log("game over");
        WorldManager.BookManager.SetMushroom(3);
        m_bIsPlay = false;
        m_tutorialState = TUTORIAL_STATE.IDLE;
        WorldManager.CameraManager.CameraState = CAMERA_STATE.NONE;
        WorldManager.CameraManager.m_bFinishToInterpolate = true;
        Destroy(m_goStone);
        WorldManager.BookManager.CurPageScrt.SetEvent("StoryMove_end");

        return false;
    }

    #endregion GameOver

    /// <summary>
    /// Pausing saves the playback time of the given motion and stops rabbit movement. If nothing is
    /// playing, nothing is saved, and the next resume reuses the last stored time. Resuming
    /// restores that time before playing, so the rabbit continues where it stopped.
    /// </summary>
    private void PauseRabbit(bool bPause, string strMotion)
    {
        if (bPause)
        {
            if (m_rabbit.animation.isPlaying)
            {
                m_fRabbitTime = m_rabbit.animation[strMotion].time;
                m_rabbit.animation.Stop();
                m_bMoveRabbit = false;
                if (m_rabbit.m_bJumpByInput)
                {
                    m_rabbit.m_bJumpByInput = false;
                }
            }
            else
            {
                Debug.Log("No animation is playing now");
            }
        }
        else
        {
            m_rabbit.animation[strMotion].time = m_fRabbitTime;
            m_rabbit.animation.Play(strMotion);
            m_bMoveRabbit = true;
        }
    }

    /// <summary>
    /// Marks that the close button was clicked. The flag is never cleared here, which lets every
    /// later EXPLAIN phase go straight to narration.
    /// </summary>
    public override void GetMessage()
    {
        m_bCloseBtnClicked = true;
    }
}
