using UnityEngine;

/// <summary>
/// Drives TbUIManager's timing HUD for the event object it is added to. A ring shrinks from Large
/// toward Small (the button size) on the left and right handles in turn; a tap on that side's
/// button is graded by how close the ring is to the button: within 10% of (Large - Small) PERFECT,
/// within 30% GOOD, else BAD. At the defaults the ring reaches the button 1 s after its turn
/// starts, so PERFECT is 0.9-1.1 s and GOOD 0.7-1.3 s. A tap on the other side's button is BAD.
/// The grade goes to the event's ScoreReceiver method; with UseToJump, PERFECT and GOOD also make
/// the character jump first, so the receiver reads the new JumpingTime. The jump handler's buttons
/// make the character jump (left) or crouch (right) while obstacles are enabled.
/// </summary>
public class TbTimingController : MonoBehaviour
{
	// Seconds the ring takes from Large to Small. It shrinks on for the GOOD range past Small, and
	// then the turn passes to the other side without a grade.
	private const float DEFAULT_SHRINK_TIME = 1.0f;
	private const float PERFECT_RANGE = 0.1f;
	private const float GOOD_RANGE = 0.3f;

	private TbAlice m_character;
	private string m_strScoreReceiver;
	private bool m_bUseToJump;
	private float m_fLarge;
	private float m_fSmall;

	private GameObject m_goEvent;
	private bool m_bShown;
	private bool m_bJumpCrouchHidden;
	private bool m_bRun;
	private bool m_bPause;
	private bool m_bObstacles;

	private bool m_bLeft;		// the side whose ring is shrinking
	private float m_fTime;		// time since that ring started

	public TbAlice Character
	{
		set { m_character = value; }
	}

	/// <summary>
	/// Name of the method on this object that receives each grade.
	/// </summary>
	public string ScoreReceiver
	{
		set { m_strScoreReceiver = value; }
	}

	public bool UseToJump
	{
		set { m_bUseToJump = value; }
	}

	/// <summary>
	/// Ring size at the start of a turn, in UI pixels. A change while the HUD is shown lays it out
	/// again.
	/// </summary>
	public float Large
	{
		set
		{
			m_fLarge = value;
			Relayout();
		}
	}

	/// <summary>
	/// Button size, the ring size to tap on, in UI pixels.
	/// </summary>
	public float Small
	{
		set
		{
			m_fSmall = value;
			Relayout();
		}
	}

	void Awake()
	{
		// Defaults for callers that never set the sizes: 500 and 350 pixels on the base screen.
		m_fLarge = Screen.width * (500f / TbUIManager.ms_baseScreenSize.x);
		m_fSmall = Screen.width * (350f / TbUIManager.ms_baseScreenSize.x);
		m_bShown = m_bJumpCrouchHidden = m_bRun = m_bPause = m_bObstacles = false;
	}

	void Update()
	{
		if (!m_bRun || m_bPause)
		{
			return;
		}

		m_fTime += Time.deltaTime;
		if (m_fTime > DEFAULT_SHRINK_TIME * (1f + GOOD_RANGE))
		{
			// Missed: no grade is sent, and the other side's ring starts.
			NextTurn();
		}
		else
		{
			TbUIManager.UIManager.SetTimingSpriteSize(m_bLeft, RingSize());
		}
	}

	/// <summary>
	/// Shows the HUD with its buttons pointed at goEvent's ButtonHandler. bActive true also runs it
	/// at once; false leaves the rings still until Run.
	/// </summary>
	public void SetActive(GameObject goEvent, bool bActive)
	{
		m_goEvent = goEvent;
		TbUIManager.UIManager.SetTimingControllerActive(m_goEvent, m_fSmall, m_fLarge);
		m_bShown = true;
		m_bJumpCrouchHidden = false;

		if (bActive)
		{
			Run();
		}
		else
		{
			m_bRun = false;
		}
	}

	/// <summary>
	/// Starts the rings from the left side. Shows the HUD for this object if SetActive has not.
	/// </summary>
	public void Run()
	{
		if (!m_bShown)
		{
			SetActive(gameObject, false);
		}

		m_bRun = true;
		m_bPause = false;
		m_bLeft = true;
		m_fTime = 0f;
		TbUIManager.UIManager.SetTimingSpriteSize(true, m_fLarge);
		TbUIManager.UIManager.SetTimingSpriteSize(false, m_fLarge);
	}

	/// <summary>
	/// Freezes the ring; taps are ignored until Continue.
	/// </summary>
	public void Pause()
	{
		m_bPause = true;
	}

	public void Continue()
	{
		m_bPause = false;
	}

	/// <summary>
	/// Ends the rings and hides the HUD. Continue does not restart it; Run does.
	/// </summary>
	public void Stop()
	{
		m_bRun = false;
		m_bPause = false;
		if (m_bShown)
		{
			TbUIManager.UIManager.SetTimingControllerDeactive();
			m_bShown = false;
		}
	}

	public void SetJumpCrouchHide()
	{
		TbUIManager.UIManager.SetJumpCrouchHide();
		m_bJumpCrouchHidden = true;
	}

	/// <summary>
	/// Obstacles are what the jump and crouch buttons are for: while enabled those buttons act.
	/// </summary>
	public void SetObstaclesEnable()
	{
		m_bObstacles = true;
	}

	public void SetObstaclesDisable()
	{
		m_bObstacles = false;
	}

	/// <summary>
	/// Reached by name from the HUD's NGUI buttons (UIButtonMessage), with the button pressed.
	/// </summary>
	void ButtonHandler(GameObject goButton)
	{
		switch (goButton.name)
		{
		case "LeftButton":
			Judge(true);
			break;
		case "RightButton":
			Judge(false);
			break;
		case "JumpLeftButton":
			JumpOrCrouch(true);
			break;
		case "JumpRightButton":
			JumpOrCrouch(false);
			break;
		}
	}

	private void Judge(bool bLeft)
	{
		if (!m_bRun || m_bPause)
		{
			return;
		}

		TIMING_SCORE score = TIMING_SCORE.BAD;
		if (bLeft == m_bLeft)
		{
			float fRange = Mathf.Max(m_fLarge - m_fSmall, 0.0001f);
			float fCloseness = Mathf.Abs(RingSize() - m_fSmall) / fRange;
			if (fCloseness <= PERFECT_RANGE)
			{
				score = TIMING_SCORE.PERFECT;
			}
			else if (fCloseness <= GOOD_RANGE)
			{
				score = TIMING_SCORE.GOOD;
			}
			// The tapped ring is done; the other side's starts.
			NextTurn();
		}

		TbUIManager.UIManager.SetTimingButtonBackgroundSprite(bLeft);
		TbUIManager.UIManager.DrawTimingScore((int)score, bLeft);

		if (m_bUseToJump && score != TIMING_SCORE.BAD && m_character)
		{
			m_character.Jump();
		}

		// Sent last: the receiver may Pause or Stop this controller.
		if (!string.IsNullOrEmpty(m_strScoreReceiver))
		{
			gameObject.SendMessage(m_strScoreReceiver, score);
		}
	}

	private void JumpOrCrouch(bool bLeft)
	{
		if (!m_bRun || m_bPause || !m_bObstacles || m_bJumpCrouchHidden || !m_character)
		{
			return;
		}

		TbUIManager.UIManager.SetJumpButtonBackgroundSprite(bLeft);
		if (bLeft)
		{
			m_character.Jump();
		}
		else
		{
			m_character.Crouch();
		}
	}

	private float RingSize()
	{
		return m_fLarge - (m_fLarge - m_fSmall) * (m_fTime / DEFAULT_SHRINK_TIME);
	}

	private void NextTurn()
	{
		TbUIManager.UIManager.SetTimingSpriteSize(m_bLeft, m_fLarge);
		m_bLeft = !m_bLeft;
		m_fTime = 0f;
	}

	/// <summary>
	/// SetTimingControllerActive shows the jump handler again, so it is hidden again if it was.
	/// </summary>
	private void Relayout()
	{
		if (!m_bShown)
		{
			return;
		}

		TbUIManager.UIManager.SetTimingControllerActive(m_goEvent, m_fSmall, m_fLarge);
		if (m_bJumpCrouchHidden)
		{
			TbUIManager.UIManager.SetJumpCrouchHide();
		}
	}
}
