/*
 * A croquet ball's physics callbacks report its flight to the game script in m_gameScrt. Once the
 * ball has been hit, touching a field, out-of-field or barricade surface calls StartEffect(1), and
 * the first landing after the hit raises drag to 2 so the ball slows. Entering the net trigger
 * saves the ball's position and velocity and hides the net object, while the goal trigger calls
 * GoalIn as long as the game reports no goal yet. Update brings a moving ball to a full stop once
 * it is nearly still, and SetInit clears the per-shot state.
 */
using UnityEngine;

public class TbCroquetObject : MonoBehaviour
{
    public Vector3 m_vSavedPos;
    public Vector3 m_vSavedVelocity;
    public bool m_bIsHitNet;
    public bool m_bFirstBounce;
    public bool m_bIsHit;
    public bool m_bMoveObj;
    public TbCroquetGameNew m_gameScrt;
    public int m_iID;

    void Update()
    {
        // A squared magnitude below 0.01 means a speed below 0.1, and the nonzero test skips a
        // ball already at rest; velocity (0.05, 0, 0.05) gives 0.005, so the ball is stopped and
        // m_bMoveObj cleared, which makes this run once per movement.
        if (m_bMoveObj && Vector3.SqrMagnitude(gameObject.rigidbody.velocity) != 0 && Vector3.SqrMagnitude(gameObject.rigidbody.velocity) < 0.01f )
        {
            Debug.Log("save target position");
            gameObject.rigidbody.velocity = Vector3.zero;
            m_bMoveObj = false;
        } 
    }

    /// <summary>
    /// Drag raised on the first bounce is not restored here.
    /// </summary>
    public void SetInit()
    {
        m_bIsHitNet = false;
        m_bFirstBounce = false;
        m_bIsHit = false;
        m_bMoveObj = false;
        m_vSavedPos = Vector3.zero;
        m_vSavedVelocity = Vector3.zero;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.tag == "CroquetField")
        {
            if( m_bIsHit )
            {
                m_gameScrt.StartEffect(1);

                // Only the first landing after a hit raises drag; later bounces still play the
                // effect.
                if (m_bFirstBounce == false)
                {
                    Debug.Log("Drop in Field");
                    m_bFirstBounce = true;
                    gameObject.rigidbody.drag = 2;
                }
            }
        }
        else if (collision.collider.tag == "CroquetField2")
        {
            if (m_bIsHit)
            {
                m_gameScrt.StartEffect(1);

                // The out-of-field flag is set only when this surface is the first one touched, so
                // a ball that lands in the field and then rolls onto it does not set the flag.
                if (m_bFirstBounce == false)
                {
                    Debug.Log("Drop out of Field");
                    m_bFirstBounce = true;
                    gameObject.rigidbody.drag = 2;
                    m_gameScrt.m_bOutofField = true;
                }
            }
        }
        else if (collision.collider.tag == "CroquetBarricade")
        {
            if (m_bIsHit)
            {
                m_gameScrt.StartEffect(1);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if( other.tag == "CroquetNet" )
        {
            Debug.Log("Net Triggered");
            m_bIsHitNet = true;
            // The ball's state at the moment it crosses the net is kept in these public fields.
            m_vSavedPos = transform.position;
            m_vSavedVelocity = gameObject.rigidbody.velocity;
            m_gameScrt.m_goNet.SetActive(false);
        }
        else if( other.tag == "CroquetGoal" )
        {
            if ( m_gameScrt.IsGoalIn == false )
            {
                Debug.Log("Goal");
                m_gameScrt.GoalIn();
            }
        }
    }

    void OnTriggerStay(Collider other)
    {
        // The IsGoalIn guard stops repeat calls once the game reports a goal; the stay and exit
        // callbacks give further chances to register one.
        if (other.tag == "CroquetGoal" && m_gameScrt.IsGoalIn == false)
        {
            Debug.Log("Goal");
            m_gameScrt.GoalIn();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "CroquetGoal" && m_gameScrt.IsGoalIn == false)
        {
            Debug.Log("Goal");
            m_gameScrt.GoalIn();
        }
    }
}
