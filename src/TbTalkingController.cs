using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Tracks which page character is speaking, so that starting a new speech stops the one already
/// running.
/// </summary>
public class TbTalkingController : MonoBehaviour
{
	public List<TbCharacterTalk> m_talkingList;

	private TbPage m_curPage;
	public TbNPCControlPoint m_curWayPoint;

	public bool m_bInitTalks = false;
	public bool m_bSomeoneTalking = false;

	private void Start ()
	{
		Init();
	}
	
	private void Update ()
	{
		// The page is looked up from the grandparent here, but Init looks at the direct parent.
		if( m_curPage == null)
		{
			m_curPage = transform.parent.parent.GetComponent<TbPage>();
		}
		else
		{
			// This retries every frame while the list is empty. Each re-init rebuilds the list
			// from the page's current start points.
			if( !m_bInitTalks || m_talkingList.Count == 0)
			{
				m_talkingList.Clear();
				for( int i=0; i< m_curPage.m_startPointList.Count; i++)
				{
					TbCharacterTalk talk = m_curPage.m_startPointList[i].m_character.GetComponent<TbCharacterTalk>();
					if( talk != null)
					{
						m_talkingList.Add( talk);
					}
				}
				Debug.Log("!!!!!!!!!!!!!!!!!Set Talking List :" + m_talkingList.Count);

				m_bInitTalks = true;
			}
		}
	}

	/// <summary>
	/// Forces a rebuild only when the page's previous event name is null or differs from the
	/// current story object's name.
	/// </summary>
	public void ResetTalkingLIst()
	{
		Debug.Log("Reset Talking Controller");

		if( m_curPage != null)
		{
			if( m_curPage.m_strPrevEventName == null)
			{
				m_bInitTalks = false;
			}
			else
			{	
				if( m_curPage.m_strPrevEventName != m_curPage.CurrentStoryObj.name)
				{
					m_bInitTalks = false;
				}
				else
				{
					Debug.Log("Same talking list");
				}
			}
			
		}
	}

	private void Init()
	{
		Debug.Log("Initialize Talking List");
		m_talkingList = new List<TbCharacterTalk>();
		m_curPage = transform.parent.GetComponent<TbPage>();
	}

	public TbCharacterTalk CheckingSomeoneTalk()
	{
		return null;
	}

	public void StartTalking( TbCharacterTalk talk)
	{
		Debug.Log("m_talkingList Count : " + m_talkingList.Count);
		Debug.Log("m_someOne talking : " + m_bSomeoneTalking);
		
		// If nobody is talking, start at once. Otherwise every listed character found talking is
		// stopped first, and the new talk starts once, whether or not one was found.
		if( !m_bSomeoneTalking)
		{			
			m_bSomeoneTalking = true;
			talk.SetMessage(m_curWayPoint.m_strText);
			talk.StartTalk();
			Debug.Log("Start talk :" + (talk).gameObject.name);
		}
		else
		{
			foreach( TbCharacterTalk curTalk in m_talkingList)
			{
				if( curTalk.IsTalking)
				{
					// The stopped speaker is flagged TalkContinue before StopTalk is called.
					curTalk.TalkContinue = true;
					curTalk.m_goCaption.SetActive(false);
					curTalk.StopTalk();
					
					Debug.Log("Stop & Start");
				}
			}
			talk.SetMessage(m_curWayPoint.m_strText);
			talk.StartTalk();
		}
	}

	public void EndTalking( TbCharacterTalk talk)
	{
		// The busy flag is cleared when the given talk is in the list, and also when it is not (the
		// list may be empty or rebuilt, or the talk may belong to an earlier story event).
		foreach( TbCharacterTalk curTalk in m_talkingList)
		{
			if( talk == curTalk)
			{
				Debug.Log("StopPreviousTalking()");

				m_bSomeoneTalking = false;
				curTalk.TalkContinue = false;
				talk.StopTalk();
			}
		}
		if( !m_talkingList.Contains( talk))
		{
			m_bSomeoneTalking = false;
			talk.TalkContinue = false;
			talk.StopTalk();
		}
	}

	public void StopPreviousTalking()
	{
		foreach( TbCharacterTalk talk in m_talkingList)
		{
			if(talk.IsTalking)
			{
				Debug.Log("StopPreviousTalking()");
				talk.TalkContinue = true;
				talk.StopTalk();
			}
		}
	}
}
