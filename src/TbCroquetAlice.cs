/*
 * Moves its object in a straight line from where it stood at SetMove(true) to m_vMovePos, after a
 * delay of m_fAniTime seconds, switching the NPC to its walk animation once when the move begins.
 */
using UnityEngine;

public class TbCroquetAlice : MonoBehaviour
{
	public float m_fUnitTime = 10f;
	
	public Vector3 m_vMovePos;
	public Vector3 m_vCurrentPos;
	
	private float m_fTime = 0;
	public float m_fStartTime;
	public float m_fAniTime;
	
	public bool m_bStartMove;
	public bool m_bSetStartMotion = false;
	
	// Update is called once per frame
	private void Update ()
	{
		if(m_bStartMove)
		{
			if(m_fStartTime > m_fAniTime)
			{
				if(!m_bSetStartMotion)
				{
					gameObject.GetComponent<TbNPCharacter>().SetAnimation("walk", 1, false);
					m_bSetStartMotion = true;
				}
				UpdatePosition();
			}
			m_fStartTime += Time.deltaTime;
		}
	}
	
	private void UpdatePosition()
	{
		// The rate is clamped to 0 to 1; with m_fUnitTime 10 and 5 s elapsed the object is
		// halfway, and at 1 the move stops.
		float rate = m_fTime/m_fUnitTime;
		if(rate > 1)
		{
			rate = 1;
		}
		else if(rate < 0)
		{
			rate = 0;
		}
		this.transform.position = Vector3.Lerp(m_vCurrentPos, m_vMovePos, rate);
		this.transform.localRotation = Quaternion.LookRotation(m_vMovePos - m_vCurrentPos, Vector3.up);
		
		if(rate == 1)
		{
			m_bStartMove = false;
		}
		m_fTime += Time.deltaTime;
	}
	
	public void SetMove(bool bStart)
	{
		Debug.Log("Start Alice scrt");
		if(bStart)
		{
			m_vCurrentPos = this.transform.position;
			m_bStartMove = true;
		}
		else
		{
			m_bStartMove = false;
		}
		
		// Both timers reset on start and on stop, so each new move waits the full delay again.
		m_fStartTime = 0;
		m_fTime = 0;
	}
}
