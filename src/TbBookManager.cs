/*
 * Drives a 3D book that opens, turns and closes by animation, builds each page's scene from
 * prefabs, starts that page's game event, and stores per-page progress in PlayerPrefs. TurnPage
 * stores its direction flags and sets BookState to TBS_PAGING. The setter raises the static
 * OnChangeBookState, which Init subscribes to On_ChangeBookState; that handler starts the open,
 * paging or close clip and swaps the page-face textures. Update then counts m_fTime up to
 * m_fAnimTime while paging, creates the next page through CreatePage, and on finishing saves
 * preferences and either shows the page's illustration or calls StartPage. DeletePage, SkipPage
 * and GoToPage tear a page down and feed back into TurnPage or closing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TbBookManager : TbBasic
{
    /// <summary>
    /// Sizes the duplicate counter in InvalidatePageList (m_iTotalPage + 3 slots) and is the least
    /// number of distinct pages a drawn page order must contain.
    /// </summary>
    public int
        m_iTotalPage = 7;

    public GameObject
        m_goPageHolder;

	/// <summary>
	/// Static, so the subscription list is shared by every instance; the BookState setter invokes
	/// it with the state it just stored.
	/// </summary>
	public delegate void ChangeBookStateHandler(TBBOOK_STATE curState);
	public static ChangeBookStateHandler
		OnChangeBookState;

	/// <summary>
	/// Assigning this field directly, as Update and StartPage do in places, changes the state
	/// without raising OnChangeBookState; only the BookState setter runs the handler.
	/// </summary>
	[SerializeField]
	private TBBOOK_STATE
		m_bookState;

	/// <summary>
	/// The setter stores first and then raises the event, so handlers read the new state. For
	/// example, TurnPage setting TBS_PAGING runs On_ChangeBookState before TurnPage returns.
	/// </summary>
	public TBBOOK_STATE BookState
	{
		get{return m_bookState;}
		set
		{
			m_bookState = value;

			if( OnChangeBookState != null )
				OnChangeBookState(m_bookState);
		}
	}

	/// <summary>
	/// Reads m_sceneAnim, which only PageAnimation assigns, so it needs a page scene animation to
	/// have been found first; CheckSceneAnim returns false instead when there is none.
	/// </summary>
	public bool SceneAnimPlaying
	{
		get{ return m_sceneAnim.isPlaying; }
	}
	
	public GameObject
		m_goBook;	// book prefab
	
	public GameObject
		m_worldMap;

    /// <summary>
    /// Key of a '/'-separated string holding m_iNumOfPreference integers: slot 0 is the current
    /// page and slot n is page n's stored count, with -1 meaning never reached.
    /// </summary>
    private readonly string
        m_strPagePreferenceName        = "PagePreference";
    /// <summary>
    /// Key whose presence with a value other than -1 marks that the last page was reached.
    /// </summary>
    private readonly string
        m_strLastPagePreferenceName    = "LastPage";
    /// <summary>
    /// With 10 slots, pages 1 to 9 have their own slot; page 10 fails every "&lt;
    /// m_iNumOfPreference" check, so its values are never stored and reads return -1.
    /// </summary>
    private readonly int
        m_iNumOfPreference             = 10;

    private Animation
        m_bookAnim;

	private Animation
		m_sceneAnim;
	
	/// <summary>
	/// m_fAnimTime is the length of the book clip started last, and Update adds Time.deltaTime to
	/// m_fTime only while in TBS_PAGING; a turn finishes on the first frame m_fTime exceeds
	/// m_fAnimTime.
	/// </summary>
	private float
		m_fAnimTime,	// book animation time
		m_fTime;	// animation playback time
	
	/// <summary>
	/// m_bOpen stays false until the opening clip has finished in Update. m_bContinuePage makes the
	/// next turn rebuild the current page instead of the following one, and makes the opening show
	/// the current page's textures.
	/// </summary>
	private bool
		m_bOpen,	// whether book open or not
		m_bContinuePage;	// continue to open
	
	/// <summary>
	/// Set by NextPage and PrevPage to let Update's paging block run, and cleared when the turn
	/// animation finishes.
	/// </summary>
	[SerializeField]
	private bool
		m_bPaging;		// whether page turn
	
	/// <summary>
	/// Set to true only by a successful InvalidatePageList; Init resets it.
	/// </summary>
	public bool
		m_bIsPageOrderDecided;

	/// <summary>
	/// While this is false and the book is closed in TBS_PAGING, Update creates page 1; the IsOpen
	/// setter keeps it equal to m_bOpen.
	/// </summary>
	private bool
		m_bFirstPageCreated;
	
	/// <summary>
	/// Guards Update so it builds at most one page per turn; CreatePage sets it, and StartPage,
	/// GoToPage and SkipPage clear it.
	/// </summary>
	[SerializeField]
	private bool
		m_bPageCreated;		// whether page created

    /// <summary>
    /// m_bPageEnd chooses DeletePage's path: true turns to another page, false closes the book.
    /// m_bCloseBookForLite is set by CloseBook and cleared by Update once the close clip stops.
    /// </summary>
    private bool
        m_bPageEnd,
        m_bCloseBookForLite;

	private GameObject
		m_mapObject;	// map prefab
	
	private GameObject
		m_sceneMapObject;	// current map prefab
	
	/// <summary>
	/// Indexed by page number minus one, so page 1 uses entry 0; its length is LastPageNumber.
	/// </summary>
	public GameObject[]
		m_pageSceneMapPrefabs;	// page map
	
	/// <summary>
	/// Tab number hit last by GetUserSelectedPageList, or -1 before any hit; a hit on the same tab
	/// again is not recorded twice in a row.
	/// </summary>
	public int
		m_iSelectedPageIndex;	// current selected page index

    /// <summary>
    /// Layout follows m_strPagePreferenceName: slot 0 the current page, slots 1 to 9 per-page
    /// values.
    /// </summary>
    private int[]
        m_iPagePreference;
	
	/// <summary>
	/// Init appends 1 to 10 so the book pages in order by default. Update searches it for the entry
	/// after m_iCurPage, and NextPage treats m_iCurPage equal to its Count as the end of the book.
	/// </summary>
	public List<int>
		m_userSelectedPageIndexList;	// user selected page index list

    /// <summary>
    /// Null before the first scene hit; GetUserSelectedSceneList compares each hit's name with it
    /// so one scene is not added twice in a row.
    /// </summary>
    public string
		m_sSelectedSceneName;	// current selected scene name
	
	// pageList
	private List<TbPage> 
		m_pageList;

    /// <summary>
    /// Setting IsOpen also sets m_bFirstPageCreated to the same value, so closing the book (IsOpen
    /// = false) makes the next opening create page 1 again.
    /// </summary>
    public bool IsOpen
	{
		set
		{
			m_bOpen = value;
			m_bFirstPageCreated = m_bOpen;
		}
		get{return m_bOpen;}
	}

    public bool PageEnd
    {
        set{ m_bPageEnd = value; }
        get{ return m_bPageEnd; }
    }

    public GameObject SceneObject
    {
        set{ m_sceneMapObject = value; }
        get{ return m_sceneMapObject; }
    }

	private GameObject[]
		m_pageObjectList;

	private GameObject[]
		m_sceneObjectList;

	//current page
	private int
		m_iCurPage;

	//current page's script
	private TbPage
		m_curPageScript;

	/// <summary>
	/// -1 while no page is shown; Init and the exit path of DeletePage set it so.
	/// </summary>
	public int CurPage
	{
		set{ m_iCurPage = value; }
		get{ return  m_iCurPage; }
	}

	public TbPage CurPageScrt
	{
		set{ m_curPageScript = value; }
		get{ return m_curPageScript; }
	}

	private TbManual
		m_manual;
	
	public TbCamera
		m_pageEndCamera,
		m_pageStartCamera;
	
	/// <summary>
	/// Init takes material slots 1 and 2 of this renderer as the faces behind and ahead of the
	/// turning page, so it needs at least three materials.
	/// </summary>
	public SkinnedMeshRenderer
		m_skinnedMeshRendererPage;
	
	private Material
		m_prevPage,
		m_nextPage;
	
	/// <summary>
	/// Chosen by TurnPage and read by On_ChangeBookState to pick the reversed paging clip; cleared
	/// when a turn finishes.
	/// </summary>
	private bool 
		m_bBackward;
	public bool
		m_bToTitle;	// it set up true when player press to Go Title button. 
	
	/// <summary>
	/// Indexed by page number minus one; CreatePage instantiates an entry only for pages 1 to 6 and
	/// 8.
	/// </summary>
	public List<GameObject>
		m_illustSceneList;

	public List<AudioClip>
		m_pageBGMLIst;

    /// <summary>
    /// Loaded from the LastPage key at start and set by SetAliceSawLastPage.
    /// </summary>
    public bool DidAliceGoToLastPage
    {
        get
        {
            return m_bWentLastPage;
        }
    }
	
	private bool
		m_bWentLastPage;


    /// <summary>
    /// Update compares m_iCurPage with this to detect that the last page has been reached.
    /// </summary>
    public int LastPageNumber
    {
        get { return m_pageSceneMapPrefabs.Length; }
    }
	
	/// <summary>
	/// Target page of a pending jump, -1 before any jump; set together with m_bGoToPage by
	/// GoToPage.
	/// </summary>
	private int
		m_iGoToPage = -1;
	
	private bool
		m_bGoToPage;
	
	/// <summary>
	/// Set when NextPage plays the close clip on the final page; CreatePage clears it.
	/// </summary>
	private bool
		m_bEndOfBook;
	
	public bool IsEndBook
	{
		get{ return m_bEndOfBook; }
	}
	
	// Use this for initialization
	void Start () 
	{
		// All setup runs in Init, so the manager is ready from its first frame.
		Init ();
	}

	/// <summary>
	/// Copies page, character and illustration prefabs from the page holder into this manager and
	/// the resource manager, rebinds their shaders and fonts, and flags the download as done; it
	/// does nothing when no holder is assigned. The holder's arrays must be at least as long as the
	/// arrays filled here.
	/// </summary>
	public void ConnectAssetBundle()
	{
		if(m_goPageHolder)
		{
			TbPageHolder prefabHolder = m_goPageHolder.GetComponent<TbPageHolder>();

			for(int i= 0; i < m_pageSceneMapPrefabs.Length; i++)
			{
				m_pageSceneMapPrefabs[i] = prefabHolder.m_PagePrefabArry[i];
			}

			for (int i = 0; i < TbResourceManager.ResourceManager.m_goPrefabCharacterList.Count; i++)
			{
				TbResourceManager.ResourceManager.m_goPrefabCharacterList[i] = prefabHolder.m_CharacterPrefabArry[i];	
			}

			// Illustration slots 7 to 10 all take holder entry 6. CreatePage only instantiates
			// illustrations for pages 1 to 6 and 8, so page 8 (slot 7) is the only one of these
			// that uses it.
			m_illustSceneList[0] = prefabHolder.m_2DIllustPrefabArry[0];
            m_illustSceneList[1] = prefabHolder.m_2DIllustPrefabArry[1];
            m_illustSceneList[2] = prefabHolder.m_2DIllustPrefabArry[2];
            m_illustSceneList[3] = prefabHolder.m_2DIllustPrefabArry[3];
            m_illustSceneList[4] = prefabHolder.m_2DIllustPrefabArry[4];
            m_illustSceneList[5] = prefabHolder.m_2DIllustPrefabArry[5];
            m_illustSceneList[6] = prefabHolder.m_2DIllustPrefabArry[6];
            m_illustSceneList[7] = prefabHolder.m_2DIllustPrefabArry[6];
            m_illustSceneList[8] = prefabHolder.m_2DIllustPrefabArry[6];
            m_illustSceneList[9] = prefabHolder.m_2DIllustPrefabArry[6];

			if(prefabHolder.m_mapPrefab != null)
			{
				TbResourceManager.ResourceManager.SetWonderLandMapResource(prefabHolder.m_mapPrefab);
			}

			// Runs after all copies so it walks the prefabs just taken from the holder.
			ReassembleBundles();

			TbWorldManager.WorldManager.m_bAssetBundleDownloaded = true;
		}
	}

	/// <summary>
	/// Replaces each material's shader with the one Shader.Find returns for the same name, on page
	/// prefabs, character prefabs and illustrations, and reloads the fonts of the illustrations'
	/// text meshes. Each of the three loops stops at its first null entry, so entries after a gap
	/// are left as they are.
	/// </summary>
	private void ReassembleBundles()
	{
		for(int i = 0; i < m_pageSceneMapPrefabs.Length; i++)
		{
			if(m_pageSceneMapPrefabs[i] == null)
				break;

			Renderer[] renderers = m_pageSceneMapPrefabs[i].GetComponentsInChildren<Renderer>(true);
			for(int j = 0; j < renderers.Length; j++)
			{
				foreach(Material m in renderers[j].sharedMaterials)
				{
					if (m != null)
					{
						m.shader = Shader.Find(m.shader.name);
					}
				}
			}

			ParticleSystem[] particles = m_pageSceneMapPrefabs[i].GetComponentsInChildren<ParticleSystem>(true);	
			for(int j = 0; j < particles.Length; j++)
			{
				// Particle systems go through renderer.material, which gives each renderer its own
				// material instance, instead of the sharedMaterials used above.
				particles[j].renderer.material.shader = Shader.Find(particles[j].renderer.material.shader.name);
			}
		}

		for(int i = 0; i < TbResourceManager.ResourceManager.m_goPrefabCharacterList.Count; i++)
		{
			if(TbResourceManager.ResourceManager.m_goPrefabCharacterList[i] == null)
				break;

			var renderers = TbResourceManager.ResourceManager.m_goPrefabCharacterList[i].GetComponentsInChildren<Renderer>(true);
			for(int m = 0; m < renderers.Length; m++)
			{
				foreach(Material _material in renderers[m].sharedMaterials)
				{
					if(_material != null)
					{
                            _material.shader = Shader.Find(_material.shader.name);
					}
				}
			}

		}

		for(int i = 0; i < m_illustSceneList.Count; i++)
		{
			if(m_illustSceneList[i] == null)
				break;

			var renderers = m_illustSceneList[i].GetComponentsInChildren<Renderer>(true);
			for(int j = 0; j < renderers.Length; j++)
			{
				foreach(Material m in renderers[j].sharedMaterials)
				{
					if(m != null)
					{
						m.shader = Shader.Find(m.shader.name);
					}
				}
			}

			var fonts = m_illustSceneList[i].GetComponentsInChildren<TextMesh>(true);
			string FontPath;
			// The font resource is chosen by the resource manager's Korean flag; each text mesh's
			// renderer then takes the font's material so its glyphs draw from that font's texture.
			if(TbResourceManager.ResourceManager.m_bIsKorean)
				FontPath		= "TbFont/NANOOMMYUNGJOBold";
			else
				FontPath		= "TbFont/CharisSILI";

			foreach(TextMesh fnt in fonts)
			{
				Font _fnt	= (Font)Resources.Load(FontPath);
				fnt.font	= _fnt;
				fnt.renderer.material = _fnt.material;
			}
		}
	}

	// Update is called once per frame
	void Update () 
	{
		TbTestText.SetText("m_bPageEnd : " + m_bPageEnd, 0);
		TbTestText.SetText("m_bookState : " + m_bookState, 1);
		TbTestText.SetText("CurrentPage : " + m_iCurPage + " Page", 2);
		TbTestText.SetText("Camera State : " + WorldManager.CameraManager.CameraState, 3);
		TbTestText.SetText("BookState : " + WorldManager.BookManager.BookState, 4);
		TbTestText.SetText("m_bookAnime : " + m_bookAnim.isPlaying, 5);

		// Two blocks share this state: the first finishes an opening of the closed book, the
		// second builds the next page and finishes a page turn.
		if (m_bookState == TBBOOK_STATE.TBS_PAGING) 	// paging...
		{
            // if book is close now
            if (m_bOpen == false)
            {
                // This branch runs before the paging block below in the same frame. CreatePage
                // sets m_bPageCreated and sets m_iCurPage to 1, so the paging block does not build
                // a second page this frame. A map jump back to page 1 ends here.
                if (m_bFirstPageCreated == false)	// create first Page
                {
                    CreatePage(1);
                    m_bFirstPageCreated = true;
                    m_bGoToPage = false;
                }
                else
                    // when finish
                    if (m_fTime > m_fAnimTime)
                    {
                        // Records the page as current and marks it visited before saving, so the
                        // saved string matches what is shown.
                        SetCurrentPagePreference(m_iCurPage);
                        if(LastPageNumber == m_iCurPage)
                        {
                            SetAliceSawLastPage();
                        }
                        WritePagePreference();
                        // Sets the field rather than IsOpen, so m_bFirstPageCreated stays true;
                        // assigning m_bookState directly also skips OnChangeBookState.
                        m_bOpen = true;
                        m_bookState = TBBOOK_STATE.TBS_GAME;
                        m_curPageScript.ShowIllustScene();
                        WorldManager.TitleManager.Room.transform.FindChild("spot").gameObject.SetActive(false);					
                    }
			}

			// if m_bPaging is true
			if(m_bPaging)
			{
				// Zero entries are skipped. In jump mode only the target page is built; otherwise
				// the entry equal to m_iCurPage is found and the entry after it is built, or the
				// same one when continuing. Example: list 1 to 10 with m_iCurPage 3 builds page 4.
				if(m_bPageCreated == false)
				{
					for(int i = 0; i < m_userSelectedPageIndexList.Count; i++)
					{
						if(m_userSelectedPageIndexList[i] != 0)
						{
							if (m_bGoToPage) 
							{
								if (m_userSelectedPageIndexList[i] == m_iGoToPage)
								{
									CreatePage(m_userSelectedPageIndexList[i]);
									m_bGoToPage = false;
									m_iCurPage = m_iGoToPage;
									break;
								}
							} 
							else 
							{
								// Excluding the last index keeps i + 1 inside the list; at the
								// last entry NextPage closes the book instead.
								if(m_userSelectedPageIndexList[i] == m_iCurPage && i != m_userSelectedPageIndexList.Count-1)
								{
									if(m_bContinuePage)
									{
										CreatePage(m_userSelectedPageIndexList[i]);
									}
									else
									{
										CreatePage(m_userSelectedPageIndexList[i+1]);
									}

									break;
								}
							}
						}
					}
				}
				
				// The page-turn clip has run its length, so the new page is recorded as current
				// and saved.
				if(m_fTime > m_fAnimTime)
				{
					SetCurrentPagePreference(m_iCurPage);
                    if(LastPageNumber == m_iCurPage)
                    {
                        SetAliceSawLastPage();
                    }
                    WritePagePreference();
                    // Story Scene illust Scene
                    if(m_iCurPage != 7 && m_iCurPage != 9 && m_iCurPage != 10)
                    {
                        m_curPageScript.ShowIllustScene();
                    }
					Debug.Log("pageNum: " + m_iCurPage);
					m_bookState = TBBOOK_STATE.TBS_GAME;

					Debug.Log("story Scene");
					m_bPaging = false;
					m_bBackward = false;

					if(m_iCurPage == 7 || m_iCurPage == 9 || m_iCurPage == 10)
						StartPage();
				}
			}

			// Advances only while paging, after the checks, so a turn ends at least one frame
			// after its clip started.
			m_fTime += Time.deltaTime;
		}

		// Once the reversed opening clip has stopped, the world returns to the title. Setting
		// TBS_INITIAL through the setter raises the event, but On_ChangeBookState has no branch
		// for that state.
		if(m_bookState == TBBOOK_STATE.TBS_CLOSE)
		{
			if(m_bookAnim.isPlaying == false && m_bOpen == false)
			{
				WorldManager.WorldState = TBWORLD_STATE.TWS_TITLE;

				if(TbResourceManager.ResourceManager.m_bIsLiteVersion == false)
				{
					WorldManager.TitleManager.StartTitle(true);
				}

				BookState = TBBOOK_STATE.TBS_INITIAL;
			}
		}

		// Waits for the close clip started by CloseBook to stop, then shows the buy-full-version
		// UI once.
		if(m_bCloseBookForLite)
		{
			if(m_bookAnim.isPlaying == false)
			{
				WorldManager.UIManager.SetActiveBuyFullVersion(true);
				m_bCloseBookForLite = false;
			}
		}
	}

	/// <summary>
	/// Resets the book to its closed, unpaged state, points the page faces at the first two page
	/// textures, creates the manual child, appends the default page order and loads saved
	/// preferences. m_goBook must carry an Animation and the resource manager must hold at least
	/// two page textures.
	/// </summary>
	public override void Init()
	{
        m_bookAnim          = m_goBook.GetComponent<Animation>();
		m_bookState			= TBBOOK_STATE.TBS_INITIAL;
        m_pageList          = new List<TbPage>();

		// Each call to Init adds one more subscription to the static delegate.
		OnChangeBookState 	+= On_ChangeBookState;

		m_bInitialized		= true;	// complete initialize

		m_bIsPageOrderDecided	= false;
		m_bFirstPageCreated		= false;
		m_bPageEnd = false;
		m_iSelectedPageIndex	= -1;
		m_iCurPage				= -1;
		// Renderer.materials returns this renderer's own material instances, so the texture
		// changes below affect only this page mesh.
		m_prevPage				= m_skinnedMeshRendererPage.materials[1];
		m_nextPage				= m_skinnedMeshRendererPage.materials[2];

		m_prevPage.mainTexture	= TbResourceManager.ResourceManager.m_pageTexture[0];
		m_nextPage.mainTexture	= TbResourceManager.ResourceManager.m_pageTexture[1];


		// Without a page holder the map resource is set to null here instead of in
		// ConnectAssetBundle.
		if(m_goPageHolder == null)
		{
			TbResourceManager.ResourceManager.SetWonderLandMapResource(null);
		}

		// add Manual class
		m_manual = new GameObject("Manual", typeof(TbManual)).GetComponent< TbManual >();
		m_manual.gameObject.transform.parent = this.transform;
		
		m_userSelectedPageIndexList.Add (1);
		m_userSelectedPageIndexList.Add (2);
		m_userSelectedPageIndexList.Add (3);
		m_userSelectedPageIndexList.Add (4);
		m_userSelectedPageIndexList.Add (5);
		m_userSelectedPageIndexList.Add (6);
		m_userSelectedPageIndexList.Add (7);
		m_userSelectedPageIndexList.Add (8);
		m_userSelectedPageIndexList.Add (9);
		m_userSelectedPageIndexList.Add (10);

        // Needs to run after the fields above are set, since it fills m_iPagePreference and
        // m_bWentLastPage.
        InitializePagePreference();

		m_bInitialized		= true;	// complete initialize
	}
	
	/// <summary>
	/// Runs synchronously inside the BookState setter. Paging either opens the closed book or turns
	/// a page forward or backward, TBS_DRAWING starts sketch path mode, and TBS_CLOSE plays the
	/// opening clip in reverse.
	/// </summary>
	private void On_ChangeBookState( TBBOOK_STATE curState )
	{
		Debug.Log("Change Book State");

		if( curState == TBBOOK_STATE.TBS_PAGING )
		{
			// book open
			if(m_bOpen == false)
			{
				WorldManager.SoundManager.Play("EFX_02", false);

                // Update compares m_fTime with this length to know when the opening has finished.
                m_fAnimTime              = m_bookAnim["open"].length;
                m_bookAnim["open"].normalizedTime    = 0.0f;
                m_bookAnim["open"].speed             = 1.0f;
				m_bookAnim.Play();
				
				Debug.Log("Play book opening");
				
				if(m_bContinuePage)
				{
					m_bContinuePage = false;

					// Shows the faces around the current page: with m_iCurPage 4, textures 3 and
					// 4, so m_iCurPage must be at least 1.
					m_prevPage.mainTexture = TbResourceManager.ResourceManager.m_pageTexture[m_iCurPage-1];
					m_nextPage.mainTexture = TbResourceManager.ResourceManager.m_pageTexture[m_iCurPage];
				}
				else
				{
					Debug.Log("A");
					// A fresh opening shows the first two page textures, matching page 1, which
					// Update creates next.
					m_prevPage.mainTexture = TbResourceManager.ResourceManager.m_pageTexture[0];
					m_nextPage.mainTexture = TbResourceManager.ResourceManager.m_pageTexture[1];
				}
			}
			// paging
			else
			{
				WorldManager.SoundManager.Play("EFX_04", false);
				Debug.Log("Paging");

				if(m_bBackward == false)
				{
					// NextPage runs first because it decides between the close and paging clips;
					// it does not change m_iCurPage, so the textures below are those around the
					// current page (with m_iCurPage 3: textures 2 and 3).
					NextPage();

					if(m_bGoToPage == false)
					{
						m_prevPage.mainTexture = TbResourceManager.ResourceManager.m_pageTexture[m_iCurPage - 1];
					
						if(TbResourceManager.ResourceManager.m_pageTexture.Count > m_iCurPage)
						{
							m_nextPage.mainTexture = TbResourceManager.ResourceManager.m_pageTexture[m_iCurPage];
						}
					}
					else
					{
						// In jump mode the face ahead shows the target's texture: a jump to page 6
						// uses texture 5, if that many textures exist.
						m_prevPage.mainTexture = TbResourceManager.ResourceManager.m_pageTexture[m_iCurPage - 1];
					
						if(TbResourceManager.ResourceManager.m_pageTexture.Count > m_iGoToPage-1)
						{
							m_nextPage.mainTexture = TbResourceManager.ResourceManager.m_pageTexture[m_iGoToPage-1];
						}

					}
				}
				// when player want to go back
				else
				{
					// TurnPage already refuses to go back from page 1, so this check only matters
					// for other callers.
					if(m_iCurPage > 1)
					{	
						if(m_bGoToPage == false)
						{

							// With m_iCurPage 5 this shows textures 3 and 4; PrevPage then lowers
							// m_iCurPage to 3 and Update builds page 4.
							m_prevPage.mainTexture = TbResourceManager.ResourceManager.m_pageTexture[m_iCurPage - 2];
							m_nextPage.mainTexture = TbResourceManager.ResourceManager.m_pageTexture[m_iCurPage - 1];	
						}
						else
						{
							m_prevPage.mainTexture = TbResourceManager.ResourceManager.m_pageTexture[m_iGoToPage-1];
							m_nextPage.mainTexture = TbResourceManager.ResourceManager.m_pageTexture[m_iCurPage - 1];	
							
						}
							
						// Called after the textures are chosen because it changes m_iCurPage.
						PrevPage();
					}
				}
			}
		}
		// drawing load
		else if(curState == TBBOOK_STATE.TBS_DRAWING)
		{
			WorldManager.SketchManager.SketchState = TBSKETCH_STATE.TSS_PATH;
		}
		else if(curState == TBBOOK_STATE.TBS_CLOSE)
		{
			if(m_bookAnim["open"] != null)
			{
                Debug.Log("Book Close Start");
                // Closing plays the "open" clip backwards from its end instead of a separate clip.
                m_bookAnim["open"].normalizedTime    = 1.0f;
                m_bookAnim["open"].speed             = -1.0f;
                m_bookAnim.Play("open");

				// IsOpen also clears m_bFirstPageCreated, so the next opening starts again from
				// page 1.
				IsOpen = false;
			}
		}
	}

	/// <summary>
	/// Instantiates the page prefab for a 1-based page index, attaches a TbPage to it, parents it
	/// under this manager and makes it current; index 0 does nothing. For example CreatePage(8)
	/// uses prefab 7 and illustration 7, while page 7 and pages from 9 get no illustration. The
	/// scene is hidden until StartPage shows it.
	/// </summary>
	private void CreatePage(int iPageIndex)
	{
		Debug.Log("CreatePage: ");
		if (iPageIndex != 0)
		{
			Debug.Log("Page " + iPageIndex + " is created");
			
			m_bEndOfBook = false;

			// create Page
			m_sceneMapObject	= Instantiate(m_pageSceneMapPrefabs[iPageIndex-1]) as GameObject;
			TbPage _page					= m_sceneMapObject.AddComponent<TbPage>();
			_page.transform.parent	= this.transform;
			m_curPageScript					= _page;
			
			// set scene illust scene
			if(iPageIndex != 7 && iPageIndex < 9)
			{
				_page.SetIllustScene(((GameObject)Instantiate(m_illustSceneList[iPageIndex-1])).GetComponent<TbIllustSceneA>());
			}

			m_iCurPage						= iPageIndex;

			_page.SetIndex(m_iCurPage);

			// m_pageList grows by one per created page; DeletePage removes an entry only when
			// leaving page 1.
			m_pageList.Add(_page);
			
			m_bPageCreated = true;
			m_bPageEnd = false;
			
			// create sketch Obj
            SetVisibleSceneObject(false);
		}
	}

	/// <summary>
	/// Casts a ray from the current camera through a screen position against each page tab's
	/// collider. A tab's number is the text after the first '_' in its object name, so a name such
	/// as X_4 yields 4; the name needs an underscore followed by digits, or the split or conversion
	/// throws.
	/// </summary>
	public void GetUserSelectedPageList( Vector3 position )
	{
		Ray ray = TbWorldManager.WorldManager.CameraManager.CurrentCamera.ScreenPointToRay(position);
		RaycastHit hit;
		
		for(int i = 0; i < m_pageObjectList.Length; i++ )
		{
			if(m_pageObjectList[i].collider.Raycast(ray, out hit, Mathf.Infinity))
			{
				string[] _pageNum = m_pageObjectList[i].name.Split('_');
				int _tabNum = System.Convert.ToInt32(_pageNum[1]);
				
				// Appends only on a change of tab, so dragging over one tab records it once per
				// entry into it.
				if(m_iSelectedPageIndex == -1)
				{
					m_iSelectedPageIndex = _tabNum;
					m_userSelectedPageIndexList.Add(_tabNum);
					Debug.Log("current page : " + m_iSelectedPageIndex);
				}
				// not equal previous selected page
				// general scene
				else if(m_iSelectedPageIndex != _tabNum)
				{
					m_iSelectedPageIndex = _tabNum;
					m_userSelectedPageIndexList.Add(_tabNum);
				}
			}
		}
	}

    public void SetPageObjects(int iIndex)
    {
        m_pageList[iIndex].GetComponent<TbPage>().SetPageObjectInMap( iIndex );	// initial page set
    }
	
	/// <summary>
	/// Invalidates the page list.
	/// </summary>
	/// <returns><c>true</c>, if page list was invalidated, <c>false</c> otherwise.</returns>
	/// <param name="pageList">Page list.</param>
	/// <param name="iMaxDuplicate">I max duplicate.</param>
	public bool InvalidatePageList( List<int> pageList, int iMaxDuplicate )
	{
		if(pageList == null || pageList.Count == 0)
		{
			return false;
		}
		
		if(pageList[0] != 3)
		{
			Debug.Log("Please start drawing from first Page");
			m_userSelectedPageIndexList.Clear();
			return false;
		}
		
		if(pageList[pageList.Count-1] != 9)
		{
			Debug.Log("Please end drawing on last Page");
			m_userSelectedPageIndexList.Clear();
			return false;
		}
	
		List<int>
			newPageList	= new List<int>();
		bool
			bIsSame		= false; 
		
		// Indexed by page number: the pages run from 3 to m_iTotalPage + 2 (9).
		int[]
			numOfunique	= new int[m_iTotalPage + 3];
		
		for(int i = 0; i < numOfunique.Length; i++) 
		{
			numOfunique[i] = 0;
		}
		
		// Keeps the first occurrence of each page and counts each later repeat in numOfunique at
		// that page's number, so page values must stay below m_iTotalPage + 3.
		for(int i = 0; i < pageList.Count; i++)
		{
			if(newPageList.Count == 0)
			{
				newPageList.Add(pageList[i]);
			}
			else
			{
				for(int j = 0; j < newPageList.Count; j++)
				{
					if(pageList[i] == newPageList[j])
					{
						bIsSame = true;
						Debug.Log("pageList " + i + " is " + pageList[i]);
						// Counts repeats, not occurrences: a page drawn twice has a count of 1.
						numOfunique[pageList[i]]++;
					}
				}
				
				if(!bIsSame)
				{
					newPageList.Add(pageList[i]);
				}
				else
					bIsSame = false ;
			}
		}
		
		// The raw list can end at 9 while 9 also appeared earlier; then the last 9 is a repeat and
		// the kept list ends elsewhere, as with [3,9,4,5,6,7,8,9], which keeps [3,9,4,5,6,7,8].
		if(newPageList[newPageList.Count-1] != 9)
		{
			Debug.Log("The last page is on the middle of list, please try again");
			m_userSelectedPageIndexList.Clear();
			return false;
		}
		
		for(int i = 0; i < numOfunique.Length; i++)
		{
			// With iMaxDuplicate 2, a page drawn three times (count 2) rejects the order.
			if(numOfunique[i] >= iMaxDuplicate)
			{
				Debug.Log("Too many duplicates, please draw again");
				m_userSelectedPageIndexList.Clear();
				return false;
			}
		}
		
		if(newPageList.Count < m_iTotalPage)
		{
			Debug.Log("Please drawing path through all pages");
			m_userSelectedPageIndexList.Clear();
			return false;
		}

		m_bIsPageOrderDecided = true;

		m_userSelectedPageIndexList.Clear();
		// Clear empties the old list object; the field then refers to the kept order.
		m_userSelectedPageIndexList = newPageList;

		return true;
	}
	
	/// <summary>
	/// Gets the user selected scene list.
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="bStart">If set to <c>true</c> b start.</param>
	public void GetUserSelectedSceneList( Vector3 position, bool bStart = false)
	{
        Ray ray = WorldManager.CameraManager.CurrentCamera.ScreenPointToRay(position);
		RaycastHit hit;

		for(int i = 0; i < m_sceneObjectList.Length; i++ )
		{
			if(m_sceneObjectList[i].collider.Raycast(ray, out hit, Mathf.Infinity))
			{
				// for general scenes
				string _sceneName = m_sceneObjectList[i].name;
				
				if(m_sSelectedSceneName == null)
				{
						m_curPageScript.AddScene(_sceneName);

						m_sSelectedSceneName = m_sceneObjectList[i].name;
						Debug.Log("current scene : " + m_sceneObjectList[i].name);
				}
				// not equal previous selected scene
				// general scene
                else if (m_sSelectedSceneName != m_sceneObjectList[i].name)
				{
                    m_curPageScript.AddScene(_sceneName);

                    m_sSelectedSceneName = m_sceneObjectList[i].name;
                    Debug.Log("current scene : " + m_sceneObjectList[i].name);
				}
			}
		}
	}

    /// <summary>
    /// Clears m_bPageCreated so a later turn can build a page, then attaches the current page's
    /// game event component to its event child. It shows the page scene and plays its animation,
    /// and moves the book to TBS_GAME for a single-event page or to TBS_DRAWING, which puts the
    /// sketch manager in path mode.
    /// </summary>
    public void StartPage()
    {
        m_bPageCreated = false;


        switch (m_iCurPage)
        {
            case 1:
                Debug.Log("Tutorial Game");
            {
                // Page 1 and page 4 look for a child named "Event_01"; pages 2 and 5 to 8 differ
                // as written, and FindChild returns null when the name is absent.
                GameObject _evtObj              = m_sceneMapObject.transform.FindChild("Event_01").gameObject;
                
                TbTutorialGame _evtScrt         = _evtObj.AddComponent<TbTutorialGame>();
                _evtScrt.m_goEvent              = _evtObj;

                m_curPageScript.m_currentEvent  = _evtScrt;
                m_curPageScript.SetNPCToMap();
                break;
            }
            case 2:
            {
                GameObject _evtObj                  = m_sceneMapObject.transform.FindChild("Event_1").gameObject;
                m_curPageScript.m_currentEvent      = _evtObj.AddComponent<TbCaveGame>();
                break;
            }
            case 3:
                // Page 3 has no event; it hides the current character, whom DeletePage shows
                // again.
                WorldManager.CharacterManager.CurCharacter.gameObject.SetActive(false);
                break;
            case 4:
                Debug.Log("Cocus Racing Game");
            {
                GameObject _evtObj                  = m_sceneMapObject.transform.FindChild("Event_01"
                    ).gameObject;
                TbCaucusGame _evtScrt               = _evtObj.AddComponent<TbCaucusGame>();
                _evtScrt.m_goEvent                  = _evtObj;

                m_curPageScript.m_currentEvent      = _evtScrt;

                break;
            }
            case 5:
                Debug.Log("Larva Game");
            {
                GameObject _evtObj                  = m_sceneMapObject.transform.FindChild("Event_01").gameObject;
                
                TbLarvaGame _evtScrt                = _evtObj.AddComponent<TbLarvaGame>();
                
                m_curPageScript.m_currentEvent      = _evtScrt;
                break;
            }
            case 6:
                Debug.Log("Slicing Game");
            {
                GameObject _evtObj                  = m_sceneMapObject.transform.FindChild("Event_1").gameObject;
                
                TbChefGame _evtScrt                 = _evtObj.AddComponent<TbChefGame>();
                
                m_curPageScript.m_currentEvent      = _evtScrt;
                break;
            }
            case 7:
                Debug.Log("Rhythm Game");
            {
                GameObject _evtObj                  = m_sceneMapObject.transform.FindChild("Event_1").gameObject;
                
                TbCheshireCatGame _evtScrt          = _evtObj.AddComponent<TbCheshireCatGame>();
                
                m_curPageScript.m_currentEvent      = _evtScrt;

                m_curPageScript.SetEvent("StoryMove_start");
                break;
            }
            case 8:
                Debug.Log("Croquet game");
            {
                GameObject _evtObj                  = m_sceneMapObject.transform.FindChild("Event_1").gameObject;
                TbCroquetGameNew _evtScrt           = _evtObj.AddComponent<TbCroquetGameNew>();
                
                m_curPageScript.m_currentEvent      = _evtScrt;
                break;
            }
            case 9:
                m_curPageScript.SetEvent("StoryMove_start");
                break;
            case 10:
                m_curPageScript.SetEvent("StoryMove_start");
                break;
        }


        if (m_iCurPage > 0)
        {
            SetVisibleSceneObject(true);
            m_curPageScript.m_bStartCamera = true;

            // cocus race track
            if (m_iCurPage == 4)
            {
                // On page 4 the object tagged "Track" keeps its place in the scene but its
                // renderer is turned off.
                GameObject _goTrack = GameObject.FindWithTag("Track");
                if (_goTrack)
                {
                    Renderer _rTrack = _goTrack.GetComponent<Renderer>();
                    if (_rTrack)
                    {
                        _rTrack.enabled = false;
                    }
                }
            }
        }
        
        // start page
        if (m_curPageScript.PageProperty == PAGE_PROPERTY.SINGLE_EVENT_PAGE)
        {
            // Assigned directly, so On_ChangeBookState is not raised; the TBS_DRAWING branch goes
            // through the setter so sketch path mode starts.
            m_bookState = TBBOOK_STATE.TBS_GAME;
        }
        else
        {
            BookState = TBBOOK_STATE.TBS_DRAWING;
        }

        Debug.Log("drawing Scene");
    }

	/// <summary>
	/// Invalidates the scene list.
	/// </summary>
	/// <returns><c>true</c>, if scene list was invalidated, <c>false</c> otherwise.</returns>
	/// <param name="position">Position.</param>
	/// <param name="currenPage">Curren page.</param>
	public bool InvalidateSceneList( Vector3 position, TbPage currenPage )
	{
		// find last point
		GameObject _endPointObj = GameObject.Find("PageEnd");
		Ray ray = WorldManager.CameraManager.CurrentCamera.ScreenPointToRay(position);
		RaycastHit hit;
		
		// if player didn't end drawing line on the end, ignore current page
		if(_endPointObj.collider.Raycast(ray, out hit, 100.0f) == false)
		{
			Debug.Log ("Please end drawing on 'End' position");
			m_curPageScript.SceneList.Clear();
			return false;	// retry
		}
		
		// page scene check
		List<string> newPageList	= new List<string>();
		bool
			bIsSame		= false; 

		for(int i = 0; i < currenPage.SceneList.Count; i++)
		{
			if(newPageList.Count == 0)
			{
				newPageList.Add(currenPage.SceneList[i]);
			}
			else
			{
				for(int j = 0; j < newPageList.Count; j++)
				{
					if(currenPage.SceneList[i] == newPageList[j])
					{
						bIsSame = true;
					}
				}
				
				if(!bIsSame)
				{
					newPageList.Add(currenPage.SceneList[i]);
				}
				else
					bIsSame = false ;
			}
		}
		
		currenPage.SceneList = newPageList;

		return true;
	}

	/// <summary>
	/// Checks the hit start.
	/// </summary>
	/// <returns><c>true</c>, if hit start was checked, <c>false</c> otherwise.</returns>
	/// <param name="position">Position.</param>
	public bool CheckHitStart( Vector3 position )
	{
		// find last point
		GameObject _startPointObj = GameObject.Find("PageStart");
		Ray ray = WorldManager.CameraManager.CurrentCamera.ScreenPointToRay(position);
		RaycastHit hit;
		
		if(_startPointObj.collider.Raycast(ray, out hit, 100.0f))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Destroys the map and scene-map objects with their tab and scene objects, and nulls the
	/// references so a second call skips them.
	/// </summary>
	public void RemoveMapObjects()
	{
		if(m_mapObject != null)
		{
			Destroy(m_mapObject);
			for(int i = 0; i < m_pageObjectList.Length; i++)
			{
				Destroy(m_pageObjectList[i]);
			}

			m_mapObject = null;
		}
		
		if(m_sceneMapObject != null)
		{
			Destroy(m_sceneMapObject);
			if(m_sceneObjectList != null)
			{
				for(int i = 0; i < m_sceneObjectList.Length; i++)
				{
					Destroy(m_sceneObjectList[i]);
				}
			}
			m_sceneMapObject = null;
		}
	}

	/// <summary>
	/// Turns every MeshRenderer under the page scene on or off; showing also plays the scene's
	/// "start" clip, slower on page 1 (0.6) than on other pages (1.0).
	/// </summary>
	public void SetVisibleSceneObject(bool onVisible)
	{
		if(m_sceneMapObject != null)
		{
            MeshRenderer[] _renderer = m_sceneMapObject.transform.GetComponentsInChildren<MeshRenderer>();

            foreach (MeshRenderer _r in _renderer)
            {
                _r.renderer.enabled = onVisible;
            }
		}
		
		if(onVisible)
		{
			if(m_iCurPage == 1)
			{
				PageAnimation (0.6f);
			}
			else
			{
				PageAnimation (1.0f); 
			}
		}
	}
	
	public void PageAnimation(float fSpeed)
	{
		// The child name is "Scene_0" followed by the page number, so page 4 looks for "Scene_04"
		// and page 10 for "Scene_010".
		Transform sceneTransform	= m_sceneMapObject.transform.FindChild("Scene_0" + m_iCurPage );
		
		if(sceneTransform != null)
		{
			m_sceneAnim = sceneTransform.gameObject.GetComponent<Animation>();


            if (m_sceneAnim["start"] != null)
            {
                // A negative speed starts the clip at its end so it plays backwards to the start.
                if (fSpeed < 0.0f)
                {
                    m_sceneAnim["start"].normalizedTime = 1.0f;
                }
                m_sceneAnim["start"].speed = fSpeed;


                m_sceneAnim.Play("start");
            }
		}
	}

    public bool CheckSceneAnim()
    {
        if (m_sceneAnim == null)
        {
            return false;
        }
        else
        {
            return m_sceneAnim.isPlaying;
        }
    }

	/// <summary>
	/// With m_bPageEnd set, tears the page down with per-page cleanup and turns forward or back;
	/// otherwise it clears the page and closes the book, blanking both faces. Both paths clear the
	/// sketch line and delete characters through the world manager.
	/// </summary>
	public void DeletePage( bool bIsNext = true )
	{
		if(m_bPageEnd)
		{
			// page 1 is tutorial 
			if(m_iCurPage == 1)
			{
				Destroy(m_sceneMapObject);
				m_curPageScript = null;
				// For page 1 this removes index 0 of m_pageList.
				m_pageList.RemoveAt(CurPage-1);
				// Alice's trigger handler opens the race's board again only after another trigger
				// name; the next visit of page 1 starts from none.
				WorldManager.CharacterManager.CurCharacter.GetComponentInChildren<TbTriggerEventHandler>().Init();
			}
			else if(m_iCurPage == 3)
			{
				RemoveMapObjects();
				// StartPage hid the current character (Alice) on this page; she comes back with the page's end.
				WorldManager.CharacterManager.CurCharacter.gameObject.SetActive(true);
			}
			else if(m_iCurPage == 6)
			{
				if(m_curPageScript.m_currentEvent)
				{
					// Page 6's game is ended before its scene object is destroyed.
					m_curPageScript.m_currentEvent.GameOver(true);
				}

				Destroy(m_sceneMapObject);
			}
            else if(m_iCurPage == 7)
            {
                foreach(TbCharacter chara in WorldManager.CharacterManager.m_characterList)
                {
                    // Page 7 resets the scale of every listed character to 1.
                    chara.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                }

                Destroy(m_sceneMapObject);


            }
			else
			{
				Debug.Log ("Destroy Scene Object");
				Destroy(m_sceneMapObject);
			}
			
			// destroy line
			WorldManager.SketchManager.m_curSketchObjScrt.ClearLine();
			// destroy character
			WorldManager.CharacterManager.DeleteAllCharacter(false, true);

			if(bIsNext)
			{
				// TurnPage(false, true) on page 1 returns without turning, so going back from page
				// 1 only deletes it.
				TurnPage(false, false);
			}
			else
			{
				TurnPage(false, true);
			}
			
			WorldManager.SketchManager.SketchState = TBSKETCH_STATE.TSS_IDLE;
			m_bPageEnd = false;
			
			Debug.Log("Delete Page & Go to Next page");
		}
		// player want exit
		else
		{
			Debug.Log("To Title");
			Destroy(m_sceneMapObject);
		
			// destroy line
			WorldManager.SketchManager.m_curSketchObjScrt.ClearLine();
			// destroy character
			WorldManager.CharacterManager.DeleteAllCharacter(false, true);
			WorldManager.SketchManager.SketchState = TBSKETCH_STATE.TSS_IDLE;

			// book close
			BookState = TBBOOK_STATE.TBS_CLOSE;
			
			// Read before m_iCurPage is set to -1 below, since it indexes by the current page.
			Texture2D _blank = TbResourceManager.ResourceManager.m_pageTexture[m_iCurPage-1];
			m_nextPage.mainTexture	= _blank;
			m_prevPage.mainTexture	= _blank;
			
			m_iCurPage = -1;
		}
	}

	/// <summary>
	/// Refuses to go back from page 1. The flags are stored before BookState is set, because the
	/// setter runs On_ChangeBookState at once and that handler reads both.
	/// </summary>
	public void TurnPage( bool bContinue = false, bool bBackward = false )
	{
		// first page
		if(bBackward)
		{
			if(m_iCurPage == 1)
			{
				Debug.Log("first page");
				return;
			}
		}
		
		m_bContinuePage		= bContinue;
		m_bBackward			= bBackward;
		
		BookState = TBBOOK_STATE.TBS_PAGING;
	}

    /// <summary>
    /// Only the lite version closes the book here: the "close" clip plays and Update shows the
    /// purchase UI once it stops.
    /// </summary>
    public void CloseBook()
    {
        if (TbResourceManager.ResourceManager.m_bIsLiteVersion)
        {
            m_fAnimTime = m_bookAnim["close"].length;
            m_bookAnim["close"].time = 0.0f;
            m_bookAnim["close"].speed       = 1.0f;
            m_bookAnim.Play("close");

            m_fTime = 0.0f;

            m_bCloseBookForLite = true;
            // No next page comes to save the last page's mushrooms, so they are saved here.
            WritePagePreference();
        }
    }
	
	/// <summary>
	/// On the last entry of the page order (m_iCurPage equal to the list count, 10 by default) it
	/// plays "close", marks the end of the book and starts the ending sequence; m_bPaging stays
	/// false, so Update builds no page. Otherwise it plays "open" when continuing or "paging", and
	/// Update builds the next page.
	/// </summary>
	private void NextPage()
	{
		string _animName = string.Empty;
		
		//If next page is the last page 'EndOfStory'(10), close book
		if(m_iCurPage == m_userSelectedPageIndexList.Count)
		{
			_animName = "close";
            m_bEndOfBook = true;
            StartCoroutine(ShowTheEnd());

		}
		else
		{
			if(m_bContinuePage)
			{
				_animName = "open";
			}
			else
			{
				_animName = "paging";
			}
			
			m_bPaging = true;
		}
		
		m_fAnimTime		= m_bookAnim[_animName].length;
		m_bookAnim[_animName].time = 0.0f;
		m_bookAnim[_animName].speed	= 1.0f;

		m_bookAnim.Play(_animName);
		
		m_fTime			= 0.0f;
		Debug.Log("NextPage()");
	}

    /// <summary>
    /// Waits until 0.1 s before the close clip ends, shows the credits, polls every 0.5 s until
    /// they finish, shows the end screen, then opens the escape panel 3 s later.
    /// </summary>
    private IEnumerator ShowTheEnd()
    {
        yield return new WaitForSeconds(m_fAnimTime - 0.1f);

        TbEndingCredit.EndingCredit.ViewCredit();

        while (TbEndingCredit.EndingCredit.ISViewing)
        {
            yield return new WaitForSeconds(0.5f);
        }

        WorldManager.UIManager.TheEnd();
        
        yield return new WaitForSeconds(3.0f);
        WorldManager.ViewEscapePanel();
    }
    
    /// <summary>
    /// Plays the paging clip backwards from its end. From page 2 the book is marked closed so
    /// Update's first branch runs; otherwise m_iCurPage drops by two, because Update builds the
    /// entry after m_iCurPage. Example: from page 6, m_iCurPage becomes 4 and page 5 is built.
    /// </summary>
    private void PrevPage()
	{
		// animation setting
		m_fAnimTime		= m_bookAnim["paging"].length;
		m_bookAnim["paging"].speed		= -1.0f;
		m_bookAnim["paging"].time		= m_fAnimTime;
		m_bookAnim.Play("paging");
		
		m_fTime			= 0.0f;
		m_bPaging		= true;
		
		// Go back
		if(m_iCurPage == 2)
		{
			m_bOpen = false;
		}
		else
		{
			m_iCurPage -= 2;
		}

		Debug.Log("PrevPage()");
	}
	
	public void ViewManual( string strEventName )
	{
		Debug.Log("Manual Invoked");
		m_manual.StartManualboard(strEventName);	//manual start
	}

	public void SetPageCreated(bool bIsCreated)
	{
		m_bPageCreated = bIsCreated;
	}

	public bool GetPageCreated()
	{
		return m_bPageCreated;
	}

	/// <summary>
	/// Ends the current page like SkipPage, with the direction taken from comparing the target with
	/// the current page, then arms a jump; Update's search then builds the target page instead of
	/// the next one.
	/// </summary>
	public void GoToPage(int iPage)
	{
		Debug.Log("Skip Page");
		
		if(m_curPageScript != null)
		{
			m_curPageScript.HideIllustScene();
		}
		m_curPageScript.End = true;

		m_bPageCreated = false;
		
		m_fTime = 0.0f;
		m_curPageScript.m_bIsNext = iPage > m_iCurPage;
		m_bPageEnd = true;
		
		foreach(TbCharacter _chara in WorldManager.CharacterManager.m_characterList)
		{	
			// The TbAlice character is left running; every other listed character is stopped and
			// its talk ended.
			if(_chara.GetType() == typeof(TbAlice))
			{
				continue;
			}
			
			TbNPCharacter _charaScrt = _chara as TbNPCharacter;
			_charaScrt.m_bInterporation = false;
			_charaScrt.m_bFinished = true;
			
			m_curPageScript.FinishedStory = true;
			
			TbCharacterTalk _talk;
			
			if(_charaScrt!=null)
			{
				_talk = _charaScrt.GetComponent<TbCharacterTalk>();
			}
			else
			{
				Debug.Log ("TempTalk is null");
				return;
			}
			
			if(_talk != null)
			{
				if(_talk.IsTalking)
				{
					Debug.Log("Stop character talk :" + _talk.gameObject.name);
					m_curPageScript.CurrentStoryObj.GetComponent<TbTalkingController>().EndTalking(_chara.GetComponent<TbCharacterTalk>());
				}
			}
		}
		
		WorldManager.SoundManager.StopBGM();
		WorldManager.SoundManager.StopLastSound();
		
		// Leaving page 2 ends its game and clears m_bFirstPageCreated.
		if(m_iCurPage == 2)
		{
			// find which character is in cave and send back
			m_bFirstPageCreated = false;
			
			Debug.Log("Page2 Game Over");
			if(m_curPageScript.m_currentEvent != null)
			{
				m_curPageScript.m_currentEvent.GameOver(true);
			}
			else
			{
				Debug.Log("Event null");
			}
		}
		
		// Set last, after the page has been ended, so Update's search sees a consistent jump
		// target.
		m_bGoToPage = true;
		m_iGoToPage = iPage;
	}
	
	/// <summary>
	/// Ends the current page, stops characters' talk and sound, and sets m_bPageEnd so the
	/// following DeletePage turns in direction bIsNext; with bToTitle, m_bPageEnd is cleared so
	/// DeletePage closes the book instead.
	/// </summary>
	public void SkipPage( bool bIsNext, bool bToTitle = false )
	{
		Debug.Log("Skip Page");
		
		if(m_curPageScript != null)
		{
			m_curPageScript.HideIllustScene();
		}
		m_curPageScript.End = true;
		
		m_bPageCreated = false;
		
		m_fTime = 0.0f;
		
		if(!bToTitle)
		{
			m_curPageScript.m_bIsNext = bIsNext;
			m_bPageEnd = true;
		}
		else
		{
			m_bPageEnd = false;
		}
		
		foreach(TbCharacter _chara in WorldManager.CharacterManager.m_characterList)
		{
			
			if(_chara.GetType() == typeof(TbAlice))
			{
				continue;
			}
			
			TbNPCharacter _charaScrt = _chara as TbNPCharacter;
			_charaScrt.m_bInterporation = false;
			_charaScrt.m_bFinished = true;
			
			m_curPageScript.FinishedStory = true;
			
			TbCharacterTalk _talk;
			
			if(_charaScrt!=null)
			{
				_talk = _charaScrt.GetComponent<TbCharacterTalk>();
			}
			else
			{
				Debug.Log ("TempTalk is null");
				return;
			}
			
			if(_talk != null)
			{
				if(_talk.IsTalking)
				{
					Debug.Log("Stop character talk :" + _talk.gameObject.name);
					// Page 1's narrator talks outside any story object (its tutorial starts it).
					if(m_curPageScript.CurrentStoryObj != null)
						m_curPageScript.CurrentStoryObj.GetComponent<TbTalkingController>().EndTalking(_chara.GetComponent<TbCharacterTalk>());
					else
						_talk.StopTalk();
				}
			}
		}
		
		WorldManager.SoundManager.StopBGM();
		WorldManager.SoundManager.StopLastSound();
		
		if(m_iCurPage == 2)
		{
			// find which character is in cave and send back
			m_bFirstPageCreated = false;
			
			Debug.Log("Page2 Game Over");
			if(m_curPageScript.m_currentEvent != null)
			{
				m_curPageScript.m_currentEvent.GameOver(true);
			}
			else
			{
				Debug.Log("Event null");
			}
		}
	}
	
	public void Home()
	{
		Debug.Log("Home Invoked");
		m_bToTitle = true;
	}

    private void InitializePagePreference()
    {
        // get string
        string _strPrefer = PlayerPrefs.GetString(m_strPagePreferenceName);

        // if there is no key
        if (string.IsNullOrEmpty(_strPrefer))
        {
            // No saved value: builds the default string "1/-1/-1/-1/-1/-1/-1/-1/-1/-1", with page
            // 1 current and every page unvisited, then parses it like a stored one.
            m_iPagePreference = new int[m_iNumOfPreference];

            m_iPagePreference[0] = 1;
            for (int i = 1; i < m_iNumOfPreference; i++)
            {
                m_iPagePreference[i] = -1;
            }

            // combine
            string _strSplit = "/";
            for (int i = 0; i < m_iNumOfPreference; i++)
            {
                _strPrefer += m_iPagePreference[i].ToString() + _strSplit;
            }

            // Drops the trailing '/' so Split yields exactly m_iNumOfPreference entries.
            _strPrefer = _strPrefer.Remove(_strPrefer.Length - 1);
        }

        string[] _arrayPrefer = _strPrefer.Split('/');

        int _iLength = _arrayPrefer.Length;

        m_iPagePreference = new int[_iLength];
        for(int i = 0; i < _iLength; i++)
        {
            // int.Parse throws on any entry that is not an integer, including an empty one.
            m_iPagePreference[i] = int.Parse(_arrayPrefer[i]);
        }

        int _iLastPreference = PlayerPrefs.GetInt(m_strLastPagePreferenceName, -1);
        m_bWentLastPage = (_iLastPreference == -1) ? false : true;
    }

    /// <summary>
    /// Keeps the highest value reached on the current page: stored 2, then 3 stores 3, while 1
    /// changes nothing; an unvisited -1 is replaced by any count of 0 or more.
    /// </summary>
    public void SetMushroom(int iNumber)
    {
        if(iNumber > GetPagePreference(m_iCurPage))
        {
            SetPagePreference(m_iCurPage, iNumber);
        }
    }

    /// <summary>
    /// Page numbers from m_iNumOfPreference upward are ignored, and nothing is written while the
    /// array is unloaded.
    /// </summary>
    private void SetPagePreference(int iPageNumber, int iValue)
    {
        if (m_iPagePreference != null)
        {
            if (iPageNumber < m_iNumOfPreference)
            {
                m_iPagePreference[iPageNumber] = iValue;
            }
        }
    }

    public int GetPagePreference(int iPageNumber)
    {
        if (m_iPagePreference != null)
        {
            if (iPageNumber < m_iNumOfPreference)
            {
                return m_iPagePreference[iPageNumber];
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns the stored value of the page after the current one, or -1 when that page has no
    /// slot.
    /// </summary>
    public int GetNextPagePreference()
    {
        if (m_iPagePreference != null)
        {
            if (m_iCurPage + 1 < m_iNumOfPreference)
            {
                return m_iPagePreference[m_iCurPage + 1];
            }
        }

        return -1;
    }

    /// <summary>
    /// Writes the page into slot 0 and raises that page's slot from -1 to 0 to mark it visited:
    /// page 4 with -1 becomes 0, while a stored 3 stays 3.
    /// </summary>
    public void SetCurrentPagePreference(int iPageNumber)
    {
        if (m_iPagePreference != null)
        {
            if (m_iNumOfPreference > iPageNumber)
            {
                m_iPagePreference[0] = iPageNumber;

                if (m_iPagePreference[iPageNumber] < 0)
                {
                    m_iPagePreference[iPageNumber] = 0;
                }
            }
        }
    }

    public int GetCurrentPagePreference()
    {
        if (m_iPagePreference != null)
        {
            return m_iPagePreference[0];
        }

        return -1;
    }

    /// <summary>
    /// PlayerPrefs.SetInt does not save to disk here; Update calls WritePagePreference right after,
    /// and its PlayerPrefs.Save persists this key as well.
    /// </summary>
    public void SetAliceSawLastPage()
    {
        m_bWentLastPage = true;
        PlayerPrefs.SetInt(m_strLastPagePreferenceName, 1);
    }

    /// <summary>
    /// Joins the first m_iNumOfPreference slots with '/', replaces the stored string and saves; the
    /// array must have at least that many entries.
    /// </summary>
    private void WritePagePreference()
    {
        string _strPrefer = string.Empty;
        string _strSplit = "/";
        for (int i = 0; i < m_iNumOfPreference; i++)
        {
            _strPrefer += m_iPagePreference[i].ToString() + _strSplit;
        }

        _strPrefer = _strPrefer.Remove(_strPrefer.Length - 1);

        PlayerPrefs.DeleteKey(m_strPagePreferenceName);

        PlayerPrefs.SetString(m_strPagePreferenceName, _strPrefer);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Lists page numbers whose slot is still negative, meaning never recorded; slot 0 is the
    /// current page and is skipped. Example: [4,0,2,-1,…] lists 3 first.
    /// </summary>
    public int[] GetInactivePageArray()
    {
        int _iLen = m_iPagePreference.Length;

        List<int> _arrayInactivePage = new List<int>();
        for (int i = 1; i < _iLen; i++)
        {
            if (m_iPagePreference[i] < 0)
            {
                _arrayInactivePage.Add(i);
            }
        }

        return _arrayInactivePage.ToArray();
    }
}
