/*
 * Moves a trigger object in a straight line, or holds it in place, for a set time and then
 * destroys it. Touching a collider whose name contains Alice plays a sound and, for a moving
 * object, hands it to physics.
 */
using UnityEngine;

public class TbFlyingObject : TbBasic {

    private bool m_bEnable = false;

    private Vector3 m_vStartPos;
    private Vector3 m_vEndPos;
    private Vector3 m_vCounterForward;
    private float m_fDuration = 0;
    private float m_fRunTime = 0;
    private float m_fHitTime = 0;

    private bool m_bCollision = false;
    private bool m_bStaticObject = false;

    private Rigidbody m_Rigidbody;

	void Start () {
        Init();
	}

    public override void Init()
    {
        //-- 초기화 완료
        m_bInitialized = true;
    }

    void Awake()
    {

        MeshCollider col = this.gameObject.GetComponent<MeshCollider>();
        col.isTrigger = true;

        m_Rigidbody = this.gameObject.GetComponent<Rigidbody>();
        m_Rigidbody.useGravity = false;
    }

	void Update () {
        if (m_bEnable)
        {
            if (!m_bCollision)
            {
                // Fraction of the flight elapsed; Lerp clamps it, and the object is destroyed on
                // the frame it reaches 1. With a 2 s flight, at 0.5 s the object is a quarter of
                // the way along.
                float fT = m_fRunTime / m_fDuration;

                this.transform.position = Vector3.Lerp(m_vStartPos, m_vEndPos, fT);

                if (fT >= 1.0f)
                {
                    Destroy(this.gameObject);
                }

                m_fRunTime += Time.deltaTime;
            }
            else
            {
                // After a hit the path is no longer applied, leaving the rigidbody in control, and
                // the object is removed 3 s later.
                if (m_fHitTime >= 3.0f)
                {
                    Destroy(this.gameObject);
                }

                m_fHitTime += Time.deltaTime;
            }
        }
	}

    public void Run(Vector3 vStart, Vector3 vEnd, float fFlyingDuration)
    {
        m_vStartPos = vStart;
        m_vEndPos = vEnd;
        m_vCounterForward = vEnd - vStart;

        m_fDuration = fFlyingDuration;
        m_fRunTime = 0.0f;

        m_bEnable = true;
        m_bCollision = false;
        m_bStaticObject = false;
    }

    public void Run(Vector3 vPos, float fDuration)
    {
        // Start and end are the same point, so Update holds the object still for fDuration before
        // destroying it.
        m_vStartPos = m_vEndPos = vPos;

        m_fDuration = fDuration;
        m_fRunTime = 0.0f;

        m_bEnable = true;
        m_bCollision = false;

        m_bStaticObject = true;
    }

    void OnTriggerEnter(Collider other)
    {
        string strName = other.name;

        Debug.Log(strName);

        if (strName.Contains("Alice"))
        {
            //사운드 삽입
            WorldManager.SoundManager.Play( "EFX_15_06" );
            m_bCollision = true;
            
            // A static object only records the hit; a moving one gets a small upward force and
            // gravity so that it falls.
            if (m_bStaticObject)
            {
            }
            else
            {
                m_Rigidbody.AddForce(new Vector3(0, 10f, 0));
                m_Rigidbody.useGravity = true;
            }

            m_fHitTime = 0.0f;
        }
    }

}
