/*
 * Turns a TbUIPlaneMesh into a clickable button that swaps its texture or tint when pressed and
 * forwards each click by SendMessage to a registered receiver. Awake finds or adds the plane mesh
 * and sets m_bInit. The MakeButton overloads store textures and flags, then start a coroutine that
 * waits for that flag before building the mesh from viewport or world corners. OnMouseDown picks
 * between a momentary press flash and a toggle that keeps its selected look.
 * DisposableSelectEffect briefly shows another texture, then restores the one that matches
 * m_bSelected.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(TbUIPlaneMesh))]
public class TbPlaneMeshButton : MonoBehaviour
{
    // Color Selected Effect
    private Color m_TouchedColor = new Color(0.502f, 0.502f, 0.502f, 1f);
    
    // PlaneMesh
    TbUIPlaneMesh m_PlaneMesh;

    // EventReceiver
    GameObject m_goEventReceiver;
    /// <summary>
    /// Method name invoked on the receiver; a click is forwarded only when both this name and the
    /// receiver are set.
    /// </summary>
    string m_strEventHandler;

    // TextureSet
    Texture m_texBase;
    Texture m_texSelected;

    //Enable/Disable
    bool m_bSelected = false;
    /// <summary>
    /// Set by Awake; the mesh-building coroutines poll it before they touch m_PlaneMesh.
    /// </summary>
    bool m_bInit = false;
    /// <summary>
    /// True makes each click flip a persistent selected state; false gives a 0.2 s flash that
    /// reverts on its own.
    /// </summary>
    bool m_bToggle = false;
    /// <summary>
    /// When false, OnMouseDown ignores clicks entirely, including forwarding the event.
    /// </summary>
    bool m_bEnable = true;

    // DisposableSelectEffect bUsed
    bool m_bDisposableSelected = false;

    /// <summary>
    /// Despite its name, this property both reads and writes the enable flag.
    /// </summary>
    public bool SetEnable
    {
        get
        {   
            return m_bEnable;
        }
        set
        {
            m_bEnable = value;
        }
    }

    // Use this for initialization
    void Start()
    {
        
    }
        
    // Update is called once per frame
    void Update()
    {
        
    }
    
    /// <summary>
    /// The AddComponent fallback runs only when no TbUIPlaneMesh is found on the object.
    /// </summary>
    void Awake()
    {
        m_PlaneMesh = gameObject.GetComponent<TbUIPlaneMesh>();
        if (!m_PlaneMesh)
        {
            m_PlaneMesh = gameObject.AddComponent<TbUIPlaneMesh>();
        }
        m_bInit = true;
    }

    public bool IsSelected
    {
        get { return m_bSelected; }
    }

    public void SetEventReceiver(GameObject goEventReceiver, string strEventHandler)
    {
        m_goEventReceiver = goEventReceiver;
        m_strEventHandler = strEventHandler;
    }

    public void SetButtonColor(Color color)
    {
        m_PlaneMesh.SetColor(color);
    }

    /// <summary>
    /// Corners are in viewport coordinates and are converted to world points through cam when the
    /// mesh is built.
    /// </summary>
    public void MakeButton(Vector3 vTopLeftViewport, Vector3 vBottomRightViewport, Camera cam, Color color, bool bToggle, Texture texBase, Texture texSelected, bool bSelected = false, bool bActive = true)
    {        
        m_bEnable = bActive;
        m_bToggle = bToggle;
        m_texBase = texBase;
        m_texSelected = texSelected;
        m_bSelected = bSelected;

        StartCoroutine(MakeButtonCo(vTopLeftViewport, vBottomRightViewport, cam, color));
    }

    /// <summary>
    /// Polls every 0.1 s until Awake has run, then builds the mesh with the selected texture if
    /// m_bSelected is true, otherwise with the base texture.
    /// </summary>
    IEnumerator MakeButtonCo(Vector3 vTopLeftViewport, Vector3 vBottomRightViewport, Camera cam, Color color)
    {
        while (!m_bInit)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (m_bSelected)
            m_PlaneMesh.SetUIPlaneMesh(cam.ViewportToWorldPoint(vTopLeftViewport), cam.ViewportToWorldPoint(vBottomRightViewport), color, m_texSelected, true);
        else
            m_PlaneMesh.SetUIPlaneMesh(cam.ViewportToWorldPoint(vTopLeftViewport), cam.ViewportToWorldPoint(vBottomRightViewport), color, m_texBase, true);
    }

    /// <summary>
    /// Same as the viewport overload, except the corners are already world positions, so no camera
    /// is needed.
    /// </summary>
    public void MakeButton(Vector3 vTopLeftWorld, Vector3 vBottomRightWorld, Color color, bool bToggle, Texture texBase, Texture texSelected, bool bSelected = false, bool bActive = true)
    {
        m_bEnable = bActive;
        m_bToggle = bToggle;
        m_texBase = texBase;
        m_texSelected = texSelected;
        m_bSelected = bSelected;

        StartCoroutine(MakeButtonCo(vTopLeftWorld, vBottomRightWorld, color));
    }

    IEnumerator MakeButtonCo(Vector3 vTopLeftWorld, Vector3 vBottomRightWorld, Color color)
    {
        while (!m_bInit)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (m_bSelected)
        {
            m_PlaneMesh.SetUIPlaneMesh(vTopLeftWorld, vBottomRightWorld, color, m_texSelected,true);
        }
        else
        {
            m_PlaneMesh.SetUIPlaneMesh(vTopLeftWorld, vBottomRightWorld, color, m_texBase, true);
        }

        
    }

    /// <summary>
    /// The event is sent right after the visual change starts, without waiting for the 0.2 s flash
    /// to finish.
    /// </summary>
    void OnMouseDown()
    {
        if (m_bEnable)
        {
            if (!m_bToggle)
            {
                StartCoroutine(OnMouseDownCo());
            }
            else
            {
                OnMouseDownKeepTexture();
            }

            // The button's own GameObject is passed as the argument, so one handler can tell
            // several buttons apart.
            if (m_goEventReceiver != null && !string.IsNullOrEmpty(m_strEventHandler))
                m_goEventReceiver.SendMessage(m_strEventHandler, gameObject);
        }
    }

    /// <summary>
    /// Runs only when the button is not already selected, so repeated clicks during the 0.2 s flash
    /// don't stack. Without a selected texture, it darkens to m_TouchedColor and then restores the
    /// color it read beforehand.
    /// </summary>
    IEnumerator OnMouseDownCo()
    {
        Color color = Color.white;

        // Show Selected Texture
        if (!m_bSelected)
        {
            m_bSelected = true;
            if( m_texSelected)
            {
                m_PlaneMesh.SetSceneImage(m_texSelected);
		    }
		    else
		    {	    
			    color = m_PlaneMesh.GetColor();
                m_PlaneMesh.SetColor(m_TouchedColor);
		    }            

            // Wait for 0.2sec
            yield return new WaitForSeconds(0.2f);

            // Show Base Texture
            if( m_texSelected )
		    {		    
                m_PlaneMesh.SetSceneImage(m_texBase);
		    }
		    else
		    {		    
                m_PlaneMesh.SetColor(color);
		    }

            m_bSelected = false;
        }
    }

    /// <summary>
    /// With no texture, the fallback is the touched tint when selecting and plain white when
    /// deselecting, so any earlier tint is not restored.
    /// </summary>
    void OnMouseDownKeepTexture()
    {
        if (!m_bSelected)
        {
            m_bSelected = true;

            if(m_texSelected != null)
		    {		       
		        m_PlaneMesh.SetSceneImage(m_texSelected);
		    }
		    else
		    {		        
		        m_PlaneMesh.SetColor(m_TouchedColor);		        
		    }   
        }
        else
        {
            m_bSelected = false;

            if(m_texBase != null)
		    {		        
		        m_PlaneMesh.SetSceneImage(m_texBase);
		    }
		    else
		    {		        
		        m_PlaneMesh.SetColor(Color.white);		        
		    }  
        }
    }

    public Vector2 ButtonSize()
    {
        return m_PlaneMesh.Size();
    }

    /// <summary>
    /// Updates the state and texture at once, with no animation and no event sent.
    /// </summary>
    public void SetSelected(bool bSelected)
    {
        m_bSelected = bSelected;
        if (m_bSelected)
        {
            m_PlaneMesh.SetSceneImage(m_texSelected);
        }
        else
        {
            m_PlaneMesh.SetSceneImage(m_texBase);
        }
    }

    public void DisposableSelectEffect(Texture texSelected, float fSelectedTextureTime = 0.2f)
    {
        StartCoroutine(DisposableSelectEffectCo(texSelected, fSelectedTextureTime));
    }

    /// <summary>
    /// m_bDisposableSelected makes overlapping calls no-ops until the current one ends. Afterwards
    /// it shows whichever texture m_bSelected calls for at that moment, which may have changed
    /// during the wait.
    /// </summary>
    IEnumerator DisposableSelectEffectCo(Texture texSelected, float fTime)
    {        
        if(!m_bDisposableSelected)
        {
            m_bDisposableSelected = true;

            //Show Selected Texture
            m_PlaneMesh.SetSceneImage(texSelected);

            //Wait for fTime
            yield return new WaitForSeconds(fTime);

            //Show Current Texture
            m_PlaneMesh.SetSceneImage(m_bSelected? m_texSelected : m_texBase);

            m_bDisposableSelected = false;
        }
    }

    /// <summary>
    /// Shows the base texture even when m_bSelected is true, and leaves that flag unchanged.
    /// </summary>
    public void ResetButtonTexture(Texture texNormal, Texture texSelected)
    {
        m_texBase = texNormal;
        m_texSelected = texSelected;

        m_PlaneMesh.SetSceneImage(m_texBase);
    }
}
