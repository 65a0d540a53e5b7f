/*
 * Drives m_goObj through a linked chain of TbObjectWayPoint steps. Each step either lerps the
 * object to the waypoint, plays a named clip, or switches game objects on, then moves on to
 * m_next. StartMove only raises flags; the next Update runs Init, which shares m_goObj with every
 * TbObjectControl below this one (itself included) and resets the cursor to m_head. Steps only run
 * while the waypoint's parent has the same name as the current story object; otherwise the control
 * marks itself finished.
 */
using UnityEngine;

public class TbObjectControl : MonoBehaviour
{
	public GameObject m_goObj;
	public TbObjectWayPoint m_head;
	public TbObjectWayPoint m_curWayPoint;
	
	private TbObjectControl[] m_moveList;
	public bool m_bInterpolate;
	
	private float m_fUnitTime = 3f;
	
	private bool m_bInit;
	private bool m_bStart;
	
	public bool m_bFinished = false;

	private bool m_bPlaySound = false;	
	public float m_fStartTime;
	private float m_fMoveTime;
	
	public string m_strStartName = null;
	
	private Vector3 m_vOrigin;
	
	private void Awake() {
		m_strStartName = gameObject.name;		
	}
	
	private void Update() 
	{
		if( m_bStart == true ) {
			if( m_bInit == false ) {
				Init();
			} else {
				if( m_curWayPoint != null ) {
					// The step's sound plays once; m_bPlaySound is cleared each time the cursor
					// moves on.
					if( m_curWayPoint.m_effectSound != null && m_bPlaySound == false ) {
						Debug.Log("Play Sound : " + m_curWayPoint.m_effectSound.name);
						TbWorldManager.WorldManager.SoundManager.Play(m_curWayPoint.m_effectSound.name, false);	
						m_bPlaySound = true;
					}
					
					if( m_curWayPoint.transform.parent.gameObject.name == TbWorldManager.WorldManager.BookManager.CurPageScrt.CurrentStoryObj.name ) 
					{
						if( m_curWayPoint.m_bTurnOnGameObj ) {
							
							// On pages 3 and 8, every object tagged with the step's animation name
							// is hidden before the step's array is switched on.
							if( TbWorldManager.WorldManager.BookManager.CurPage == 3 || TbWorldManager.WorldManager.BookManager.CurPage == 8 ) {
								string strTag = null;
								if( m_curWayPoint.m_strAnimationName != null ) {
									strTag = m_curWayPoint.m_strAnimationName;	
								} else {
									return ;	
								}
								
								GameObject[] arrayObj =  GameObject.FindGameObjectsWithTag(strTag);
								foreach ( GameObject go in arrayObj ) {
									go.SetActive(false);		
								}
							}
							
							if( m_curWayPoint.m_goGameObjectArry == null ) {
								return ;	
							}
							
							foreach ( GameObject go in m_curWayPoint.m_goGameObjectArry ) {
								go.SetActive(true);			
							}
							 
	
							m_curWayPoint = m_curWayPoint.m_next;
							m_bPlaySound = false;
							
							
							return;	
						
						} else if( m_curWayPoint.m_bPlayAnimation == true) {
							string[] str = null;
							// The name is read as "ObjectName-ClipName". If the object isn't
							// found, the step stays and is tried again next frame.
							str = m_curWayPoint.m_strAnimationName.Split('-');
							
							GameObject go = GameObject.Find(str[0]);
							if( go != null ) {
								go.transform.GetComponent<Animation>().Play(str[1]);
								m_curWayPoint = m_curWayPoint.m_next;
								m_bPlaySound = false;						
								
								m_fMoveTime = 0;
								
								return ;
							}
						} else if( m_goObj != null ) {
							// For example, with m_fTime 2, the object is halfway at 1 s. Once the
							// fraction passes 1, it moves on, starting the next leg from where it
							// stopped.
							float fRate = m_fMoveTime/m_curWayPoint.m_fTime;
							m_goObj.transform.position = Vector3.Lerp( m_vOrigin, m_curWayPoint.transform.position, fRate);
							
							if( fRate > 1.0f ) {
								m_vOrigin = m_goObj.transform.position;
								m_curWayPoint = m_curWayPoint.m_next;
								m_bPlaySound = false;							

								m_fMoveTime = 0;
								
								return ;
							}	
						}
						
						m_fMoveTime += Time.deltaTime;
					}
					else
					{
						m_bFinished = true;
						m_bInterpolate = false;
					}
				}
			}
		}
	}
	
	private void Init() {
		m_moveList = transform.GetComponentsInChildren<TbObjectControl>();
		
		foreach( TbObjectControl move in m_moveList ) {
			move.m_goObj = m_goObj;
		}
			

		m_curWayPoint = m_head;
		if( m_goObj != null ) { 
			m_vOrigin = m_goObj.transform.position;
		}
		m_bInit = true;
		
		Debug.Log("Init Object Move");
	}
	
	public void StartMove() {
		m_bStart = true;
		m_bInterpolate = true;
	}
	
	/// <summary>
	/// Needs m_curWayPoint and m_goObj to be set, so it only works after Init has run.
	/// </summary>
	public void SetStartPosition() {
		m_goObj.transform.position = m_curWayPoint.transform.position;
	}
}
