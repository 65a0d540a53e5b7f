/*
 * Animates one note object from where it stands toward a target and then destroys it. SetManager
 * must come before Send, because Send reads the manager's m_fSixteenth as the move's duration.
 * SetTargetScale should also be called first, since an unset target scale is Vector3.zero. Update
 * then advances the lerp each frame.
 */
using UnityEngine;

public class TbNoteBehaviour : MonoBehaviour {
  TbRhythmManager m_manager;

  bool m_bSend;
  bool m_bDestroy;
  Vector3 m_vOriginPosition;
  Vector3 m_vTargetPosition;
  Vector3 m_vOriginScale;
  Vector3 m_vTargetScale;
  float m_fDurationTime;
  float m_fAccumTime;

  TbNote m_note;
  public TbNote Note
  {
    get
    {
      return m_note;
    }
    set
    {
      m_note = value;
    }
  }

  void Start() {
    m_fAccumTime = 0;
  }

  void Update() {
    if (m_bSend) {
      transform.position = Vector3.Lerp(m_vOriginPosition, m_vTargetPosition, m_fAccumTime);
      transform.localScale = Vector3.Lerp(m_vOriginScale, m_vTargetScale, m_fAccumTime);
      // The object is destroyed once progress reaches 0.95 rather than 1. With a duration of 0.5
      // s, that gives about 0.475 s of motion.
      if (m_fAccumTime < 0.95f) {
        m_fAccumTime += Time.deltaTime / m_fDurationTime;
      }
      else {
        Kill();
      }
    }
  }

  void Kill() {
    Destroy(gameObject);
  }

  public void Send(Vector3 vTargetPos) {
    // The current position and scale become the lerp origin, so any later move of the object does
    // not change the path.
    m_vOriginPosition = gameObject.transform.position;
    m_vOriginScale = gameObject.transform.localScale;
    m_vTargetPosition = vTargetPos;
    m_fDurationTime = m_manager.m_fSixteenth;
    m_bSend = true;
  }

  public void SetManager(TbRhythmManager manager) {
    m_manager = manager;
  }

  public void SetTargetScale(Vector3 vTargetScale)
  {
    m_vTargetScale = vTargetScale;
  }

}
