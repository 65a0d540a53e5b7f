/*
 * Runs the caucus race stage: it spawns Alice and four NPC racers, builds the on-screen controls,
 * rank and lap display and minimap, and ends the race with a result and a mushroom award. Control
 * passes through flags that Update polls. StartInit requests Init on the next frame, SetPlay
 * places the racers and starts the frame loop, and after one second Update shows a three-step
 * counter. OnCounterEnd then starts the racers and creates the UI. While the race runs, each frame
 * recomputes Alice's rank from the players' total angle and moves the minimap markers. CheckWinner
 * stops everything and removes the UI. GameOver either tears the stage down or, through
 * InitValues, sets m_bRetry so the next Init reuses the existing characters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 코커스 스테이지 매니저 스크립트
/// </summary>
public class TbCaucusGame : TbBasicEvent
{
	/// <summary>
	/// 버튼 인식 이름 판별을 위한 스트링 변수 선언 및 초기화
	/// </summary>
	private const string m_strLeftButton = "left";
	/// <summary>
	/// These constants double as the GameObject names given to the buttons in OnCounterEnd, which
	/// is how ButtonHandler tells the buttons apart.
	/// </summary>
	private const string m_strRightButton = "right";
	private const string m_strJumpButton = "jump";
	
	/// <summary>
	/// Parent object that SetPlayersToStartPosition searches for Alice's effect objects (dust,
	/// jump, mushroom, stone, puddle).
	/// </summary>
	public GameObject m_goEvent;
	
	public int m_iMaxTurnningCount = 3;
	
	private TbGameUIManager m_gameUIManager;
	
	/// <summary>
	/// 시작을 위한 bool 변수 선언 및 초기화
	/// </summary>
	private bool m_bStart = false;
	
	/// <summary>
	/// 초기화 시작 bool 변수 선언 및 초기화
	/// </summary>
	private bool m_bStartInit = false;
	
	/// <summary>
	/// 캐릭터들 달리기 시작을 결정하는 bool 변수 선언 및 초기화
	/// </summary>
	private bool m_bStartRunning = false;
	
	/// <summary>
	/// 초기화 끝난 시점 판독용 bool 변수 선언 및 초기화
	/// </summary>
	private bool m_bStartCounter = false;
	
	/// <summary>
	/// Alice가 점프를 했는지 판단하는 변수 선언 및 초기화
	/// </summary>
	private bool m_bIsAliceJump = false;
	
	/// <summary>
	/// Retry되는 건지 판단하는 변수 선언 및 초기화
	/// </summary>
	private bool m_bRetry = false;
	
	/// <summary>
	/// 앨리스 캐릭터 변수 선언
	/// </summary>
	public TbNPCharacter m_alice;
	
	/// <summary>
	/// 이글 캐릭터 변수 선언
	/// </summary>
	public TbNPCharacter m_eagle;
	
	/// <summary>
	/// 래트 캐릭터 변수 선언
	/// </summary>
	public TbNPCharacter m_rat;
	
	/// <summary>
	/// 덕 캐릭터 변수 선언
	/// </summary>
	public TbNPCharacter m_duck;
	
	/// <summary>
	/// 패럿 캐릭터 변수 선언
	/// </summary>
	public TbNPCharacter m_parrot;
	
	/// <summary>
	/// Alice 캐릭터 인식을 위한 CaucusPlayer 스크립트 변수 선언
	/// </summary>
	private TbCaucusPlayers m_aliceScrt;
	
	/// <summary>
	/// 전체에서 관여할 float 값 변수 선언
	/// </summary>
	private float m_fGlobalTime = 0;
	
	/// <summary>
	/// Alice의 rank 값 변수 선언 및 초기화
	/// </summary>
	private int m_iAliceRank = 0;
	
	/// <summary>
	/// CaucusPlayer 스크립트 배열 변수 선언
	/// </summary>
	private TbCaucusPlayers[] m_playerScripts;
	
	/// <summary>
	/// uiCamera 선언
	/// </summary>
	private Camera m_uiCamera;
	
	/// <summary>
	/// TbPlaneMeshButton형 왼쪽 버튼 변수 선언
	/// </summary>
	private TbPlaneMeshButton m_leftButton;
	
	/// <summary>
	/// TbPlaneMeshButton형 오른쪽 버튼 변수 선언
	/// </summary>
	private TbPlaneMeshButton m_rightButton;
	
	/// <summary>
	/// TbPlaneMeshButton형 점프 버튼 변수 선언
	/// </summary>
	private TbPlaneMeshButton m_jumpButton;
	
	/// <summary>
	/// Alice Rank 텍스쳐 변수 선언
	/// </summary>
	private TbUIPlaneMesh m_meshAliceRank;
	
	/// <summary>
	/// Rank Base 텍스쳐 변수 선언
	/// </summary>
	private TbUIPlaneMesh m_meshRankBase;
	
	/// <summary>
	/// Alice Lap 텍스쳐 변수 선언
	/// </summary>
	private TbUIPlaneMesh m_meshAliceLap;
	
	/// <summary>
	/// Lap Base 텍스쳐 변수 선언
	/// </summary>
	private TbUIPlaneMesh m_meshLapBase;
	
	/// <summary>
	/// Lap Notice 텍스쳐 변수 선언
	/// </summary>
	private TbUIPlaneMesh m_meshLapNotice;
	
	/// <summary>
	/// Minimap Camera 변수 선언
	/// </summary>
	private Camera m_minimapCamera;
	
	/// <summary>
	/// TbCocusMinimap 변수 선언
	/// </summary>
	private TbCocusMinimap m_minimap;
	
	/// <summary>
	/// GameObject 변수 선언
	/// </summary>
	private GameObject m_goNoticeNet_1;
	
	/// <summary>
	/// GameObject 변수 선언
	/// </summary>
	private GameObject m_goNoticeNet_2;
	
	/// <summary>
	/// GameObject 변수 선언
	/// </summary>
	private GameObject m_goNoticeNet_3;
	
	/// <summary>
	/// Write-only trigger: setting it true makes the next Update call Init once and then clear the
	/// flag.
	/// </summary>
	public bool StartInit
	{
		set
		{ m_bStartInit = value; }
	}
	
	/// <summary>
	/// Init takes priority over the race loop: on a frame where an init is pending, no counter,
	/// rank or jump logic runs.
	/// </summary>
	void Update ()
	{
		if(m_bStartInit) // 초기화 요청이 있을 때,
		{
			Init();
			m_bStartInit = false;
		}
		else if(m_bStart) // 초기화 끝난 후, 게임 시작을 했을 때,
		{
			// m_fGlobalTime starts counting only after SetPlay sets m_bStart, so the counter
			// appears about one second after play starts and m_bStartCounter keeps it from being
			// shown again.
			if(m_fGlobalTime > 1f && m_bStartCounter == false) // 게임 시작을 하고, m_bStartCounter 변수가 false일 때, 시작 카운트를 새고, m_bStartCounter는 true로.
			{
				m_gameUIManager.ViewCounter(3);
				
				m_bStartCounter = true;
			}
			
			if(m_bStartRunning) // 캐릭터들이 달리기 시작할 때
			{
				// Rank is recomputed every frame rather than on lap events, so the rank texture
				// always follows the live angle order.
				m_iAliceRank = CheckRank(); // m_iAliceRank 변순를 CheckRank 함수 반환 값을 토대로 설정.
				
				if(m_meshAliceRank)
				{
					// Rank runs from 1 to 5, which selects gizmo textures 12 to 16; OnCounterEnd
					// creates the mesh with texture 12, which matches rank 1.
					m_meshAliceRank.SetSceneImage(TbResourceManager.ResourceManager.m_texGameGizmos[m_iAliceRank + 11]);
				}

				if(m_minimap)
				{
					// Only Alice's marker gets a facing direction; the other racers are placed by
					// position alone.
					m_minimap.SetMinimapCharacter(TbCocusMinimap.MINIMAP_CHARACTER.ALICE, m_alice.transform.position, m_alice.transform.forward);
					m_minimap.SetMinimapCharacter(TbCocusMinimap.MINIMAP_CHARACTER.DUCK, m_duck.transform.position);
					m_minimap.SetMinimapCharacter(TbCocusMinimap.MINIMAP_CHARACTER.EAGLE, m_eagle.transform.position);
					m_minimap.SetMinimapCharacter(TbCocusMinimap.MINIMAP_CHARACTER.PARROT, m_parrot.transform.position);
					m_minimap.SetMinimapCharacter(TbCocusMinimap.MINIMAP_CHARACTER.RAT, m_rat.transform.position);
				}
				
			}
			
			// CheckJumpEnd clears m_bIsAliceJump once the character's own jump flag drops, so this
			// check runs only between a jump press and its landing.
			if(m_bIsAliceJump) // Alice가 jump를 했을 때, Alice의 점프가 끝났는지 판단하여 공중에 떠있지 않도록 처리
			{
				CheckJumpEnd();
			}
			
			m_fGlobalTime += Time.deltaTime;
		}
	}
	
	/// <summary>
	/// Relies on Init having filled m_playerScripts, because SetPlayersToStartPosition iterates it.
	/// </summary>
	public override void SetPlay()
	{
		base.SetPlay();
		
		m_bStart = true;
		
		SetPlayersToStartPosition();

		Renderer render = null;
		
		// The track renderer is switched on here; if no object carries the "Track" tag, the step
		// is skipped silently.
		GameObject goTrack = GameObject.FindWithTag("Track");
		
		if(goTrack)
		{
			render = goTrack.GetComponent<Renderer>();
		
			if(render)
			{
				render.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// 초기화 메서드
	/// </summary>
	private void Init()
	{
		Debug.Log("Start init");
		
		// Characters, their TbCaucusPlayers components, the notice nets and the camera references
		// are created only on the first run; a retry reuses all of them and only re-shows the
		// manual.
		if(!m_bRetry)
		{
			m_minimapCamera = transform.FindChild("MinimapCamera").camera;
			
			// NPC 생성
			m_alice = WorldManager.CharacterManager.CreateNPCCharacter(2, false) as TbNPCharacter;
			// The numbers passed to CreateNPCCharacter are reused below as each player's
			// m_iCharacterID, and 2 is the ID that SetPlayersToStartPosition treats as Alice.
			m_eagle = WorldManager.CharacterManager.CreateNPCCharacter(6, false) as TbNPCharacter;
			m_rat = WorldManager.CharacterManager.CreateNPCCharacter(5, false) as TbNPCharacter;
			m_duck = WorldManager.CharacterManager.CreateNPCCharacter(7, false) as TbNPCharacter;
			m_parrot = WorldManager.CharacterManager.CreateNPCCharacter(8, false) as TbNPCharacter;
			
			m_playerScripts = new TbCaucusPlayers[5];
			
			TbCaucusPlayers playerScrt;
			
			// Alice
			playerScrt = m_alice.gameObject.AddComponent<TbCaucusPlayers>();
			m_aliceScrt = playerScrt;
			
			playerScrt.m_iCharacterID = 2;
			playerScrt.Character = m_alice;
			
			// Array order is Alice, Rat, Eagle, Duck, Parrot; CheckRank and the other loops treat
			// all five entries alike.
			m_playerScripts[0] = playerScrt;
			
			// Alice's prefab must carry a CapsuleCollider and the others a BoxCollider, or
			// GetComponent returns null and the next access throws; as triggers with gravity off,
			// the racers report overlaps instead of physically blocking each other or falling.
			m_alice.GetComponent<CapsuleCollider>().isTrigger = true;
			
			m_alice.gameObject.GetComponent<Rigidbody>().useGravity = false;
			
			playerScrt = null;
			// Alice 끝
			
			// Rat
			playerScrt = m_rat.gameObject.AddComponent<TbCaucusPlayers>();
			
			playerScrt.m_iCharacterID = 5;
			playerScrt.Character = m_rat;
			
			m_playerScripts[1] = playerScrt;
			
			m_rat.GetComponent<BoxCollider>().isTrigger = true;
			
			m_rat.gameObject.GetComponent<Rigidbody>().useGravity = false;
			
			playerScrt = null;
			// Rat 끝
		
			// Eagle
			playerScrt = m_eagle.gameObject.AddComponent<TbCaucusPlayers>();
			
			playerScrt.m_iCharacterID = 6;
			playerScrt.Character = m_eagle;
			
			m_playerScripts[2] = playerScrt;
			
			m_eagle.GetComponent<BoxCollider>().isTrigger = true;
			
			m_eagle.gameObject.GetComponent<Rigidbody>().useGravity = false;
			
			playerScrt = null;
			// Eagle 끝
			
			// Duck
			playerScrt = m_duck.gameObject.AddComponent<TbCaucusPlayers>();
			
			playerScrt.m_iCharacterID = 7;
			playerScrt.Character = m_duck;
			
			m_playerScripts[3] = playerScrt;
			
			m_duck.GetComponent<BoxCollider>().isTrigger = true;
			
			m_duck.gameObject.GetComponent<Rigidbody>().useGravity = false;
			
			playerScrt = null;
			// Duck 끝
			
			// Parrot
			playerScrt = m_parrot.gameObject.AddComponent<TbCaucusPlayers>();
			
			playerScrt.m_iCharacterID = 8;
			playerScrt.Character = m_parrot;
			
			m_playerScripts[4] = playerScrt;
			
			m_parrot.GetComponent<BoxCollider>().isTrigger = true;
			
			m_parrot.gameObject.GetComponent<Rigidbody>().useGravity = false;
			
			playerScrt = null;
			// Parrot 끝
			
			m_goNoticeNet_1 = transform.FindChild("NoticeNet_1").gameObject;
			m_goNoticeNet_1.SetActive(true);
			
			m_goNoticeNet_2 = transform.FindChild("NoticeNet_2").gameObject;
			m_goNoticeNet_2.SetActive(true);
			
			m_goNoticeNet_3 = transform.FindChild("NoticeNet_3").gameObject;
			m_goNoticeNet_3.SetActive(true);
			
			
			GameObject go2DSceneWorldCamera = GameObject.FindWithTag("2DScene");
			Transform trans = go2DSceneWorldCamera.transform.FindChild("2DScene Camera");
			m_uiCamera =  trans.camera;
			
			m_gameUIManager = TbGameUIManager.GameUIManager;
		}
		
		// These two calls run on every Init, including retries.
		m_gameUIManager.CurrentGameNo = 3;
		m_gameUIManager.ViewManual(0);
	}
	
	public override void OnCounterEnd()
	{
		// Setting this flag first lets the next Update start ranking and minimap tracking.
		m_bStartRunning = true;
		
		foreach(TbCaucusPlayers player in m_playerScripts)
		{
			player.StartRunning(true);
		}
		
		// All UI coordinates below are pixel positions in the base screen size divided by that
		// size, which turns them into 0–1 viewport fractions; the first vector of each button has
		// the larger y, so it reads as the top-left corner and the second as the bottom-right.
		Vector3 vViewPort = TbUIManager.ms_baseScreenSize;
		
		List<Texture> listGameTexture = TbResourceManager.ResourceManager.m_texGameGizmos;
		
		GameObject goLeft = new GameObject(m_strLeftButton, typeof(TbPlaneMeshButton));
		m_leftButton = goLeft.GetComponent<TbPlaneMeshButton>();
		
		// Each button sends its presses to ButtonHandler on this object, and the handler
		// identifies the button by the GameObject name set one line earlier.
		m_leftButton.SetEventReceiver(gameObject, "ButtonHandler");
		m_leftButton.MakeButton(
			new Vector3(151f / vViewPort.x, 243f / vViewPort.y, 1f),
			new Vector3(319f / vViewPort.x, 69f / vViewPort.y, 1f),
			m_uiCamera,
			Color.white,
			false,
			listGameTexture[6],
			listGameTexture[7],
			false,
			true
		);
		
		GameObject goRight = new GameObject(m_strRightButton, typeof(TbPlaneMeshButton));
		m_rightButton = goRight.GetComponent<TbPlaneMeshButton>();
		
		m_rightButton.SetEventReceiver(gameObject, "ButtonHandler");
		m_rightButton.MakeButton(
			new Vector3(339f / vViewPort.x, 243f / vViewPort.y, 1f),
			new Vector3(507f / vViewPort.x, 69f / vViewPort.y, 1f),
			m_uiCamera,
			Color.white,
			false,
			listGameTexture[8],
			listGameTexture[9],
			false,
			true
		);
		
		GameObject goJump = new GameObject(m_strJumpButton, typeof(TbPlaneMeshButton));
		m_jumpButton = goJump.GetComponent<TbPlaneMeshButton>();
		
		m_jumpButton.SetEventReceiver(gameObject, "ButtonHandler");
		m_jumpButton.MakeButton(
			new Vector3(970f / vViewPort.x, 243f / vViewPort.y, 1f),
			new Vector3(1138f / vViewPort.x, 69f / vViewPort.y, 1f),
			m_uiCamera,
			Color.white,
			false,
			listGameTexture[10],
			listGameTexture[11],
			false,
			true
		);
		
		
		GameObject goRank = new GameObject("Rank", typeof(TbUIPlaneMesh));
		m_meshAliceRank = goRank.GetComponent<TbUIPlaneMesh>();
		// ViewportToWorldPoint with z = 1 places each mesh corner one unit in front of the UI
		// camera.
		m_meshAliceRank.SetUIPlaneMesh(
			m_uiCamera.ViewportToWorldPoint(new Vector3(962 / vViewPort.x, 774 / vViewPort.y, 1f)),
			m_uiCamera.ViewportToWorldPoint(new Vector3(1103 / vViewPort.x, 588 / vViewPort.y, 1f)),
			Color.white,
			TbResourceManager.ResourceManager.m_texGameGizmos[12],
			true
		);
		
		
		GameObject goRankBase = new GameObject("RankBase", typeof(TbUIPlaneMesh));
		m_meshRankBase = goRankBase.GetComponent<TbUIPlaneMesh>();
		m_meshRankBase.SetUIPlaneMesh(
			m_uiCamera.ViewportToWorldPoint(new Vector3(1078 / vViewPort.x, 681 / vViewPort.y, 1f)),
			m_uiCamera.ViewportToWorldPoint(new Vector3(1177 / vViewPort.x, 602 / vViewPort.y, 1f)),
			Color.white,
			TbResourceManager.ResourceManager.m_texGameGizmos[17],
			true
		);
		
		GameObject goLap = new GameObject("Lap", typeof(TbUIPlaneMesh));
		m_meshAliceLap = goLap.GetComponent<TbUIPlaneMesh>();
		m_meshAliceLap.SetUIPlaneMesh(
			m_uiCamera.ViewportToWorldPoint(new Vector3(303 / vViewPort.x, 735 / vViewPort.y, 1f)),
			m_uiCamera.ViewportToWorldPoint(new Vector3(344 / vViewPort.x, 670 / vViewPort.y, 1f)),
			Color.white,
			TbResourceManager.ResourceManager.m_texGameGizmos[27],
			true
		);
		
		GameObject goLapBase = new GameObject("LapBase", typeof(TbUIPlaneMesh));
		m_meshLapBase = goLapBase.GetComponent<TbUIPlaneMesh>();
		m_meshLapBase.SetUIPlaneMesh(
			m_uiCamera.ViewportToWorldPoint(new Vector3(339 / vViewPort.x, 735 / vViewPort.y, 1f)),
			m_uiCamera.ViewportToWorldPoint(new Vector3(476 / vViewPort.x, 670 / vViewPort.y, 1f)),
			Color.white,
			TbResourceManager.ResourceManager.m_texGameGizmos[26],
			true
		);
		
		// colWhite is built with zero alpha but is not passed on; the notice mesh below uses
		// Color.white.
		Color colWhite = Color.white;
		colWhite.a = 0f;
		
		GameObject goNotice = new GameObject("LapNotice", typeof(TbUIPlaneMesh));
		m_meshLapNotice = goNotice.GetComponent<TbUIPlaneMesh>();
		// The notice is a 633 by 189 pixel rectangle centred on the screen: x runs from centre −
		// 316.5 to centre + 316.5 and y from centre + 94.5 down to centre − 94.5.
		m_meshLapNotice.SetUIPlaneMesh(
			m_uiCamera.ViewportToWorldPoint(new Vector3((vViewPort.x * 0.5f - 316.5f) / vViewPort.x, (vViewPort.y * 0.5f - (-94.5f)) / vViewPort.y, 1f)),
			m_uiCamera.ViewportToWorldPoint(new Vector3((vViewPort.x * 0.5f + 316.5f) / vViewPort.x, (vViewPort.y * 0.5f - 94.5f) / vViewPort.y, 1f)),
			Color.white,
			TbResourceManager.ResourceManager.m_texGameGizmos[30],
			false
		);
		// The lap notice starts hidden; SetLapTexture shows it and a coroutine hides it two
		// seconds later.
		goNotice.SetActive(false);
		
		goNotice.layer = goLapBase.layer = goLap.layer = goRank.layer = goRankBase.layer = goJump.layer = goRight.layer = goLeft.layer = LayerMask.NameToLayer("2DScene Layer");
		
		// Parenting the UI to this object means removing the stage object also removes these UI
		// objects; DestroyGameUI removes them explicitly.
		goLeft.transform.parent = goRight.transform.parent = goJump.transform.parent = goRankBase.transform.parent = goRank.transform.parent = goLap.transform.parent = goLapBase.transform.parent = goNotice.transform.parent = transform;
		
		Vector3 vScale;
		
		vScale = goLeft.transform.localScale;
		// Only the y scale is multiplied by TbUIManager.ms_fHeightFactor; x keeps its current
		// value.
		vScale.y *= TbUIManager.ms_fHeightFactor;
		goLeft.transform.localScale = vScale;
		
		vScale = goRight.transform.localScale;
		vScale.y *= TbUIManager.ms_fHeightFactor;
		goRight.transform.localScale = vScale;
		
		vScale = goJump.transform.localScale;
		vScale.y *= TbUIManager.ms_fHeightFactor;
		goJump.transform.localScale = vScale;
		
		vScale = goRank.transform.localScale;
		vScale.y *= TbUIManager.ms_fHeightFactor;
		goRank.transform.localScale = vScale;
		
		vScale = goRankBase.transform.localScale;
		vScale.y *= TbUIManager.ms_fHeightFactor;
		goRankBase.transform.localScale = vScale;
		
		vScale = goLap.transform.localScale;
		vScale.y *= TbUIManager.ms_fHeightFactor;
		goLap.transform.localScale = vScale;
		
		vScale = goLapBase.transform.localScale;
		vScale.y *= TbUIManager.ms_fHeightFactor;
		goLapBase.transform.localScale = vScale;
		
		vScale = goNotice.transform.localScale;
		vScale.y *= TbUIManager.ms_fHeightFactor;
		goNotice.transform.localScale = vScale;
		
		m_minimapCamera.gameObject.SetActive(true);
		// A negative x with width 1 puts the right edge of the minimap viewport at 324 /
		// vViewPort.x (for example −0.747 + 1 = 0.253 when the base width is 1280), and the bottom
		// edge at 584 / vViewPort.y; Unity clips the rect to the screen.
		m_minimapCamera.rect = new Rect((vViewPort.x - 324.0f) / -vViewPort.x, 584 / vViewPort.y, 1f, 1f);
		
		m_minimap = gameObject.GetComponentInChildren<TbCocusMinimap>();
		// The minimap is initialized once; on a retry the existing minimap is reused with the same
		// camera.
		if(!m_bRetry)
		{
			m_minimap.Initialize(m_minimapCamera);
		}
		
		m_alice.SetAnimation("run", 1f, false);
		m_rat.SetAnimation("run", 1f, false);
		m_eagle.SetAnimation("run", 1f, false);
		m_duck.SetAnimation("run", 1f, false);
		m_parrot.SetAnimation("run", 1f, false);
		
		WorldManager.CameraManager.FollowType = 2;
		
		// This scales the current follow distance, so the result depends on the value FollowDis
		// holds at this moment.
		WorldManager.CameraManager.FollowDis *= 0.8f;
		
	}
	
	/// <summary>
	/// 버튼 핸들러 메서드
	/// </summary>
	private void ButtonHandler(GameObject go)
	{
		// Buttons are matched by their GameObject names, so renaming a button object breaks this
		// dispatch.
		string name = go.name;
		
		switch(name) // 버튼에 따라 다른 처리가 필요하여 switch문 사용
		{
		case m_strLeftButton:
			{
				m_aliceScrt.Input(CAUCAS_POS_STATE.LEFT);
			}
			break;
		case m_strRightButton:
			{
				m_aliceScrt.Input(CAUCAS_POS_STATE.RIGHT);
			}
			break;
		case m_strJumpButton:
			{
				// A jump is ignored while Alice is still in an input jump or while a collision
				// reaction is in progress, which prevents a second jump in mid-air.
				if(!m_alice.m_bJumpByInput && !m_aliceScrt.m_bActByCollision)
				{
					m_alice.Jump();
					
					WorldManager.SoundManager.Play("EFX_23_04", false);
					
					m_aliceScrt.SetCharacterEffect(2, true);
					
					// Setting this flag makes Update call CheckJumpEnd each frame until the
					// landing switches the effect back.
					m_bIsAliceJump = true;
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// bNext true means leaving the stage: the racers are deleted and the camera moves to the end
	/// position; false means retry, which resets the state and queues a fresh Init.
	/// </summary>
	public override bool GameOver (bool bNext)
	{
		if(bNext)
		{
			WorldManager.CharacterManager.DeleteCharacter(m_alice);
			WorldManager.CharacterManager.DeleteCharacter(m_rat);
			WorldManager.CharacterManager.DeleteCharacter(m_eagle);
			WorldManager.CharacterManager.DeleteCharacter(m_duck);
			WorldManager.CharacterManager.DeleteCharacter(m_parrot);
			
			Transform trans = transform.FindChild("EndCameraPos");
			// The EndCameraPos child is moved to a fixed pose before it becomes the camera's
			// interpolation target.
			trans.position = new Vector3(0f, 11f, 13f);
			trans.rotation = Quaternion.Euler(40f, 180f, 0f);
			
			WorldManager.CameraManager.FollowSpeed = 5f;
			
			WorldManager.CameraManager.SetTransformForInterpolate(trans);
			WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE_TRANSFORM;
			WorldManager.BookManager.CurPageScrt.SetEvent("StoryMove_end");
		}
		else
		{
			Debug.Log("Retry caucus");
			
			// InitValues sets m_bRetry and re-requests Init, so the next Update runs the short
			// retry path of Init.
			InitValues();

			foreach(TbCaucusPlayers player in m_playerScripts)
            {
                player.InitValues();
            }
		}
		
		return true;
	}
	
	#region SetStartPosition, CollisionCheck, CheckJumpEnd, CheckRank, CheckWinner
	/// <summary>
	/// Assigns each player its back-reference to this manager and resets it to the start position;
	/// Alice's effect objects are wired only on the first run, because m_bRetry is false only then.
	/// </summary>
	public void SetPlayersToStartPosition()
	{
		foreach(TbCaucusPlayers player in m_playerScripts)
		{
			player.m_manager = this;
			player.SetStartPosition();
			
			if(!m_bRetry && player.m_iCharacterID == 2)
			{
				player.m_goDustEffect = m_goEvent.transform.FindChild("character_dust").gameObject;
				
				player.m_goJumpEffect = m_goEvent.transform.FindChild("character_jump").gameObject;
				
				player.m_goBumpEffect = m_goEvent.transform.FindChild("collision_mushroom").gameObject;
				
				player.m_goDownEffect = m_goEvent.transform.FindChild("collision_stone").gameObject;
				
				player.m_goPuddleEffect = m_goEvent.transform.FindChild("collision_puddle").gameObject;
				
				player.InitCharacterEffect();
			}
		}
		
		// Alice jumps lower (0.8) with a slower jump animation (0.7); the NPCs use height 1.
		m_alice.SetJumpAnimationSpeed(0.7f);
		m_alice.SetJumpHeight(0.8f);
		
		m_rat.SetJumpHeight(1f);
		m_eagle.SetJumpHeight(1f);
		m_duck.SetJumpHeight(1f);
		m_parrot.SetJumpHeight(1f);
	}
	
	/// <summary>
	/// Effect 1 replaces the jump effect 2 set in ButtonHandler once the character reports that its
	/// input jump is over.
	/// </summary>
	private void CheckJumpEnd()
	{
		if(!m_alice.m_bJumpByInput)
		{
			m_aliceScrt.SetCharacterEffect(1, true);
			
			m_bIsAliceJump = false;
		}
	}
	
	/// <summary>
	/// Rank is one plus the number of players whose total angle is strictly greater than Alice's.
	/// Alice's own entry never counts, and ties favour Alice. For example, with Alice at 100 and
	/// others at 120, 90, 150 and 80, the rank is 3.
	/// </summary>
	private int CheckRank()
	{
		int iRank = 1;
		
		float fAliceAngle = m_aliceScrt.m_fTotalAngle;
		
		foreach(TbCaucusPlayers player in m_playerScripts)
		{
			if(fAliceAngle < player.m_fTotalAngle)
			{
				iRank++;
			}
		}
		
		return iRank;
	}
	
	/// <summary>
	/// Uses the rank from the last Update frame, not a fresh CheckRank call.
	/// </summary>
	public void CheckWinner()
	{
		foreach(TbCaucusPlayers player in m_playerScripts)
		{
			player.StartRunning(false);
		}
		
		if(m_iAliceRank == 1)
		{
			m_alice.SetAnimation("win", 1f, false);
			m_gameUIManager.ViewFinalResult(true);
		}
		else
		{
			m_alice.SetAnimation("lose", 1f, false);
			m_gameUIManager.ViewFinalResult(false);
		}
		
		m_rat.SetAnimation("idle", 1f, false);
		m_eagle.SetAnimation("idle", 1f, false);
		m_duck.SetAnimation("idle", 1f, false);
		m_parrot.SetAnimation("idle", 1f, false);

		m_minimapCamera.gameObject.SetActive(false);
		
		DestroyGameUI();
		
		// Clearing m_bStart halts the whole Update race loop, including rank and jump checks.
		m_bStart = false;
		m_bStartRunning = false;
		
		WorldManager.CameraManager.FollowType = 1;

		// Mushroom award: rank 1 gives 3, ranks 2–3 give 2, and ranks 4–5 give 1 (rank 0 after a
		// reset would also give 1).
		if(m_iAliceRank == 1)
		{
			WorldManager.BookManager.SetMushroom(3);
		}
		else if(m_iAliceRank == 2 || m_iAliceRank == 3)
		{
			WorldManager.BookManager.SetMushroom(2);
		}
		else
		{
			WorldManager.BookManager.SetMushroom(1);
		}
	}
	#endregion
	
	#region Methods about UI
	/// <summary>
	/// The Unity object checks skip references that were never created or have already been
	/// destroyed, so calling this twice or before OnCounterEnd is harmless.
	/// </summary>
	private void DestroyGameUI()
	{
		if(m_leftButton)
		{
			Destroy(m_leftButton.gameObject);
		}
		
		if(m_rightButton)
		{
			Destroy(m_rightButton.gameObject);
		}
		
		if(m_jumpButton)
		{
			Destroy(m_jumpButton.gameObject);
		}
		
		if(m_meshAliceRank)
		{
			Destroy(m_meshAliceRank.gameObject);
		}
		
		if(m_meshRankBase)
		{
			Destroy(m_meshRankBase.gameObject);
		}
		
		if(m_meshLapNotice)
		{
			Destroy(m_meshLapNotice.gameObject);
		}
		
		if(m_meshLapBase)
		{
			Destroy(m_meshLapBase.gameObject);
		}
		
		if(m_meshAliceLap)
		{
			Destroy(m_meshAliceLap.gameObject);
		}
	}
	#endregion
	
	/// <summary>
	/// Resets the race flags, time and rank, then marks the next Init as a retry and requests it
	/// through m_bStartInit.
	/// </summary>
	public void InitValues()
	{
		m_bStart = false;
	
		m_bStartInit = false;

		m_bStartRunning = false;

		m_bStartCounter = false;

		m_bIsAliceJump = false;

		m_fGlobalTime = 0;

		m_iAliceRank = 0;
		
		m_bRetry = true;
	
		m_bStartInit = true;
	}
	
	/// <summary>
	/// The same number is passed as both arguments of ViewNotice; each player stops running and its
	/// motion is paused until OnNoticeEnd.
	/// </summary>
	public void ViewNotice(int iNoticeNum)
	{
		m_gameUIManager.ViewNotice(iNoticeNum, iNoticeNum);
		
		foreach(TbCaucusPlayers player in m_playerScripts)
		{
			player.IsRunning = false;
			player.transform.GetComponent<TbNPCharacter>().PauseMotion();
		}
		
		
	}
	
	public override void OnNoticeEnd() 
	{
		base.OnNoticeEnd();
		foreach(TbCaucusPlayers player in m_playerScripts)
		{
			// Running resumes through IsRunning for every player.
			player.IsRunning = true;
			player.transform.GetComponent<TbNPCharacter>().PauseMotion();
		}
	}
	
	public void SetLapTexture(int iLap)
	{
		// Lap textures start at index 27, so iLap selects 27 + iLap; any iLap value other than 1
		// or 2 only changes this texture.
		m_meshAliceLap.SetSceneImage(TbResourceManager.ResourceManager.m_texGameGizmos[27 + iLap]);
		
		if(iLap == 1)
		{
			// Lap 1 shows the notice with the texture assigned at creation (index 30); lap 2
			// switches it to index 31 first.
			m_meshLapNotice.gameObject.SetActive(true);
			
			StartCoroutine(SetLapNoticeActiveAfterTime(2f));
		}
		else if(iLap == 2)
		{
			m_meshLapNotice.SetSceneImage(TbResourceManager.ResourceManager.m_texGameGizmos[31]);
			
			m_meshLapNotice.gameObject.SetActive(true);
			
			StartCoroutine(SetLapNoticeActiveAfterTime(2f));
		}
	}
	
	/// <summary>
	/// Hides the lap notice after the delay; the callers pass 2 seconds, overriding the 1-second
	/// default.
	/// </summary>
	private IEnumerator SetLapNoticeActiveAfterTime(float fTime = 1f)
	{
		yield return new WaitForSeconds(fTime);
		
		m_meshLapNotice.gameObject.SetActive(false);
	}
}
