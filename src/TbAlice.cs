/*
 * Drives a character along a sketched path. The draw positions of a connected sketch object are
 * padded into m_vPositionArray, split into TbSectionData sections that each carry a motion, and
 * walked frame by frame with B-spline interpolation, one position step being 0.5 units. Update
 * picks the per-frame routine from m_iCurMotionType: UpdateMove for walk sections, UpdateJump for
 * jump phases and UpdateStandMotion for spot motions, and UpdateMove also moves on to the next
 * section when the current one's time runs out. While the run is paused, AddSectionData and
 * SetCurrentSectionData edit the section list at the current position and then resume through
 * PauseMove, which flips m_bInterpolation. ConnectSketchObject has to run before StartMove, since
 * the path, start position and first section come from it, while Jump, Crouch and LateUpdate
 * separately play an input-driven jump or crouch and restore the previous clip when it ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class TbAlice : TbBasicMover {

    /// <summary>
    /// Taken from WorldManager in Init and used only by Jump to play its sound effect.
    /// </summary>
    TbSoundManager m_soundManager;
    //character info
    public int m_iCharacter;
    public int m_iMotion;
    public int m_iSectionCount;

    public List<TbSectionData> m_sectionData;

    /// <summary>
    /// Running total of section times: reset to m_fStartTime whenever the section list is rebuilt,
    /// and increased by TbMotionInfo.GetSectionTime each time SetCurrentSectionData closes a
    /// section.
    /// </summary>
    public float m_fTotalAccumTime;

    //state check
    private float m_fTmpTime;
    /// <summary>
    /// Chooses the per-frame routine in Update: WALK goes to UpdateMove, and any other type goes to
    /// UpdateJump while m_bJump is set and to UpdateStandMotion otherwise.
    /// </summary>
    private int m_iCurMotionType;

    //jump info
    public bool m_bJump;
    /// <summary>
    /// True only during the moving phase of a path jump; UpdateJump moves the body and advances
    /// m_fTime only while it is set.
    /// </summary>
    private bool m_bJumpMove;
    /// <summary>
    /// Set when a section is closed during a jump's moving phase; while set, UpdateJumpStop
    /// finishes the landing on its own, AddSectionData ignores input and PauseMove does not
    /// cross-fade to the stand clip.
    /// </summary>
    private bool m_bJumpStop;
    /// <summary>
    /// Index of the current jump phase, compared with TbMotionInfo.JumpState and used to index
    /// m_jumpStateName; it rises by one each time m_fJumpTime passes m_fJumpTmpTime.
    /// </summary>
    private int m_iJumpState;
    /// <summary>
    /// Clip names for the jump phases, filled by TbMotionInfo.SetJumpState in PlayJump; index 0
    /// plays in the READY phase, 1 while the body moves and 2 after the movement ends.
    /// </summary>
    private string[] m_jumpStateName;
    private float m_fJumpTime;
    /// <summary>
    /// Length of the clip at index 1 for a path jump, or the input jump or crouch clip length less
    /// 0.3; dividing it by m_fSectionTime gives the speed that stretches the moving clip over the
    /// section.
    /// </summary>
    private float m_fJumpingTime;
    /// <summary>
    /// Value of m_fJumpTime at which the next phase begins; each phase adds its duration to it, so
    /// it is a running deadline, not a per-phase timer.
    /// </summary>
    private float m_fJumpTmpTime;
    private Vector3 m_jumpDirection;
    /// <summary>
    /// Landing point of a path jump, taken from the spline at the section end with u = 1; for an
    /// input jump it holds the starting position, whose y is the height to return to.
    /// </summary>
    private Vector3 m_jumpDest;
    
    /// <summary>
    /// Peak height of a path jump, read from the section's Appendix.
    /// </summary>
    private float m_fJumpHeight;
    /// <summary>
    /// Last fraction of the current path step, 0 to 1, passed to the sketch camera; UpdateJumpStop
    /// keeps raising it by elapsed time, capped at 1.
    /// </summary>
    public float m_fTmpU;
    /// <summary>
    /// Elapsed fraction of a jump, 0 at the start and 1 at the end, fed to sin(t·π) so the height
    /// rises and falls back to zero.
    /// </summary>
    public float m_fNormailizedTime;

    //stand motion input
    private bool m_bAddSection;
    /// <summary>
    /// While true, a spot motion keeps playing past its section time because it is still being
    /// entered; SetCurrentSectionData clears it.
    /// </summary>
    private bool m_bInputStandMotion;
    /// <summary>
    /// GestureEnd of the current section, passed with m_iMotion to TbMotionInfo.GetMotionType to
    /// find the current motion's type.
    /// </summary>
    private bool m_bMoveForward;

    private int m_iStartPos;
    /// <summary>
    /// Height of the path under the character, kept during jumps so landing can return to it.
    /// </summary>
    private float m_fGroundHeight;
    public float m_fTargetSpeed;

    //collider
    BoxCollider m_boxCollider;

    //event
    public TbBasicEvent m_curEvent;

#region jump and crouch by input
    /// <summary>
    /// Current and previous clip names for input-driven animation; SetAnimation keeps them updated,
    /// and the previous one is replayed when an input jump or crouch ends.
    /// </summary>
    string m_strMotion;
    string m_strPrevMotion;
    /// <summary>
    /// Marks the input action as a crouch, so UpdateJumpByInput leaves the height untouched.
    /// </summary>
    bool m_bCrouch;

    public GameObject m_goSketchPoint;

    public float JumpingTime {
		get 
		{
			return m_fJumpingTime;
		}
	}
#endregion

	// Use this for initialization
	void Start () {
		Init ();
	}
	
	// Update is called once per frame
	void Update () {
        // Path playback advances only while m_bInterpolation is on; PauseCharacter and PauseMove
        // toggle it, and StartMove turns it on only in play mode.
        if (m_bInterpolation)
        {
            if (m_iCurMotionType == (int)TbMotionInfo.MotionType.WALK)
                UpdateMove(Time.deltaTime);
            else
            {
                if (m_bJump)
                    UpdateJump(Time.deltaTime);
                else
                    UpdateStandMotion(Time.deltaTime);
            }
            // m_fTotalTime grows only on frames that advanced the path, so paused time is left
            // out.
            m_fTotalTime += Time.deltaTime;
        }
        // Runs outside the interpolation check, so a cut-off jump still finishes landing while the
        // path is paused.
        if (m_bJumpStop)
            UpdateJumpStop(Time.deltaTime);
	}

    void LateUpdate()
    {
        // LateUpdate runs after every Update of the frame, so the height set here is applied after
        // the path movement has placed the character.
        if(m_bJumpByInput)
            UpdateJumpByInput();
    }

    public override void Init()
    {
        base.Init();
        // Both start at 0 until a run sets the start time or accumulated time, so that adding
        // section times gives a usable total.
        m_fStartTime = 0.0f;
        m_fTotalAccumTime = 0.0f;
        m_bFinished = true;
        m_sectionData = new List<TbSectionData>();
        // Both start on the idle clip, so the first SetAnimation has a previous clip to record.
        m_strMotion = m_strPrevMotion = "idle";
        // Peak height of the input-driven jump in UpdateJumpByInput.
        m_fJumpMaxHeight = 0.5f;
        m_soundManager = WorldManager.SoundManager;
        m_bInitialized = true;
    }
	
	public override void PauseCharacter () {
		// Once every section has been played there is nothing to pause or resume.
		if ( m_iCurSection < m_iSectionCount )
		{
			if ( m_bInterpolation )
			{
				// Saving the clip time before Stop lets the resume branch restart the same clip
				// from where it was.
				if ( m_bJump )
				   m_fTmpTime = animation[m_jumpStateName[m_iJumpState]].time;
				else
					m_fTmpTime = animation[TbMotionInfo.GetMotionString ( m_iMotion )].time;
				animation.Stop ();

				// blink stop
				TbBlinkEyes blink = gameObject.GetComponent<TbBlinkEyes>();
				if (blink != null) blink.SetPause(true);
			}
			else
			{
                //check current animation
				if ( m_bJump )
				{
                    // The moving-phase clip resumes at its length divided by the section time,
                    // matching UpdateJump (a 1 s clip over a 2.5 s section plays at 0.4); every
                    // other clip resumes at normal speed.
                    if (m_iJumpState == (int)TbMotionInfo.JumpState.RUN)
                        animation[m_jumpStateName[m_iJumpState]].speed = m_fJumpingTime / m_fSectionTime;
                    else animation[m_jumpStateName[m_iJumpState]].speed = 1.0f;
					animation[m_jumpStateName[m_iJumpState]].time = m_fTmpTime;
					animation.CrossFade ( m_jumpStateName[m_iJumpState] );
				}
				else
				{
					animation[TbMotionInfo.GetMotionString ( m_iMotion )].speed = 1.0f;
					animation[TbMotionInfo.GetMotionString ( m_iMotion )].time = m_fTmpTime;
					animation.CrossFade ( TbMotionInfo.GetMotionString ( m_iMotion ) );
				}

				// blink activation
				TbBlinkEyes blink = gameObject.GetComponent<TbBlinkEyes>();
				if (blink != null) blink.SetPause(false);
			}

			// Each call flips between paused and running, so two calls return to the starting
			// state.
			m_bInterpolation = !m_bInterpolation;
            Debug.Log("pause character");
		}
	}
	
	public override void PauseMove(string motionName = null ) {
		if ( m_iCurSection < m_iSectionCount )
		{
			if ( m_bInterpolation )
			{
                // Pausing shows the stand pose unless a cut-off jump is still landing and its clip
                // must keep playing.
                if (!m_bJumpStop)
                    animation.CrossFade(TbMotionInfo.GetMotionString(TbMotionInfo.MotionIndex.STAND));
			}
			else
			{
                // On resume an explicit clip name wins; otherwise only a walk-type motion's clip
                // is cross-faded back in.
                if (motionName != null)
                    animation.CrossFade(motionName);
                else if (TbMotionInfo.GetMotionType(m_iMotion, m_bMoveForward) == (int)TbMotionInfo.MotionType.WALK) 
                    animation.CrossFade(TbMotionInfo.GetMotionString(m_iMotion));
			}
			m_bInterpolation = !m_bInterpolation;
		}
	}
	
	public override void AddSectionData(int iMotion, float fHeight = 0, bool bGestureEnd = true) {
        if (m_bJumpStop)
            return;
        // With N draw positions the padded array has N + 2 entries, so once m_iCurPos reaches N -
        // 1 no new section is started.
        if (m_iCurPos >= m_vPositionArray.Length - 3)
            return;
		
		// section data setting
		TbSectionData sectionData = m_sectionData[m_iCurSection];
        // A new section always runs to the last draw position; SetCurrentSectionData later moves
        // its end back to where the input stopped.
        int iEndPos = m_sketchObj.m_vDrawPositionList.Count - 1;

		int iMotionType =  TbMotionInfo.GetMotionType ( iMotion, bGestureEnd );
		bool bReSectionData = false;

		// for spot motion
		if ( m_iCurPos == m_iStartPos )
		{
			// At the start of the path the input replaces the whole plan, unless a spot motion is
			// playing there, in which case the new section is appended after it.
			if ( m_iCurMotionType == (int)TbMotionInfo.MotionType.SPOT )
				bReSectionData = true;
			else
			{

				// The current section object outlives the clear because sectionData still holds
				// it, and it is re-added as the only section, covering the whole path.
				DeleteAllSectionData ();
				m_fTotalAccumTime = m_fStartTime;

				sectionData.Start = 0;
				sectionData.End = iEndPos;
				sectionData.Motion = iMotion;
				sectionData.Velocity = TbMotionInfo.GetMotionVelocity ( iMotion );
				sectionData.Appendix = fHeight;
				sectionData.GestureEnd = bGestureEnd;
                m_iMotion = iMotion;
                m_bMoveForward = bGestureEnd;
                m_fVelocity = sectionData.Velocity;

                // Example: 21 draw positions give m_iPosCount 20 and distance 10, so at velocity 2
                // the section time is 5 and m_fUnitTime is 0.25 per step.
                m_iPosCount = sectionData.End - sectionData.Start;
                m_fDistance = m_iPosCount * 0.5f;
                m_fSectionTime = m_fDistance / m_fVelocity;
                m_fUnitTime = 0.5f / m_fVelocity;

				m_bAddSection = true;
                
                m_sectionData.Add(sectionData);
                m_iSectionCount = m_sectionData.Count;

                // The run starts here at once: a jump begins its READY phase, a spot motion is
                // marked as still being entered, other motions cross-fade in, and m_bInterpolation
                // is set directly rather than through PauseMove.
                if (iMotionType == (int)TbMotionInfo.MotionType.JUMP) {
                    PlayJump(m_iMotion);
                }
                else {
                    if (iMotionType == (int)TbMotionInfo.MotionType.SPOT) {
                        m_bInputStandMotion = true;
                    }
                    animation.CrossFade(TbMotionInfo.GetMotionString(m_iMotion));
                }
                m_iCurMotionType = iMotionType;
                m_bInterpolation = true;
				return;
			}
		}
		else if ( sectionData.End == m_iCurPos )
		{
			// At the current section's exact end, a following section that reaches the path end is
			// reused; a following section that does not leaves the current object in use; with
			// none, a new section is made.
			if ( m_iCurSection + 1 < m_iSectionCount )
			{
				if ( m_sectionData[m_iCurSection+1].End == iEndPos )
					sectionData = m_sectionData[m_iCurSection+1];
			}
			else
				bReSectionData = true;
		}
		else
			bReSectionData = true;

		if ( bReSectionData )
		{
			// Every section after the current one is removed, last first so indices stay valid,
			// and loses its mesh reference.
			if ( m_sectionData.Count > m_iCurSection + 1 )
			{
				for ( int i = m_sectionData.Count - 1; i > m_iCurSection; i-- )
				{
					sectionData = m_sectionData[i];
					sectionData.SequenceMesh = null;
					m_sectionData.RemoveAt ( i );
				}
			}
			sectionData = new TbSectionData();
		}

		// Position 1 is the first draw point in the padded array, so a section starting there is
		// stored as starting at 0.
		if ( m_iCurPos == 1 ) sectionData.Start = 0;
		else  sectionData.Start = m_iCurPos;
		sectionData.End = iEndPos;
		sectionData.Motion = iMotion;
		sectionData.Velocity = TbMotionInfo.GetMotionVelocity ( iMotion );
		sectionData.Appendix = fHeight;
		sectionData.GestureEnd = bGestureEnd;

		m_bAddSection = true;
		m_sectionData.Add ( sectionData );
		m_iSectionCount = m_sectionData.Count;

        // A spot motion is held until SetCurrentSectionData; if the character was already in a
        // spot motion, the new section takes over at once with m_fTime reset.
        if (iMotionType == (int)TbMotionInfo.MotionType.SPOT) {
            m_bInputStandMotion = true;
            if (TbMotionInfo.GetMotionType(m_iMotion, m_bMoveForward) == (int)TbMotionInfo.MotionType.SPOT) {
                m_fTime = 0;
                m_iCurSection++;
                animation.CrossFade(TbMotionInfo.GetMotionString(iMotion));
            }
        }
        else if (iMotionType == (int)TbMotionInfo.MotionType.WALK)
        {
            // A walk resumes straight into its own clip and skips the default resume below.
            PauseMove(TbMotionInfo.GetMotionString(iMotion));
            return;
        }

		// Resumes the run; PauseMove flips m_bInterpolation back on.
		PauseMove();
	}
	
	public override void SetCurrentSectionData() {
        // Acts only once after each AddSectionData, since that is what sets m_bAddSection.
        if (false == m_bAddSection)
            return;
		m_bAddSection = false;

        // If playback has already passed the last section, the last one is closed at the path end.
        if (m_iCurSection >= m_iSectionCount)
        {
            m_iCurSection = m_iSectionCount - 1;
            m_iCurPos = m_sketchObj.m_vDrawPositionList.Count - 1;
        }

		TbSectionData sectionData = m_sectionData[m_iCurSection];

		// A moving section is closed at the current position, its time is recomputed from the
		// shortened length, and a plane mesh in the motion's colour is drawn along it.
		if ( TbMotionInfo.GetMotionType ( m_iMotion, m_bMoveForward ) != (int)TbMotionInfo.MotionType.SPOT )
		{
			sectionData.End = m_iCurPos;
			m_iPosCount = m_iCurPos - sectionData.Start;
            m_fDistance = m_iPosCount * 0.5f;
            m_fSectionTime = m_fDistance / m_fVelocity;

            //create float Panel
			sectionData.SequenceMesh = WorldManager.MeshManager.CreatePlaneMesh ( m_sketchObj.m_vArray, sectionData.Start, sectionData.End,
			                                                                     TbMotionInfo.GetMotionColor ( sectionData.Motion ), m_vOrginPosition, 0.3f );
            sectionData.SequenceMesh.AddComponent<TbPickedSequenceMesh>();
			if ( TbMotionInfo.GetMotionType ( m_iMotion, m_bMoveForward ) == (int)TbMotionInfo.MotionType.JUMP )
			{
				GameObject vertical_window = new GameObject ( "vertical", 
				                                                  new System.Type[] { typeof ( TbVerticalWindow ) } );
				vertical_window.GetComponent<TbVerticalWindow> ().SetVerticalWindow ( m_sketchObj, sectionData );
			}
            
		}
		else
		{
			// A spot section records how long it was held: m_fTime becomes its Appendix, which
			// StartMove and UpdateMove later use as its section time.
			sectionData.End = m_iCurPos;
			sectionData.Appendix = m_fTime;

            // A section time just under m_fTime, with m_bInputStandMotion now cleared, makes
            // UpdateStandMotion see the section as expired on the next frame and hand over to
            // UpdateMove.
            m_fSectionTime = m_fTime - 0.01f;

			m_bInputStandMotion = false;
		}
		// Adds the closed section's duration to the running total.
		m_fTotalAccumTime += TbMotionInfo.GetSectionTime ( sectionData, this );

        // Closing a section during a jump's moving phase hands the rest to UpdateJumpStop. The
        // time left in that clip, less 0.01, becomes the deadline, and the landing point is taken
        // from the spline at the current position. m_fTime is put past the section time with the
        // type set to WALK, so UpdateMove switches sections as soon as the run resumes.
        if (m_bJump && m_iJumpState == (int)TbMotionInfo.JumpState.RUN)
        {
            animation[m_jumpStateName[1]].speed = 1.0f;
            m_fJumpTmpTime = animation[m_jumpStateName[1]].length - animation[m_jumpStateName[1]].time;
            m_fJumpTmpTime -= 0.01f;

            
            SetSplineArray(m_iCurPos);
            CalcBSpline(m_vSplineArray, out m_jumpDest, 1.0f);
            m_fTime = m_fSectionTime + 0.01f;
            m_iCurMotionType = (int)TbMotionInfo.MotionType.WALK;
            m_bJump = false;
            m_bJumpStop = true;
            m_fJumpTime = 0;
        }

		PauseMove ();
	}
	
	public override void ConnectSketchObject ( TbSketchObject sketchObject, bool bChange = false, int iInitialMotion = (int)TbMotionInfo.MotionIndex.IDLE )
	{
		// Any different sketch already attached is destroyed first; reconnecting the same one
		// keeps it.
		DeleteSketchObject ( sketchObject );
		m_sketchObj = sketchObject;

		m_sketchObj.transform.parent = transform.parent;
        m_vOrginPosition = m_sketchObj.m_vOriginPos;

        List<Vector3> positions = m_sketchObj.m_vDrawPositionList;
		// One point is added before the first and one after the last draw position so every real
		// point has spline neighbours. Example: first points (0,0,0) and (1,0,0) give (-0.5,0,0),
		// half a unit back along the first segment; at least two draw positions are needed.
		m_vPositionArray = new Vector3[positions.Count + 2];

        Vector3 tmpPos = positions[1] - positions[0];
        tmpPos = positions[0] - (tmpPos.normalized * 0.5f);
        m_vPositionArray[0] = new Vector3(tmpPos.x, tmpPos.y, tmpPos.z);

        for (int i = 0; i < positions.Count; ++i)
        {
            tmpPos = positions[i];
            m_vPositionArray[i + 1] = new Vector3(tmpPos.x, tmpPos.y, tmpPos.z);
        }

        // The same 0.5-unit extension past the last point, along the last segment.
        tmpPos = positions[positions.Count - 1] - positions[positions.Count - 2];
        tmpPos = positions[positions.Count - 1] + (tmpPos.normalized * 0.5f);
        m_vPositionArray[positions.Count + 1] = new Vector3(tmpPos.x, tmpPos.y, tmpPos.z);

		StartPosition ();

		// With bChange the kept sections get new meshes; otherwise the plan is reset to one
		// section spanning the whole path with the initial motion, IDLE by default.
		if ( bChange )
		{
            RecreateSequencMesh();
		}
		else
		{
			TbSectionData sectionData = new TbSectionData();
			sectionData.Start = 0;
			sectionData.End = m_sketchObj.Count - 1;
			sectionData.Motion = iInitialMotion;
			sectionData.Velocity = TbMotionInfo.GetMotionVelocity ( iInitialMotion );

			// The list is cleared before the new section is added; in the other order the list
			// would end up empty.
			DeleteAllSectionData ();
		
			m_sectionData.Add ( sectionData );
		}
	}

	public override void DeleteSketchObject( TbSketchObject sketchObject )
	{
        if (m_sketchObj != null && m_sketchObj != sketchObject)
        {
            m_sketchObj.Destroy();
            m_sketchObj = null;
        }

        transform.parent.rotation = Quaternion.identity;
	}
	
	public void DeleteAllSectionData()
	{
        // Mesh and object references are dropped only while the world and its mesh manager exist;
        // the list is cleared in either case.
        if (WorldManager && WorldManager.MeshManager)
        {
            foreach (TbSectionData data in m_sectionData)
            {
                data.SequenceMesh = null;
                data.Object = null;
            }
        }
        m_sectionData.Clear();
        m_iSectionCount = 0;
        // No section time has been accumulated: the total starts again from the start time.
        m_fTotalAccumTime = m_fStartTime;
	}
	
	public void RecreateSequencMesh()
	{
        TbSectionData sectionData = null;

		int iOldCnt = m_iSectionCount;
		m_iSectionCount = m_sectionData.Count;
        bool colorFlag = true;
		for ( int i = 0; i < m_iSectionCount; ++i )
		{
			sectionData = m_sectionData[i];
			
			// Spot sections are skipped and get no mesh.
			if ( TbMotionInfo.GetMotionType ( sectionData.Motion, sectionData.GestureEnd ) != (int)TbMotionInfo.MotionType.SPOT )
			{
                Color color;
                // Idle sections alternate light and dark grey so neighbouring idle stretches can
                // be told apart; other motions use their own colour.
                if (sectionData.Motion == (int)TbMotionInfo.MotionIndex.IDLE)
                {
                    if (colorFlag) color = new Color(.7f, .7f, .7f);
                    else color = new Color(.4f, .4f, .4f);
                    colorFlag = !colorFlag;
                }
                else
                    color = TbMotionInfo.GetMotionColor(sectionData.Motion);
				sectionData.SequenceMesh = WorldManager.MeshManager.CreatePlaneMesh ( m_sketchObj.m_vArray, 
				                                                  sectionData.Start, sectionData.End, color, m_vOrginPosition, 0.3f );
                sectionData.SequenceMesh.AddComponent<TbPickedSequenceMesh>();
                sectionData.SequenceMesh.transform.rotation = m_sketchObj.m_rotation;
                if (TbMotionInfo.GetMotionType(sectionData.Motion, sectionData.GestureEnd) == (int)TbMotionInfo.MotionType.JUMP)
				{
					GameObject vertical_window = new GameObject ( "VerticalWindow", new System.Type[] { typeof ( TbVerticalWindow ) } );
					vertical_window.GetComponent<TbVerticalWindow> ().SetVerticalWindow ( m_sketchObj, sectionData );
				}
			}
		}
	}

	public override void StartPosition ( int iPos = 0 )
	{
        // An empty path leaves the character where it is.
        if (m_vPositionArray.Length < 1)
            return;
        m_bFinished = false;

        //calculate position
        SetSplineArray(iPos + 1);
        // Position comes from the spline set up around padded index iPos + 1 at u = 0, and the
        // facing points from padded point iPos toward it.
        CalcBSpline(m_vSplineArray, out m_vPosition, 0);

        //calculate dir
        Quaternion q_dir = Quaternion.LookRotation(m_vPosition - m_vPositionArray[iPos], Vector3.up);

		transform.parent.position = m_vOrginPosition;
		transform.localRotation = q_dir;

        if (WorldManager.WorldState == TBWORLD_STATE.TWS_PLAY_MODE)
            WorldManager.SketchManager.m_sketchCameraScrt.UpdateCamera(0, iPos + 1);

		// Starting at position 0 puts the character at the parent's origin with ground height 0
		// instead of at the computed spline point.
		if (iPos > 0)
		{
			transform.localPosition = m_vPosition;
			m_fGroundHeight = m_vPosition.y;
		}
		else
		{
			transform.localPosition = Vector3.zero;
			m_fGroundHeight = 0;
		}
	}

    public override void WarpMove(int iPos, int iSection)
    {
        if (iPos > 0)
        {
            TbSectionData sectionData = m_sectionData[iSection];
            m_iPosCount = iPos - sectionData.Start;
            m_fDistance = m_iPosCount * 0.5f;
            m_fVelocity = sectionData.Velocity;
            // Places the character partway into a section and sets m_fTime to match. Example:
            // start 4, iPos 10 and velocity 2 give 6 steps, distance 3 and m_fTime 1.5; position 0
            // is ignored.
            m_fTime = m_fDistance / m_fVelocity;
            StartPosition(iPos);
        }
    }
	
	public override void StartMove ()
	{
        
        // Resets to the first real path point, padded index 1, and the first section.
        m_fTime = 0;
		m_fTotalTime = 0;

        m_iCurPos = 1;
        m_iStartPos = 1;
        m_iCurSection = 0;

		m_bAddSection = false;
        // Without sections there is nothing to play, and the counters stay reset.
        if (m_sectionData.Count < 1) return;
		TbSectionData sectionData = m_sectionData[0];

        // A leading idle spot section is skipped; this expects a second section to exist.
        if(sectionData.IsSpot && 
            sectionData.Motion == (int)TbMotionInfo.MotionIndex.IDLE)
        {
            ++m_iCurSection;
            sectionData = m_sectionData[1];
        }

        // Any idle section that is not a spot motion stops the start here and leaves the motion
        // fields as they were.
        foreach (TbSectionData data in m_sectionData)
            if (data.Motion == (int)TbMotionInfo.MotionIndex.IDLE)
            {
                if (data.IsSpot)
                    continue;
                else
                    return;
            }

        m_iMotion = sectionData.Motion;
        m_bMoveForward = sectionData.GestureEnd;

        m_iSectionCount = m_sectionData.Count;
        // Each position step is 0.5 units, so the section time is steps × 0.5 / velocity and
        // m_fUnitTime is the time per step.
        m_iPosCount = sectionData.End - sectionData.Start;
        m_fDistance = m_iPosCount * 0.5f;
        m_fVelocity = sectionData.Velocity;
        m_fSectionTime = m_fDistance / m_fVelocity;
        m_fUnitTime = 0.5f / m_fVelocity;

		m_bInputStandMotion = false;
		
		StartPosition ();
        

        // Only play mode starts the motion; any other world state shows the idle clip with
        // interpolation off.
        if (WorldManager.WorldState == TBWORLD_STATE.TWS_PLAY_MODE)
        {

            m_bInterpolation = true;
            m_iCurMotionType = TbMotionInfo.GetMotionType(m_iMotion, m_bMoveForward);

            // A play-mode jump flies straight from the start point to the spline point at the
            // section end, so its distance is that chord length, not the step count.
            if (m_iCurMotionType == (int)TbMotionInfo.MotionType.JUMP)
            {
                SetSplineArray(sectionData.End);
                CalcBSpline(m_vSplineArray, out m_jumpDest, 1.0f);
                m_jumpDirection = m_jumpDest - m_vPosition;
                m_fJumpHeight = sectionData.Appendix;
                m_fDistance = m_jumpDirection.magnitude;
                m_fVelocity = sectionData.Velocity;
                m_fSectionTime = m_fDistance / m_fVelocity;

                PlayJump(m_iMotion);
                animation[m_jumpStateName[(int)TbMotionInfo.JumpState.READY]].speed = 1;
            }
            else
            {
                // A spot section's time is the hold time stored in its Appendix.
                if (m_iCurMotionType == (int)TbMotionInfo.MotionType.SPOT)
                    m_fSectionTime = sectionData.Appendix;
                m_bJump = m_bJumpMove = false;

                animation[TbMotionInfo.GetMotionString(m_iMotion)].speed = 1.0f;
                animation.Play(TbMotionInfo.GetMotionString(m_iMotion));
            }
        }
        else
        {
            m_fTotalAccumTime = m_fStartTime;
            m_bInterpolation = false;
            m_iCurMotionType = (int)TbMotionInfo.MotionType.WALK;

            animation[TbMotionInfo.GetMotionString(TbMotionInfo.MotionIndex.IDLE)].speed = 1.0f;
            animation.Play(TbMotionInfo.GetMotionString(TbMotionInfo.MotionIndex.IDLE));
        }
	}
	
	public override void UpdateMove ( float fDt )
	{
		// check moving property
		if ( m_fTime > m_fSectionTime )
		{
			// The section's time has run out: move to the next section, skip one idle section, and
			// finish the run when the list is exhausted.
			++m_iCurSection;
			// End of the plan: stop interpolating, show the stand pose and return the sketch
			// manager to TSS_PATH.
			if ( m_iCurSection >= m_iSectionCount )
			{
				m_bInterpolation = false;
				m_bFinished = true;

                animation.CrossFade(TbMotionInfo.GetMotionString(TbMotionInfo.MotionIndex.STAND));

                WorldManager.SketchManager.SketchState = TBSKETCH_STATE.TSS_PATH;
				return;
			}
			TbSectionData sectionData = m_sectionData[m_iCurSection];
            // Only a single idle section is skipped; the one after it is taken as it is.
            if (sectionData.Motion == (int)TbMotionInfo.MotionIndex.IDLE)
            {
                ++m_iCurSection;
                if (m_iCurSection < m_iSectionCount)
                {
                    sectionData = m_sectionData[m_iCurSection];
                } 
                else
                {
                    m_bInterpolation = false;
                    m_bFinished = true;
                    animation.CrossFade(TbMotionInfo.GetMotionString(TbMotionInfo.MotionIndex.STAND));
                    return;
                }
            }

            m_fTime = 0;
            m_iCurMotionType = TbMotionInfo.GetMotionType(sectionData.Motion, sectionData.GestureEnd);

            if (m_iCurMotionType == (int)TbMotionInfo.MotionType.JUMP)
            {
                // In play mode the jump flies straight between the spline points at the section's
                // start and end; in any other state it keeps the usual 0.5-unit step timing along
                // the path.
                if (WorldManager.WorldState == TBWORLD_STATE.TWS_PLAY_MODE)
                {
                    SetSplineArray(sectionData.Start + 1);
                    CalcBSpline(m_vSplineArray, out m_vPosition, 0);

                    SetSplineArray(sectionData.End);
                    CalcBSpline(m_vSplineArray, out m_jumpDest, 1.0f);
                    m_jumpDirection = m_jumpDest - m_vPosition;
                    m_fDistance = m_jumpDirection.magnitude;

                    m_fGroundHeight = m_vPosition.y;
                    transform.localPosition = m_vPosition;
                }
                else
                {
                    m_iPosCount = sectionData.End - sectionData.Start;
                    m_fDistance = m_iPosCount * 0.5f;
                    m_fUnitTime = 0.5f / sectionData.Velocity;
                }
                //set params for jump
                m_iPosCount = sectionData.End - sectionData.Start;
                m_fJumpHeight = sectionData.Appendix;
                m_fVelocity = sectionData.Velocity;
                m_fSectionTime = m_fDistance / m_fVelocity;

                m_iMotion = sectionData.Motion;
                m_bMoveForward = sectionData.GestureEnd;
                PlayJump(m_iMotion);

                // Running the new section's routine now keeps this frame from being lost; from the
                // next frame Update picks it through m_iCurMotionType.
                UpdateJump(fDt);
                return;
            }
            else if (m_iCurMotionType == (int)TbMotionInfo.MotionType.SPOT)
            {
                m_fSectionTime = sectionData.Appendix;
                m_iMotion = sectionData.Motion;
                m_bMoveForward = sectionData.GestureEnd;

                animation[TbMotionInfo.GetMotionString(m_iMotion)].speed = 1.0f;
                animation.CrossFade(TbMotionInfo.GetMotionString(m_iMotion));

                UpdateStandMotion(fDt);
                return;
            }
            else
            {
                // A walk section recomputes the step timing and cross-fades to its clip.
                m_iPosCount = sectionData.End - sectionData.Start;
                m_fDistance = m_iPosCount * 0.5f;
                m_fVelocity = sectionData.Velocity;
                m_fSectionTime = m_fDistance / m_fVelocity;
                m_fUnitTime = 0.5f / m_fVelocity;

                m_iMotion = sectionData.Motion;
                m_bMoveForward = sectionData.GestureEnd;

                animation.CrossFade(TbMotionInfo.GetMotionString(m_iMotion));

                animation[TbMotionInfo.GetMotionString(m_iMotion)].speed = 1.0f;
            }
		}
		
		// calculate position
		m_iCurPos = (int)( m_fTime / m_fUnitTime );

		// m_iCurPos counts whole steps done and u is the fraction of the current step, clamped to
		// 0..1. Example: m_fUnitTime 0.25 and m_fTime 0.6 give 2 steps and u = 0.1 / 0.25 = 0.4;
		// in a section starting at 4 that becomes padded index 4 + 2 + 1 = 7.
		float fDifTime = m_fTime - ( m_fUnitTime * m_iCurPos );
		float u = fDifTime / m_fUnitTime;

		if ( u > 1.0f )
			u = 1.0f;
		else if ( u < 0.0f )
			u = 0.0f;

		m_fTmpU = u;

        TbSectionData currentSectionData = m_sectionData[m_iCurSection];
		m_iCurPos += currentSectionData.Start;
		// Adding 1 turns a draw-position index into a padded-array index.
		m_iCurPos++;

		SetSplineArray ( m_iCurPos );
		
		CalcBSpline ( m_vSplineArray, out m_vPosition, u );

		// The heading blends by u from the direction of the segment into this step to the
		// direction of the next, so turns are smoothed along the step.
		Quaternion q_dir_prev = Quaternion.LookRotation ( m_vSplineArray[2] - m_vSplineArray[1], Vector3.up );
		Quaternion q_dir_next = Quaternion.LookRotation ( m_vSplineArray[3] - m_vSplineArray[2], Vector3.up );

		transform.localPosition = m_vPosition;
		transform.localRotation = Quaternion.Slerp ( q_dir_prev, q_dir_next, u );

        if (WorldManager.WorldState == TBWORLD_STATE.TWS_PLAY_MODE)
            WorldManager.SketchManager.m_sketchCameraScrt.UpdateCamera(u, m_iCurPos);

		// Time advances after the pose is set, so the first frame of a section is drawn at u = 0.
		m_fTime += fDt;
	}

    private void PlayJump(int iMotion)
    {
        // Starts the READY phase; m_bJumpMove stays false until UpdateJump reaches the moving
        // phase.
        m_bJump = true;
        m_bJumpMove = false;
        // Time per path step during the jump, used by UpdateJump to derive m_iCurPos for the
        // camera; m_iPosCount must not be 0 here.
        m_fUnitTime = m_fSectionTime / m_iPosCount;

        TbMotionInfo.SetJumpState(iMotion, out m_jumpStateName);

        m_fJumpTime = 0;
        m_iJumpState = (int)TbMotionInfo.JumpState.READY;

        animation[m_jumpStateName[0]].speed = 1.0f;
        // The first clip's length is the first phase deadline, and the length of the clip at index
        // 1 is kept to derive its playback speed.
        m_fJumpTmpTime = animation[m_jumpStateName[0]].length;
        m_fJumpingTime = animation[m_jumpStateName[1]].length;

        animation.Play(m_jumpStateName[0]);
    }

    private void UpdateJump(float fDt)
    {
        if (m_bJumpMove)
        {
            // Elapsed fraction of the flight, 0 when movement starts and 1 at the section time.
            m_fNormailizedTime = m_fTime / m_fSectionTime;

            if (WorldManager.WorldState == TBWORLD_STATE.TWS_PLAY_MODE)
            {
                Vector3 tmp = Vector3.Lerp(m_vPosition, m_jumpDest, m_fNormailizedTime);
                m_fGroundHeight = tmp.y;
                // Height above the straight line follows sin(t·π) and peaks at m_fJumpHeight
                // halfway; with height 1 at t = 0.25 it adds about 0.71.
                tmp += Vector3.up * (m_fJumpHeight * Mathf.Sin(m_fNormailizedTime * Mathf.PI));
                transform.localPosition = tmp;

                // The step index and u are still derived here, only for the camera.
                m_iCurPos = (int)(m_fTime / m_fUnitTime);
                float fDifTime = m_fTime - (m_fUnitTime * m_iCurPos);
                float u = fDifTime / m_fUnitTime;

                if (u > 1.0f)
                    u = 1.0f;
                else if (u < 0.0f)
                    u = 0.0f;

                m_fTmpU = u;

                TbSectionData sectionData = m_sectionData[m_iCurSection];
                m_iCurPos += sectionData.Start;
                m_iCurPos++;

                WorldManager.SketchManager.m_sketchCameraScrt.UpdateCamera(u, m_iCurPos);
            }
            else
            {
                // In any other world state the body follows the path itself and the arc is
                // doubled, so the peak is twice m_fJumpHeight.
                m_iCurPos = (int)(m_fTime / m_fUnitTime);

                float fDifTime = m_fTime - (m_fUnitTime * m_iCurPos);
                float u = fDifTime / m_fUnitTime;

                if (u > 1.0f)
                    u = 1.0f;
                else if (u < 0.0f)
                    u = 0.0f;

                m_fTmpU = u;

                TbSectionData sectionData = m_sectionData[m_iCurSection];
                m_iCurPos += sectionData.Start;
                m_iCurPos++;

                SetSplineArray(m_iCurPos);
                CalcBSpline(m_vSplineArray, out m_vPosition, u);

                Quaternion q_dir_prev = Quaternion.LookRotation(m_vSplineArray[2] - m_vSplineArray[1], Vector3.up);
                Quaternion q_dir_next = Quaternion.LookRotation(m_vSplineArray[3] - m_vSplineArray[2], Vector3.up);

                m_fGroundHeight = m_vPosition.y;
                m_vPosition += Vector3.up * (m_fJumpHeight * Mathf.Sin(m_fNormailizedTime * Mathf.PI) * 2.0f);
                transform.localPosition = m_vPosition;
                transform.localRotation = Quaternion.Slerp(q_dir_prev, q_dir_next, u);

                WorldManager.SketchManager.m_sketchCameraScrt.UpdateCamera(u, m_iCurPos);
            }

            m_fTime += fDt;
        }
        else if (WorldManager.WorldState == TBWORLD_STATE.TWS_PLAY_MODE) {
            // Outside the moving phase in play mode the character turns toward the jump direction;
            // the factor fDt × 8 eases the turn over several frames.
            Quaternion q_dir = Quaternion.LookRotation(m_jumpDirection, Vector3.up);
            transform.localRotation = Quaternion.Slerp(transform.localRotation, q_dir, fDt * 8);
        }

        // Each deadline passed advances one phase. READY ends and movement begins with the clip at
        // index 1 sped to fill the section time. RUN ends with the clip at index 2, whose length
        // less 0.3 is added to the deadline. The next deadline ends the jump.
        if (m_fJumpTime > m_fJumpTmpTime)
        {
            if (m_iJumpState == (int)TbMotionInfo.JumpState.READY)
            {
                m_bJumpMove = true;
                m_fJumpTmpTime += m_fSectionTime;
                animation.Play(m_jumpStateName[1]);
                animation[m_jumpStateName[1]].speed = m_fJumpingTime / m_fSectionTime;
            }
            else if (m_iJumpState == (int)TbMotionInfo.JumpState.RUN) 
            {
                m_bJumpMove = false;
                m_fJumpTmpTime += animation[m_jumpStateName[2]].length - 0.3f;
                animation.Play(m_jumpStateName[2]);
                animation[m_jumpStateName[2]].speed = 1.0f;

                m_jumpDirection = m_vSplineArray[2] - m_vSplineArray[1];
                // In interactive mode landing drops to the recorded ground height; in any other
                // state the character snaps to the precomputed landing point.
                if (WorldManager.WorldState == TBWORLD_STATE.TWS_INTERACTIVE_MODE)
                {
                    m_vPosition.y = m_fGroundHeight;
                    transform.localPosition = m_vPosition;
                }
                else
                {
                    m_fGroundHeight = m_jumpDest.y;
                    transform.localPosition = m_jumpDest;
                }
            }
            else
            {
                m_bJump = false;
                
                // In play mode m_fTime is pushed past the section time; Update now picks
                // UpdateStandMotion because m_bJump is clear, and that hands over to UpdateMove
                // for the next section.
                if (WorldManager.WorldState == TBWORLD_STATE.TWS_PLAY_MODE)
                    m_fTime = m_fSectionTime + 0.01f;
            }
            ++m_iJumpState;
        }

        m_fJumpTime += fDt;
    }

    private void UpdateJumpStop(float fDt) {
        // Finishes a jump cut off by SetCurrentSectionData on the same deadline scheme as
        // UpdateJump: at the RUN deadline the body lands on m_jumpDest and the clip at index 2
        // plays, and at the RUMP deadline the flag clears and idle cross-fades in.
        if (m_fJumpTime > m_fJumpTmpTime)
        {
            if (m_iJumpState == (int)TbMotionInfo.JumpState.RUN)
            {
                transform.localPosition = m_jumpDest;
                m_fJumpTmpTime += animation[m_jumpStateName[2]].length - 0.3f;
                animation.Play(m_jumpStateName[2]);
                animation[m_jumpStateName[2]].speed = 1.0f;
            }
            else if (m_iJumpState == (int)TbMotionInfo.JumpState.RUMP)
            {
                m_bJumpStop = false;
                animation.CrossFade(TbMotionInfo.GetMotionString(TbMotionInfo.MotionIndex.IDLE));
            }
            ++m_iJumpState;
        }
        else
        {
            if (m_iJumpState == (int)TbMotionInfo.JumpState.RUN)
            {
                // Before the deadline the body eases toward the landing point; lerping from the
                // current position by a growing factor gives a smooth approach.
                transform.localPosition = Vector3.Lerp(transform.localPosition, m_jumpDest, m_fJumpTime / m_fJumpTmpTime);
                m_fTmpU += fDt;
                if (m_fTmpU > 1) m_fTmpU = 1;
                WorldManager.SketchManager.m_sketchCameraScrt.UpdateCamera(m_fTmpU, m_iCurPos);
            }
        }
        m_fJumpTime += fDt;
    }

	private void UpdateStandMotion(float fDt)
	{
		// A spot motion lasts until its section time passes, and longer while it is still being
		// entered; after that UpdateMove switches sections.
		if ( m_fTime > m_fSectionTime && !m_bInputStandMotion )
		{
			UpdateMove ( fDt );
		}
		else
		{
            m_fTime += fDt;
		}
	}

	public override void Jump()
	{
        // An input jump or crouch already running blocks a new one.
        if (!m_bJumpByInput)
        {
            if (animation["jump"] != null)
            {
                m_strPrevMotion = m_strMotion;
                m_strMotion = "jump";
                // The starting position is kept so the jump returns to its height when done.
                m_jumpDest = transform.localPosition;
                m_bCrouch = false;
                m_bJumpByInput = true;
                m_fJumpTime = 0;
                m_fJumpTmpTime = 0;
                animation[m_strMotion].time = 0;
                // The rise and fall last the clip length less 0.3, so the body comes down before
                // the clip ends.
                m_fJumpingTime = animation[m_strMotion].length - 0.3f;
                animation.CrossFade(m_strMotion);

                m_soundManager.Play("EFX_23_04", false);

                Debug.Log(m_strMotion);
            }
            else
                Debug.Log("no jump motion");
        }
	}

    public void Crouch()
    {
        if (!m_bJumpByInput)
        {
            if (animation["bend"] != null)
            {
                m_strPrevMotion = m_strMotion;
                m_strMotion = "bend";
                m_bCrouch = true;
                m_bJumpByInput = true;
                m_fJumpTime = 0;
                m_fJumpTmpTime = 0;
                animation[m_strMotion].time = 0;
                m_fJumpingTime = animation[m_strMotion].length - 0.3f;
                animation.CrossFade(m_strMotion);
                Debug.Log(m_strMotion);
            }
        }
    }

    private void UpdateJumpByInput()
    {
        // When the duration passes, a jump resets the height to the starting height and the clip
        // in use before it is restored by name.
        if (m_fJumpTime > m_fJumpingTime)
        {
            m_bJumpByInput = false;
            if (!m_bCrouch)
            {
                m_vPosition = transform.localPosition;
                m_vPosition.y = m_jumpDest.y;
                transform.localPosition = m_vPosition;
            }
            else m_bCrouch = false;
            Debug.Log(m_strMotion + " end");
            SetAnimation(m_strPrevMotion);
            return;
        }
        else
        {
            if (!m_bCrouch)
            {
                m_fNormailizedTime = m_fJumpTime / m_fJumpingTime;
                m_vPosition = transform.localPosition;
                // Height follows sin(t·π) on top of the starting height; with m_fJumpMaxHeight 0.5
                // the body is 0.5 higher halfway through.
                m_fCurJumpHeight = m_jumpDest.y + m_fJumpMaxHeight * Mathf.Sin(m_fNormailizedTime * Mathf.PI);
                m_vPosition.y = m_fCurJumpHeight;
                transform.localPosition = m_vPosition;
            }
        }
        m_fJumpTime += Time.deltaTime;
    }

    //animation setting
    public override void SetAnimation(int iMotion)
    {
        // Jump-type motions go to Jump instead of a clip; others cross-fade in unless that clip is
        // already current and playing.
        if (TbMotionInfo.GetMotionType(iMotion, false) == (int)TbMotionInfo.MotionType.JUMP)
        {
            Jump();
        }
        else
        {
            string string_motion = TbMotionInfo.GetMotionString(iMotion);
            if (animation[string_motion] != null)
            {
                if (m_strMotion == string_motion && animation.isPlaying)
                    return;
                animation.CrossFade(string_motion);
                animation[string_motion].speed = 1;
                m_strPrevMotion = m_strMotion;
                m_strMotion = string_motion;
            }
        }
    }

    public override void SetAnimation(string strMotion, float fSpeed = 1, bool bForce = false)
    {
        if (animation[strMotion] != null)
        {
            // bForce replays the clip even when it is already current and playing, which also
            // applies the new speed.
            if (!bForce && strMotion == m_strMotion && animation.isPlaying)
            {
                Debug.Log("SetAnimation : " + strMotion + " cancel");
                return;
            }
            else
            {
                Debug.Log("SetAnimation : " + strMotion + " play");
                m_strPrevMotion = m_strMotion;
                m_strMotion = strMotion;
                animation[strMotion].speed = fSpeed;
                animation.CrossFade(strMotion);
            }
        }
    }

    //animation speed setting
    public override void SetAnimationSpeed(float fSpeed)
    {
        string motion;
        // During an input jump the jump clip's speed changes; otherwise the current path motion's
        // clip changes.
        if (m_bJumpByInput)
            motion = "jump";
        else
            motion = TbMotionInfo.GetMotionString(m_iMotion);
        if (animation[motion] != null)
            animation[motion].speed = fSpeed;
    }

    public override void SetMoveMotionSpeed(float fSpeed)
    {
        string motion;
        // Below 0.01 the character idles, below 0.5 it walks, and otherwise it runs; for example,
        // 0.3 gives walk.
        if (fSpeed < 0.01f)
            motion = "idle";
        else if (fSpeed < 0.5f)
            motion = "walk";
        else
            motion = "run";
        // Ignored while an input jump or crouch is playing, so the move clip does not interrupt
        // it.
        if(!m_bJumpByInput)
            SetAnimation(motion);
    }

	public void SetCurrentEvent ( TbBasicEvent eVent )
	{
		m_curEvent = eVent;
	}

    void OnTriggerEnter(Collider other)
    {
    }
}
