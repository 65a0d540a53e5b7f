/*
 * Moves one racing NPC along a path through 36 scene points named TrackPos_0 to TrackPos_35, using
 * the spline computed by TbCalcSpline. SetReady(true) makes the next Update call Init and
 * StartPosition. Init finds the referee, reads the track points and picks the NPC reference from
 * the object's name. StartPosition then places the NPC at a fixed offset chosen by that name.
 * While the referee reports the event playing, Update ramps speed and calls UpdatePosition. That
 * method advances segment by segment at a random pace, reports each lap to the referee and asks
 * whether the race has ended.
 */
using UnityEngine;

public class TbRacingNPCMove : MonoBehaviour
{
  bool m_bJump;
  bool m_bInput;
  bool m_bIsJump;
  bool m_bPlayerCollision;
  bool m_bSetReady;

  public TbCharacter m_npc;

  Vector3 m_vTouchStart;
  Vector3 m_vTouchEnd;

  public Vector3[] m_vPositionArray;
  Vector3 m_vPlayerPosition;

  TbRacingRefree m_refree;

  string m_strObjName;

  int m_iPosCount;
  int m_iCurPos;
  int m_iInputType;
  int m_iCollisionType;

  float m_fAccumTime;
  float m_fUnitTime;
  float m_fUnitLength;
  float m_fSpeed;
  float m_fVelocity;
  float m_fMinSpeed;
  float m_fSpeedRate;
  float m_fChangeSpeedRate;

  void Awake()
  {
  }

  void Start()
  {
    // This reseeds Unity's shared Random with the truncated Time.time, so NPCs that start in the
    // same second share a seed.
    Random.seed = (int)Time.time;
  }

  void Init()
  {
    Debug.Log("NPC Init");
    // The referee is the page's current event. If that event is not a TbRacingRefree, it stays
    // null and Update does nothing.
    m_refree = TbWorldManager.WorldManager.BookManager.CurPageScrt.m_currentEvent as TbRacingRefree;
    m_npc = transform.GetComponent<TbCharacter>();

    m_iCurPos = 0;
    m_fSpeed = 1.5f;

    m_fUnitLength = 1.0f;
    m_fVelocity = 1.0f;
    // The first segment takes 1 unit of time, from length 1 over velocity 1.
    m_fUnitTime = m_fUnitLength / m_fVelocity;
    m_fSpeedRate = 0.0f;
    m_fChangeSpeedRate = 0.0f;
    m_fMinSpeed = 0.0f;

    m_bInput = false;
    m_iInputType = 0;
    m_bIsJump = false;
    m_bPlayerCollision = false;

    m_strObjName = gameObject.name;
    m_vPositionArray = new Vector3[36];
    m_iPosCount = m_vPositionArray.Length;
    // Every TrackPos_0 to TrackPos_35 object must exist, since GameObject.Find returns null for a
    // missing one.
    for (int i = 0; i < m_iPosCount; ++i)
    {
      m_vPositionArray[i] = GameObject.Find("TrackPos_" + i).transform.position;
    }

    // The reference found by GetComponent above is replaced by the referee's NPC that matches this
    // object's name. Any other name leaves m_npc null.
    if (m_strObjName == "Npc1")
    {
      m_npc = m_refree.m_npc1;
    }
    else if (m_strObjName == "Npc2")
    {
      m_npc = m_refree.m_npc2;
    }
    else if (m_strObjName == "Npc3")
    {
      m_npc = m_refree.m_npc3;
    }
    else if (m_strObjName == "Npc4")
    {
      m_npc = m_refree.m_npc4;
    }
    else if (m_strObjName == "Npc5")
    {
      m_npc = m_refree.m_npc5;
    }
    else
    {
      m_npc = null;
    }
    m_bSetReady = false;
  }

  // Update is called once per frame
  void Update()
  {
    // Init clears m_bSetReady, so each SetReady(true) reinitializes exactly once, on the next
    // frame.
    if (m_bSetReady)
    {
      Init();
      StartPosition();
    }

    if (m_refree != null && m_refree.m_bIsPlayingEvent == true)
    {
      // Speed ramps from 0 toward 1. Below 0.1 the rate grows at 1 per second, then at 0.5 per
      // second, and it is pinned at 1 once reached. Starting from 0, speed reaches 0.1 after 0.1 s
      // and 1 about 1.8 s later.
      m_fSpeed = Mathf.Lerp(0.0f, 1.0f, m_fSpeedRate);
      // While the NPC is jumping by input, its motion speed is left alone.
      if (m_npc.m_bJumpByInput == false)
      {
        m_npc.SetMoveMotionSpeed(m_fSpeed);
      }

      if (m_fSpeed < 0.1f)
      {
        m_fSpeedRate += Time.deltaTime;
      }
      else if (m_fSpeed >= 1.0f)
      {
        m_fSpeedRate = 1.0f;
      }
      else
      {
        m_fSpeedRate += Time.deltaTime * 0.5f;
      }
      UpdatePosition();
    }
  }

  void StartPosition()
  {
    if (m_iPosCount < 1)
    {
      return;
    }
    Vector3[] vSplineArray;

    TbCalcSpline.SetSplineArray(out vSplineArray, m_vPositionArray,
                   m_iCurPos + 1);
    TbCalcSpline.CalcCatmul(vSplineArray, out m_vPlayerPosition, 0.0f);

    // The NPC faces from track point 0 toward the spline position at parameter 0.
    Quaternion desiredLocalRotation = Quaternion.LookRotation(m_vPlayerPosition - m_vPositionArray[0], Vector3.up);

    transform.GetChild(transform.childCount - 1).localPosition = Vector3.zero;

    // Each name has a fixed offset from the spline point, and UpdatePosition uses the same
    // offsets.
    if (m_strObjName == "Npc1")
    {
      gameObject.transform.position = m_vPlayerPosition + new Vector3(0.6f, 0, -0.1f);
      gameObject.transform.rotation = desiredLocalRotation;
    }
    else if (m_strObjName == "Npc2")
    {
      gameObject.transform.position = m_vPlayerPosition + new Vector3(-0.4f, 0, 0.5f);
      gameObject.transform.rotation = desiredLocalRotation;
    }
    else if (m_strObjName == "Npc3")
    {
      gameObject.transform.position = m_vPlayerPosition + new Vector3(0.3f, 0, 0.8f);
      gameObject.transform.rotation = desiredLocalRotation;
    }
    else if (m_strObjName == "Npc4")
    {
      gameObject.transform.position = m_vPlayerPosition + new Vector3(-0.3f, 0, 1.1f);
      gameObject.transform.rotation = desiredLocalRotation;
    }
    else if (m_strObjName == "Npc5")
    {
      gameObject.transform.position = m_vPlayerPosition + new Vector3(0.8f, 0, 0.3f);
      gameObject.transform.rotation = desiredLocalRotation;
    }
    else
    {
      Debug.Log("invalid NPC");
    }
  }

  void UpdatePosition()
  {
    // When the segment's time runs out, a new random velocity is picked. Velocity 0.5 to 1 gives a
    // unit time of 1 to 2, which is then consumed at 1.5 times speed per second.
    if (m_fAccumTime > m_fUnitTime)
    {
      m_fVelocity = Random.Range(0.5f, 1.0f);
      m_fUnitTime = m_fUnitLength / m_fVelocity;
      m_iCurPos++;

      // Index 33, which is 36 minus 3, counts as a lap, and the NPC passes its per-name number 2
      // to 6 to the referee. If the race is over, NPC is recorded as winner and this frame does no
      // movement.
      if (m_iCurPos >= m_iPosCount - 3)
      {
        if (m_strObjName == "Npc1")
        {
          m_refree.AddTurningCount(2);
        }
        else if (m_strObjName == "Npc2")
        {
          m_refree.AddTurningCount(3);
        }
        else if (m_strObjName == "Npc3")
        {
          m_refree.AddTurningCount(4);
        }
        else if (m_strObjName == "Npc4")
        {
          m_refree.AddTurningCount(5);
        }
        else if (m_strObjName == "Npc5")
        {
          m_refree.AddTurningCount(6);
        }

        if (m_refree.CheckEndGame())
        {
          m_refree.SetWinner("NPC");
          return;
        }

        // The lap's first segment starts from its beginning, under the new unit time.
        m_iCurPos = 0;
        m_fAccumTime = 0;
      }
      else
      {
        m_fAccumTime = 0;
      }
    }

    // The segment fraction is clamped to 0..1, because m_fAccumTime can overshoot the unit time by
    // one frame before the check at the top runs.
    float fFract = m_fAccumTime / m_fUnitTime;
    if (fFract > 1.0f)
    {
      fFract = 1.0f;
    }
    else if (fFract < 0.0f)
    {
      fFract = 0.0f;
    }

    Vector3[] vSplineArray;
    TbCalcSpline.SetSplineArray(out vSplineArray,
                   m_vPositionArray, m_iCurPos + 1);
    TbCalcSpline.CalcCatmul(vSplineArray, out m_vPlayerPosition, fFract);

    // Heading blends across the segment from the direction of spline points 1→2 to that of 2→3, so
    // turns are smoothed instead of snapping at each point.
    Quaternion prevQ = Quaternion.LookRotation(vSplineArray[2] - vSplineArray[1], Vector3.up);
    Quaternion nextQ = Quaternion.LookRotation(vSplineArray[3] - vSplineArray[2], Vector3.up);

    Quaternion desiredLocalRotation = Quaternion.Slerp(prevQ, nextQ, fFract);

    if (m_strObjName == "Npc1")
    {
      gameObject.transform.position = m_vPlayerPosition + new Vector3(0.6f, 0, -0.1f);
      gameObject.transform.rotation = desiredLocalRotation;
    }
    else if (m_strObjName == "Npc2")
    {
      gameObject.transform.position = m_vPlayerPosition + new Vector3(-0.4f, 0, 0.5f);
      gameObject.transform.rotation = desiredLocalRotation;
    }
    else if (m_strObjName == "Npc3")
    {
      gameObject.transform.position = m_vPlayerPosition + new Vector3(0.3f, 0, 0.8f);
      gameObject.transform.rotation = desiredLocalRotation;
    }
    else if (m_strObjName == "Npc4")
    {
      gameObject.transform.position = m_vPlayerPosition + new Vector3(-0.3f, 0, 1.1f);
      gameObject.transform.rotation = desiredLocalRotation;
    }
    else if (m_strObjName == "Npc5")
    {
      gameObject.transform.position = m_vPlayerPosition + new Vector3(0.8f, 0, 0.3f);
      gameObject.transform.rotation = desiredLocalRotation;
    }
    else
    {
      Debug.Log("invalid NPC");
    }

    // Time builds up 1.5 times faster, scaled by the current speed. At speed 0.5 and 60 fps, each
    // frame adds about 0.0125.
    float deltaTime = Time.deltaTime * 1.5f;
    m_fAccumTime += deltaTime * m_fSpeed;
  }

  /// <summary>
  /// This only sets the flag, and Update does the reinitialization on its next call.
  /// </summary>
  public void SetReady(bool bReady)
  {
    m_bSetReady = bReady;
  }
}
