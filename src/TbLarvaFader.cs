/*
 * Fades one renderer's white material in and out and runs its display timer, driven each frame
 * through FadeControl. StartFade(1) fades alpha from 0 to 1 over one second and sets the blink
 * flag; on the next frame the fader becomes ReadyToUse. With AutoFade on, 11 seconds later it
 * switches itself to fading out, and a finished fade-out deactivates the parent object, hiding the
 * whole shape with all its faders. StartFade(-1) starts the same fade-out at once from full alpha.
 * The sign of m_iFade selects the state, and the branches in FadeControl are tested in order, so
 * an active fade always takes precedence over blink and auto fade.
 */
using UnityEngine;

public class TbLarvaFader : MonoBehaviour
{
    public const float DEFAULT_DISPLAYTIME = 11.0f;
    private const float DEFAULT_FADEDURATIONTIME = 1.0f;
    public  TbLarvaEffect m_effectGenerator;
    private TbLarvaEffect.SHAPE m_shape;
    

    private int m_iFade;
    private float m_fT;
    private float m_fTime;

    private int m_iBlinkCount;

    private bool m_bBlink;
    private bool m_bReadyToUse;
    private bool m_bFadeInFinish;

    private bool m_bAutoFade;

    /// <summary>
    /// Both colours are white, so setting them replaces any tint on the material as well as the
    /// alpha.
    /// </summary>
    private Color m_invisibleColor = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
    private Color m_visibleColor = new Color( 1.0f, 1.0f, 1.0f, 1.0f );

    public TbLarvaEffect.SHAPE Shape
    { 
        get
        {
            return m_shape;
        }

        set
        {
            m_shape = value;
        }
    }

    public bool ReadyToUse
    {
        get
        {
            return m_bReadyToUse;
        }
    }

    public bool FadeInFinish
    {
        get
        {
            return m_bFadeInFinish;
        }
    }

    public bool AutoFade
    {
        get
        {
            return m_bAutoFade;
        }

        set
        {
            m_bAutoFade = value;
        }
    }

    public bool Blink
    {
        get
        {
            return m_bBlink;
        }

        set
        {
            m_bBlink = value;
        }
    }

    void Awake()
    {
        m_iFade = 0;
        m_fT = 0;
        m_iBlinkCount = 0;
        
        m_bReadyToUse = m_bBlink = false;
        m_bAutoFade = true;
    }

    void Update()
    {
        FadeControl();
    }

    /// <summary>
    /// A zero iFade leaves the colour unchanged but still resets the timer and marks the fader not
    /// ready.
    /// </summary>
    public void StartFade(int iFade, float fDelay = 0.0f)
    {
        if (iFade > 0)
        {
            gameObject.SetActive(true);
            renderer.material.color = m_invisibleColor;
        }
        else if(iFade < 0 )
        {
            renderer.material.color = m_visibleColor;
        }
        
        m_bReadyToUse = false;
        m_iFade = iFade;
        m_fTime = 0f;
    }

    private void FadeControl()
    {
        if (m_iFade > 0)
        {
            // When a frame pushes m_fTime past one second, for example to 1.02, the colour snaps
            // to fully visible and the timer restarts, so the display count begins from zero.
            if (m_fTime > DEFAULT_FADEDURATIONTIME)
            {
                m_iFade = 0;
                m_fT = 0;
                m_fTime = 0;
                m_iBlinkCount = 0;
                m_bBlink = true;
                m_bFadeInFinish = true;
                renderer.material.color = m_visibleColor;
                return;
            }

            // With frames of 0.25 seconds, m_fTime is 0.5 on the third frame and alpha is half.
            m_fT = m_fTime / DEFAULT_FADEDURATIONTIME;

            if (m_fT > 1.0f)
            {
                m_fT = 1.0f;
            }
            else if (m_fT < 0.0f)
            {
                m_fT = 0.0f;
            }

            renderer.material.color = Color.Lerp(m_invisibleColor, m_visibleColor, m_fT);

            m_fTime += Time.deltaTime;
        }
        else if (m_iFade < 0)
        {
            if (m_fTime > DEFAULT_FADEDURATIONTIME)
            {
                m_iFade = 0;
                m_fT = 0;
                m_fTime = 0;
                renderer.material.color = m_invisibleColor;

                // Deactivating the parent stops this and every sibling fader from updating, so
                // each fader of the shape ends here.
                gameObject.transform.parent.gameObject.SetActive(false);
                return;
            }

            m_fT = m_fTime / DEFAULT_FADEDURATIONTIME;

            if (m_fT > 1.0f)
            {
                m_fT = 1.0f;
            }
            else if (m_fT < 0.0f)
            {
                m_fT = 0.0f;
            }

            renderer.material.color = Color.Lerp(m_visibleColor, m_invisibleColor, m_fT);
            m_fTime += Time.deltaTime;
        }
        else if (m_bBlink && m_iFade == 0 )
        {
            m_fTime = 0;
            m_bBlink = false;
            m_iBlinkCount = 0;
            m_bReadyToUse = true;

            m_fTime += Time.deltaTime;
        }
        else if( m_bAutoFade == true )
        {
            // After 11 seconds, m_iFade -1 makes the next frame begin the one-second fade-out from
            // full alpha.
            if (m_fTime > DEFAULT_DISPLAYTIME)
            {
                m_bReadyToUse = false;
                m_iFade = -1;
                m_fT = 0;
                m_fTime = 0;
                return;
            }

            m_fT = m_fTime / DEFAULT_FADEDURATIONTIME;

            if (m_fT > 1.0f)
            {
                m_fT = 1.0f;
            } 
            else if ( m_fT < 0.0f)
            {
                m_fT = 0.0f;
            }

            m_fTime += Time.deltaTime;
        }
        
    }
}
