/*
 * Runs a two-stage event. After the ready-set-go countdown, the player character and a rabbit NPC
 * run in a straight line from RunStart to RunEnd, and then the character hops across three stones
 * to FinalPos. Run must be called first: it calls Init, places and turns both characters, sets the
 * follow camera and starts the countdown. The added TbTimingController is given the name
 * ScoreReceiver. That handler changes running speed and, in stage two, counts one hop per PERFECT
 * or GOOD. Update drives both stages until FinalizeGame sets the page's end flags and IsEventEnd
 * turns true.
 */
using UnityEngine;

public class TbOverheadLadderGame : TbBasicEvent {
  TbCharacterManager m_characterManager;
  TbAlice m_character;
  TbCharacter m_rabbit;

  TbTimingController m_timingController;
  TbCameraManager m_cameraManager;

  Vector3 m_vStartPos;
  Vector3 m_vEndPos;
  Vector3 m_vStartPosRabbit;

  bool m_bRun;
  float m_fMoveSpeed;
  float m_fTotalScore;
  bool m_bEndOfEvent;

  float m_fStartTime;
  float m_fGameDuration;

  float m_fAccel;
  float m_fRabbitAccel;

  Vector3 m_vFinalPos;

  bool m_bNextStage;
  Vector3 m_vFirstStonePos;
  Vector3 m_vSecondStonePos;
  Vector3 m_vThirdStonePos;
  int m_iJumpCnt;
  float m_fJumpStartTime;

  float m_fMoveSpdRabbit;

  void Start() {
  }

  void Update () {
    // This branch runs only once, when the countdown is done. After it, m_bRun stays true, and
    // m_bEndOfEvent keeps it from starting again after FinalizeGame.
    if (TbReadySetGoPlayer.instance.DONE && !m_bRun && !m_bEndOfEvent) {
      m_timingController.Run();
      m_character.SetAnimation("walk", 1.0f, false);
      m_character.SetJumpHeight(0.4f);
      m_character.SetMoveMotionSpeed(m_fMoveSpeed);
      m_rabbit.SetAnimation("run", 1.0f, false);
      m_fStartTime = Time.time;
      m_bRun = true;
    }
    else if (m_bRun) {
      if (!m_bNextStage) {
        // Acceleration piles up every frame, on top of elapsed time over the 50 s duration. At
        // speed 0.1 each frame adds 0.00005, which is about 0.003 per second at 60 fps.
        m_fAccel += m_fMoveSpeed * 0.0005f;
        m_fRabbitAccel += m_fMoveSpdRabbit * 0.0005f;
        float fFract = (Time.time - m_fStartTime) / m_fGameDuration + m_fAccel;
        float fFractRabbit = (Time.time - m_fStartTime) / m_fGameDuration + m_fRabbitAccel;
        m_character.transform.position = Vector3.Lerp(m_vStartPos, m_vEndPos, fFract);
        m_rabbit.transform.position = Vector3.Lerp(m_vStartPosRabbit, m_vEndPos, fFractRabbit);
        // The rabbit snaps to FinalPos once its own fraction passes 1, and it never ends the
        // stage. Only the character's fraction reaching 1 moves on to the stones.
        if (fFractRabbit >= 1.0f) {
          m_rabbit.transform.position = m_vFinalPos;
        }
        if (fFract >= 1.0f) {
          GoToTheNextStage();
        }
      }
      else if (!m_bEndOfEvent) {
        // m_iJumpCnt starts at -1, so the character waits at RunEnd until the first PERFECT or
        // GOOD in stage two sets it to 0 and stamps the start time. Each case lerps over one
        // JumpingTime from one stone to the next and faces along that hop. Vector3.Lerp clamps, so
        // the character rests on the stone until the next hit.
        switch (m_iJumpCnt) {
          case 0:
            float runTime = (Time.time - m_fJumpStartTime) / m_character.JumpingTime;
            m_character.transform.position = Vector3.Lerp(m_vEndPos, m_vFirstStonePos, runTime);
            m_character.transform.rotation = Quaternion.LookRotation(m_vFirstStonePos - m_vEndPos);
            break;
          case 1:
            float runTime2 = (Time.time - m_fJumpStartTime) / m_character.JumpingTime;
            m_character.transform.position = Vector3.Lerp(m_vFirstStonePos, m_vSecondStonePos, runTime2);
            m_character.transform.rotation = Quaternion.LookRotation(m_vSecondStonePos - m_vFirstStonePos);
            break;
          case 2:
            float runTime3 = (Time.time - m_fJumpStartTime) / m_character.JumpingTime;
            m_character.transform.position = Vector3.Lerp(m_vSecondStonePos, m_vThirdStonePos, runTime3);
            m_character.transform.rotation = Quaternion.LookRotation(m_vThirdStonePos - m_vSecondStonePos);
            break;
          // Only the last hop, from the third stone to FinalPos, ends the game, and it does so
          // once its lerp is complete.
          case 3:
            float runTime4 = (Time.time - m_fJumpStartTime) / m_character.JumpingTime;
            m_character.transform.position = Vector3.Lerp(m_vThirdStonePos, m_vFinalPos, runTime4);
            m_character.transform.rotation = Quaternion.LookRotation(m_vFinalPos - m_vThirdStonePos);
            if (runTime4 >= 1.0f) {
              FinalizeGame();
            }
            break;
        }
      }
    }
  }

  /// <summary>
  /// Resets per-run values and finds scene points by child name. Gravity is lowered to -1 here and
  /// set back to -9.81 in FinalizeGame.
  /// </summary>
  void Init() {
    // physics settings
    Physics.gravity = new Vector3(0f, -1f, 0f);

    m_fRabbitAccel = 0f;
    m_fMoveSpdRabbit = 0.1f;
    m_iJumpCnt = -1;
    m_fAccel = 0f;
    m_fGameDuration = 50.0f;
    m_fTotalScore = 0.0f;
    m_fMoveSpeed = 0.1f;

    m_bRun = false;
    m_bEndOfEvent = false;

    GameObject ground = GameObject.Find("Ground");
    m_vStartPos = ground.transform.FindChild("RunStart").position;
    m_vEndPos = ground.transform.FindChild("RunEnd").position;
    // The rabbit starts 5% of the way along the track. With RunStart at 0 and RunEnd at 20 on one
    // axis, it starts at 1.
    m_vStartPosRabbit = (m_vEndPos - m_vStartPos) * 0.05f + m_vStartPos;
    m_vFinalPos = ground.transform.FindChild("FinalPos").position;

    m_characterManager = WorldManager.CharacterManager;
    m_cameraManager = WorldManager.CameraManager;

    // The cast uses as, so a current character that is not a TbAlice yields null here.
    m_character = m_characterManager.CurCharacter as TbAlice;
    m_character.transform.parent.position = Vector3.zero;
    m_timingController = gameObject.AddComponent<TbTimingController>();
    m_timingController.Character = m_character;
    m_timingController.ScoreReceiver = "ScoreReceiver";
    m_timingController.SetObstaclesEnable();

    // The rabbit is the second entry in the current page's crowd NPC list.
    m_rabbit = WorldManager.BookManager.CurPageScrt.m_crowdNPCList[1].m_character;
    m_rabbit.transform.parent.position = Vector3.zero;

    GameObject stone = GameObject.Find("Stone");
    m_vFirstStonePos = stone.transform.FindChild("Stone1").position;
    m_vSecondStonePos = stone.transform.FindChild("Stone2").position;
    m_vThirdStonePos = stone.transform.FindChild("Stone3").position;
  }

  /// <summary>
  /// Init fills every reference that Update and ScoreReceiver use, so this call must come before
  /// the countdown finishes.
  /// </summary>
  public void Run() {
    Init();

    m_character.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
    m_character.transform.position = m_vStartPos;
    Vector3 dir = m_character.transform.forward;
    // Vector3.Angle is unsigned, so the sign of IsClockWise on the screen projections picks which
    // way to turn about world up.
    float angle = Vector3.Angle(dir, m_vEndPos - m_vStartPos);
    if (IsClockWise(dir, Vector3.zero, m_vEndPos - m_vStartPos) > 0.0f) {
      m_character.transform.Rotate(Vector3.up, angle, Space.World);
    }
    else {
      m_character.transform.Rotate(Vector3.up, -angle, Space.World);
    }

    m_rabbit.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
    m_rabbit.transform.position = m_vStartPosRabbit;
    dir = m_rabbit.transform.forward;
    angle = Vector3.Angle(dir, m_vEndPos - m_vStartPosRabbit);
    if (IsClockWise(dir, Vector3.zero, m_vEndPos - m_vStartPosRabbit) > 0.0f) {
      m_rabbit.transform.Rotate(Vector3.up, angle, Space.World);
    }
    else {
      m_rabbit.transform.Rotate(Vector3.up, -angle, Space.World);
    }

    // The camera follows the character closely during the run. GoToTheNextStage later widens the
    // distance and raises the height.
    m_cameraManager.CameraState = CAMERA_STATE.FOLLOW;
    m_cameraManager.Target = m_character.gameObject;
    m_cameraManager.FollowType = 4;
    m_cameraManager.FollowDis = 0.8f;
    m_cameraManager.FollowHeight = 0.5f;

    m_timingController.SetActive(gameObject, false);

    // The countdown starts last, and Update waits for its DONE flag before anything moves.
    TbReadySetGoPlayer.instance.Play();

    base.Init();
  }

  // signed area of the screen-space triangle (a, b, c); positive means clockwise
  float IsClockWise(Vector3 a, Vector3 b, Vector3 c) {
    Vector2 v1 = m_cameraManager.CurrentCamera.WorldToScreenPoint(a);
    Vector2 v2 = m_cameraManager.CurrentCamera.WorldToScreenPoint(b);
    Vector2 v3 = m_cameraManager.CurrentCamera.WorldToScreenPoint(c);
    // Worked example: v1=(1,0), v2=(0,0), v3=(0,1) gives (1·(-1) - (-1)·0)/2 = -0.5.
    return ((v1.x-v3.x)*(v2.y-v3.y)-(v1.y-v3.y)*(v2.x-v3.x))/2.0f;
  }

  /// <summary>
  /// Every score, BAD included, raises the rabbit's speed by 0.2, so the rabbit speeds up with the
  /// number of scores whatever their quality. In stage two only PERFECT and GOOD advance a hop, and
  /// BAD leaves the character where it is.
  /// </summary>
  void ScoreReceiver(TIMING_SCORE score) {
    m_fMoveSpdRabbit += 0.2f;
    switch (score) {
      case TIMING_SCORE.PERFECT:
        m_fMoveSpeed += 0.3f;
        m_fTotalScore += 1.0f;

        if (m_bNextStage) {
          m_iJumpCnt++;
          m_fJumpStartTime = Time.time;
        }
        break;
      case TIMING_SCORE.GOOD:
        m_fMoveSpeed += 0.1f;
        m_fTotalScore += 0.6f;
        if (m_bNextStage) {
          m_iJumpCnt++;
          m_fJumpStartTime = Time.time;
        }
        break;
      case TIMING_SCORE.BAD:
        // BAD halves the speed. The result is then capped at 1, and a value at or below 0 is reset
        // to 0.1. Example: 0.1 plus PERFECT gives 0.4, and a BAD then gives 0.2.
        m_fMoveSpeed -= m_fMoveSpeed * 0.5f;
        m_fTotalScore += 0.2f;
        break;
    }

    if (m_fMoveSpeed > 1.0f) {
      m_fMoveSpeed = 1.0f;
    }
    else if (m_fMoveSpeed <= 0.0f) {
      m_fMoveSpeed = 0.1f;
    }
    // In stage two, movement comes from the hop lerp, so motion speed is only pushed to the
    // character while running.
    if (!m_bNextStage) {
      m_character.SetMoveMotionSpeed(m_fMoveSpeed);
    }

    // A count of 3 is the index of the final hop to FinalPos, so the timing controller is stopped
    // once that hop starts.
    if (m_iJumpCnt == 3) {
      m_timingController.Stop();
    }
  }

  /// <summary>
  /// Puts back what the run changed: gravity, both scales and the previous camera transform. It
  /// then clears m_bRun, sets m_bEndOfEvent and sets the page's End and PageEnd flags.
  /// </summary>
  void FinalizeGame() {
    Debug.Log("finalize");
    m_character.gameObject.GetComponent<Rigidbody>().useGravity = false;
    Physics.gravity = new Vector3(0f, -9.81f, 0f);
    m_character.transform.localScale = Vector3.one;
    m_rabbit.transform.localScale = Vector3.one;

    m_cameraManager.CameraState = CAMERA_STATE.NONE;
    m_cameraManager.SetPrevCameraTransform();

    m_bRun = false;
    m_bEndOfEvent = true;

    WorldManager.BookManager.CurPageScrt.End = true;
    WorldManager.BookManager.PageEnd = true;
  }

  /// <summary>
  /// Switches the controller from obstacles to jumping and pulls the camera back. Setting
  /// m_bNextStage makes Update stop the straight run and makes ScoreReceiver count hops.
  /// </summary>
  void GoToTheNextStage() {
    m_character.transform.localScale = Vector3.one;
    m_rabbit.transform.localScale = Vector3.one;

    m_timingController.SetObstaclesDisable();
    m_timingController.SetJumpCrouchHide();
    m_timingController.UseToJump = true;
    m_timingController.Large = 500;
    m_timingController.Small = 350;

    m_cameraManager.FollowType = 2;
    m_cameraManager.FollowDis = 3f;
    m_cameraManager.FollowHeight = 4f;

    m_character.SetAnimation("idle", 1.0f, false);
    m_rabbit.SetAnimation("idle", 1.0f, false);
    m_bNextStage = true;
  }

  /// <summary>
  /// This becomes true only in FinalizeGame.
  /// </summary>
  public override bool IsEventEnd() {
    return m_bEndOfEvent;
  }
}
