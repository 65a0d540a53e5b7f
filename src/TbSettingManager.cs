/*
 * Shows and hides a settings panel with a 0.5 s alpha fade and routes slider changes to
 * AudioListener and the sound manager. ShowSetting resets the timer and sets m_iFadeStart to 1 or
 * -1. Update then advances the fade each frame until the duration passes, leaving the panel fully
 * opaque or deactivated. Start finds the panel as the main slider's parent and fetches the sound
 * manager, and ShowSetting and the volume handlers depend on both. BGM volume has an active slider
 * and a dimmed one, which the checkbox handler swaps.
 */
using UnityEngine;

public class TbSettingManager : MonoBehaviour
{
    private const float DEFAULT_FADE_DURATION = 0.5f;

    GameObject m_goContainerPanel = null;

    TbSoundManager m_soundManager = null;

    UISprite m_BGSprite = null;
	
	public Material m_spriteMaterial = null;
	
    public GameObject m_goMainVolSlider;
    public GameObject m_goNarrationVolSlider;
    public GameObject m_goBGMVolSliderActive;
    public GameObject m_goBGMVolSliderDim;

    // FadeEffect
    int m_iFadeStart = 0;
    /// <summary>
    /// Normalized fade progress in the range 0..1.
    /// </summary>
    float m_fT = 0.0f;
    /// <summary>
    /// Seconds elapsed in the current fade, reset by ShowSetting and again when a fade ends.
    /// </summary>
    float m_fTime = 0;

    Color m_invisibleColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    Color m_visibleColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    // Use this for initialization
    void Start()
    {
        m_iFadeStart = 0;

        m_goContainerPanel = m_goMainVolSlider.transform.parent.gameObject;
        // Expects a child named BG under the panel.
        m_BGSprite = m_goContainerPanel.transform.FindChild("BG").GetComponent<UISprite>();

        m_soundManager = TbWorldManager.WorldManager.SoundManager;
    }

    // Update is called once per frame
    void Update()
    {
        /// FadeIn Effect
        if (m_iFadeStart > 0)
        {

            // The fade ends on the first frame where elapsed time exceeds 0.5 s, which is 31
            // frames at a steady 60 fps, and alpha is then set to exactly 1.
            if (m_fTime > DEFAULT_FADE_DURATION)
            {
                m_fTime = 0.0f;
                m_fT = 0.0f;

                m_iFadeStart = 0;

                m_goContainerPanel.GetComponent<UIPanel>().alpha = 1f;

            }
            else
            {
                // For example, 0.25 s elapsed gives t 0.5 and alpha 0.5.
                m_fT = m_fTime / DEFAULT_FADE_DURATION;

                if (m_fT > 1.0f)
                {
                    m_fT = 1.0f;
                }
                else if (m_fT < 0.0f)
                {
                    m_fT = 0.0f;
                }
                m_goContainerPanel.GetComponent<UIPanel>().alpha = Mathf.Lerp(0f, 1f, m_fT);

                // Time advances after the alpha is applied, so the first frame shows alpha 0.
                m_fTime += Time.deltaTime;
            }
        }
        /// FadeOut Effect
        else if (m_iFadeStart < 0)
        {
            // Mirrors the fade-in with alpha going from 1 to 0, but at the end it deactivates the
            // panel instead of setting a final alpha.
            if (m_fTime > DEFAULT_FADE_DURATION)
            {
                m_fTime = 0.0f;
                m_fT = 0.0f;

                m_iFadeStart = 0;

                m_goContainerPanel.SetActive(false);

            }
            else
            {
                m_fT = m_fTime / DEFAULT_FADE_DURATION;

                if (m_fT > 1.0f)
                {
                    m_fT = 1.0f;
                }
                else if (m_fT < 0.0f)
                {
                    m_fT = 0.0f;
                }
                m_goContainerPanel.GetComponent<UIPanel>().alpha = Mathf.Lerp(1f, 0f, m_fT);

                m_fTime += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Calling this mid-fade restarts the timer; a fade-out lerps from 1, not from the current
    /// alpha.
    /// </summary>
    public void ShowSetting(bool bFadeIn)
    {
        m_fTime = 0.0f;
        m_fT = 0.0f;

        // FadeIn Setting
        if (bFadeIn)
        {
            m_goContainerPanel.SetActive(true);

            m_goContainerPanel.GetComponent<UIPanel>().alpha = 0f;

            // Sliders are synced to the current volumes only on fade-in, the BGM slider only when
            // the active one is showing, and the narration slider not at all.
            m_goMainVolSlider.GetComponent<UISlider>().sliderValue = AudioListener.volume;
            
            if( m_goBGMVolSliderActive.activeInHierarchy)
            {
                m_goBGMVolSliderActive.GetComponent<UISlider>().sliderValue = m_soundManager.BGMAudio.audio.volume;
            }

            m_iFadeStart = 1; // StartFadeIn
        }
        else
        {
            m_iFadeStart = -1; // StartFadeOut
        }        
    }
    
    /// <summary>
    /// Sets the global listener volume, which scales all audio.
    /// </summary>
    public void OnMainVolumeChange(float fVal)
    {
        AudioListener.volume = fVal;
    }

    public void OnNarrationVolumeChange(float fVal)
    {
        m_soundManager.SetNarrationVolume(fVal);
    } 

    public void OnBGMVolumeChange(float fVal)
    {
        m_soundManager.SetBGMVolume(fVal);
    }

    /// <summary>
    /// Starts the fade-out and re-enables the map through its static instance.
    /// </summary>
    public void OnClose()
    {
        ShowSetting(false);
        TbWonderLandMap.WonderLandMap.SetEnable(true);
    }

    /// <summary>
    /// Checking moves the dimmed slider's value to the active slider and applies it as BGM volume.
    /// Unchecking mutes BGM but keeps the value on the dimmed slider, so the next check restores
    /// it.
    /// </summary>
    public void OnCheckBox(bool bCheck)
    {
        if (bCheck)
        {
            float fVal = m_goBGMVolSliderDim.GetComponent<UISlider>().sliderValue;
            m_goBGMVolSliderDim.SetActive(false);
            m_soundManager.SetBGMVolume(fVal);
            m_goBGMVolSliderActive.SetActive(true);
            m_goBGMVolSliderActive.GetComponent<UISlider>().sliderValue = fVal;
        }
        else
        {
            float fVal = m_goBGMVolSliderActive.GetComponent<UISlider>().sliderValue;
            m_goBGMVolSliderActive.SetActive(false);
            m_soundManager.SetBGMVolume(0);
            m_goBGMVolSliderDim.SetActive(true);
            m_goBGMVolSliderDim.GetComponent<UISlider>().sliderValue = fVal;
        }
    }
}
