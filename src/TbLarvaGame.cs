using UnityEngine;

/// <summary>
/// Page 5 caterpillar game. The smoke takes a shape (circle, triangle or quad) at one of three
/// places, and the player answers by drawing it: touching the jewels on its outline one after
/// another around the shape, either way round, in one stroke or one touch at a time. The jewels
/// are TbLarvaJewel children of each smoke shape, linked here into a ring in hierarchy order.
/// A drawn shape is a success; a shape left to fade out (TbLarvaFader's 11 s) is a miss. Three
/// rounds, one per shape in random order; two successes win. Mushrooms: 3 for three, 2 for two,
/// else 1. It starts itself: once the page's 3D part has begun (TbPage.IsStart), Update sets it
/// up and shows the manual, and the manual's start button calls SetPlay.
/// </summary>
public class TbLarvaGame : TbBasicEvent
{
	//==========≫ Type Definition ≪==========//
	private enum STATE
	{
		IDLE,			// between rounds
		SPAWN,			// the shape fades in
		NOTICE,			// the first round's notice, the shape held
		INPUT,			// the shape can be drawn
		FADE_OUT,		// drawn or timed out; waits for the shape to go
	}

	//==========≫ Variables ≪==========//
	private const int ROUND_COUNT = 3;
	private const float ROUND_INTERVAL = 1f;
	private const float STROKE_STEP = 8f;		// pixels between hit tests along a stroke

	private readonly string[] m_strShapeNames = { "smoke_circle", "smoke_triangle", "smoke_quad" };

	private TbLarvaEffect m_larvaEffect;
	private TbGameUIManager m_gameUIManager;

	private STATE m_state;
	private bool m_bStartInit = true;
	private bool m_bIsPlaying;
	private bool m_bNoticeShown;
	private int m_iRound;
	private int m_iScore;
	private float m_fTime;
	private TbLarvaEffect.SHAPE[] m_shapeOrder;

	private GameObject m_goCurShape;			// the shape's group
	private GameObject m_goCurMesh;				// its smoke_mesh, as SpawnShape returns it
	private TbLarvaFader m_curFader;
	private TbLarvaJewel[] m_curJewels;

	private TbLarvaJewel m_lastJewel;			// the last jewel drawn in order
	private int m_iDirection;					// 1 along m_next, -1 along m_prev, 0 not yet known
	private int m_iDrawnCount;
	private Vector2 m_vLastPos;

	//==========≫ Functions ≪==========//
	void Update()
	{
		// Set-up waits until the page's 3D part has begun, after the page has stored this as its
		// event.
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

		// The effect never calls back, so the faders and the shape's group are polled.
		switch (m_state)
		{
		case STATE.IDLE:
			m_fTime += Time.deltaTime;
			if (m_fTime > ROUND_INTERVAL)
			{
				SpawnRound();
			}
			break;

		case STATE.SPAWN:
			if (m_curFader.ReadyToUse)
			{
				if (!m_bNoticeShown)
				{
					// Set before ViewNotice, which calls OnNoticeEnd at once for a game already played.
					m_bNoticeShown = true;
					m_state = STATE.NOTICE;
					m_larvaEffect.StopFading(m_goCurShape, true);
					m_gameUIManager.ViewNotice(0, 0);
				}
				else
				{
					m_state = STATE.INPUT;
				}
			}
			break;

		case STATE.INPUT:
			// ReadyToUse drops when the display time is over and the fade-out starts.
			if (!m_curFader.ReadyToUse)
			{
				Debug.Log("Larva shape missed");
				WorldManager.SoundManager.Play("EFX_09");
				m_state = STATE.FADE_OUT;
			}
			break;

		case STATE.FADE_OUT:
			// The fader hides the group at the end of its fade-out.
			if (!m_goCurShape.activeSelf)
			{
				EndRound();
			}
			break;
		}
	}

	public override void Init()
	{
		m_larvaEffect = transform.parent.GetComponentInChildren<TbLarvaEffect>();
		m_larvaEffect.Initialize(this);

		foreach (string strName in m_strShapeNames)
		{
			GameObject goShape = m_larvaEffect.transform.Find(strName).gameObject;
			LinkJewels(goShape.GetComponentsInChildren<TbLarvaJewel>(true));
			goShape.SetActive(false);
		}

		m_bIsPlaying = false;
		m_gameUIManager = TbGameUIManager.GameUIManager;
		m_gameUIManager.CurrentGameNo = 4;
		m_gameUIManager.ViewManual(1);

		base.Init();
	}

	/// <summary>
	/// Links the jewels into a ring, so the outline can be drawn from any jewel, either way round.
	/// </summary>
	private void LinkJewels(TbLarvaJewel[] jewels)
	{
		int iCount = jewels.Length;
		for (int i = 0; i < iCount; i++)
		{
			jewels[i].m_next = jewels[(i + 1) % iCount];
			jewels[i].m_prev = jewels[(i + iCount - 1) % iCount];
		}
	}

	public override void SetPlay()
	{
		base.SetPlay();

		// One round per shape, in random order.
		m_shapeOrder = new TbLarvaEffect.SHAPE[] { TbLarvaEffect.SHAPE.CIRCLE, TbLarvaEffect.SHAPE.TRIANGLE, TbLarvaEffect.SHAPE.RECTANGLE };
		for (int i = m_shapeOrder.Length - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			TbLarvaEffect.SHAPE temp = m_shapeOrder[i];
			m_shapeOrder[i] = m_shapeOrder[j];
			m_shapeOrder[j] = temp;
		}

		m_iRound = 0;
		m_iScore = 0;
		m_fTime = 0f;
		m_bNoticeShown = false;
		m_state = STATE.IDLE;
		m_bIsPlaying = true;
	}

	private void SpawnRound()
	{
		// Place -1, 0 or 1: left, middle or right.
		m_goCurMesh = m_larvaEffect.SpawnShape(m_shapeOrder[m_iRound], Random.Range(-1, 2));
		Debug.Log("Larva round " + (m_iRound + 1) + ": " + m_shapeOrder[m_iRound]);
		m_goCurShape = m_goCurMesh.transform.parent.gameObject;
		m_curFader = m_goCurShape.GetComponentInChildren<TbLarvaFader>();
		m_curJewels = m_goCurShape.GetComponentsInChildren<TbLarvaJewel>();
		ResetDrawing();
		m_state = STATE.SPAWN;
	}

	public override void OnNoticeEnd()
	{
		if (m_state == STATE.NOTICE)
		{
			m_larvaEffect.StopFading(m_goCurShape, false);
			m_state = STATE.INPUT;
		}
	}

	private void Success()
	{
		Debug.Log("Larva shape drawn");
		m_iScore++;
		m_state = STATE.FADE_OUT;
		ResetDrawing();
		// AutoFade back on, for the next time this shape is spawned.
		m_larvaEffect.StopFading(m_goCurShape, false);
		m_larvaEffect.PlaySuccessEffect();
		m_larvaEffect.FadeOutShape(m_goCurMesh);
		WorldManager.SoundManager.Play("EFX_08");
	}

	private void EndRound()
	{
		m_iRound++;
		if (m_iRound < ROUND_COUNT)
		{
			m_fTime = 0f;
			m_state = STATE.IDLE;
			return;
		}

		m_bIsPlaying = false;
		Debug.Log("Larva result: " + m_iScore + " of " + ROUND_COUNT);
		m_gameUIManager.ViewFinalResult(m_iScore >= 2);

		if (m_iScore > 2)
		{
			WorldManager.BookManager.SetMushroom(3);
		}
		else if (m_iScore > 1)
		{
			WorldManager.BookManager.SetMushroom(2);
		}
		else
		{
			WorldManager.BookManager.SetMushroom(1);
		}
	}

	/// <summary>
	/// True goes on with the story; false sets the game up again and shows the manual.
	/// </summary>
	public override bool GameOver(bool bNext)
	{
		m_bIsPlaying = false;
		if (m_larvaEffect)
		{
			foreach (string strName in m_strShapeNames)
			{
				GameObject goShape = m_larvaEffect.transform.Find(strName).gameObject;
				m_larvaEffect.StopFading(goShape, false);
				goShape.SetActive(false);
			}
		}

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

	private void ResetDrawing()
	{
		m_lastJewel = null;
		m_iDirection = 0;
		m_iDrawnCount = 0;
	}

	/// <summary>
	/// The next jewel around the ring in the direction taken counts; any other starts the drawing
	/// again from itself. While the finger draws, the shape is held from timing out.
	/// </summary>
	private void DrawJewel(TbLarvaJewel jewel)
	{
		if (jewel == m_lastJewel)
		{
			return;
		}

		if (m_lastJewel != null && m_iDirection >= 0 && jewel == m_lastJewel.Next)
		{
			m_iDirection = 1;
			m_iDrawnCount++;
		}
		else if (m_lastJewel != null && m_iDirection <= 0 && jewel == m_lastJewel.Prev)
		{
			m_iDirection = -1;
			m_iDrawnCount++;
		}
		else
		{
			m_iDirection = 0;
			m_iDrawnCount = 1;
		}
		m_lastJewel = jewel;

		if (m_iDrawnCount >= m_curJewels.Length)
		{
			Success();
		}
		else
		{
			m_larvaEffect.StopFading(m_goCurShape, true);
		}
	}

	/// <summary>
	/// Hit-tests the stroke from vFrom to vTo every STROKE_STEP pixels against the shape's jewels,
	/// with rays from the current camera.
	/// </summary>
	private void Trace(Vector2 vFrom, Vector2 vTo)
	{
		m_vLastPos = vTo;
		if (!m_bIsPlaying || m_state != STATE.INPUT)
		{
			return;
		}

		Camera cam = WorldManager.CameraManager.CurrentCamera;
		int iSteps = Mathf.Max(1, Mathf.CeilToInt((vTo - vFrom).magnitude / STROKE_STEP));
		for (int i = 1; i <= iSteps && m_state == STATE.INPUT; i++)
		{
			Ray ray = cam.ScreenPointToRay(Vector2.Lerp(vFrom, vTo, (float)i / iSteps));
			RaycastHit hit;
			foreach (TbLarvaJewel jewel in m_curJewels)
			{
				if (jewel.collider.Raycast(ray, out hit, 1000f))
				{
					DrawJewel(jewel);
					break;
				}
			}
		}
	}

	void On_TouchStart(Gesture gesture)
	{
		Trace(gesture.position, gesture.position);
	}

	void On_TouchDown(Gesture gesture)
	{
		Trace(m_vLastPos, gesture.position);
	}

	void On_TouchUp(Gesture gesture)
	{
		Trace(m_vLastPos, gesture.position);
		// Lifting the finger keeps the drawing but lets the display time run on.
		if (m_state == STATE.INPUT)
		{
			m_larvaEffect.StopFading(m_goCurShape, false);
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
