/*
 * Acts as a singleton that finds its child manager components in Awake and exposes them through
 * getters. It also tracks the world state. Update retries Init every frame until the asset bundle
 * flag is set and the listed managers report ready. Init then switches to the title state and
 * creates character 1. Escape freezes time, shows the escape panel and disables the map until
 * CloseEscapePanel undoes these steps.
 */
using UnityEngine;

public class TbWorldManager : MonoBehaviour
{
	public delegate void ChangeWorldStateHandler( TBWORLD_STATE curState, TBWORLD_STATE prevState );

	private bool m_bInitialized;
	private bool m_bEscape;
	private float m_fEscapeTime;
	public TBWORLD_STATE m_worldState;
	public TBWORLD_STATE m_prevWorldState;

	private TbBookManager m_bookManagerScrt;
	private TbCharacterManager m_characterManagerScrt;
	private TbSketchManager m_sketchManagerScrt;
	private TbMeshManager m_meshManagerScrt;
	private TbCameraManager m_cameraManagerScrt;
	private TbTimelineManager m_timelineManagerScrt;
	private TbUIManager m_uiManagerScrt;
	private TbSoundManager m_soundManagerScrt;
    private TbStoryManager m_storyManagerScrt;
	private TbTitleManager m_titleManagerScrt;
	private TbSettingManager m_settingManagerScrt;

	public bool m_bAssetBundleDownloaded;

    private static TbWorldManager ms_worldManagerScrt;
	/// <summary>
	/// Static, so handlers stay registered across instances; they receive the new state and then
	/// the previous one.
	/// </summary>
	public static ChangeWorldStateHandler OnChangeWorldState;

	public static TbWorldManager WorldManager
	{
		get
		{
			return ms_worldManagerScrt;
		}
	}
	
	public bool isInit
	{
		get
		{
			return m_bInitialized;
		}
	}

	public TBWORLD_STATE WorldState
	{
		get
		{
			return m_worldState;
		}
		set
		{
			// Assigning the current value changes nothing and raises no event.
			if ( m_worldState != value )
			{
				m_prevWorldState = m_worldState;
				m_worldState = value;
				if(OnChangeWorldState != null)
				{
					OnChangeWorldState(m_worldState, m_prevWorldState);
				}
			}

		}
	}

	public TbBookManager BookManager
	{
		get
		{
			return m_bookManagerScrt;
		}
	}

	public TbCharacterManager CharacterManager
	{
		get
		{
			return m_characterManagerScrt;
		}
	}

	public TbSketchManager SketchManager
	{
		get
		{
			return m_sketchManagerScrt;
		}
	}
	
	public TbMeshManager MeshManager
	{
		get
		{
			return m_meshManagerScrt;
		}
	}
	
	public TbCameraManager CameraManager
	{
		get
		{
			return m_cameraManagerScrt;
		}
	}
	
	public TbTimelineManager TimelineManager
	{
		get
		{
			return m_timelineManagerScrt;
		}
	}
	
	public TbUIManager UIManager
	{
		get
		{
			return m_uiManagerScrt;
		}
	}
	
    public TbSoundManager SoundManager
	{
		get
		{
			return m_soundManagerScrt;
		}
	}

	public TbStoryManager StoryManager
	{
		get
		{
			return m_storyManagerScrt;
		}
	}

	public TbTitleManager TitleManager
	{
		get
		{
			return m_titleManagerScrt;
		}
	}
	
	public TbSettingManager SettingManager
	{
		get
		{
			return m_settingManagerScrt;
		}
	}

	void Awake()
	{
		// The last instance to run Awake becomes the singleton, so other scripts should read it
		// from Start onward.
		ms_worldManagerScrt = this; 
		// GetComponentInChildren searches this object and its descendants, returning only active
		// components by default.
		m_bookManagerScrt = GetComponentInChildren<TbBookManager>();
		m_characterManagerScrt = GetComponentInChildren<TbCharacterManager>();
		m_sketchManagerScrt = GetComponentInChildren<TbSketchManager>();
		m_meshManagerScrt = GetComponentInChildren<TbMeshManager>();
		m_cameraManagerScrt = GetComponentInChildren<TbCameraManager>();
		m_timelineManagerScrt = GetComponentInChildren<TbTimelineManager>();
		m_uiManagerScrt = GetComponentInChildren<TbUIManager>();
        m_soundManagerScrt = GetComponentInChildren<TbSoundManager>();
		m_storyManagerScrt = GetComponentInChildren<TbStoryManager>();
		m_titleManagerScrt = GetComponentInChildren<TbTitleManager>();
		m_settingManagerScrt = GetComponentInChildren<TbSettingManager>();
	}

	void Update()
	{
		if (!m_bInitialized)
		{
			Init();
		}

		if(m_fEscapeTime > 0.0f)
			m_fEscapeTime -= Time.deltaTime;

		// Each Escape press calls ViewEscapePanel again, even while the panel is already showing.
		if (Input.GetKeyDown(KeyCode.Escape)) 
		{
			ViewEscapePanel();

		}
	}

	public void ViewEscapePanel()
	{
		// A time scale of zero makes Time.deltaTime zero, while Update keeps running so input is
		// still read.
		Time.timeScale = 0.0f;
		UIManager.SetActiveOnEscapePanel(true);
		// Sound is paused only when the map is not being viewed; CloseEscapePanel resumes it under
		// the same test.
		if(!TbWonderLandMap.WonderLandMap.IsViewing)
		{
			SoundManager.PauseAllSound();
		}
		TbWonderLandMap.WonderLandMap.SetEnable(false);
	}

	public void CloseEscapePanel()
	{
		Time.timeScale = 1.0f;
		UIManager.SetActiveOnEscapePanel(false);
		if(!TbWonderLandMap.WonderLandMap.IsViewing)
		{
			Debug.Log("ContinueallSound()");
			SoundManager.ContinueAllSound();
		}
		TbWonderLandMap.WonderLandMap.SetEnable(true);
	}

	void Init()
	{
		// The flag is public, so Init does nothing until something outside this method sets it.
		if (!m_bAssetBundleDownloaded)
			return;
	
		// The timeline, UI, title and setting managers are not part of this readiness test.
		if (m_bookManagerScrt.IsInit &&
		   m_characterManagerScrt.IsInit &&
		   m_sketchManagerScrt.IsInit &&
		   m_storyManagerScrt.IsInit &&
		   m_meshManagerScrt.IsInit &&
		   m_cameraManagerScrt.IsInit &&
		   m_soundManagerScrt.IsInit
		   )
		{
			Debug.Log("initialized whole managers");
			// Assigns the field directly, so OnChangeWorldState is not raised and the previous
			// state is left unchanged.
			m_worldState = TBWORLD_STATE.TWS_TITLE;
			m_bInitialized = true;
			CharacterManager.CreateCharacter(1);
		}
	}



}
