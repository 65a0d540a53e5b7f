/*
 * Holds one timeline row: its index, identifier object and the head of its linked list of section
 * blocks. Init copies the track and section cameras and the corner markers from the UI and
 * timeline manager singletons. Both singletons must therefore exist before a track is constructed.
 * The section methods do nothing here, and subclasses supply them.
 */
using UnityEngine;

public class TbTimeTrack {

	protected int m_idx;
	public int Index{
		get{ return m_idx; }
		set{ m_idx = value; }
	}
	protected TbUIManager m_UIManager;
	protected TbTimelineManager m_timelineManager;
	protected TbTimelineSection m_sectionHead;
	public TbTimelineSection Head{
		get{ return m_sectionHead; }
		set{ m_sectionHead = value; }
	}
	
	protected GameObject m_goIdentifier;
	public GameObject Identifier{ 
		get{ return m_goIdentifier; }}
	protected Camera m_camTrack;
	protected Camera m_camSection;
	
	protected GameObject m_goLeftTopPos;
	protected GameObject m_goRightBottomPos;
	
	public TbTimeTrack()
	{
		Init();
	}
	
	public TbTimeTrack(int index, GameObject goIdentifier)
	{
		Init();
		m_idx = index;
		m_goIdentifier = goIdentifier;
	}
	
	/// <summary>
	/// Resets the index and identifier, so constructors assign those only after calling this.
	/// </summary>
	protected void Init()
	{
		m_UIManager = TbUIManager.UIManager;
		m_timelineManager = TbWorldManager.WorldManager.TimelineManager;
		m_idx = 0;

		m_sectionHead = null;
		m_goIdentifier = null;

		m_camTrack = m_UIManager.TrackCamera;
		m_camSection = m_UIManager.SectionCamera;

		m_goLeftTopPos = m_UIManager.WorldManager.TimelineManager.LeftTopPos;
		m_goRightBottomPos = m_UIManager.WorldManager.TimelineManager.RightBottomPos;

	}

	/// <summary>
	/// Clears sections first through the virtual call, so a subclass removes its blocks before the
	/// identifier is destroyed.
	/// </summary>
	public void DeleteTrack()
	{
		ClearSectionData();
		Object.Destroy( m_goIdentifier );
	}

	public virtual void AddSectionToTimeline()
	{
	}
	
	public virtual void ClearSectionData()
	{
	}

	public virtual void ArrangeSection()
	{
	}

}
