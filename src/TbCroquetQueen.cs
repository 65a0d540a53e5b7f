/*
 * Walks a character in a straight line from where it stands when SetMove(true) is called to
 * m_vMovePos. Update waits until m_fStartTime passes m_fAniTime, starts the walk animation once,
 * then moves the character over m_fUnitTime seconds while facing the direction of travel. Arrival
 * or SetMove(false) stops the movement, and SetMove resets both timers.
 */
using UnityEngine;

public class TbCroquetQueen : MonoBehaviour
{
    public Vector3 m_vMovePos;
    public Vector3 m_vCurrentPos;
    public float m_fUnitTime = 10.0f;

    private float m_fTime;
    public float m_fStartTime;
    public float m_fAniTime;

    public bool m_bStartMove;
    public bool m_bSetStartMotion;

    void Update()
    {
        if( m_bStartMove )
        {
            if( m_fStartTime > m_fAniTime )
            {
                if( m_bSetStartMotion == false )
                {
                    gameObject.GetComponent<TbNPCharacter>().SetAnimation("walk", 1.0f, false );
                    m_bSetStartMotion = true;
                }

                UpdatePosition();
            }

            m_fStartTime += Time.deltaTime;
        }
    }

    void UpdatePosition()
    {
        // With m_fUnitTime 10 and 2.5 seconds elapsed, rate is 0.25 and the character is a quarter
        // of the way; clamping holds it at the target once time runs past.
        float rate = m_fTime / m_fUnitTime;

        if ( rate > 1.0f )
        {
            rate = 1.0f;
        }
        else if ( rate < 0.0f )
        {
            rate = 0.0f;
        }

        transform.position = Vector3.Lerp( m_vCurrentPos, m_vMovePos, rate );

        transform.localRotation = Quaternion.LookRotation(m_vMovePos - m_vCurrentPos, Vector3.up );

        // Arrival is detected through the clamp, which pins rate at exactly 1.
        if ( rate == 1.0f )
        {
            m_bStartMove = false;
        }

        m_fTime += Time.deltaTime;
    }

    public void SetMove( bool bStart )
    {
        Debug.Log("Start Queen Scrt");
        if ( bStart )
        {
            m_vCurrentPos = transform.position;
            m_bStartMove = true;
        }
        else
        {
            m_bStartMove = false;
        }

        m_fStartTime = 0.0f;
        m_fTime = 0;
    }

}
