/*
 * Drives the smoke-shape and touch-particle effects of the larva game. Initialize must run first:
 * it finds the circle, triangle and quad shape children and the touch template, and links every
 * fader under each shape back to this object. SpawnShape shows one shape at the left, middle or
 * right slot, fades it in and returns its smoke_mesh child; FadeOutShape takes that child back and
 * fades out every fader under its parent, and the faders hide the shape at the end.
 * PlaySuccessEffect clones the touch particles, and StopFading switches the faders' auto fade-out.
 */
using UnityEngine;
using System.Collections.Generic;

public class TbLarvaEffect : MonoBehaviour
{
    private TbLarvaGame m_gameManager;
    private GameObject m_goTouchEffectPrefab;
    private GameObject m_goShapeCircle;
    private GameObject m_goShapeTriangle;
    private GameObject m_goShapeRectangle;
    private bool m_bShapePlay;

   

    /// <summary>
    /// Slot offsets: x = -0.8, 0 and 0.8 in the parent's local space.
    /// </summary>
    private Vector3 m_vShapeMidPos = Vector3.zero;
    private Vector3 m_vShapeLeftPos = new Vector3(-0.8f, 0.0f, 0.0f);
    private Vector3 m_vShapeRightPos = new Vector3(0.8f, 0.0f, 0.0f);

    private float m_fTime;
    private float m_fFadeDuration;

    /// <summary>
    /// Collects each shape as it is spawned, repeats included.
    /// </summary>
    private List<GameObject> m_goFadeObjList;
    private int m_iFade;

    public enum SHAPE
    {
        CIRCLE,
        TRIANGLE,
        RECTANGLE
    }

    public void Initialize( TbLarvaGame game )
    {
        m_goFadeObjList = new List<GameObject>();
        m_bShapePlay = false;
        m_gameManager = game;

        m_goShapeCircle = transform.Find("smoke_circle").gameObject;   
        m_goShapeTriangle = transform.Find("smoke_triangle").gameObject;
        m_goShapeRectangle = transform.Find("smoke_quad").gameObject;

        m_goTouchEffectPrefab = transform.Find("touch").gameObject;
        // Clones made from the template carry these settings, so each plays once with no delay.
        m_goTouchEffectPrefab.GetComponent<ParticleSystem>().loop = false;
        m_goTouchEffectPrefab.GetComponent<ParticleSystem>().startDelay = 0.0f;


        foreach (TbLarvaFader fader in m_goShapeCircle.GetComponentsInChildren<TbLarvaFader>())
        {
            fader.m_effectGenerator = this;
        }

        foreach( TbLarvaFader fader in m_goShapeRectangle.GetComponentsInChildren<TbLarvaFader>())
        {
            fader.m_effectGenerator = this;
        }

        foreach (TbLarvaFader fader in m_goShapeTriangle.GetComponentsInChildren<TbLarvaFader>())
        {
            fader.m_effectGenerator = this;
        }
    }

    /// <summary>
    /// Each shape is a single object, so spawning the same shape again moves and restarts the one
    /// already shown.
    /// </summary>
    public GameObject SpawnShape( SHAPE shape, int iPos = 0 )
    {
        GameObject go = null;

        if (shape == SHAPE.CIRCLE)
        {
            go = m_goShapeCircle;
        }
        else if( shape == SHAPE.RECTANGLE )
        {
            go = m_goShapeRectangle;
        }
        else if (shape == SHAPE.TRIANGLE)
        {
            go = m_goShapeTriangle;
        }

        go.SetActive(true);
        // A negative iPos picks the left slot, zero the middle and any positive value the right,
        // so -5 gives x = -0.8.
        if (iPos < 0)
        {
            go.transform.localPosition = m_vShapeLeftPos;
        }
        else if (iPos == 0)
        {
            go.transform.localPosition = m_vShapeMidPos;
        }
        else
        {
            go.transform.localPosition = m_vShapeRightPos;
        }

        foreach (TbLarvaFader fader in go.GetComponentsInChildren<TbLarvaFader>())
        {
            // Faders added after Initialize are linked here.
            if (fader.m_effectGenerator == null)
            {
                fader.m_effectGenerator = this;
            }

            fader.StartFade(1);
            fader.Shape = shape;
        }

        m_goFadeObjList.Add(go);
        
        // The caller gets the smoke_mesh child; FadeOutShape relies on this, because it climbs to
        // that child's parent.
        return go.transform.Find("smoke_mesh").gameObject;
    }

    public void FadeOutShape( GameObject go )
    {
        GameObject goParent = go.transform.parent.gameObject;
        
        foreach( TbLarvaFader fader in goParent.GetComponentsInChildren<TbLarvaFader>() )
        {
            fader.StartFade(-1);
        }
    }

    public void PlaySuccessEffect()
    {
        GameObject go = (GameObject)Instantiate(m_goTouchEffectPrefab);

        go.transform.position = m_goTouchEffectPrefab.transform.position;
        go.transform.parent = m_goTouchEffectPrefab.transform.parent;
        go.SetActive(true);
    }

    /// <summary>
    /// Passing true turns auto fade off so the faders stay visible; passing false lets them fade
    /// out 11 seconds after becoming ready.
    /// </summary>
    public void StopFading( GameObject go, bool bAuto )
    {
        foreach ( TbLarvaFader fader in go.GetComponentsInChildren<TbLarvaFader>() )
        {
            if( bAuto )
            {
                fader.AutoFade = false;
            }
            else
            {
                fader.AutoFade = true;
            }
        }
    }
}
