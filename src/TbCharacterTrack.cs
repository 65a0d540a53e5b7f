/*
 * Builds the coloured timeline blocks for a character track, only when the character is exactly
 * TbAlice. ArrangeSection rebuilds a block for every section entry, and AddSectionToTimeline
 * appends a block for the last entry only. The blocks form a doubly linked list starting at
 * m_sectionHead, which ClearSectionData walks and deletes. Each block's corners are mapped from a
 * time value to an x offset across the timeline width. They are projected through the UI camera
 * and then converted into the section camera's world space.
 */
using UnityEngine;
using System.Collections.Generic;

public class TbCharacterTrack : TbTimeTrack
{
	private TbCharacter m_character;

	public TbCharacterTrack()
	{
		Init();
		m_character = null;
	}

	
	/// <summary>
	/// The character arrives typed as TbAlice but is stored as TbCharacter, so the section methods
	/// must check and cast it back.
	/// </summary>
	public TbCharacterTrack ( int index, GameObject goIdentifier, TbAlice character)
	{
		Init();
		m_idx = index;
		m_goIdentifier = goIdentifier;
		m_character = character;
	}

	public TbCharacter Character
	{
		set{ m_character = value; }
		get{ return m_character;}
	}
	
	/// <summary>
	/// Hides the protected base Init with a public one; both constructors call it before setting
	/// their own fields.
	/// </summary>
	public new void Init()
	{
		base.Init ();
	}
	
	public override void AddSectionToTimeline()
	{
		// This is an exact type match, so subclasses of TbAlice are skipped too, and a null
		// character throws here.
		if (m_character.GetType() != typeof(TbAlice))
			return;
		
		TbAlice alice = (TbAlice)m_character;
		
		TbTimelineManager timelineManager = m_UIManager.WorldManager.TimelineManager;
		
		List<TbSectionData> sectionData = alice.m_sectionData;
		float startTime = 0.0f;
		float endTime = 0.0f;
		
		startTime = alice.StartTime;
		// Sums the section durations while leaving startTime at the last section's start; with
		// StartTime 0 and durations 2 and 3, the block spans 2 to 5.
		for(int i = 0; i < sectionData.Count; ++i)
		{
			TbSectionData curSection = sectionData[i];
			endTime = startTime + TbMotionInfo.GetSectionTime(curSection, alice);
			if (i != sectionData.Count-1)
				startTime = endTime;
		}
		
		// An empty section list throws here.
		TbSectionData thisSection = sectionData[sectionData.Count-1];
		// Projects through the track camera, whereas ArrangeSection projects through the section
		// camera.
		Vector3 tmpDest = m_camTrack.WorldToScreenPoint(m_goIdentifier.transform.position);
		tmpDest = m_UIManager.UICamera.ScreenToWorldPoint(tmpDest);
		
		// x = left marker x + distance * (t - currentStart) / (currentEnd - currentStart); with
		// distance 10 and a window of 0 to 20, t = 5 lands 2.5 right of the marker. Equal start
		// and end times divide by zero. The block's y extends 0.1 above and below the identifier's
		// row.
		Vector3 leftTopPos  = m_UIManager.UICamera.WorldToScreenPoint ( new Vector3(m_goLeftTopPos.transform.position.x + timelineManager.GetDistance() * (startTime - timelineManager.GetCurrentStartTime()) / (timelineManager.GetCurrentEndTime()-timelineManager.GetCurrentStartTime()),
		                                                                      tmpDest.y+0.1f, 0.0f ) );
		Vector3 rightBottomPos = m_UIManager.UICamera.WorldToScreenPoint(new Vector3(m_goLeftTopPos.transform.position.x + timelineManager.GetDistance() * (endTime - timelineManager.GetCurrentStartTime()) / (timelineManager.GetCurrentEndTime()-timelineManager.GetCurrentStartTime()),
		                                                                          tmpDest.y-0.1f, 0.0f ) );
		leftTopPos  = m_camSection.ScreenToWorldPoint( leftTopPos );
		rightBottomPos = m_camSection.ScreenToWorldPoint( rightBottomPos );
		
		GameObject section = new GameObject( "section", typeof(TbTimelineSection) );
		section.name = TbMotionInfo.GetMotionString(thisSection.Motion);
		
		section.layer = LayerMask.NameToLayer("Section Layer");
		section.transform.parent = m_UIManager.SectionLayerRoot.transform.Find("SectionContainer");
		// Keeps x and y scale but forces z scale to 1.
		section.transform.localScale = new Vector3( section.transform.localScale.x, section.transform.localScale.y, 1 );
		
		TbTimelineSection thisSect = section.GetComponent<TbTimelineSection>();
		thisSect.LeftTop = leftTopPos;
		thisSect.RightBottom = rightBottomPos;
		thisSect.SetColor(TbMotionInfo.GetMotionColor(thisSection.Motion));
		thisSect.CreateSection();
		
		// With a single entry the new block replaces the head outright, without deleting any block
		// the old head pointed to.
		if (sectionData.Count == 1)
		{
			m_sectionHead = thisSect;
		}
		else
		{
			TbTimelineSection tmpSect = m_sectionHead;
			// Relies on Unity's object-to-bool conversion, so a destroyed section ends the walk
			// like null does.
			while (tmpSect.Next)
			{
				tmpSect = tmpSect.Next;
			}
			
			tmpSect.Next = thisSect;
			thisSect.Prev = tmpSect;
		}
	}
	
	public override void ClearSectionData()
	{
		TbTimelineSection currSection = m_sectionHead;
		// The successor is read before deletion so the chain can still be followed after
		// DeleteSection.
		TbTimelineSection next = currSection != null ? currSection.Next : null;
		
		while (currSection)
		{
			if (currSection != null)
			{
				currSection.DeleteSection();
			}
			currSection = next; 
			if (currSection != null)
				next = currSection.Next;
		}
		m_sectionHead = null;
	}
	
	public override void ArrangeSection()
	{
		if (m_character.GetType () != typeof(TbAlice))
			return;
		
		TbAlice alice = (TbAlice)m_character;
		
		List<TbSectionData> sectionData = alice.m_sectionData;
		// A lone mesh entry with no sequence mesh, or a lone reset entry, produces no blocks.
		if ( sectionData.Count == 1 )
		{
			TbSectionData sect = sectionData[0];
			if ( ( ( sect.Motion == ((uint)TBSECTION_MOTION.TSM_MESH) ) && ( sect.SequenceMesh == null ) )
			    || ((uint)TBSECTION_MOTION.TSM_RESET) == sect.Motion )
				return;
		}
		float startTime = alice.StartTime;
		float endTime = 0.0f;
		
		// Saved so the camera can be restored once all blocks are placed.
		Vector3 camSectionPos = m_camSection.transform.position;
		// The section camera is moved to the timeline's origin x before projecting, and put back
		// after.
		m_camSection.transform.position = new Vector3( m_timelineManager.CamSectionOriginPos.x, m_camSection.transform.position.y, m_camSection.transform.position.z );
		
		for(int i = 0; i < sectionData.Count; ++i)
		{
			TbSectionData section = sectionData[i];
			endTime = startTime + TbMotionInfo.GetSectionTime(section, alice);
			
			Vector3 dest = m_camSection.WorldToScreenPoint(m_goIdentifier.transform.position);
			dest = m_UIManager.UICamera.ScreenToWorldPoint(dest);
			
			// Unlike AddSectionToTimeline, times are not offset by the current start time; blocks
			// are measured from time zero with the camera at its origin x.
			Vector3 leftTopPos  = m_UIManager.UICamera.WorldToScreenPoint ( new Vector3(m_goLeftTopPos.transform.position.x + m_timelineManager.GetDistance() * (startTime) / (m_timelineManager.GetCurrentEndTime()-m_timelineManager.GetCurrentStartTime()),
			                                                                      dest.y+0.1f, 0.0f ) );
			Vector3 rightBottomPos = m_UIManager.UICamera.WorldToScreenPoint(new Vector3(m_goLeftTopPos.transform.position.x + m_timelineManager.GetDistance() * (endTime) / (m_timelineManager.GetCurrentEndTime()-m_timelineManager.GetCurrentStartTime()),
			                                                                          dest.y-0.1f, 0.0f ) );
			
			leftTopPos  = m_camSection.ScreenToWorldPoint ( leftTopPos );
			rightBottomPos = m_camSection.ScreenToWorldPoint( rightBottomPos );

			GameObject goSection = new GameObject( "section", typeof(TbTimelineSection) );
			goSection.name = TbMotionInfo.GetMotionString(section.Motion);
			
			goSection.layer = LayerMask.NameToLayer("Section Layer");
			goSection.transform.parent = m_UIManager.SectionLayerRoot.transform.Find("SectionContainer");
			goSection.transform.localScale = new Vector3( goSection.transform.localScale.x, goSection.transform.localScale.y, 1 );
			
			TbTimelineSection thisSect = goSection.GetComponent<TbTimelineSection>();
			thisSect.LeftTop = leftTopPos;
			thisSect.RightBottom = rightBottomPos;
			thisSect.SetColor(TbMotionInfo.GetMotionColor(section.Motion));
			thisSect.CreateSection();
			
			// The first block always becomes the head, so any existing list is not linked in.
			if (i == 0)
			{
				m_sectionHead = thisSect;
			}
			else
			{
				TbTimelineSection tmpSect = m_sectionHead;
				while (tmpSect.Next)
				{
					tmpSect = tmpSect.Next;
				}
				
				tmpSect.Next = thisSect;
				thisSect.Prev = tmpSect;
			}
			// Each block starts where the previous one ended, so adjacent blocks share an edge.
			startTime = endTime;
		}
		m_camSection.transform.position = camSectionPos;
	}
}
