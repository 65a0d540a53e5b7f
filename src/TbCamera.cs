using UnityEngine;

public class TbCamera : TbBasic {

    #region Member Variables
    //Target game object
    private GameObject m_target;
    //How far from target the camera locates    
    private float m_fDisFromtarget;
    //current Camera Position
    public Vector3 m_vPosition;
    //current Camera Rotation
    public Quaternion m_rotation;
    //Camera Name
    public string m_strName;
    //Camera Manager .. 
    TbCameraManager m_cameraMangerScrt;
    #endregion

    #region Constructor
    public TbCamera() {
    }
    #endregion

    #region Properties
    public float Distance {
        get {
            return m_fDisFromtarget;
        }
        set {
            m_fDisFromtarget = value;
        }
    }

    public TbCameraManager CameraManger {
        get {
            return m_cameraMangerScrt;
        }
    }
    #endregion

    // Use this for initialization
    void Start() {
        Init();
    }

    #region TbBasic method

    public override void Init() {
        //Initialize Camera Manager
        m_cameraMangerScrt = WorldManager.CameraManager;
        // Resets the stored position only; the transform is not moved.
        m_bInitialized = true;
        m_vPosition = Vector3.zero;
    }
    #endregion

    /// <summary>
    /// Set target game object name - it goes to target to follow.
    /// </summary>
    /// <param name="sTargetName">camera target game object name.</param>
	public void SetTarget( string sTargetName){
        // GameObject.Find searches only active objects and returns null if none has the name. It
        // searches the scene on every call.
        m_target = GameObject.Find(sTargetName);
	}

    /// <summary>    
    /// Set camera position.
    /// </summary>
    /// <param name="vPosition">camera current position.</param>
	//Set the camera's current position. ex) Like record the current camera position..
	public void SetCameraPosition( Vector3 vPosition ){        
        m_vPosition = vPosition;
        // The stored value and the transform's position are kept equal here.
        this.gameObject.transform.position = m_vPosition;
	}

    /// <summary>    
    /// Set camera orientation.
    /// </summary>
    /// <param name="rotation">camera current rotation.</param>	
	public void SetCameraRotation( Quaternion rotation){
        // Only stored; the transform's rotation is left unchanged.
        m_rotation = rotation;
	}
}
