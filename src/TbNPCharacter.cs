/*
 * An NPC character that plays its own animations, fakes jumps by moving its height along a
 * sine-squared arc, and walks a linked list of TbNPCControlPoint waypoints hung off a
 * TbNPCStartPoint. StartMove picks the first waypoint and sets m_bInterporation. Update then runs
 * UpdateMove each frame, which lerps position, scale or facing over each waypoint's m_fTime and
 * moves on to m_next when that time runs out. Jump sets m_bJumpByInput so that LateUpdate runs
 * UpdateJump, which changes only y and so wins over UpdateMove's lerp in the same frame. Trigger
 * callbacks on page 4 pass obstacle hits to a TbCaucusPlayers component.
 */
using UnityEngine;
using System.Collections.Generic;

public class TbNPCharacter : TbCharacter 
{
	// Interpolation
	public GameObject m_lookAtTarget			= null;
	private float	m_fTargetSpeed				= 0f;
	private float	m_fStartTime				= float.PositiveInfinity;
	private float	m_fTotalAccumTime			= float.NegativeInfinity;
	
	private float	m_fPauseTime				= 0f;
	/// <summary>
	/// Seconds elapsed in the current jump; UpdateJump ends the jump once this passes
	/// m_fJumpingTime.
	/// </summary>
	private float	m_fJumpTime					= 0f;
	private float	m_fJumpTmpTime				= 0f;
	/// <summary>
	/// Jump duration in seconds: clip length divided by clip speed, minus 0.3 s, so the arc lands
	/// before the clip ends.
	/// </summary>
	private float	m_fJumpingTime				= 0f;
	private string	m_strMotion					= null;
	private string	m_strPrevMotion				= null;
	public TbNPCStartPoint m_StartPoint			= null;
	
	public bool		m_bInterporation			= false;
	public bool		m_bFinished					= false;
	private bool	m_bPause					= false;
	/// <summary>
	/// Seconds spent on the current waypoint; UpdateMove moves on when this exceeds the waypoint's
	/// m_fTime.
	/// </summary>
	private float	m_fTime						= 0;
	
	
	public  TbNPCControlPoint m_curWayPoint 		= null;
	/// <summary>
	/// Start point of the current leg's lerp, in the parent's local space.
	/// </summary>
	private Vector3 m_prevWayPointPosition 		= Vector3.zero;

	/// <summary>
	/// Baseline whose y is the ground height of a jump; UpdateMove moves it along jump legs so the
	/// arc follows the path.
	/// </summary>
	private Vector3 m_jumpDest					= Vector3.zero;
	private Vector3 m_vPosition					= Vector3.zero;
	
	private Vector3 m_destSize						= Vector3.zero;
	private Vector3 m_startSize						= Vector3.zero;

	public GameObject m_goFlamingo					= null;
	public GameObject m_goRod						= null;
	
	public List<Texture2D> m_faceTextureList		= null; 
	private Material m_faceMat						= null;
	
	//ShadowSize
	private GameObject m_shadow					= null;
	/// <summary>
	/// Projector size found when the shadow is first looked up; every scale is applied to this
	/// value, so repeated calls don't stack.
	/// </summary>
	private float m_fShadowSize 					= 1f;
	
	
	private void Start() {
		Init();
		
		Random.seed = (int)Time.time;
	}
	
	private void Update()
	{
		if( m_bInterporation == true )
		{
			UpdateMove();
		}
		
	}
	
	/// <summary>
	/// Runs after Update, so the jump height written here replaces the y that UpdateMove's lerp set
	/// in the same frame.
	/// </summary>
	private void LateUpdate()
	{
		if( m_bJumpByInput == true )
		{
			UpdateJump();
		}
	}
	
	#region Character Interface
	////////////////////////////////////////////////////////////////////////////////
	// Character Interface Implementation
	////////////////////////////
	// Init
	public override void Init() {
		base.Init();
		
		m_bJumpByInput = false;
		
		m_fStartTime			= float.PositiveInfinity;
		m_fTotalAccumTime		= float.NegativeInfinity;
		// Peak height of the jump arc in local units above m_jumpDest.y.
		m_fJumpMaxHeight		= 0.5f;
		m_bInitialized			= true;
	}
	
	
	//set Shadow size , change parameter of shadow 
	public void SetShadowSize(float fScale)	{
		// Looks up the child "Shadow" once and caches it, along with its first orthographicSize.
		// For example, a base size of 2 with fScale 1.5 gives 3.
		if( m_shadow == null ) {
			Transform shadow = transform.FindChild("Shadow");
			if( shadow ) {
				m_shadow = shadow.gameObject;		
				m_fShadowSize = m_shadow.GetComponent<Projector>().orthographicSize;
			}
		}
		
		if( m_shadow ) {
			m_shadow.GetComponent<Projector>().orthographicSize = ( m_fShadowSize * fScale );
			m_shadow.GetComponent<Projector>().farClipPlane = fScale; 
		}
	}
	
	/// <summary>
	/// Leaves an already playing motion alone, so repeated calls don't restart the crossfade.
	/// </summary>
	public override void SetAnimation(int iMotion)  {
		// A jump-type motion goes through Jump instead of a crossfade.
		if( TbMotionInfo.GetMotionType(iMotion) == (int)TbMotionInfo.MotionType.JUMP ) {
			Jump();
		} else {
			string strMotion = TbMotionInfo.GetMotionString(iMotion);
			if( animation[strMotion] != null ) {
				if( m_strMotion == strMotion && animation.isPlaying == true ) {
					return ;
				}
				
				animation.CrossFade(strMotion);
				animation[strMotion].speed = 1f;
				m_strPrevMotion = m_strMotion;
				m_strMotion = strMotion;
			}
		}
	}
	
	/// <summary>
	/// A null motion falls back to "idle", and "jump" goes through Jump. A looping clip that is
	/// already current is not restarted; other clips restart from time 0 at fSpeed.
	/// </summary>
	public override void SetAnimation(string strMotion, float fSpeed = 1f, bool bForce = false)  {
		if( strMotion == null ) {
			strMotion = "idle";
		}
		
		if( strMotion == "jump" ) {
			Jump();
		} else {
			if( animation[strMotion] != null ) {
				if( strMotion == m_strMotion && animation[strMotion].wrapMode == WrapMode.Loop ) {
					return ;
				}

				// Leaving the jump clip early stops UpdateJump from moving the height any further.
				if( m_strMotion == "jump" ) {
					m_bJumpByInput = false;
				}

				m_strPrevMotion = m_strMotion;
				m_strMotion = strMotion;
				animation[strMotion].normalizedTime = 0;
				
				animation[strMotion].speed = fSpeed;
					
				animation.CrossFade(strMotion);
			}	
		}
		
		// The face texture is chosen from the motion name. Queen needs at least 3 entries in
		// m_faceTextureList: 1 for angry, 2 for laugh, 0 for anything else.
		if( gameObject.name == "Queen" ) {
			Debug.Log("Change Texture for Queen's animation");
			
			GameObject go = transform.FindChild("Queen_Head").gameObject;
			m_faceMat = go.GetComponent<SkinnedMeshRenderer>().material;
			
			if ( m_strMotion.Contains("angry") ) {
				m_faceMat.mainTexture =  m_faceTextureList[1];
			} else if ( m_strMotion.Contains("laugh") ) {
				m_faceMat.mainTexture =  m_faceTextureList[2];
			} else {
				m_faceMat.mainTexture =  m_faceTextureList[0];
			}
		} else if( gameObject.name == "alice" ) {
			Debug.Log("Change Texture for Alice's animation");
			
			GameObject go = transform.FindChild("Alice_Face").gameObject;
			m_faceMat = go.GetComponent<SkinnedMeshRenderer>().material;
			// Alice needs at least 4 face textures and a TbBlinkEyes component. Blinking is paused
			// for every face except the default, index 3.
			TbBlinkEyes eyeControl = GetComponent("TbBlinkEyes") as TbBlinkEyes;
			
			if( m_strMotion.Contains("lose") ||
				m_strMotion.Contains("falldown") ||
				m_strMotion.Contains("idle_head_down") ) {
				eyeControl.SetPause(true);
				m_faceMat.mainTexture =  m_faceTextureList[0];
			} else if ( m_strMotion.Contains("sad") ) {
				eyeControl.SetPause(true);
				m_faceMat.mainTexture =  m_faceTextureList[1];
			} else if ( m_strMotion.Contains("falling") ||
				m_strMotion.Contains("defense") ) {
				eyeControl.SetPause(true);
				m_faceMat.mainTexture =  m_faceTextureList[2];
			} else {
				eyeControl.SetPause(false);
				m_faceMat.mainTexture =  m_faceTextureList[3];
			}
		}		
	}
	
	/// <summary>
	/// Toggles between pause and resume. The normalized time of the current clip is saved here and
	/// restored on resume, since Stop rewinds the clip.
	/// </summary>
	public void PauseMotion() {
		if( m_bPause == false ) {
			Debug.Log("Pause : " + m_strMotion);
			m_fPauseTime = animation[m_strMotion].normalizedTime;
			Debug.Log("Paused Time : " + m_fPauseTime);
			animation.Stop();
			m_bPause = true;
		} else {
			Debug.Log("Play again : " + m_strMotion);
			animation[m_strMotion].normalizedTime = m_fPauseTime;
			Debug.Log("Restart Time : " + animation[m_strMotion].normalizedTime);
			animation.Play(m_strMotion);
			m_bPause = false;
		}
	}
	
	/// <summary>
	/// A negative speed selects idle, under 0.5 walk, otherwise run. For example, 0.3 plays walk at
	/// speed 1, and alice running plays at 1.25. No change is made mid-jump.
	/// </summary>
	public override void SetMoveMotionSpeed(float fSpeed)  {
		string motionName =  string.Empty;
		float fMotionSpeed = 1f;
		if( fSpeed < 0 ) {
			motionName = "idle";
		} else if( fSpeed < 0.5f) {
			motionName = "walk";
		} else {
			motionName = "run";
			if( gameObject.name == "alice" || gameObject.name == "Eagle_idle" ) {
				fMotionSpeed = 1.25f;	
			}
		}
		
		if( m_bJumpByInput == false ) {
			SetAnimation(motionName, fMotionSpeed);
		}
	}
		
	public override void Jump() {
		
		// Ignored while a jump is already running, so the baseline and timers are not reset in
		// mid-air.
		if( m_bJumpByInput == false ) {
			if( animation["jump"] != null ) {
				m_strPrevMotion = m_strMotion;
				m_strMotion = "jump";
							
				// The current local position becomes the ground baseline for the arc.
				m_jumpDest =  transform.localPosition;
				m_bJumpByInput = true;
				m_fJumpTime = 0 ;
				m_fJumpTmpTime = 0;
				animation["jump"].time = 0;
				
				m_fJumpingTime = animation[m_strMotion].length / animation[m_strMotion].speed - 0.3f;
				animation.CrossFade(m_strMotion);
			} else {
				Debug.Log("no jump motion");
			}
		}
	}
	
	/// <summary>
	/// Changes the jump clip speed and works out the duration again. For example, a 1.2 s clip at
	/// speed 2 gives 0.6 − 0.3 = 0.3 s.
	/// </summary>
	public void SetJumpAnimationSpeed(float fNormalizedSpeed = 1f) {
		string jumpName = "jump";
		animation[jumpName].speed = fNormalizedSpeed;
		m_fJumpingTime = animation[jumpName].length / animation[jumpName].speed -  0.3f;				
	}
	
	private void UpdateJump() {
		// On landing, y snaps back to the baseline and the motion from before the jump resumes; a
		// null previous motion becomes idle inside SetAnimation.
		if( m_fJumpTime > m_fJumpingTime ) {
			m_bJumpByInput = false;
			
			m_vPosition = transform.localPosition;
			m_vPosition.y = m_jumpDest.y;
			transform.localPosition = m_vPosition;
			
			SetAnimation(m_strPrevMotion);
						
			Debug.Log ("Jump End");
			
			return;
		}
        
		float fRatio = m_fJumpTime/m_fJumpingTime; 
		
		m_vPosition = transform.localPosition;
		
		// Height is baseline + max·sin²(π·ratio). With max 0.5: ratio 0.25 gives +0.25, ratio 0.5
		// gives the peak of +0.5, and ratio 1 gives +0.
		m_fCurJumpHeight	= m_jumpDest.y + m_fJumpMaxHeight * Mathf.Pow (Mathf.Sin(fRatio * Mathf.PI),2);
		
		m_vPosition.y = m_fCurJumpHeight;
		transform.localPosition = m_vPosition;
		
		m_fJumpTime += Time.deltaTime;
	}
		
	/// <summary>
	/// Only on page 4, and only if this object has a TbCaucusPlayers component. Collider names are
	/// mapped to collision keys; a mushroom whose name contains "02" counts as Mushroom_1.
	/// </summary>
	private void OnTriggerEnter( Collider other ) {
		if( WorldManager.BookManager.CurPage == 4 ) {
			string strTmp = other.name;
			TbCaucusPlayers cp = transform.GetComponent("TbCaucusPlayers") as TbCaucusPlayers;
			
			if( cp == null ) {
				return ;
			} 
			
			if( strTmp.Contains("Puddle") ) {
				cp.CheckCollision("Puddle");
			} else if ( strTmp.Contains("Stone") ) {
				cp.CheckCollision("Stone");
			} else if ( strTmp.Contains("Mushroom") ) {
				if( strTmp.Contains("02") ) {
					cp.CheckCollision("Mushroom_1");			
				} else {
					cp.CheckCollision("Mushroom_2");
				}
			} else if( strTmp.Contains("Notice") ) {
				// Only alice picks up notices. The notice is hidden, then notice 4, 2 or 0 is
				// shown depending on whether its name contains "1", "2" or neither, with "1"
				// checked first.
				if( gameObject.name.Contains("alice") ) {
					other.transform.gameObject.SetActive(false);
				}
					
				if( gameObject.name.Contains("alice") ) {
					if( strTmp.Contains("1") ) {
						cp.m_manager.ViewNotice(4);
					} else if( strTmp.Contains("2") ) {	
						cp.m_manager.ViewNotice(2);
					} else {
						cp.m_manager.ViewNotice(0);
					}
				}
			}
		}
	}
	
	
	private void OnTriggerStay( Collider other ) {
		if( WorldManager.BookManager.CurPage == 4 ) {
			string strTmp = other.name;
			if( strTmp.Contains("Puddle") ) {

			} else if ( strTmp.Contains("Stone") ) {

			} else if ( strTmp.Contains("Mushroom") ) {
			 
			}
		}
	}
	
	/// <summary>
	/// Leaving a mushroom clears the stuck flag and sets the character's max speed back to 2.
	/// </summary>
	private void OnTriggerExit( Collider other ) {
		if( WorldManager.BookManager.CurPage == 4 ) {
			string strTmp = other.name;
			TbCaucusPlayers cp = transform.GetComponent("TbCaucusPlayers") as TbCaucusPlayers;
			
			if( cp == null ) {
				return ;
			} 
			
			if( strTmp.Contains("Puddle") ) {

			} else if ( strTmp.Contains("Stone") ) {

			} else if ( strTmp.Contains("Mushroom") ) {
				cp.m_bStuckByMushroom = false;
				cp.SetMaxSpeedForCharacter(2);
			}
		}
	}
	
	/// <summary>
	/// Starts the clip at a random phase in [0, 1/fRate), which is [0, 0.5) by default, so crowd
	/// members don't animate in step.
	/// </summary>
	public void SetCrowdAnimation(string strMotion, float fRate = 2f) {
		if( animation[strMotion] != null ) {
			animation[strMotion].speed = 1.0f;
			
			animation[strMotion].normalizedTime = Random.value/fRate; 
			animation.CrossFade(strMotion);
		}				
	}
	#endregion
	
	#region Interpolation
	//Interpolation
	public void StartMove() {
		// When no waypoint is set yet, a standing head is used as is; otherwise movement starts
		// with the head's next point. Unity's implicit bool on Object is false for a null
		// reference.
		m_bInterporation 			= true;
		m_fTime						= 0f;
		m_prevWayPointPosition		= Vector3.zero;
		
		if( m_curWayPoint == false ) {
			if( m_StartPoint.m_head.m_bStand == true ) {
				m_curWayPoint = m_StartPoint.m_head;
			} else {
				m_curWayPoint = m_StartPoint.m_head.m_next;
			}
			
			if( m_goRod != null ) {
				if( m_curWayPoint.m_bOffItem ) {
					m_goRod.SetActive(false);
				} else {
					m_goRod.SetActive(true);
				}
			}

			m_StartPoint.OnChangeWayPoint(m_curWayPoint);
 		}
		
		// A crowd waypoint just idles; UpdateMove never moves on from it.
		if( m_curWayPoint.m_bCrowd == true ) {
			SetCrowdAnimation("idle");
		} else {
			// The tail is found by walking the list once and is then cached on the start point.
			if( m_StartPoint.m_tail == null ) {
				TbNPCControlPoint cur_point = m_StartPoint.m_head; 
				while( cur_point.m_next != null ) {
					cur_point = cur_point.m_next;
				}
				m_StartPoint.m_tail = cur_point;
			}
			
			// The parent moves to the start point and the character to its local origin, so
			// waypoint local positions are read relative to the start point.
			transform.parent.position 		= m_StartPoint.transform.position;
			transform.localPosition			= m_prevWayPointPosition;
			
			float fRate = 1.0f;
			
			TbNPCControlPoint.NPC_EFFECT npcEffect = m_curWayPoint.m_npcEffect;
			if( npcEffect != TbNPCControlPoint.NPC_EFFECT.NONE )
			{
				if( npcEffect == TbNPCControlPoint.NPC_EFFECT.SCALE )
				{
					m_startSize = transform.localScale;
					m_destSize	= Vector3.one * m_curWayPoint.m_npcEffectSize;
				}
				else
				{
					m_startSize = transform.localScale;
					m_destSize	= Vector3.one;	
				}	
			}
			else if( m_curWayPoint.m_bStand == false ) {
				// Animation speed is path speed divided by 1 for walk or 1.5 for run. For example,
				// 6 units in 2 s is 3/s, so run plays at 2. A jump clip is instead stretched to
				// last m_fTime.
				float fDistance	=  (m_curWayPoint.transform.localPosition - m_prevWayPointPosition).magnitude;
				float fTime		=  m_curWayPoint.m_fTime;
				float fSpeed	=  fDistance/fTime;
				if( m_curWayPoint.m_strMotion == "walk" ) {
					fRate = 1f;
				} else if( m_curWayPoint.m_strMotion == "run" ) {
					fRate =  1.5f;
				}
				
				string motion = string.Empty; 			
				if( m_curWayPoint.m_strMotion == "jump" ) {
					motion = m_curWayPoint.m_strMotion;

					animation[motion].speed = animation[motion].length/m_curWayPoint.m_fTime;
				}  else {
					fRate = fSpeed / fRate;
				}
				
				Quaternion lookRotation	= Quaternion.LookRotation(m_curWayPoint.transform.localPosition - m_prevWayPointPosition);
				// Keeps only the yaw and roll of the heading, so the character never pitches
				// toward a higher or lower point.
				lookRotation = Quaternion.Euler(0.0f, lookRotation.eulerAngles.y, lookRotation.eulerAngles.z);
				transform.localRotation	= lookRotation;
			}
			
			SetAnimation(m_curWayPoint.m_strMotion, fRate);
			
			Debug.Log("Start Move");
			
			if( WorldManager.BookManager.CurPage == 1 ) { 
				if( gameObject.name == "Rabbit_Idle" ) {
					if( WorldManager.BookManager.CurPageScrt.CurrentStoryObj.name == "StoryMove_start" ) {
						WorldManager.SoundManager.PlayBGM(WorldManager.BookManager.m_pageBGMLIst[9], true);
					}
				}	
			}
		}
	}
	
	public void SetStartPositionInCrowd(Transform trans, TbNPCControlPoint wayPoint) {
		transform.position = trans.position;
		m_curWayPoint = wayPoint;
	}
	
			
	private void UpdateMove() {
		// Crowd waypoints never finish. Otherwise, once the time is used up, the effect scale is
		// applied in full and the next waypoint is set up before the cursor moves on.
		if( m_fTime > m_curWayPoint.m_fTime && !m_curWayPoint.m_bCrowd ) {
			if( m_curWayPoint.m_npcEffect != TbNPCControlPoint.NPC_EFFECT.NONE )
			{
				transform.localScale = m_destSize;
			}
			
			if( m_curWayPoint.m_next != null ) {
				
				if( m_goRod != null ) {
					if( m_curWayPoint.m_next.m_bOffItem ) {
						m_goRod.SetActive(false);
					} else {
						m_goRod.SetActive(true);
					}
				}
				
				float fRate = 1.0f;
				
				TbNPCControlPoint.NPC_EFFECT npcEffect = m_curWayPoint.m_next.m_npcEffect;
				
				
				if( npcEffect != TbNPCControlPoint.NPC_EFFECT.NONE )
				{
					if( npcEffect == TbNPCControlPoint.NPC_EFFECT.SCALE )
					{
						m_startSize = transform.localScale;
						m_destSize	= Vector3.one * m_curWayPoint.m_next.m_npcEffectSize;
					}
					else if( npcEffect == TbNPCControlPoint.NPC_EFFECT.SCALE_MOVE )
					{
						// SCALE_MOVE lerps from wherever the character stands now.
						m_prevWayPointPosition = transform.localPosition;
						m_startSize = transform.localScale;
						m_destSize	= Vector3.one * m_curWayPoint.m_next.m_npcEffectSize;
						Debug.Log ("here");
					}
					else
					{
						m_startSize = transform.localScale;
						m_destSize	= Vector3.one;	
					}	
				}
				else if( m_curWayPoint.m_next.m_bStand == false ) {
					// Each leg starts from the actual current position, not from the previous
					// waypoint.
					m_prevWayPointPosition = transform.localPosition;
					float fDistance	=  (m_curWayPoint.m_next.transform.localPosition - m_prevWayPointPosition).magnitude;
					float fTime		=  m_curWayPoint.m_next.m_fTime;
					float fSpeed	=  fDistance/fTime;
					
					if( m_curWayPoint.m_next.m_strMotion.Contains("jump")) {
						// The jump clip is sped up to fit the leg, minus 0.07 s. Jump then runs
						// the arc while the lerp below moves the baseline along.
						animation["jump"].speed = (animation["jump"].length - 0.07f)/m_curWayPoint.m_next.m_fTime;
						
						Debug.Log ("jumpByInput Move : " +m_bJumpByInput);
						Jump();
					} else {
						// For example, 4 units in 2 s is 2/s; with a motion velocity of 1, the
						// clip plays at double speed.
						fRate			=  fSpeed / TbMotionInfo.GetMotionVelocity(m_curWayPoint.m_next.m_strMotion);
					}
					
					Quaternion lookRotation	= Quaternion.LookRotation(m_curWayPoint.m_next.transform.localPosition - m_prevWayPointPosition);
					lookRotation = Quaternion.Euler(0.0f, lookRotation.eulerAngles.y, lookRotation.eulerAngles.z);
					transform.localRotation	= lookRotation;
					
				} else if( m_curWayPoint.m_next.m_bStand == true && m_curWayPoint.m_next.m_strMotion.Contains("jump")) {
					animation["jump"].speed = animation["jump"].length/m_curWayPoint.m_next.m_fTime;
					Debug.Log ("jumpByInput Move stand : " +m_bJumpByInput);
					Jump();
				}
				
				
				m_curWayPoint = m_curWayPoint.m_next;
				
				m_StartPoint.OnChangeWayPoint(m_curWayPoint);

				// Jump legs already started their clip through Jump, so SetAnimation would be
				// redundant.
				if( !m_curWayPoint.m_strMotion.Contains("jump")) {
					SetAnimation(m_curWayPoint.m_strMotion, fRate);
				}
				
				m_fTime = 0f;
			} else {
				// End of the list: the path is done and the character idles.
				m_bInterporation = false;
				m_bFinished = true;
				SetAnimation("idle");
				return ;
			}
		}
		
		if( !m_curWayPoint.m_bCrowd ) {
			if( m_curWayPoint.m_npcEffect != TbNPCControlPoint.NPC_EFFECT.NONE)
			{
				// The fraction of the waypoint's time used so far, clamped to [0, 1] and used as
				// the lerp factor.
				float fRate = m_fTime / m_curWayPoint.m_fTime;
				
				if( fRate > 1.0f ) {
					fRate = 1.0f;
				}
				else if( fRate < 0.0f )
				{
					fRate = 0.0f;
				}
				transform.localScale = Vector3.Lerp(m_startSize, m_destSize,  fRate );
				
				if( m_curWayPoint.m_npcEffect == TbNPCControlPoint.NPC_EFFECT.SCALE_MOVE )
				{
					transform.localPosition = Vector3.Lerp( m_prevWayPointPosition, m_curWayPoint.transform.localPosition, fRate);
				}
			}
			else if( m_curWayPoint.m_bStand == false ) {
				float fRate = m_fTime / m_curWayPoint.m_fTime;
			
				if( fRate > 1.0f ) {
					fRate = 1.0f;
				} else if( fRate < 0.0f ) {
					fRate = 0.0f;
				}
			
				transform.localPosition = Vector3.Lerp( m_prevWayPointPosition, m_curWayPoint.transform.localPosition, fRate);
				
				if( m_curWayPoint.m_strMotion.Contains("jump") ) {
					// Moves the jump ground along the path, so UpdateJump's arc stays above the
					// current lerped spot.
					m_jumpDest = transform.localPosition;
				}
			} else {	
				///방향 관련 코드.
				if( m_curWayPoint.m_vDirection	!= Vector3.zero || m_curWayPoint.m_target != null ) {
				
					Quaternion lookRotation;					
					// With no target, the fixed direction is used. Otherwise the character faces
					// the target point, or the character bound to it when m_bISCharLookAtOtherChar
					// is set.
					if( m_curWayPoint.m_target == false ) {
						lookRotation	= Quaternion.LookRotation(m_curWayPoint.m_vDirection, Vector3.up);
					} else {
						if( m_curWayPoint.m_bISCharLookAtOtherChar == true ) {
							lookRotation	= Quaternion.LookRotation(m_curWayPoint.m_target.GetComponent<TbNPCControlPoint>().m_character.transform.position - transform.position);
						} else {
							lookRotation	= Quaternion.LookRotation(m_curWayPoint.m_target.position - transform.position);
						}
					}
					
					lookRotation = Quaternion.Euler(0.0f, lookRotation.eulerAngles.y, lookRotation.eulerAngles.z);

					// Turns part of the way each frame at a rate of 5 per second instead of
					// snapping.
					transform.localRotation = Quaternion.Slerp(transform.localRotation, lookRotation, Time.deltaTime * 5);				
				}
			}
		}
		 
		m_fTime 	+= Time.deltaTime;
	}
	#endregion
}
