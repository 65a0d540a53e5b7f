using UnityEngine;

/// <summary>
/// Plays the "Ready, set, go!" count before a timed game, one word per m_fStepTime, and raises
/// DONE on "Go"; the rabbit race waits on DONE. Each word shows the player's child of that name
/// ("Ready", "Set", "Go") if it has one, and is logged. One player serves the scene: instance is
/// the one placed in the scene, or one made on first use.
/// </summary>
public class TbReadySetGoPlayer : MonoBehaviour
{
	private static TbReadySetGoPlayer ms_instance;

	private static readonly string[] ms_strSteps = { "Ready", "Set", "Go" };

	/// <summary>
	/// Seconds each word stays up.
	/// </summary>
	public float m_fStepTime = 1.0f;

	/// <summary>
	/// False from Play until "Go" shows.
	/// </summary>
	public bool DONE = false;

	private bool m_bPlaying = false;
	private int m_iStep = 0;
	private float m_fTime = 0.0f;

	public static TbReadySetGoPlayer instance
	{
		get
		{
			if (ms_instance == null)
			{
				ms_instance = FindObjectOfType(typeof(TbReadySetGoPlayer)) as TbReadySetGoPlayer;
				if (ms_instance == null)
					ms_instance = new GameObject("ReadySetGoPlayer").AddComponent<TbReadySetGoPlayer>();
			}
			return ms_instance;
		}
	}

	void Awake()
	{
		if (ms_instance == null)
			ms_instance = this;
	}

	/// <summary>
	/// Starts the count from "Ready"; a count already running starts over.
	/// </summary>
	public void Play()
	{
		DONE = false;
		m_bPlaying = true;
		m_fTime = 0.0f;
		ShowStep(0);
	}

	void Update()
	{
		if (!m_bPlaying)
			return;

		m_fTime += Time.deltaTime;
		if (m_fTime < m_fStepTime)
			return;

		m_fTime = 0.0f;
		if (m_iStep + 1 < ms_strSteps.Length)
		{
			ShowStep(m_iStep + 1);
			// The game starts on "Go"; the word stays up one more step.
			if (m_iStep == ms_strSteps.Length - 1)
				DONE = true;
		}
		else
		{
			ShowStep(-1);
			m_bPlaying = false;
		}
	}

	/// <summary>
	/// Shows step iStep's child and hides the others; -1 hides them all.
	/// </summary>
	private void ShowStep(int iStep)
	{
		m_iStep = iStep;
		for (int i = 0; i < ms_strSteps.Length; i++)
		{
			Transform step = transform.FindChild(ms_strSteps[i]);
			if (step != null)
				step.gameObject.SetActive(i == iStep);
		}
		if (iStep >= 0)
			Debug.Log(ms_strSteps[iStep]);
	}
}
