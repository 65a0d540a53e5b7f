using UnityEngine;

/// <summary>
/// Page 2 cave fall. Alice falls in place at "PlayerPos"; the player drags her sideways (she
/// follows the finger across the screen, at most MOVE_RANGE from her place) to keep off the cave
/// walls and obstacles, and taps to block the object flying at her, which only works in its last
/// 0.7 s. OBJECT_COUNT objects come one after another, each from the place of a random template
/// under "Objects". MAX_HIT hits lose; otherwise the game is won when the last object is gone.
/// Mushrooms: no hit 3, one hit 2, else 1.
/// It starts itself: once the page's 3D part has begun (TbPage.IsStart), Update sets it up and
/// shows the manual, and the manual's start button calls SetPlay.
/// </summary>
public class TbCaveGame : TbBasicEvent
{
	//==========≫ Variables ≪==========//
	private const int MAX_HIT = 3;
	private const int OBJECT_COUNT = 5;
	private const float LAUNCH_INTERVAL = 1f;		// seconds between one object's end and the next launch
	private const float FLYING_TIME = 3f;			// LaunchObject doubles it: 6 s to reach the player
	private const float MOVE_RANGE = 1.5f;
	private const float DRAG_TOLERANCE = 15f;		// pixels a touch moves before it is a drag, not a tap

	/// <summary>
	/// The object in flight; its Kill sets this back to null.
	/// </summary>
	public TbCaveMoveObject m_curBookScrt;

	private TbNPCharacter m_alice;
	private TbGameUIManager m_gameUIManager;
	private TbCaveMoveObject[] m_flyingObjPrefabArry;
	private Vector3 m_vPlayerPos;
	private string m_strPlayerTag;
	private bool m_bPlayerKinematic;

	private bool m_bStartInit = true;
	private bool m_bIsPlaying;
	private int m_iHitCount;
	private int m_iLaunchCount;
	private float m_fTime;

	private Vector2 m_vTouchStartPos;
	private bool m_bDragging;

	/// <summary>
	/// The falling Alice: the object with her collider, tagged "Player".
	/// </summary>
	public GameObject Player
	{
		get { return m_alice ? m_alice.gameObject : null; }
	}

	//==========≫ Functions ≪==========//
	void Update()
	{
		// Set-up waits until the page's 3D part has begun: AddComponent returns before the page
		// stores this as its event, and the flying objects look the game up there.
		if (m_bStartInit)
		{
			if (!WorldManager.BookManager.CurPageScrt.IsStart)
			{
				return;
			}

			Init();
			m_bStartInit = false;
			return;
		}

		if (!m_bIsPlaying)
		{
			return;
		}

		if (m_curBookScrt == null)
		{
			if (m_iLaunchCount >= OBJECT_COUNT)
			{
				EndGame(true);
				return;
			}

			m_fTime += Time.deltaTime;
			if (m_fTime > LAUNCH_INTERVAL)
			{
				m_fTime = 0f;
				LaunchObject();
			}
		}
	}

	public override void Init()
	{
		m_gameUIManager = TbGameUIManager.GameUIManager;
		InitValues();

		Transform playerPos = transform.FindChild("PlayerPos");
		m_vPlayerPos = playerPos.position;

		m_alice = WorldManager.CharacterManager.CreateNPCCharacter(2) as TbNPCharacter;
		m_alice.transform.localPosition = Vector3.zero;
		m_alice.transform.parent.position = m_vPlayerPos;
		m_alice.transform.parent.rotation = playerPos.rotation;
		m_alice.SetAnimation("falling", 1f, false);

		// The cave walls and obstacles know the player by this tag. The trigger needs a rigidbody
		// on one side; hers is kinematic so only this script moves her.
		m_strPlayerTag = m_alice.gameObject.tag;
		m_alice.gameObject.tag = "Player";
		m_bPlayerKinematic = m_alice.rigidbody.isKinematic;
		m_alice.rigidbody.isKinematic = true;

		// Inactive templates; inactive ones count too.
		m_flyingObjPrefabArry = transform.FindChild("Objects").GetComponentsInChildren<TbCaveMoveObject>(true);

		m_gameUIManager.CurrentGameNo = 1;
		m_gameUIManager.ViewManual(1);

		base.Init();
	}

	private void InitValues()
	{
		m_bIsPlaying = false;
		m_iHitCount = 0;
		m_iLaunchCount = 0;
		m_fTime = 0f;
		m_bDragging = false;
		m_curBookScrt = null;
	}

	public override void SetPlay()
	{
		base.SetPlay();
		InitValues();
		m_bIsPlaying = true;
	}

	private void LaunchObject()
	{
		TbCaveMoveObject prefab = m_flyingObjPrefabArry[Random.Range(0, m_flyingObjPrefabArry.Length)];
		GameObject goObj = (GameObject)Instantiate(prefab.gameObject);
		goObj.transform.parent = prefab.transform.parent;
		goObj.transform.position = prefab.transform.position;
		goObj.SetActive(true);

		m_curBookScrt = goObj.GetComponent<TbCaveMoveObject>();
		m_curBookScrt.Init();
		m_curBookScrt.LaunchObject(prefab.transform.position, FLYING_TIME);
		m_iLaunchCount++;
		Debug.Log("Cave object " + m_iLaunchCount + ": " + prefab.name);
	}

	/// <summary>
	/// Called by the flying object that reaches her (bEnemy from that object) and by the cave
	/// walls and obstacles she touches (false). Each costs a hit.
	/// </summary>
	public void PlayerHit(bool bEnemy)
	{
		if (!m_bIsPlaying)
		{
			return;
		}

		m_iHitCount++;
		Debug.Log("Cave hit " + m_iHitCount + (bEnemy ? " by an enemy" : ""));
		WorldManager.SoundManager.Play("EFX_09");

		if (m_iHitCount >= MAX_HIT)
		{
			EndGame(false);
		}
	}

	private void EndGame(bool bSuccess)
	{
		m_bIsPlaying = false;
		ClearFlyingObject();

		Debug.Log("Cave result: " + (bSuccess ? "success" : "fail") + ", hits " + m_iHitCount);
		m_gameUIManager.ViewFinalResult(bSuccess);

		if (bSuccess && m_iHitCount == 0)
		{
			WorldManager.BookManager.SetMushroom(3);
		}
		else if (bSuccess && m_iHitCount == 1)
		{
			WorldManager.BookManager.SetMushroom(2);
		}
		else
		{
			WorldManager.BookManager.SetMushroom(1);
		}
	}

	private void ClearFlyingObject()
	{
		if (m_curBookScrt)
		{
			Destroy(m_curBookScrt.gameObject);
		}
		m_curBookScrt = null;
	}

	/// <summary>
	/// Also called by the book when page 2 is left, in any state. Alice is handed back to the
	/// character manager either way; true goes on with the story, false sets the game up again.
	/// </summary>
	public override bool GameOver(bool bNext)
	{
		m_bIsPlaying = false;
		ClearFlyingObject();

		if (m_alice)
		{
			m_alice.gameObject.tag = m_strPlayerTag;
			m_alice.rigidbody.isKinematic = m_bPlayerKinematic;
			m_alice = null;
		}
		WorldManager.CharacterManager.DeleteAllCharacter(false, false);

		if (bNext)
		{
			WorldManager.BookManager.CurPageScrt.SetEvent("StoryMove_end");
		}
		else
		{
			m_bStartInit = true;
		}
		return bNext;
	}

	/// <summary>
	/// She keeps her screen height and depth and moves to the finger's x, along the camera's right.
	/// </summary>
	private void MovePlayer(float fScreenX)
	{
		Camera cam = WorldManager.CameraManager.CurrentCamera;
		Vector3 vScreen = cam.WorldToScreenPoint(m_vPlayerPos);
		Vector3 vTarget = cam.ScreenToWorldPoint(new Vector3(fScreenX, vScreen.y, vScreen.z));
		m_alice.transform.parent.position = m_vPlayerPos + Vector3.ClampMagnitude(vTarget - m_vPlayerPos, MOVE_RANGE);
	}

	void On_TouchStart(Gesture gesture)
	{
		m_vTouchStartPos = gesture.position;
		m_bDragging = false;
	}

	void On_TouchDown(Gesture gesture)
	{
		if (!m_bIsPlaying)
		{
			return;
		}

		if (!m_bDragging && (gesture.position - m_vTouchStartPos).magnitude > DRAG_TOLERANCE)
		{
			m_bDragging = true;
		}
		if (m_bDragging)
		{
			MovePlayer(gesture.position.x);
		}
	}

	void On_TouchUp(Gesture gesture)
	{
		if (!m_bIsPlaying)
		{
			return;
		}

		if (m_bDragging)
		{
			MovePlayer(gesture.position.x);
		}
		else if (m_curBookScrt)
		{
			// A tap is a block; the object itself decides whether it came in time.
			m_curBookScrt.HitObject();
		}
	}

	void OnEnable()
	{
		EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_TouchDown += On_TouchDown;
		EasyTouch.On_TouchUp += On_TouchUp;
	}

	void OnDisable()
	{
		UnsubscribeEvent();
	}

	void OnDestroy()
	{
		UnsubscribeEvent();
	}

	void UnsubscribeEvent()
	{
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_TouchDown -= On_TouchDown;
		EasyTouch.On_TouchUp -= On_TouchUp;
	}
}
