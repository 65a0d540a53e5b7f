using UnityEngine;

/// <summary>
/// Base for components that need the world manager and an initialized flag.
/// </summary>
public abstract class TbBasic : MonoBehaviour 
{
    // Component variable
    // to make reference of WorldManager
    private TbWorldManager  m_worldManager;

    // check that objects are initialized
    protected bool m_bInitialized = false;

    /////////////////////////////////////////////////////////////
    // Define pure virutal function
    //
    /////////////////////////////////////////////////////////////

    public abstract void Init();
	
    /// <summary>
    /// WorldManager 에 대한 Reference accessor
    /// </summary>
    public TbWorldManager WorldManager
    {
        get 
        {
            // Unity's null check is also true for a destroyed manager, so the reference is fetched
            // again in that case.
            if (m_worldManager == null)
            {
                if (TbWorldManager.WorldManager)
                {
                    m_worldManager = TbWorldManager.WorldManager;
                }
                else
                {
                    // Needs an active object named WorldManager. Otherwise Find returns null and
                    // GetComponent throws.
                    GameObject wmObj = GameObject.Find("WorldManager");
                    m_worldManager = wmObj.GetComponent<TbWorldManager>();
                }
             }
            return m_worldManager;
        }
    }

    /// <summary>
    /// object가 초기화 되었는지 체크
    /// </summary>
    public bool IsInit
    {
        get { return m_bInitialized; }
    }
}
