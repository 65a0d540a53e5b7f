using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Developer keyboard harness. Every key acts on release, so holding a key fires it once.
/// </summary>
public class TbTestInput : MonoBehaviour {
	
	TbWorldManager m_worldManager;
	TbNPCharacter m_npcCharacter;
	private	TbPowerGauge	powerGauge;
	private float	fTime;
	private	TbProtractor	protractor;
	private	bool	bPingPong = true;
	// Use this for initialization
	void Start () {
		m_worldManager = TbWorldManager.WorldManager;
	}
	
	// Update is called once per frame
	void Update () {
		// Power gauge test
		if( powerGauge )
		{
			float fGauge;
			if( bPingPong )
			{
				// The gauge sweeps 0 to 1 over 3 seconds, then back down. For example, fTime 1.5
				// gives 0.5 on either leg.
				fGauge = fTime / 3.0f;
			}
			else
			{
				fGauge = 1.0f - fTime / 3.0f;
			}
			powerGauge.SetGauge( fGauge );
			fTime += Time.deltaTime;
			// The direction flips only after fGauge leaves 0..1, so SetGauge gets one value just past
			// the end before the sweep reverses.
			if( fGauge > 1.0f || fGauge < 0.0f )
			{
				bPingPong = !bPingPong;
				fTime = 0.0f;
			}
		}
		
		if( Input.GetKeyUp( KeyCode.G ) )
			if( powerGauge )
				powerGauge.Stop();
	
		if (Input.GetKeyUp (KeyCode.U))
			TbWonderLandMap.WonderLandMap.View(true, 1.0f);
		
		if( Input.GetKeyUp( KeyCode.S ) )
		{
			
		}

		if( Input.GetKeyUp( KeyCode.C ) )
		{
			m_npcCharacter = (TbNPCharacter)m_worldManager.CharacterManager.CreateNPCCharacter (10);
			
			List<string>	textList = new List<string>();
			textList.Add( "안녕? 난 앨리스의 언니" );
			textList.Add( "이 게임에 주인공 보정이란 없지" );
			textList.Add( "내가 히로인이었던 거야!" );
			m_npcCharacter.GetComponent<TbCharacterTalk>().SetMessage( textList );
		}
		if( Input.GetKeyUp( KeyCode.Space ) )
		{
			m_worldManager.BookManager.BookState = TBBOOK_STATE.TBS_MOVE;
			m_worldManager.BookManager.CurPageScrt.SetReady();
			Debug.Log( "Start To Play" );
		}
		if( Input.GetKeyUp( KeyCode.End ) && m_npcCharacter != null )
		{
			m_npcCharacter.GetComponent<TbCharacterTalk>().StopTalk();
		}
		if( Input.GetKeyUp( KeyCode.B ) )
		{
			// As key N, also before the page's 3D part has started: its intro is closed and another page gets built.
			m_worldManager.BookManager.CurPageScrt.HideIllustScene();
			m_worldManager.BookManager.RemoveMapObjects();
			m_worldManager.BookManager.SetPageCreated(false);
			m_worldManager.BookManager.TurnPage( false, true );
			m_worldManager.SketchManager.SketchState = TBSKETCH_STATE.TSS_IDLE;
			m_worldManager.BookManager.PageEnd = false;
		}
		if( Input.GetKeyUp( KeyCode.N ) )
		{
			// As TbStoryBook ends a page: the book builds another page only once the created flag is cleared,
			// which StartPage does only when the page's 3D part starts.
			m_worldManager.BookManager.SetPageCreated(false);
			m_worldManager.BookManager.CurPageScrt.End = true;
			m_worldManager.BookManager.PageEnd = true;
		}
		
		if( Input.GetKeyUp( KeyCode.P ) )
		{
			Debug.Break();
		}
		if( Input.GetKeyUp( KeyCode.G ) )
		{
			m_worldManager.SketchManager.SketchState = TBSKETCH_STATE.TSS_GESTURE;
		}
		if( Input.GetKeyUp( KeyCode.T ) )
		{
			m_worldManager.WorldState = TBWORLD_STATE.TWS_INTERACTIVE_MODE;
			m_worldManager.BookManager.IsOpen = true;
			
			// The book reopens at the page last reached, as it saved it (as TitleContinue).
			if ( m_worldManager.BookManager.GetCurrentPagePreference() > 0 )
				m_worldManager.BookManager.CurPage = m_worldManager.BookManager.GetCurrentPagePreference();
			
			m_worldManager.BookManager.TurnPage(true, false);
			m_worldManager.SketchManager.SketchState = TBSKETCH_STATE.TSS_IDLE;
			m_worldManager.SketchManager.CreateSketchObject (TbSketchObject.TYPE.TSO_2D);
			m_worldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE;
		}
		if( Input.GetKeyUp( KeyCode.E ) )
		{
		}
		if( Input.GetKeyUp( KeyCode.C ) )
		{
		}
		if( Input.GetKeyUp( KeyCode.V ) )
		{
			m_worldManager.SketchManager.m_sketchCameraScrt.ConnectSketchObject( m_worldManager.SketchManager.m_curSketchObjScrt );
			((TbBasicMover)m_worldManager.CharacterManager.CurCharacter).ConnectSketchObject(  m_worldManager.SketchManager.m_curSketchObjScrt, false, (int)TbMotionInfo.MotionIndex.IDLE );
			m_worldManager.CharacterManager.StartCharacterGesture();
		}
		if( Input.GetKeyUp( KeyCode.B ) )
		{
			// Only gesture mode (key V, its button up) is ended: EndCharacterGesture toggles that button and glides
			// the sketch camera back, and with no sketch camera in use the camera manager failed every frame.
			if( m_worldManager.SketchManager.m_goGestureButton.activeSelf )
				m_worldManager.CharacterManager.EndCharacterGesture();
		}
		if( Input.GetKeyUp( KeyCode.Z ) )
		{
			// Both the sketch camera and the character are tied to the current sketch object
			// before StartMove is called.
			m_worldManager.WorldState = TBWORLD_STATE.TWS_PLAY_MODE;
			m_worldManager.BookManager.BookState = TBBOOK_STATE.TBS_MOVE;
			m_worldManager.SketchManager.m_sketchCameraScrt.ConnectSketchObject( m_worldManager.SketchManager.m_curSketchObjScrt );
			((TbBasicMover)m_worldManager.CharacterManager.CurCharacter).ConnectSketchObject( m_worldManager.SketchManager.m_curSketchObjScrt, false, (int)TbMotionInfo.MotionIndex.RUN );
			((TbBasicMover)m_worldManager.CharacterManager.CurCharacter).StartMove();
			m_worldManager.SketchManager.SketchState = TBSKETCH_STATE.TSS_IDLE;
		}
		if( Input.GetKeyUp( KeyCode.Return ) )
		{
		}
		if( Input.GetKeyUp( KeyCode.J ) )
		{
			m_worldManager.CharacterManager.CurCharacter.Jump();
		}
		if( Input.GetKeyUp( KeyCode.Escape ) )
		{
		}
	}
}
