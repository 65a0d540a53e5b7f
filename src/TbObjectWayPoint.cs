/*
 * One step of a TbObjectControl chain: its duration, its link to the next step, and what it does
 * on arrival.
 */
using UnityEngine;

public class TbObjectWayPoint : MonoBehaviour 
{
	public TbObjectWayPoint m_next;
	public float m_fTime;
			
	public bool m_bAddRigidBody;
	public bool m_bPlayAnimation;
	public bool m_bTurnOnGameObj;
	
	public string m_strAnimationName;
	public GameObject[] m_goGameObjectArry;
	
	public AudioClip m_effectSound;
	
}
