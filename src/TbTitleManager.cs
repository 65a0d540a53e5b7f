using UnityEngine;
using System.Collections.Generic;

public class TbTitleManager : TbBasic {
	
	
	public Camera m_keyCamera;
	GameObject m_goRoom;
	List<Vector3> m_cameraPosList;
	
	GameObject m_aliceBook;
	bool m_bStart = false;
	
	public GameObject Room{
		get { return m_goRoom; }
	}
	
	// Use this for initialization
	void Start () {
		m_cameraPosList = new List<Vector3>();
		m_goRoom = GameObject.Find("room");
		
		// adjust the position of the copyright notice
		if ( TbUIManager.UIManager.m_copyRightSprite != null )
		{
			// The sprite is centred horizontally, 52 base-screen pixels above the bottom, so it
			// keeps the same relative spot at any resolution.
			Vector3 newPos = 
				TbUIManager.UIManager.m_UICamera.ViewportToWorldPoint(
					new Vector3 (
						0.5f,
						52.0f / TbUIManager.ms_baseScreenSize.y
					)
				);
			
			TbUIManager.UIManager.m_copyRightSprite.transform.position = newPos;
			// The world point lies at the UI camera's own depth, so local z is reset to zero to
			// put the sprite back on its parent's plane.
			TbUIManager.UIManager.m_copyRightSprite.transform.localPosition =
				new Vector3 (
					TbUIManager.UIManager.m_copyRightSprite.transform.localPosition.x,
					TbUIManager.UIManager.m_copyRightSprite.transform.localPosition.y,
					0
				);
		}
	}
	
	// Update is called once per frame
	void Update () {		
		if (WorldManager.WorldState == TBWORLD_STATE.TWS_TITLE)
		{
			if (!m_bInitialized)
				Init();
		
			// m_bStart is set by StartOpenning, so this branch runs once, on the first frame after
			// the fall animation stops.
			if (m_bStart && !m_aliceBook.animation.isPlaying)
			{
				m_bStart = false;
				StartTitle();
				m_keyCamera.gameObject.SetActive(true);
				
				if ( TbUIManager.UIManager.m_copyRightSprite != null )
					TbUIManager.UIManager.m_copyRightSprite.gameObject.SetActive(true);
			}
			// StartTitle(false) hides the title menu before the map view opens.
			if (m_keyCamera.gameObject.activeInHierarchy && m_keyCamera.GetComponentInChildren<TbKeyControl>().Finish)
			{
				StartTitle(false);
				
				m_keyCamera.gameObject.SetActive(false);
				m_goRoom.transform.FindChild( "spot" ).gameObject.SetActive( false );
				
				if ( TbUIManager.UIManager.m_copyRightSprite != null )
					TbUIManager.UIManager.m_copyRightSprite.gameObject.SetActive(false);
				
				TbWonderLandMap.WonderLandMap.View(true, 1.0f);
				
			}
		}
	}
	
	public override void Init()
	{
		m_aliceBook = WorldManager.BookManager.m_goBook;
		
		StartOpenning();
		
		m_bInitialized = true;
	}
	
	public void StartOpenning()
	{
		m_bStart = true;
		
		m_aliceBook.animation[ "fall" ].speed = 1.2f;
		m_aliceBook.animation.Play( "fall" );

		Transform tf = m_goRoom.transform.FindChild( "camerapath" );
		WorldManager.SoundManager.PlayBGM ( WorldManager.BookManager.m_pageBGMLIst[ 0 ], true );
		
		// Child names carry a five-character prefix and then an index. The outer loop looks for
		// each index in turn, so the positions are added in index order whatever the hierarchy
		// order. For example, children with suffixes 2, 0 and 1 are added as 0, 1, 2.
		for ( int i = 0; i < tf.childCount; i ++ )
		{
			foreach ( Transform child in tf )
			{
				string childIndex = child.name.Substring ( 5 ) ;
				if ( i == int.Parse ( childIndex ) )
				{
					m_cameraPosList.Add ( child.position );
					break;
				}
			}
		}
		
		TbWorldManager.WorldManager.CameraManager.SetPositionArray( m_cameraPosList );
		TbWorldManager.WorldManager.CameraManager.Mode = CAMERA_MODE.TARGET;
		TbWorldManager.WorldManager.CameraManager.Target = m_aliceBook.transform.FindChild( "old_book_path_object" ).gameObject;
		TbWorldManager.WorldManager.CameraManager.FollowSpeed = 1.0f;
		// The fall length plus one second is split over Count minus 3 segments. For example, a 3 s
		// fall with 7 path points gives 4 / 4 = 1 s per segment.
		TbWorldManager.WorldManager.CameraManager.UnitTime = ( m_aliceBook.animation[ "fall" ].length + 1.0f ) / ( m_cameraPosList.Count - 3 );
		TbWorldManager.WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE_THROUGH;
	}
	
	public void StartTitle( bool bStart = true )
	{
		// The continue option is offered only when the book has saved a page past the first (PagePreference slot 0).
		WorldManager.UIManager.SetActiveGameTitle( bStart, WorldManager.BookManager.GetCurrentPagePreference() > 1 ? true : false );
	}
	
	public void TitleStart()
	{
		Debug.Log ( "Start Alice book");
		
		if (WorldManager.WorldState == TBWORLD_STATE.TWS_TITLE)
		{
			WorldManager.WorldState = TBWORLD_STATE.TWS_INTERACTIVE_MODE;
			
			if (!WorldManager.BookManager.IsOpen)
			{
				// The page is turned only when the book is closed; an open book is only re-aimed
				// by the camera reset below.
				WorldManager.BookManager.TurnPage(false, false);
				WorldManager.CameraManager.CurCameraPos = 0;
				WorldManager.CameraManager.CamTime = 0.0f;
				WorldManager.CameraManager.UnitTime = 2.0f;
				WorldManager.CameraManager.m_bFinishToInterpolate = false;
				WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE;
			}
			
			WorldManager.SketchManager.SketchState = TBSKETCH_STATE.TSS_IDLE;
			WorldManager.SketchManager.CreateSketchObject(TbSketchObject.TYPE.TSO_2D);
			
			StartTitle(false);
			m_keyCamera.gameObject.SetActive(false);
			
		}
	}
	
	public void TitleContinue()
	{
		Debug.Log ( "Continue from previous page");
		
		if (WorldManager.WorldState == TBWORLD_STATE.TWS_TITLE)
		{
			WorldManager.WorldState = TBWORLD_STATE.TWS_INTERACTIVE_MODE;
			
			WorldManager.BookManager.IsOpen = true;
			// get data
			
			// The book reopens at the page last reached, as it saved it.
			if ( WorldManager.BookManager.GetCurrentPagePreference() > 1 )
				WorldManager.BookManager.CurPage = WorldManager.BookManager.GetCurrentPagePreference();
			
			WorldManager.BookManager.TurnPage(true, false);
			WorldManager.CameraManager.CurCameraPos = 0;
			WorldManager.CameraManager.CamTime = 0.0f;
			WorldManager.CameraManager.UnitTime = 2.0f;
			WorldManager.CameraManager.m_bFinishToInterpolate = false;
			WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE;
			
			WorldManager.SketchManager.SketchState = TBSKETCH_STATE.TSS_IDLE;
			WorldManager.SketchManager.CreateSketchObject(TbSketchObject.TYPE.TSO_2D);
			
			StartTitle(false);
			m_keyCamera.gameObject.SetActive(false);

		}
	}

	
}
