using UnityEngine;
using System.Collections;

/// <summary>
/// A tappable button that either skips the current speech or returns to the 3D scene.
/// </summary>
public class TbIllustButton : MonoBehaviour {
	
	private TbUIPlaneMesh m_mesh;
	
	[SerializeField]
	private Camera	m_2DSceneCam;

	private TbIllustSceneA	m_IllustScene;

	private bool	m_bDeactive;

	private bool	m_bUseSkip;

	
	private bool	m_bSelected;
	private Color	m_TouchedColor = new Color(0.502f, 0.502f, 0.502f, 1.0f);
	
	public TbIllustSceneA IllustScene
	{
		set
		{
			m_IllustScene = value;
		}
	}


	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	void Awake()
	{
		m_mesh = this.gameObject.GetComponent<TbUIPlaneMesh>();

		StartCoroutine(UIMeshInit());
	}

	/// <summary>
	/// The mesh is polled every 0.1 s, because it cannot be sized before it reports initialised.
	/// </summary>
	private IEnumerator UIMeshInit()
	{
		while (!m_mesh.IsInit)
		{
			yield return new WaitForSeconds(0.1f);
		}

		// The corners are pixel positions on the base screen size, turned into viewport fractions.
		// The y values are also scaled by the height factor.
		m_mesh.SetUIPlaneMesh(m_2DSceneCam.ViewportToWorldPoint(new Vector3(1031 / TbUIManager.ms_baseScreenSize.x, 174 / TbUIManager.ms_baseScreenSize.y * TbUIManager.ms_fHeightFactor, m_2DSceneCam.nearClipPlane)), m_2DSceneCam.ViewportToWorldPoint(new Vector3(1120 / TbUIManager.ms_baseScreenSize.x, 77 / TbUIManager.ms_baseScreenSize.y * TbUIManager.ms_fHeightFactor, m_2DSceneCam.nearClipPlane)), Color.white, true);
	}

	public void SetButtonImage(Texture texture, bool bUseSkip = true)
	{
		m_bUseSkip = bUseSkip;
		m_mesh.SetSceneImage(texture);
	}

	public void SetActive(bool bActive)
	{
		//if the object is active
		if (this.gameObject.activeInHierarchy)
		{
			//we want to make this active..when it is active already..no matter
			if (bActive)
			{
				// A hide asked for during the tap flash is called off.
				m_bDeactive = false;
				this.gameObject.SetActive(true);
			}
			//the object is active, but we want it not to be active!
			else
			{
				//if someone selected this button, just wait until finishing its bussines(set bDeactive as true)
				if (m_bSelected)
				{
					m_bDeactive = true;
				}
				else
				{
					this.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			//object is deactivated..
			//we want it to be active!
			if (bActive)
			{
				this.gameObject.SetActive(true);
			}

			//we want it to be inactive, but it's deactivated already..no more work..
		}
	}

	/// <summary>
	/// Ignored while the button is inactive or no scene has been set.
	/// </summary>
	void OnMouseDown()
	{
		//go next speech and show text mesh
		if (m_IllustScene != null && this.gameObject.activeInHierarchy)
		{
			StartCoroutine(OnMouseDownCo());
		}

	}

	/// <summary>
	/// Lets code simulate a tap. The same checks apply.
	/// </summary>
	public void DoOnMouseDown()
	{
		OnMouseDown();
	}

	private IEnumerator OnMouseDownCo()
	{
		//check..
		if (!m_bSelected)
		{
			m_bSelected = true;
			
			//when image button selected..skip current speech..
			if (m_bUseSkip)
			{
				m_IllustScene.SkipCurrentSpeech();
			}
			else
			{
				TbWorldManager.WorldManager.BookManager.CurPageScrt.View3DScene();

				// In 3D-scene mode the button always hides itself after the flash.
				m_bDeactive = true;
			}
			
			//materialize!!
			m_mesh.SetColor(m_TouchedColor);
			//wait..
			yield return new WaitForSeconds(0.2f);
			m_mesh.SetColor(Color.white);

			if (m_bDeactive)
			{
				m_bDeactive = false;
				this.gameObject.SetActive(false);
			}

			m_bSelected = false;
		}
		
	}
}
