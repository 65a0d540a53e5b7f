/*
 * The minigame adds this helper to each NPC to choose that character's path for a stage and run
 * it. SetCurrentStage must come before SetStartPoint, which finds the "stage_N" child under the
 * alice or cheshire move root, chosen by character ID 2 or 12. StartCharacterMove then binds the
 * start point and its control points to the character and starts the move, while
 * SetCharacterPositionToStartPoint only snaps the character to the start point.
 */
using UnityEngine;

public class TbCheshireCatMove : MonoBehaviour 
{
	public CHESHIRE_CAT_STATE m_currentState;
	private int m_iStage = 0;
	public int m_iCharacterID;
	public TbNPCharacter m_currentCharacterScrt;
	public TbNPCStartPoint m_startPoint;
	public TbCheshireCatGame m_gameScrt;
	
	private GameObject m_goCurrentChaMoves;
	
	// Use this for initialization
	private void Start () 
	{
	}
	
	// Update is called once per frame
	private void Update () 
	{
	}
	
	public void SetStartPoint()
	{
		// Below stage 1, including the default 0, the previous start point is kept.
		if(m_iStage < 1)
			return;
		
		if(!m_gameScrt)
			return;
		
		if(m_iCharacterID == 2)
			m_goCurrentChaMoves = m_gameScrt.m_goAliceMoves;
		else if(m_iCharacterID == 12)
			m_goCurrentChaMoves = m_gameScrt.m_goCheshireMoves;
		
		m_startPoint = m_goCurrentChaMoves.transform.
							FindChild("stage_" + m_iStage).GetComponent<TbNPCStartPoint>();
	}
	
	public void StartCharacterMove()
	{
		// Without a start point nothing is wired and no move starts.
		if(!m_startPoint)
		{
			Debug.Log("StartPoint is Null : " + m_currentCharacterScrt.m_StartPoint);
			return;
		}
		
		m_currentCharacterScrt.m_StartPoint = m_startPoint;
		
		m_startPoint.m_character = m_currentCharacterScrt;
		
		m_startPoint.CameraControlScrt = m_goCurrentChaMoves.transform.GetComponent<TbCameraSceneControl>();
		
		TbNPCControlPoint[] points = m_startPoint.transform.GetComponentsInChildren<TbNPCControlPoint>();
		
		foreach(TbNPCControlPoint point in points)
		{
			point.m_character = m_currentCharacterScrt;
		}
		
		m_currentCharacterScrt.StartMove();
	}
	
	public void SetCharacterPositionToStartPoint()
	{
		if(m_startPoint == null) 
		{
			return;
		}
		
		m_currentCharacterScrt.transform.position = m_startPoint.transform.position;
		m_currentCharacterScrt.transform.rotation = m_startPoint.transform.rotation;
	}
	
	public void SetCurrentStage(int iStage)
	{
		m_iStage = iStage;
	}
}
