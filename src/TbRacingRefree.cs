/*
 * Runs a lap race around the world origin between a player-controlled Alice and NPC racers.
 * Progress is measured as an angle from Alice's start point. Setting StartInit lets Update call
 * SetPlayerNPC and then Init, which create and place the characters, attach mover components and
 * collect the obstacles. SetPlay waits for that, shows the countdown and records the start and
 * obstacle angles, and OnCounterEnd builds the buttons, rank display and minimap and starts play.
 * While m_bIsPlayingEvent is set, LateUpdate refreshes each racer's angle, the rank image, the
 * minimap and the one-time obstacle notices. AddTurningCount counts laps, CheckEndGame stops the
 * race at the lap limit, and SetWinner and GameOver tear the round down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class TbRacingRefree : TbBasicEvent {
	
	public TbPage m_curPage;
	
	public GameObject m_goEventPrefab;
	public GameObject m_goEvent;
	
	/// <summary>
	/// Set through StartInit and cleared by Update only once Init succeeds, so SetPlayerNPC and
	/// Init rerun each frame until then.
	/// </summary>
	bool m_bStartInit = false;
	public bool StartInit { set { m_bStartInit = value; } }
	public bool m_bIsPlayingEvent = false;
	public bool m_bCompleteEvent = false;
	public bool m_bRunnerSet = false;
	public bool m_bStartCamera = false;
	public bool m_bEndCamera = false;
	
	/// <summary>
	/// Completed laps per racer; SetNPCAngleFromStartPosition adds 360 degrees for each one.
	/// </summary>
	int m_iPlayerTurnningCount = 0;
	int m_iNPCTurnningCount_1 = 0;
	int m_iNPCTurnningCount_2 = 0;
	int m_iNPCTurnningCount_3 = 0;
	int m_iNPCTurnningCount_4 = 0;
	int m_iNPCTurnningCount_5 = 0;
	/// <summary>
	/// The public default of 1 is overwritten with 2 by Init, and CheckEndGame compares lap counts
	/// to it with ==.
	/// </summary>
	public int m_iMaxTurningCount = 1;
	
	public int PlayerTurningCount { get { return m_iPlayerTurnningCount; } }
	
	public TbCharacter m_alice = null;
	public TbCharacter m_npc1 = null;
	public TbCharacter m_npc2 = null;
	public TbCharacter m_npc3 = null;
	public TbCharacter m_npc4 = null;
	public TbCharacter m_npc5 = null;
	
	public Transform m_player = null;
	public Transform m_npc1Pos = null;
	public Transform m_npc2Pos = null;
	public Transform m_npc3Pos = null;
	public Transform m_npc4Pos = null;
	public Transform m_npc5Pos = null;
	
	public Transform m_vPlayerLeft = null;
	public Transform m_vPlayerRight = null;
	public Transform m_vPlayerMiddle = null;
	
	TbRacingPlayerMove m_playerScrt = null;
	TbRacingNPCMove m_NPC1Scrt = null;
	TbRacingNPCMove m_NPC2Scrt = null;
	TbRacingNPCMove m_NPC3Scrt = null;
	TbRacingNPCMove m_NPC4Scrt = null;
	TbRacingNPCMove m_NPC5Scrt = null;
	
	int[] m_iTurningCounter;
	/// <summary>
	/// Race progress in degrees per racer, indexed by NPC_NUMBER: 0 to 360 from Alice's start point
	/// around the origin, plus 360 per lap. It is rebuilt every LateUpdate and read by
	/// GetRankOfAlice and the notice check.
	/// </summary>
	float[] m_NPCAngleFromStartPositionArray;
	
	/// <summary>
	/// Alice's position when SetPlayCo runs; racer and obstacle angles are all measured from this
	/// vector.
	/// </summary>
	Vector3 m_vStartPositionAlice = new Vector3( );
	
	public TbRacingPlayerMove PlayerScrt { get { return m_playerScrt; } }
	
	float m_fOriginalFieldOfView;
	
	/// <summary>
	/// Filled by Init in the order mushrooms, puddles, stones; SetObstaclesAngle writes
	/// m_fObstaclesAnglePositionList at the same indices, so the two lists must stay parallel.
	/// </summary>
	List<Transform> m_transformObstacleList;
	List<float> m_fObstaclesAnglePositionList;
	
	Camera m_uiCamera;
	
	TbPlaneMeshButton m_leftButton;
	TbPlaneMeshButton m_rightButton;
	TbPlaneMeshButton m_jumpButton;
	
	TbUIPlaneMesh m_meshAliceRank;
	TbUIPlaneMesh m_meshRankBase;
	
	Camera m_minimapCamera;
	TbCocusMinimap m_minimap;
	
	// --------------------------------------------------------------
	// initial setting
	// --------------------------------------------------------------
	void Awake( )
	{
		// GetRankOfAlice loops over this array's length, so its size of five sets how many racers
		// are ranked.
		m_NPCAngleFromStartPositionArray = new float[5];
		m_iTurningCounter = new int[5];
		m_transformObstacleList = new List<Transform>( );
		m_fObstaclesAnglePositionList = new List<float>( );
		
		// The minimap camera is enabled in OnCounterEnd and disabled again in GameOver.
		m_minimapCamera = transform.FindChild( "MinimapCamera" ).camera;
	}
	
	void Update( )
	{
		if( m_bStartInit && m_bInitialized == false )
		{
			SetPlayerNPC( );
			Init( ) ;
			
			// Init sets m_bInitialized only when every character reference exists; only then are
			// the player and the four NPC movers readied and the start request cleared.
			if( m_bInitialized )
			{
				m_playerScrt.SetReady( true );
				m_NPC1Scrt.SetReady( true );
				m_NPC2Scrt.SetReady( true );
				m_NPC3Scrt.SetReady( true );
				m_NPC4Scrt.SetReady( true );
				
				m_bStartInit = false;
				Debug.Log( "Player's ready!" );
			}
		}
		
		if( m_bIsPlayingEvent )
		{
			TbTestText.SetText( "alice: " + m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.PLAYER], 9 );
			TbTestText.SetText( "1: " + m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.NPC1], 10 );
			TbTestText.SetText( "2: " + m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.NPC2], 11 );
			TbTestText.SetText( "3: " + m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.NPC3], 12 );
			TbTestText.SetText( "3: " + m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.NPC4], 13 );
		}
	}
	
	void LateUpdate( )
	{
		if( m_bIsPlayingEvent )
		{
			// Angles are refreshed first because the notice check and the rank below both read
			// them.
			SetNPCAngleFromStartPosition( );
			
			if( m_bMushroomNotice == false || m_bStoneNotice == false || m_bPuddleNotice == false )
			{
				DoIHaveToTurnOnTheNoticeWindow( );
			}
			
			if( m_meshAliceRank )
			{
				// The first frame only stores a rank, leaving the image set by OnCounterEnd.
				if( m_iPrevRank == -1 )
				{
					m_iPrevRank = GetRankOfAlice( );
				}
				else
				{
					int iRank = GetRankOfAlice( );
					// A leader's raw angle falls back to near 0 at the start point, so a jump
					// straight from first to last in one frame is kept as first.
					if( m_iPrevRank == 1 && iRank == 5 )
						iRank = 1;
					// Ranks 1 to 5 map to gizmo textures 12 to 16, so rank 1 shows the same
					// texture 12 that OnCounterEnd starts with.
					m_meshAliceRank.SetSceneImage( TbResourceManager.ResourceManager.m_texGameGizmos[iRank + 11] );
					m_iPrevRank = iRank;
				}
			}
			
			if( m_minimap )
			{
				m_minimap.SetMinimapCharacter( TbCocusMinimap.MINIMAP_CHARACTER.ALICE, m_player.position, m_player.transform.forward );
				m_minimap.SetMinimapCharacter( TbCocusMinimap.MINIMAP_CHARACTER.DUCK, m_npc1Pos.position );
				m_minimap.SetMinimapCharacter( TbCocusMinimap.MINIMAP_CHARACTER.EAGLE, m_npc2Pos.position );
				m_minimap.SetMinimapCharacter( TbCocusMinimap.MINIMAP_CHARACTER.PARROT, m_npc3Pos.position );
				m_minimap.SetMinimapCharacter( TbCocusMinimap.MINIMAP_CHARACTER.RAT, m_npc4Pos.position );
			}
		}
	}
	
	// --------------------------------------------------------------
	// util
	// --------------------------------------------------------------
	void SetNPCAngleFromStartPosition( )
	{ 
		// Vector3.Angle gives 0 to 180 degrees between the start vector and the racer, both taken
		// from the world origin. The side test turns this into 0 to 360: with start (0,0,1), a
		// racer at (1,0,0) gives 90, then 270 because the side value is positive, while one at
		// (-1,0,0) stays at 90.
		m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.PLAYER] = 
			Vector3.Angle( m_vStartPositionAlice, m_player.position ); 
		if( ClockwisePositiveXZPanel( m_vStartPositionAlice, Vector3.zero, m_player.position ) > 0 )
			m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.PLAYER] = 360 - m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.PLAYER];
		
		// Each lap adds 360, so a raw 270 on the second lap reads 630. The same three steps repeat
		// below for NPC1 to NPC4.
		m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.PLAYER] += 360 * m_iPlayerTurnningCount;
		
		
		m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.NPC1] = 
			Vector3.Angle( m_vStartPositionAlice, m_npc1Pos.position ); 
		if( ClockwisePositiveXZPanel( m_vStartPositionAlice, Vector3.zero, m_npc1Pos.position ) > 0 )
			m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.NPC1] = 360 - m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.NPC1];
		
		m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.NPC1] += 360 * m_iNPCTurnningCount_1;
		
		
		m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.NPC2] = 
			Vector3.Angle( m_vStartPositionAlice, m_npc2Pos.position ); 
		if( ClockwisePositiveXZPanel( m_vStartPositionAlice, Vector3.zero, m_npc2Pos.position ) > 0 )
			m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.NPC2] = 360 - m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.NPC2];
		
		m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.NPC2] += 360 * m_iNPCTurnningCount_2;
		
		
		m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.NPC3] = 
			Vector3.Angle( m_vStartPositionAlice, m_npc3Pos.position ); 
		if( ClockwisePositiveXZPanel( m_vStartPositionAlice, Vector3.zero, m_npc3Pos.position ) > 0 )
			m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.NPC3] = 360 - m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.NPC3];
		
		m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.NPC3] += 360 * m_iNPCTurnningCount_3;
		
		
		m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.NPC4] = 
			Vector3.Angle( m_vStartPositionAlice, m_npc4Pos.position ); 
		if( ClockwisePositiveXZPanel( m_vStartPositionAlice, Vector3.zero, m_npc4Pos.position ) > 0 )
			m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.NPC4] = 360 - m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.NPC4];
		
		m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.NPC4] += 360 * m_iNPCTurnningCount_4;
	}
	
	void SetNPCStartPosition( )
	{
		// SetPlayCo calls this after Init has put the player in its start slot, and every later
		// angle depends on it.
		m_vStartPositionAlice = m_player.position;
	}
	
	float ClockwisePositiveXZPanel( Vector3 a, Vector3 b, Vector3 c )
	{
		// This is half the signed area of triangle a, b, c in the XZ plane, with y ignored. With b
		// at the origin it reduces to (a.z*c.x - a.x*c.z)/2, so a=(0,0,1) and c=(1,0,0) give 0.5;
		// the sign tells which side of the start direction c lies on.
		return ( ( (a.x - c.x)*(b.z - c.z) - (a.z - c.z)*(b.x - c.x) ) / 2 );
	}
	
	public void SetPlayerNPC( )
	{
		// Six characters with ids 2, 5, 6, 7, 8 and 9 are created. The one whose parent is named
		// "Alice_NPC(Clone)" becomes Alice, and the rest fill npclist in creation order. Five NPCs
		// are read from npclist, so exactly one Alice must be among the six.
		List<TbCharacter> list = new List<TbCharacter>( );
		List<TbCharacter> npclist = new List<TbCharacter>( );
		
		list.Add( WorldManager.CharacterManager.CreateNPCCharacter( 2, false ) as TbNPCharacter );
		list.Add( WorldManager.CharacterManager.CreateNPCCharacter( 5, false ) as TbNPCharacter );
		list.Add( WorldManager.CharacterManager.CreateNPCCharacter( 6, false ) as TbNPCharacter );
		list.Add( WorldManager.CharacterManager.CreateNPCCharacter( 7, false ) as TbNPCharacter );
		list.Add( WorldManager.CharacterManager.CreateNPCCharacter( 8, false ) as TbNPCharacter );
		list.Add( WorldManager.CharacterManager.CreateNPCCharacter( 9, false ) as TbNPCharacter );
		
		
		if( list.Count > 0 )
		{
			Debug.Log( "Character Count : " + list.Count );
			for( int i = 0; i < list.Count; i++ )
			{
				TbCharacter character = list[i];
				if( character.transform.parent.gameObject.name == "Alice_NPC(Clone)" )
				{
					Debug.Log( "Alice Set" );
					m_alice = list[i];
					m_alice.gameObject.AddComponent<Rigidbody>( ); // to prevent the bording on the wall
				}
				else
				{
					Debug.Log( "NPC Set" );
					npclist.Add( list[i] );
				}
			}
			
			TbNPCharacter alice = m_alice as TbNPCharacter;
			alice.SetJumpAnimationSpeed( 0.6f );
			
			m_alice.SetJumpHeight( 1 );
			
			m_alice.transform.localPosition = Vector3.zero;
			m_alice.transform.localRotation = Quaternion.identity;
			// From here on, m_player is Alice's parent object and not Alice herself; the movement
			// script, tag and name go on it, and GameOver renames it back to the name searched for
			// above.
			m_player = m_alice.transform.parent;
			m_alice.GetComponent<CapsuleCollider>( ).isTrigger = true; // prevent collision
			m_alice.gameObject.GetComponent<Rigidbody>( ).useGravity = false; // under control
			
			m_player.name = "player";
			m_player.tag = "Player";
			m_playerScrt = m_player.gameObject.AddComponent<TbRacingPlayerMove>( );
			
			
			m_npc1 = npclist[0];
			TbNPCharacter npc1 = m_npc1 as TbNPCharacter;
			
			m_npc2 = npclist[1];
			TbNPCharacter npc2 = m_npc2 as TbNPCharacter;
			
			m_npc3 = npclist[2];
			TbNPCharacter npc3 = m_npc3 as TbNPCharacter;
			
			m_npc4 = npclist[3];
			TbNPCharacter npc4 = m_npc4 as TbNPCharacter;
			
			m_npc5 = npclist[4];
			TbNPCharacter npc5 = m_npc5 as TbNPCharacter;
		}
		else
		{
			Debug.Log( "No character exist" );
			return;
		}
	}
	// --------------------------------------------------------------
	// overriding methods
	// --------------------------------------------------------------
	public override void Init( )
	{
		// Does nothing unless SetPlayerNPC has filled the player and all five NPCs, leaving
		// m_bInitialized false so Update retries.
		if( m_player != null && m_npc1 != null && m_npc2 != null && m_npc3 != null && m_npc4 != null && m_npc5 != null )
		{
			// GameOver uses this page to fire "StoryMove_end".
			m_curPage = transform.parent.GetComponent<TbPage>( );
			
			m_bIsPlayingEvent = false;
			m_bCompleteEvent = false;
			m_bRunnerSet = false;
			m_bStartCamera = false;
			m_bEndCamera = false;
			
			m_iPlayerTurnningCount = 0;
			m_iNPCTurnningCount_1 = 0;
			m_iNPCTurnningCount_2 = 0;
			m_iNPCTurnningCount_3 = 0;
			m_iNPCTurnningCount_4 = 0;
			m_iMaxTurningCount = 2;
			
			// m_goEvent must already be assigned and hold a child "NPCs" with slots Npc1 to Npc5,
			// plus a child "Position" with PosLeft, PosRight and PosMiddle.
			m_player.transform.parent = m_goEvent.transform;
			GameObject goNPCs = m_goEvent.transform.FindChild( "NPCs" ).gameObject;
			
			m_npc1Pos = goNPCs.transform.FindChild( "Npc1" );
			m_npc2Pos = goNPCs.transform.FindChild( "Npc2" );
			m_npc3Pos = goNPCs.transform.FindChild( "Npc3" );
			m_npc4Pos = goNPCs.transform.FindChild( "Npc4" );
			m_npc5Pos = goNPCs.transform.FindChild( "Npc5" );
			
			m_npc1.transform.localPosition = Vector3.zero;
			m_npc1.transform.localRotation = Quaternion.identity;
			// This moves the character's parent, not the character, under the slot. Zeroing the
			// local pose first keeps the character centred on that parent.
			m_npc1.transform.parent.parent = m_npc1Pos;
			
			m_npc2.transform.localPosition = Vector3.zero;
			m_npc2.transform.localRotation = Quaternion.identity;
			m_npc2.transform.parent.parent = m_npc2Pos;
			
			m_npc3.transform.localPosition = Vector3.zero;
			m_npc3.transform.localRotation = Quaternion.identity;
			m_npc3.transform.parent.parent = m_npc3Pos;
			
			m_npc4.transform.localPosition = Vector3.zero;
			m_npc4.transform.localRotation = Quaternion.identity;
			m_npc4.transform.parent.parent = m_npc4Pos;
			
			m_npc5.transform.localPosition = Vector3.zero;
			m_npc5.transform.localRotation = Quaternion.identity;
			m_npc5.transform.parent.parent = m_npc5Pos;
			
			// Only slots 1 to 4 get a mover, matching the four NPCs that Update readies and
			// GameOver unreadies.
			m_NPC1Scrt = m_npc1Pos.gameObject.AddComponent<TbRacingNPCMove>();
			m_NPC2Scrt = m_npc2Pos.gameObject.AddComponent<TbRacingNPCMove>();
			m_NPC3Scrt = m_npc3Pos.gameObject.AddComponent<TbRacingNPCMove>();
			m_NPC4Scrt = m_npc4Pos.gameObject.AddComponent<TbRacingNPCMove>();
			
			GameObject goPosition = m_goEvent.transform.FindChild( "Position" ).gameObject;
			
			Debug.Log( goPosition.name );
			m_vPlayerLeft = goPosition.transform.FindChild( "PosLeft" );
			m_vPlayerRight = goPosition.transform.FindChild( "PosRight" );
			m_vPlayerMiddle = goPosition.transform.FindChild( "PosMiddle" );
			
			// Obstacles come from a sibling "Scene_04" under this object's parent, with each group
			// appended in turn.
			Transform scene4 = transform.parent.FindChild( "Scene_04" );
			
			Transform obstacleGroup = scene4.FindChild( "Mushrooms" );
			int iCount = obstacleGroup.childCount;
			// The list is cleared before refilling, so a repeated Init does not duplicate
			// obstacles.
			m_transformObstacleList.Clear( );
			
			for( int i = 0 ; i < iCount; i++ )
			{
				m_transformObstacleList.Add( obstacleGroup.GetChild( i ) );
			}
			
			obstacleGroup = scene4.FindChild( "Puddles" );
			
			iCount = obstacleGroup.childCount;
			for( int i = 0; i < iCount; i++ )
			{
				m_transformObstacleList.Add( obstacleGroup.GetChild( i ) );
			}
			
			obstacleGroup = scene4.FindChild( "Stones" );
			iCount = obstacleGroup.childCount;
			for( int i = 0; i < iCount; i++ )
			{
				m_transformObstacleList.Add( obstacleGroup.GetChild( i ) );
			}
			
			TbGameUIManager.GameUIManager.CurrentGameNo = 3;
			
			// The notice flags are reset so each obstacle type is announced once per round.
			m_bMushroomNotice = m_bStoneNotice = m_bPuddleNotice = false;
			m_uiCamera = GameObject.FindWithTag( "2DScene" ).transform.FindChild( "2DScene Camera" ).camera;
			
			m_bInitialized = true;
		}
	}
	
	public override void SetPlay( )
	{
		base.SetPlay( );
		// The coroutine waits until Init has finished before doing anything.
		StartCoroutine( SetPlayCo( ) );
	}
	
	void ButtonHandler( GameObject go )
	{
		// Each button reports its GameObject, whose name OnCounterEnd set from the constants at
		// the end of the class, so the name picks the action; any other name is ignored.
		string btn_name = go.name;
		
		switch( btn_name )
		{
		case m_strLeftButton:
			{
				m_playerScrt.Input( PLAYER_POSITION.LEFT );
				break;
			}
		case m_strRightButton:
			{
				m_playerScrt.Input( PLAYER_POSITION.RIGHT );
				break;
			}
		case m_strJumpButton:
			{
				m_alice.Jump( );
				break;
			}
		}
	}
	
	// starting counter has been ended...
	public override void OnCounterEnd( )
	{
		// GameUI
		Vector3 ltUI = TbUIManager.ms_baseScreenSize;
		
		// Corners are given in pixels of the base screen size and divided by it to get viewport
		// fractions. Each pair is the top-left corner and then the bottom-right corner, for
		// example 151/ltUI.x and 243/ltUI.y for the left button.
		List<Texture> texList = TbResourceManager.ResourceManager.m_texGameGizmos;
		
		//
		// game control button setting.
		//
		GameObject leftButton = new GameObject( m_strLeftButton, new System.Type[1]{typeof(TbPlaneMeshButton)} );
		m_leftButton = leftButton.GetComponent<TbPlaneMeshButton>( );
		m_leftButton.SetEventReceiver( gameObject, "ButtonHandler" );
		m_leftButton.MakeButton( new Vector3( 151/ltUI.x, 243/ltUI.y, 1 ), new Vector3( 319/ltUI.x, 69/ltUI.y, 1 ), m_uiCamera, 
			Color.white, false, texList[6], texList[7], false, true );

		GameObject rightButton = new GameObject( m_strRightButton, new System.Type[1]{typeof(TbPlaneMeshButton)} );
		m_rightButton = rightButton.GetComponent<TbPlaneMeshButton>( );
		m_rightButton.SetEventReceiver( gameObject, "ButtonHandler" );
		m_rightButton.MakeButton( new Vector3( 339/ltUI.x, 243/ltUI.y, 1 ), new Vector3( 507/ltUI.x, 69/ltUI.y, 1 ), m_uiCamera,
			Color.white, false, texList[8], texList[9], false, true);

		GameObject jumpButton = new GameObject( m_strJumpButton, new System.Type[1]{typeof(TbPlaneMeshButton)} );
		m_jumpButton = jumpButton.GetComponent<TbPlaneMeshButton>( );
		m_jumpButton.SetEventReceiver( gameObject, "ButtonHandler" );
		m_jumpButton.MakeButton( new Vector3( 970/ltUI.x, 243/ltUI.y, 1 ), new Vector3( 1138/ltUI.x, 69/ltUI.y, 1 ), m_uiCamera,
			Color.white, false, texList[10], texList[11], false, true);
		
		// Rank
		GameObject go = new GameObject( "Rank", new System.Type[1]{ typeof( TbUIPlaneMesh ) } );
		m_meshAliceRank = go.GetComponent<TbUIPlaneMesh>( );
		// The rank panel starts on texture 12, the rank-1 image in LateUpdate's mapping.
		m_meshAliceRank.SetUIPlaneMesh( 
			m_uiCamera.ViewportToWorldPoint( new Vector3( 962/ltUI.x, 774/ltUI.y, 1 ) ), 
			m_uiCamera.ViewportToWorldPoint( new Vector3( 1103/ltUI.x, 588/ltUI.y, 1 ) ), 
			Color.white,
			TbResourceManager.ResourceManager.m_texGameGizmos[12], false );
		
		go = new GameObject( "RankBase", new System.Type[1]{ typeof( TbUIPlaneMesh ) } );
		m_meshRankBase = go.GetComponent<TbUIPlaneMesh>( );
		m_meshRankBase.SetUIPlaneMesh( 
			m_uiCamera.ViewportToWorldPoint( new Vector3( 1078/ltUI.x, 681/ltUI.y, 1 ) ), 
			m_uiCamera.ViewportToWorldPoint( new Vector3( 1177/ltUI.x, 602/ltUI.y, 1 ) ), 
			Color.white,
			TbResourceManager.ResourceManager.m_texGameGizmos[17], false );
				
		leftButton.layer = rightButton.layer = jumpButton.layer = 
			m_meshAliceRank.gameObject.layer = m_meshRankBase.gameObject.layer = LayerMask.NameToLayer( "2DScene Layer" );
		
		// Parenting every UI object to this object is what lets DestroyGameUI and this object's
		// lifetime cover them.
		m_leftButton.transform.parent = m_rightButton.transform.parent = m_jumpButton.transform.parent = 
			m_meshAliceRank.transform.parent = m_meshRankBase.transform.parent = transform;
		
		m_minimapCamera.gameObject.SetActive( true );
		// With width and height of 1, the viewport's right edge lands at 324/ltUI.x of the screen
		// and its bottom at 584/ltUI.y, and the rest falls off screen.
		m_minimapCamera.rect = new Rect( ( ltUI.x - 324 )/ -ltUI.x, 584/ltUI.y, 1, 1 );
				
		m_minimap = gameObject.GetComponentInChildren<TbCocusMinimap>( );
		m_minimap.Initialize( m_minimapCamera );
		
		m_alice.SetAnimation( "walk", 1f, false );
		m_npc1.SetAnimation( "walk", 1f, false );
		m_npc2.SetAnimation( "walk", 1f, false );
		m_npc3.SetAnimation( "walk", 1f, false );
		m_npc4.SetAnimation( "walk", 1f, false );
				
		WorldManager.CameraManager.FollowType = 2;
		// The distance is scaled rather than set, so each call shortens it by a further fifth.
		WorldManager.CameraManager.FollowDis *= 0.8f;
		
		// This must be the last step, because LateUpdate uses the rank mesh and minimap built
		// above.
		m_bIsPlayingEvent = true;
	}
	
	IEnumerator SetPlayCo( )
	{
		// Polls every 0.1 seconds, because SetPlay can run before Update has completed Init.
		while( m_bInitialized == false )
			yield return new WaitForSeconds( 0.1f );
		
		TbGameUIManager.GameUIManager.ViewCounter( 3 );
		
		// The start position must be recorded before SetObstaclesAngle, which measures against it.
		SetNPCStartPosition( );
		
		SetObstaclesAngle( );
	}
	
	int m_iPrevRank = -1;
	
	int GetRankOfAlice( )
	{
		// Rank is 1 plus the number of entries from index 1 on that are ahead of Alice. For
		// example, Alice at 200 against 250, 100, 180 and 300 gives rank 3.
		float myAngle = m_NPCAngleFromStartPositionArray[(int)NPC_NUMBER.PLAYER];
		int count = m_NPCAngleFromStartPositionArray.Length;
		
		int rank = 1;
		for( int i = 1; i < count; i++ )
		{
			if( myAngle < m_NPCAngleFromStartPositionArray[i] )
				rank++;
		}
		
		return rank;
	}
	
	void SetObstaclesAngle( )
	{
		Debug.Log( "SetObstaclesAngle()" );
		int iCount = m_transformObstacleList.Count;
		m_fObstaclesAnglePositionList.Clear( );
		
		for( int i = 0; i < iCount; i++ )
		{
			// Obstacle angles carry no lap offset, so they stay between 0 and 360.
			float angle = Vector3.Angle( m_vStartPositionAlice, m_transformObstacleList[i].position );
			
			if( ClockwisePositiveXZPanel( m_vStartPositionAlice, Vector3.zero, m_transformObstacleList[i].position ) > 0 )
				angle = 360 - angle;
			
			m_fObstaclesAnglePositionList.Add( angle );
		}
	}
	
	bool m_bMushroomNotice = false;
	bool m_bStoneNotice = false;
	bool m_bPuddleNotice = false;
	
	void DoIHaveToTurnOnTheNoticeWindow( )
	{
		int iCount = m_fObstaclesAnglePositionList.Count;
		// A notice fires when an obstacle lies less than 15 degrees past Alice's progress; an
		// obstacle at 40 triggers once she reaches just over 25.
		float fDiffer = 15;
		
		for( int i = 0; i < iCount; i++ )
		{
			if( m_fObstaclesAnglePositionList[i] < m_NPCAngleFromStartPositionArray[(int)TbRacingRefree.NPC_NUMBER.PLAYER] + fDiffer )
			{
				// The type is the name before the first underscore, so "Stone_3" gives "Stone";
				// any other prefix matches no case.
				string strType = m_transformObstacleList[i].name.Split('_')[0];
				switch( strType )
				{
				case "Mushroom":
					{
						if( m_bMushroomNotice == false )
						{
							TbGameUIManager.GameUIManager.ViewNotice( 0, 0 );
							
							m_bMushroomNotice = true;
							// Clearing the flag pauses LateUpdate's work, and RestartGame sets it
							// again after two seconds. The loop carries on, so one call can raise
							// notices for several types.
							m_bIsPlayingEvent = false;
							
							StartCoroutine( RestartGame( 2 ) );
						}
						break;
					}
				case "Puddle":
					{
						if( m_bPuddleNotice == false )
						{
							TbGameUIManager.GameUIManager.ViewNotice( 4, 4 );
							
							m_bPuddleNotice = true;
							m_bIsPlayingEvent = false;
							
							StartCoroutine( RestartGame( 2 ) );
						}
						break;
					}
				case "Stone":
					{
						if( m_bStoneNotice == false )
						{
							TbGameUIManager.GameUIManager.ViewNotice( 2, 2 );
							
							m_bStoneNotice = true;
							m_bIsPlayingEvent = false;
							
							StartCoroutine( RestartGame( 2 ) );
						}
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// This is the resume step for the obstacle notices.
	/// </summary>
	IEnumerator RestartGame( float fTime )
	{
		yield return new WaitForSeconds( fTime );
		m_bIsPlayingEvent = true;
	}
	
	// -----------------
	// Public methods
	// -----------------
	public void AddTurningCount( int iType )
	{
		// iType runs from 1 for Alice to 6 for NPC5; any other value changes nothing.
		switch( iType )
		{
			case 1: // Alice
			{
				++m_iPlayerTurnningCount;
				break;
			}
			case 2: // NPC1
			{
				++m_iNPCTurnningCount_1;
				break;
			}
			case 3: // NPC2
			{
				++m_iNPCTurnningCount_2;
				break;
			}
			case 4: // NPC3
			{
				++m_iNPCTurnningCount_3;
				break;
			}
			case 5: // NPC4
			{
				++m_iNPCTurnningCount_4;
				break;
			}
			case 6: // NPC5
			{
				++m_iNPCTurnningCount_5;
				break;
			}
		}
		
		Debug.Log( "Count : " + m_iPlayerTurnningCount );
	}
	
	public bool CheckEndGame( )
	{
		// The race ends when Alice or NPC1 to NPC4 reaches exactly the lap limit. All six racers
		// then switch to animation 0, and play stops.
		if( m_iPlayerTurnningCount == m_iMaxTurningCount || m_iNPCTurnningCount_1 == m_iMaxTurningCount 
			|| m_iNPCTurnningCount_2 == m_iMaxTurningCount || m_iNPCTurnningCount_3 == m_iMaxTurningCount || m_iNPCTurnningCount_4 == m_iMaxTurningCount )
		{
			m_alice.SetAnimation( 0 );
			m_npc1.SetAnimation( 0 );
			m_npc2.SetAnimation( 0 );
			m_npc3.SetAnimation( 0 );
			m_npc4.SetAnimation( 0 );
			m_npc5.SetAnimation( 0 );
			
			m_bIsPlayingEvent = false;
			return true;
		}
		
		return false;
	}
	
	public void SetWinner( string str )
	{
		DestroyGameUI( );
		
		// Only the exact string "Alice" counts as a win; any other value shows the losing result.
		if( str == "Alice" )
		{
			WorldManager.CameraManager.FollowType = 1;
			m_alice.SetAnimation( "win", 1f, false );
			TbGameUIManager.GameUIManager.ViewFinalResult( true );
		}
		else
		{
			WorldManager.CameraManager.FollowType = 1;
			m_alice.SetAnimation( "lose", 1f, false );
			TbGameUIManager.GameUIManager.ViewFinalResult( false );
		}
		
		m_bIsPlayingEvent = false;
	}
	
	void DestroyGameUI( )
	{
		// Each UI object is checked first, so this does nothing for UI not yet created or already
		// destroyed.
		if( m_leftButton )
			Destroy( m_leftButton.gameObject );
		
		if( m_rightButton )
			Destroy( m_rightButton.gameObject );
		
		if( m_jumpButton )
			Destroy( m_jumpButton.gameObject );
		
		if( m_meshAliceRank )
			Destroy( m_meshAliceRank.gameObject );
			
			
		if( m_meshRankBase )
			Destroy( m_meshRankBase.gameObject );
	}
	
	public override bool GameOver( bool bNext )
	{
		Debug.Log( "Racing Game over" );
		m_minimapCamera.gameObject.SetActive( false );
		
		// When bNext is true, the round finishes and the story moves on; otherwise the race is
		// reset for another try.
		if( bNext )	
		{
			WorldManager.CharacterManager.DeleteCharacter( m_alice );
			WorldManager.CharacterManager.DeleteCharacter( m_npc1 );
			WorldManager.CharacterManager.DeleteCharacter( m_npc2 );
			WorldManager.CharacterManager.DeleteCharacter( m_npc3 );
			WorldManager.CharacterManager.DeleteCharacter( m_npc4 );
			WorldManager.CharacterManager.DeleteCharacter( m_npc5 );
			
			m_player.transform.parent = WorldManager.CharacterManager.gameObject.transform;
			m_player.transform.localRotation = Quaternion.identity;
			// This restores the parent name that SetPlayerNPC looks for when it identifies Alice.
			m_player.name = "Alice_NPC(Clone)";
			
			Transform cameraPos = transform.FindChild( "EndCameraPos" );
			// Places the end camera marker at a fixed pose, which the camera then interpolates
			// toward.
			cameraPos.transform.position = new Vector3( 0, 11, 13 );
			cameraPos.transform.rotation = Quaternion.Euler( 40, 180, 0 );

			WorldManager.CameraManager.FollowSpeed = 5;
			WorldManager.CameraManager.SetTransformForInterpolate( cameraPos );
			WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE_TRANSFORM;
			
			m_curPage.SetEvent( "StoryMove_end" );
		}
		else
		{
			Debug.Log( "here" );
			
			TbGameUIManager.GameUIManager.CurrentGameNo = 3;
			TbGameUIManager.GameUIManager.ViewManual( 0 );

			WorldManager.CharacterManager.DeleteCharacter( m_alice );
			WorldManager.CharacterManager.DeleteCharacter( m_npc1 );
			WorldManager.CharacterManager.DeleteCharacter( m_npc2 );
			WorldManager.CharacterManager.DeleteCharacter( m_npc3 );
			WorldManager.CharacterManager.DeleteCharacter( m_npc4 );
			WorldManager.CharacterManager.DeleteCharacter( m_npc5 );

			// Clearing m_bInitialized lets Update rebuild the race, but only after StartInit is
			// set again.
			m_bInitialized = false;
			m_playerScrt.SetReady( false );
			m_NPC1Scrt.SetReady( false );
			m_NPC2Scrt.SetReady( false );
			m_NPC3Scrt.SetReady( false );
			m_NPC4Scrt.SetReady( false );
		}
		
		// Both branches report the game as over.
		return true;
	}
	
	// -----------------------------------------------------
	// constant
	
	// button handle
	const string m_strLeftButton = "left";
	/// <summary>
	/// These strings are both the button GameObject names and the ButtonHandler case labels, so
	/// renaming one changes both.
	/// </summary>
	const string m_strRightButton = "right";
	const string m_strJumpButton = "jump";
}
