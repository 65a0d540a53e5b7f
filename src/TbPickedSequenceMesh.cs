/*
 * Animates a mesh renderer's material color: it either blinks by blending between two colors or
 * holds one steady color. Callers configure it through the SetPieckedSequenceMesh overloads, which
 * set the blink, spot and motion flags. Update reads those flags every frame to choose which color
 * pair to blend. Start caches the renderer and the material's starting color as the base color.
 */
using UnityEngine;

public class TbPickedSequenceMesh : MonoBehaviour
{
    private Color m_color;
    /// <summary>
    /// Pink blink target, used when the mesh is neither a spot nor motion-inserted.
    /// </summary>
    private Color m_targetColor = new Color(255f / 255f, 105f / 255f, 180f / 255f);
    private Color m_spotTargetColor = Color.green;
    public float m_fPickedTime = 0.0f;
    private Color m_motionColor;
    private bool m_bIsSpot = false;
    public bool m_bIsBlinking = false;
    public bool m_bIsMotionInserted = false;

    // Use this for initialization
    void Start()
    {
        m_renderer = GetComponent<MeshRenderer>();
        m_color = m_renderer.material.color;
    }

    /// <summary>
    /// Also replaces the base color and clears the motion flag, which the three-argument overload
    /// leaves as they are.
    /// </summary>
    public void SetPieckedSequenceMesh(int iIdx, bool bIsBlinking, bool bIsSpot, Color originColor)
    {
        m_iIdx = iIdx;
        m_bIsBlinking = bIsBlinking;
        m_bIsSpot = bIsSpot;
        m_color = originColor;
        m_bIsMotionInserted = false;
    }

    public void SetPieckedSequenceMesh(int iIdx, bool bIsBlinking, bool bIsSpot)
    {
        m_iIdx = iIdx;
        m_bIsBlinking = bIsBlinking;
        m_bIsSpot = bIsSpot;
    }

    /// <summary>
    /// When the flag is set, the motion color replaces the base color in both the blinking and the
    /// steady states.
    /// </summary>
    public void SetPieckedSequenceMesh(Color color, bool bIsMotionInserted)
    {
        m_motionColor = color;
        m_bIsMotionInserted = bIsMotionInserted;
    }

    /// <summary>
    /// Records the index and pick time without touching the blink or color state.
    /// </summary>
    public void SetPieckedSequenceMesh(int iIdx, float fTime)
    {
        m_iIdx = iIdx;
        m_fPickedTime = fTime;
    }

    // Update is called once per frame
    void Update()
    {
        if( m_bIsBlinking )
        {
            // Spot alone fades from base to green, spot with motion fades from green to the motion
            // color, motion alone fades from white to the motion color, and neither fades from
            // base to pink.
            if( m_bIsSpot && !m_bIsMotionInserted )
            {
                m_renderer.material.color = Color.Lerp( m_color, m_spotTargetColor, m_fU );
            }
            else if( m_bIsSpot && m_bIsMotionInserted )
            {
                m_renderer.material.color = Color.Lerp(m_spotTargetColor, m_motionColor, m_fU);
            }
            else if( !m_bIsSpot && m_bIsMotionInserted )
            {
                m_renderer.material.color = Color.Lerp(Color.white, m_motionColor, m_fU);                
            }
            else
            {
                m_renderer.material.color = Color.Lerp(m_color, m_targetColor, m_fU);
            }
            // m_fU ping-pongs between 0 and 1 at 2 per second, so one sweep takes 0.5 s; for
            // example, 0.98 plus 2 × 0.02 s gives 1.02, which is clamped to 1 and flips the rate
            // negative.
            m_fU += m_fMult * Time.deltaTime;
            if( m_fU > 1.0f )
            {
                m_fU = 1.0f;
                m_fMult = -Mathf.Abs(m_fMult);
            }
            else if( m_fU < 0.0f )
            {
                m_fU = 0.0f;
                m_fMult = Mathf.Abs(m_fMult);
            }
        }
        else
        {                        
            // A steady color is shown here, and the motion color takes priority over the base
            // color.
            if (!m_bIsMotionInserted)
            {
                m_renderer.material.color = m_color;
            }
            else
            {
                m_renderer.material.color = m_motionColor;
            }
        }
    }
    /// <summary>
    /// Blend factor, kept in 0..1; it is not reset when blinking stops, so a restarted blink
    /// resumes from its last phase.
    /// </summary>
    float m_fU;
    int m_iIdx = -1;
    /// <summary>
    /// Blend rate per second, whose sign flips at each end of the range.
    /// </summary>
    float m_fMult = 2;
    MeshRenderer m_renderer;
}
