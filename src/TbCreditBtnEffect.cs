/*
 * Makes a UISprite pulse in a loop. Its alpha rises from 0.4 to about 1.0 over one second, holds
 * for two seconds, falls back over one second, then rises again. Awake fetches the sprite, sets
 * the starting alpha and enables the loop. Update runs a three-state machine on one timer that is
 * reset at each state change.
 */
using UnityEngine;

public class TbCreditBtnEffect : MonoBehaviour {

    private UISprite m_btnBackground;
    private enum STATE { INCREASE, DECREASE, STAY, NONE };
    private STATE m_state = STATE.NONE;

    private float m_fTime;
    private bool m_bInit = false;

    private readonly float m_fIncTime = 1.0f;
    private readonly float m_fDecTime = 1.0f;
    private readonly float m_fStayTime = 2.0f;
    private readonly float m_fAlphaRange = 0.6f;
    private readonly float m_fMinAlpha = 0.4f;

    void Start()
    {

    }

    void Update()
    {
        if(m_bInit)
        {
            switch(m_state)
            {
                case STATE.INCREASE:
                    {
                        float fTime = m_fTime / m_fIncTime;
                        // Alpha is m_fMinAlpha plus a share of m_fAlphaRange; halfway through the
                        // rise it is 0.6 * 0.5 + 0.4 = 0.7.
                        float fTemp = m_fAlphaRange * fTime + m_fMinAlpha;

                        Color cTemp = m_btnBackground.color;
                        cTemp.a = fTemp;

                        m_btnBackground.color = cTemp;

                        if(fTime > 1.0f)
                        {
                            m_state = STATE.STAY;
                            m_fTime = 0.0f;
                        }

                        
                    }
                    break;

                case STATE.DECREASE:
                    {
                        // Mirrors the rise, with the share counting down from 1; this falling
                        // phase is timed by m_fIncTime.
                        float fTime = 1.0f - m_fTime / m_fIncTime;
                        float fTemp = m_fAlphaRange * fTime + m_fMinAlpha;

                        Color cTemp = m_btnBackground.color;
                        cTemp.a = fTemp;

                        m_btnBackground.color = cTemp;

                        if(fTime < 0)
                        {
                            m_state = STATE.INCREASE;
                            m_fTime = 0.0f;
                        }
                    }
                    break;

                case STATE.STAY:
                    if (m_fTime > m_fStayTime)
                    {
                        m_state = STATE.DECREASE;
                        m_fTime = 0.0f;
                    }
                    break;
            }

            m_fTime += Time.deltaTime;
        }
    }

    void Awake()
    {
        m_btnBackground = this.gameObject.GetComponent<UISprite>();

        // Starting at the minimum alpha matches where the INCREASE phase begins, so the first
        // frame does not jump.
        Color cTemp = m_btnBackground.color;
        cTemp.a = m_fMinAlpha;

        m_btnBackground.color = cTemp;

        
        m_state = STATE.INCREASE;
        m_bInit = true;
    }
}
