/*
 * Checks a remote info file against the asset bundle version saved in PlayerPrefs, decides whether
 * bundles must be downloaded, then loads every page, character, 2D scene and map bundle into the
 * page holder. Start picks a path by network reachability. With no network it loads from the cache
 * if a saved version exists; otherwise it fetches the info file and passes the parsed version
 * string to MakeAssetBundlesPath, which builds one flat path and version list. LoadAsset walks
 * that list one bundle at a time while Update draws progress, and Ready saves the version and
 * destroys the parent object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TbAssetManager : MonoBehaviour
{
    /// <summary>
    /// Used three ways: as the map prefab array size, as the old-version limit for cache clearing
    /// (versions are scaled by 10, so 0.9 becomes 9, which is below 10), and as the index lite mode
    /// jumps to after flat index 2.
    /// </summary>
    private const int m_iMinVersion = 10;
    /// <summary>
    /// Appended to m_strBasePath. ParseVersionInfo then replaces m_strBasePath with the info file's
    /// fourth field, so bundle paths use that base.
    /// </summary>
    private const string m_infoFileName = "asset.tbd";

    public string m_strBasePath; 

	// Asset game object list.
    private bool m_bLiteVersion;
	/// <summary>
	/// Awake sizes the path arrays from these name arrays. Each version array must hold at least as
	/// many entries as the matching comma group in the version string.
	/// </summary>
	public string[] m_strPageName = new string[10];
	public string[] m_strCharacterName = new string[25];
    public string[] m_str2dSceneName = new string[7];
	
	public int[] m_iPageVersion = new int[10];
	public int[] m_iCharacterVersion = new int[25];
	public int[] m_i2dSceneVersion = new int[7];
	
	public TbPageHolder m_pageHolder;
	public GameObject m_goUpdatePopup;
	public GameObject m_goNetworkPopup;
	public GameObject m_goNoInternetPopup;
	public GameObject m_goRedownloadPopup;
	public GameObject m_goDownloadSprite;
	public GameObject m_goLoadSprite;
	
	// Progressbar
	public UISlider m_progressBar;
	public UISlider m_subProgressBar;
	public UILabel m_percentLabel;
	public UILabel m_totalLabel;

	public string m_strMapName;
	/// <summary>
	/// Saved versions from the last finished run, in the same flat order as m_strTotalPath; filled
	/// by GetPreviousAssetVersion.
	/// </summary>
	List<int> m_iPrevAssetVersionList = new List<int>();
	
	// Path
	private string[] m_strPagePath;
	private string[] m_strCharacterPath;
	private string[] m_str2dScenePath;
	private string   m_strMapPath;
	
	/// <summary>
	/// Flat load order: pages, then characters, then 2D scenes, then one map path in the last slot.
	/// </summary>
	private string[] m_strTotalPath;
	
	/// <summary>
	/// Awake sets this to the total bundle count. MakeAssetBundlesPath overwrites it with the
	/// number of bundles whose version changed, which the labels show as the denominator.
	/// </summary>
	private int m_iMaxNoAsset;

	public WWW m_versionWWW;

	private void Awake ()
	{
		m_iCurIndex = 0;
		
		m_iLiteCounting = 1;
		m_iLiteCount = 1;
		m_iFullCount = 1;
		
		m_curAsset = null;
		m_bDownloading = false;
		
		m_goMapPrefabArry = new GameObject[m_iMinVersion];
		
		m_strPagePath = new string[m_strPageName.Length];
		m_strCharacterPath = new string[m_strCharacterName.Length];
        m_str2dScenePath = new string[m_str2dSceneName.Length];
		
		// The extra slot holds the map; with the default sizes this gives 10 + 25 + 7 + 1 = 43
		// entries, the same divisor Update uses.
		m_strTotalPath = new string[m_strPagePath.Length + m_strCharacterPath.Length + m_str2dSceneName.Length + 1];
		m_iTotalVersion = new int[m_iPageVersion.Length + m_iCharacterVersion.Length + m_i2dSceneVersion.Length + 1];
		
		m_iMaxNoAsset = m_iTotalVersion.Length;
		
	}
	
	private IEnumerator Start ()
	{
        m_bLiteVersion = TbResourceManager.ResourceManager.m_bIsLiteVersion;
        NetworkReachability current = Application.internetReachability;

        Screen.sleepTimeout = -1;

		m_bDownloaded = false;
		
		// On a first run the missing keys read as 0, an empty string and 0, which counts as having
		// no saved version.
		m_fVersion = PlayerPrefs.GetFloat("AssetBundlesVersionNumber");
		m_version = PlayerPrefs.GetString("AssetBundlesVersion");
        // Nonzero only while a download is unfinished, because LoadAsset writes the progress here
        // and Ready resets it to 0. A nonzero value blocks Caching.CleanCache below.
        m_iFileDownloaded = PlayerPrefs.GetInt("AssetBundleFiles");
		
		// Offline: load from the cache if a version was saved before, otherwise tell the player an
		// internet connection is required.
		if (current == NetworkReachability.NotReachable)
		{
			if (m_fVersion > 0.0f && !string.IsNullOrEmpty(m_version))
			{
				m_bDownloaded = true;
				ViewProgress();
				MakeAssetBundlesPath(m_version);
				StartCoroutine(LoadAsset());
			}
			else
			{
				m_goNoInternetPopup.SetActive(true);
			}
		}
		else if (current == NetworkReachability.ReachableViaCarrierDataNetwork)
		{
			using(m_versionWWW = new WWW(m_strBasePath + m_infoFileName))
			{
				yield return m_versionWWW;
				if (!string.IsNullOrEmpty(m_versionWWW.error))
				{
					if (m_fVersion > 0.0f && !string.IsNullOrEmpty(m_version))
					{
						m_bDownloaded = true;
						ViewProgress();
						MakeAssetBundlesPath(m_version);
						StartCoroutine(LoadAsset());
					}
					else
					{
						m_goUpdatePopup.SetActive(true);
					}
				}
				else
				{
					float fVersion = ParseVersionInfo(m_versionWWW.text);
					if (fVersion > m_fVersion)
					{
						// Example: saved 0.9 and remote 1.2 give old 9 and new 12. The difference
						// is positive and 9 < 10, so with no partial download pending the cache is
						// cleared and every bundle downloads again.
						int newVersion = (int) (fVersion * 10);
						int oldVersion = (int) (m_fVersion * 10);
						if ((newVersion - oldVersion) > 0 && oldVersion < m_iMinVersion && m_iFileDownloaded < 1)
						{
							Caching.CleanCache();
						}
					}
					else
					{
						// Even when this is set, MakeAssetBundlesPath clears it again if any
						// single bundle version differs from the saved list.
						m_bDownloaded = true;
					}
					
					m_fVersion = fVersion;
					MakeAssetBundlesPath(m_version);
					
					// A needed download waits on the network popup; its continue handler starts
					// the loading.
					if (!m_bDownloaded)
					{
						m_goNetworkPopup.SetActive(true);
					}
					else
					{
						ViewProgress();
						StartCoroutine(LoadAsset());
					}
				}
			}
		}
		else
		{
            // Non-carrier connection with a saved version: a failed fetch still falls through and
            // loads using the saved version string.
            if (m_fVersion > .0f && !string.IsNullOrEmpty(m_version))
			{
				using(m_versionWWW = new WWW(m_strBasePath + m_infoFileName))
				{
					yield return m_versionWWW;
					
					if (string.IsNullOrEmpty(m_versionWWW.error))
					{
						float fVersion = ParseVersionInfo(m_versionWWW.text);
						if (fVersion > m_fVersion)
						{
							int newVersion = (int) (fVersion * 10);
							int oldVersion = (int) (m_fVersion * 10);
							if ((newVersion - oldVersion) > 0 && oldVersion < m_iMinVersion && m_iFileDownloaded < 1)
							{
								Caching.CleanCache();
								ViewProgress();
								MakeAssetBundlesPath(m_version);
									
								m_goNetworkPopup.SetActive(true);

                                m_fVersion = fVersion;
								// Loading is left to OnPopupContinue after the player confirms.
								yield break;
							}
						}
						// The version read is stored by Ready, so a later start does not count it as new.
						m_fVersion = fVersion;
					}
					
					// Set before MakeAssetBundlesPath so that only a per-bundle version change can
					// turn it back to download mode.
					m_bDownloaded = true;
					MakeAssetBundlesPath(m_version);
					
					if (!m_bDownloaded)
					{
						m_goNetworkPopup.SetActive(true);
					}
					else
					{
						ViewProgress();
						StartCoroutine(LoadAsset());
					}
				}
			}
			else
			{
				// No saved version: a failed fetch ends at the no-internet popup, and a successful
				// one always asks through the network popup.
				using(m_versionWWW = new WWW(m_strBasePath + m_infoFileName))
				{
					yield return m_versionWWW;
					
					if (!string.IsNullOrEmpty(m_versionWWW.error))
					{
						m_goNoInternetPopup.SetActive(true);
					}
					else
					{
						float fVersion = ParseVersionInfo(m_versionWWW.text);
						if (m_fVersion >= fVersion)
						{
							m_bDownloaded = true;
						}
						
						m_fVersion = fVersion;
						MakeAssetBundlesPath(m_version);
						
						m_goNetworkPopup.SetActive(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Expects '|'-separated fields: field 0 is the version string with CRLF removed, field 1 is
	/// the float version, and field 3 is the new base path. Parsing with InvariantCulture reads '.'
	/// as the decimal point under any device locale.
	/// </summary>
	private float ParseVersionInfo (string info)
	{
		string[] splitter = info.Split('|');
		m_version = splitter[0];
		m_version = m_version.Replace("\r\n", string.Empty);
		
        m_strBasePath = splitter[3];
		
		return float.Parse(splitter[1], System.Globalization.CultureInfo.InvariantCulture);
	}
	
	
	/// <summary>
	/// The version string holds backslash-separated groups of comma-separated ints: pages,
	/// characters, 2D scenes, and an optional map. For example "1,2\\3\\4\\5\\" splits into 5
	/// parts, so the map version is 5; with fewer than 5 parts the map version is 1. The method
	/// counts the entries that differ from the saved version at the same flat index.
	/// </summary>
	private void MakeAssetBundlesPath(string version)
	{
		GetPreviousAssetVersion();

        int iCountingStep = 0;
        int iPrevCount = 0;

		string[] list = version.Split('\\');
		string[] splitterList = list[0].Split (',');
		for (int i = 0; i < splitterList.Length; i++)
		{
			m_iPageVersion[i] = int.Parse(splitterList[i]);

            if (m_iPageVersion[i] != m_iPrevAssetVersionList[iPrevCount])
            {
                // Lite mode counts only flat indexes below 2 here, below 15 for characters and
                // below 37 for 2D scenes. These match the ranges LoadAsset loads in lite mode.
                if (TbResourceManager.ResourceManager.m_bIsLiteVersion)
                {
                    if (iPrevCount < 2)
                        iCountingStep++;
                }
                else
                {
                    iCountingStep++;
                }
            }

            iPrevCount++;
		}
		
		splitterList = list[1].Split(',');
		for (int i = 0; i < splitterList.Length; i++)
		{
			m_iCharacterVersion[i] = int.Parse(splitterList[i]);
            if (m_iCharacterVersion[i] != m_iPrevAssetVersionList[iPrevCount])
            {
                if (TbResourceManager.ResourceManager.m_bIsLiteVersion)
                {
                    if (iPrevCount < 15)
                        iCountingStep++;
                }
                else
                {
                    iCountingStep++;
                }
            }

            iPrevCount++;
		}

        splitterList = list[2].Split(',');
        for (int i = 0; i < splitterList.Length; i++)
        {
            m_i2dSceneVersion[i] = int.Parse(splitterList[i]);
            if (m_i2dSceneVersion[i] != m_iPrevAssetVersionList[iPrevCount])
            {
                if (TbResourceManager.ResourceManager.m_bIsLiteVersion)
                {
                    if (iPrevCount < 37)
                        iCountingStep++;
                }
                else
                {
                    iCountingStep++;
                }
            }

            iPrevCount++;
        }
		
		if (list.Length < 5)
		{
			m_iMapVersion = 1;
		}
		else
		{
			m_iMapVersion = int.Parse(list[3]);
            if (m_iMapVersion != m_iPrevAssetVersionList[iPrevCount])
            {
                iCountingStep++;
            }
		}
		
		Debug.Log("number of new downloads = " + iCountingStep);
		
		// Any changed bundle forces download mode, even if Start had decided nothing was new.
		if (iCountingStep > 0)
		{
			m_bDownloaded = false;
		}
        
		m_iMaxNoAsset = iCountingStep;
		
		// Each path is base plus name plus ".assetbundle". With the default sizes the groups start
		// at flat offsets 0, 10 and 35, and the map sits at 42.
		for(int i = 0 ; i < m_strPageName.Length ; ++i)
		{
			m_strPagePath[i] = m_strBasePath + m_strPageName[i] + ".assetbundle";
			m_strTotalPath[i] = m_strPagePath[i];
			m_iTotalVersion[i] = m_iPageVersion[i];
		}
		
		for(int i = 0 ; i < m_strCharacterName.Length ; ++i)
		{
			m_strCharacterPath[i] = m_strBasePath + m_strCharacterName[i] + ".assetbundle";
			m_strTotalPath[m_strPagePath.Length + i] = m_strCharacterPath[i];
			m_iTotalVersion[m_iPageVersion.Length + i] = m_iCharacterVersion[i];
		}

        for (int i = 0; i < m_str2dSceneName.Length; ++i)
        {
            m_str2dScenePath[i] = m_strBasePath + m_str2dSceneName[i] + ".assetbundle";
            m_strTotalPath[m_strPagePath.Length + m_strCharacterPath.Length + i] = m_str2dScenePath[i];
            m_iTotalVersion[m_iPageVersion.Length + m_iCharacterVersion.Length + i] = m_i2dSceneVersion[i];
        }

		m_strMapPath = m_strBasePath + m_strMapName + ".assetbundle";
        m_strTotalPath[m_strPagePath.Length + m_strCharacterPath.Length + m_str2dScenePath.Length] = m_strMapPath;
        m_iTotalVersion[m_strPagePath.Length + m_strCharacterPath.Length + m_str2dScenePath.Length] = m_iMapVersion;
	}
    
    private const string  m_versionKey          = "AssetBundlesVersion";
    
	/// <summary>
	/// Turns '/' and '\' into commas and drops everything after the last comma, so "1,2\\3\\4\\5\\"
	/// becomes "1,2,3,4,5". With nothing saved it adds -1 for every path, so every bundle counts as
	/// changed.
	/// </summary>
	private void GetPreviousAssetVersion ()
	{
        string prevVersion = PlayerPrefs.GetString(m_versionKey);
        if (!string.IsNullOrEmpty(prevVersion))
        {
            prevVersion = prevVersion.Replace('/', ',');
            prevVersion = prevVersion.Replace("\\", ",");
            prevVersion = prevVersion.Substring(0, prevVersion.LastIndexOf(','));

            string[] list = prevVersion.Split(',');
            
            for (int i = 0; i < list.Length; i++)
                m_iPrevAssetVersionList.Add(int.Parse(list[i]));
        }
        else
        {
            for (int i = 0; i < m_strTotalPath.Length; i++)
                m_iPrevAssetVersionList.Add(-1);
        }
	}

	
	// Download progress bar
	void Update()
	{
		// Runs only while a bundle request is in flight and the percent label is visible.
		if (m_bDownloading && m_curAsset != null && !m_curAsset.isDone && m_percentLabel.gameObject.activeInHierarchy)
		{
			if (!m_bDownloaded)
			{
                if (m_bLiteVersion)
				    m_totalLabel.text = m_iLiteCount + " / " + m_iMaxNoAsset;
                else
                    m_totalLabel.text = m_iFullCount + " / " + m_iMaxNoAsset;
                if (m_subProgressBar.gameObject.activeInHierarchy)
				    m_subProgressBar.sliderValue = m_curAsset.progress;
			}

            if (m_bLiteVersion)
            {
                // Lite mode loads 2 pages, 5 characters, 2 scenes and the map, 10 bundles in all.
                // The counter starts at 1, and the bar eases toward counter/10 and snaps to full
                // above 0.99.
                m_progressBar.sliderValue = Mathf.Lerp(m_progressBar.sliderValue, m_iLiteCounting / 10.0f, Time.deltaTime * 10.0f);
                if ((m_iLiteCounting / 10.0f) > 0.99f)
                    m_progressBar.sliderValue = 1.0f;
            }
            else
            {
                // Full mode eases toward (index + 1) / 43, where 43 is the default flat path
                // count.
                m_progressBar.sliderValue = Mathf.Lerp(m_progressBar.sliderValue, (m_iCurIndex + 1) / 43.0f, Time.deltaTime * 10.0f);
                if ((m_iCurIndex / 43.0f) > 0.99f)
                    m_progressBar.sliderValue = 1.0f;
            }
		}
	}
	
	private bool m_bDownloading;
	private bool m_bDownloaded;
	private WWW  m_curAsset;
	private int  m_iCurIndex;
    private int  m_iLiteCounting;
    private int  m_iLiteCount;
    private int  m_iFullCount;

	public  int      m_iMapVersion;
	private int[]    m_iTotalVersion;
	private GameObject[] m_goMapPrefabArry;
	private GameObject[] m_goCharacterPrefabArray;
	
	private IEnumerator LoadAsset()
	{
		// Caching must be ready before LoadFromCacheOrDownload is called.
		while(!Caching.ready)
		{
			yield return null;
		}

		m_bDownloading = true;
		int iTotalPath = m_strTotalPath.Length;
		while(m_iCurIndex < iTotalPath)
		{

            // Reuses the cached bundle when its cached version equals this version; otherwise it
            // downloads the bundle.
            m_curAsset = WWW.LoadFromCacheOrDownload(m_strTotalPath[m_iCurIndex], m_iTotalVersion[m_iCurIndex]);
			yield return m_curAsset;

			// Stops at the failing bundle and shows the redownload popup, logging that bundle's
			// path.
			if (!string.IsNullOrEmpty(m_curAsset.error))
			{
                m_bDownloading = false;
                m_goRedownloadPopup.SetActive(true);
                Debug.Log(m_strTotalPath[m_iCurIndex]);
				yield break;
			}

            Debug.Log(m_curAsset.assetBundle.mainAsset.name);

            // Offsets that map the flat index onto the page holder's page, character and 2D
            // illustration arrays.
            int iStep1 = m_strPagePath.Length;
            int iStep2 = iStep1 + m_strCharacterPath.Length;
            int iStep3 = iStep2 + m_str2dScenePath.Length;
            if (m_iCurIndex < iStep1)
            {
                m_pageHolder.m_PagePrefabArry[m_iCurIndex] = m_curAsset.assetBundle.mainAsset as GameObject;
            }
            else if ( m_iCurIndex < iStep2)
            {
                m_pageHolder.m_CharacterPrefabArry[m_iCurIndex - (iStep1)] = m_curAsset.assetBundle.mainAsset as GameObject;
            }
            else if ( m_iCurIndex < iStep3)
            {
                m_pageHolder.m_2DIllustPrefabArry[m_iCurIndex - (iStep2)] = m_curAsset.assetBundle.mainAsset as GameObject;
            }
            else
            {
                // 마지막에 맵이 덮어씌워진다
                m_pageHolder.m_mapPrefab = m_curAsset.assetBundle.mainAsset as GameObject;
            }

            // The counters start at 1, so once one of them passes m_iMaxNoAsset every changed
            // bundle is done, and the UI switches from the download sprite to the load sprite.
            if (m_iTotalVersion[m_iCurIndex] != m_iPrevAssetVersionList[m_iCurIndex])
            {
                if (!m_bLiteVersion)
                {
                    m_iFullCount++;
                }
                else
                    m_iLiteCount++;

                if (m_iFullCount > m_iMaxNoAsset || m_iLiteCount > m_iMaxNoAsset)
                {
                    m_goLoadSprite.transform.position = m_goDownloadSprite.transform.position;
                    m_subProgressBar.gameObject.SetActive(false);
                    m_goDownloadSprite.SetActive(false);
                    m_goLoadSprite.SetActive(true);
                    m_totalLabel.gameObject.SetActive(false);
                }
            }
            else
            {
                Debug.Log("don't need to download " + m_curAsset.assetBundle.mainAsset.name);
            }
			
			++m_iCurIndex;

            // Saving the progress lets the next Start skip Caching.CleanCache, which keeps the
            // bundles already fetched.
            if (!m_bDownloaded)
            {
                m_iFileDownloaded = m_iCurIndex;
                PlayerPrefs.SetInt("AssetBundleFiles", m_iFileDownloaded);
            }

            // Lite mode jumps from 2 to 10, from 15 to 35 and from 37 to 42, so it loads flat
            // indexes 0–1, 10–14, 35–36 and 42.
            if (m_bLiteVersion)
            {
                ++m_iLiteCounting;
                if (m_iCurIndex == 2)
                    m_iCurIndex = m_iMinVersion;
                else if (m_iCurIndex == 15)
                    m_iCurIndex = 35;
                else if (m_iCurIndex == 37)
                    m_iCurIndex = 42;
            }

			// Unload(false) frees the bundle but keeps the main asset objects already stored in
			// the page holder.
			m_curAsset.assetBundle.Unload(false);
		}
		
		m_bDownloading = false;
		Ready ();
	}

	private float m_fVersion;
	private string m_version;
	private int    m_iFileDownloaded;
    /// <summary>
    /// Runs once every bundle is loaded: saves the version, resets the partial-download count,
    /// connects the bundles to the book manager and removes the loader.
    /// </summary>
    private void Ready ()
    {
        PlayerPrefs.SetFloat("AssetBundlesVersionNumber", m_fVersion);
        PlayerPrefs.SetString("AssetBundlesVersion", m_version);
        PlayerPrefs.SetInt("AssetBundleFiles", 0);

        TbWorldManager.WorldManager.BookManager.ConnectAssetBundle();

        // Delete this.
        GameObject.Destroy(transform.parent.gameObject);
    }
	
	/// <summary>
	/// Resets the index, so a resumed load starts again from the first bundle; bundles already
	/// cached load without a new download.
	/// </summary>
	private void ViewProgress()
	{
		m_iCurIndex = 0;
		
		m_percentLabel.gameObject.SetActive(true);
		m_percentLabel.text = string.Empty;
		m_totalLabel.text = (m_iCurIndex + 1) + "/ " + m_iMaxNoAsset;
		
		m_goNetworkPopup.SetActive(false);
		
		if (m_bDownloaded)
		{
			m_totalLabel.gameObject.SetActive(false);	
			m_goLoadSprite.SetActive(true);
		}
		else
		{
			m_totalLabel.gameObject.SetActive(true);	
			m_goDownloadSprite.SetActive(true);

            // In download mode the bars move to fixed heights to make room for the total label and
            // sub bar.
            m_progressBar.transform.localPosition = new Vector3(m_progressBar.transform.localPosition.x, -212f, m_progressBar.transform.localPosition.z);
            m_subProgressBar.transform.localPosition = new Vector3(m_subProgressBar.transform.localPosition.x, -182f, m_subProgressBar.transform.localPosition.z);
		}
		m_progressBar.gameObject.SetActive(true);
		if (!m_bDownloaded)
		{
			m_subProgressBar.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Continue handler for the network popup: shows progress and starts loading from the first
	/// bundle.
	/// </summary>
	public void OnPopupContinue()
	{
		ViewProgress();
		StartCoroutine(LoadAsset());
	}
	
	/// <summary>
	/// Both cancel and redownload close the application.
	/// </summary>
	public void OnPopupCancel()
	{
        Application.Quit();
	}
	
	public void OnPopupRedownload()
	{
		Application.Quit();
	}

    public string m_strMarketAddress;
    public void OnPopupUpdate()
	{
        if (TbResourceManager.ResourceManager.m_bIsKorean)
            Application.OpenURL("market://details?id=com.example.alice3d");
        else
            Application.OpenURL("market://details?id=com.example.aliceinwl");
	}
}
