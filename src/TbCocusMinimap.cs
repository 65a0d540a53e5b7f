/*
 * Builds five flat marker meshes on the minimap layer and places them in the minimap camera's
 * world. Awake creates the markers as children of this object. Initialize must then run once with
 * the minimap camera to size each marker to a fixed pixel area of the 2D scene camera's view.
 * After that, SetMinimapCharacter moves a marker whenever a character moves, and the
 * three-argument form also turns alice.
 */
using UnityEngine;

public class TbCocusMinimap : MonoBehaviour
{
	public enum MINIMAP_CHARACTER
	{
		ALICE
		,
		DUCK
		,
		EAGLE
		,
		PARROT
		,
		RAT
	}

	TbUIPlaneMesh m_alice;
	TbUIPlaneMesh m_duck;
	TbUIPlaneMesh m_eagle;
	TbUIPlaneMesh m_parrot;
	TbUIPlaneMesh m_rat;
	GameObject m_goNeedle = null;

	MeshCollider m_meshCollider = null;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Gives each marker its own child object on the minimap layer, so only a camera whose culling
	/// mask includes that layer draws them.
	/// </summary>
	void Awake()
	{
		int iLayer = LayerMask.NameToLayer("Cocus Minimap Layer");

		GameObject go = new GameObject("alice", typeof(TbUIPlaneMesh));
		go.layer = iLayer;
		go.transform.parent = this.transform;
		m_alice = go.GetComponent<TbUIPlaneMesh>();

		go = new GameObject("duck", typeof(TbUIPlaneMesh));
		go.layer = iLayer;
		go.transform.parent = this.transform;
		m_duck = go.GetComponent<TbUIPlaneMesh>();

		go = new GameObject("eagle", typeof(TbUIPlaneMesh));
		go.layer = iLayer;
		go.transform.parent = this.transform;
		m_eagle = go.GetComponent<TbUIPlaneMesh>();

		go = new GameObject("parrot", typeof(TbUIPlaneMesh));
		go.layer = iLayer;
		go.transform.parent = this.transform;
		m_parrot = go.GetComponent<TbUIPlaneMesh>();

		go = new GameObject("rat", typeof(TbUIPlaneMesh));
		go.layer = iLayer;
		go.transform.parent = this.transform;
		m_rat = go.GetComponent<TbUIPlaneMesh>();
	}

	/// <summary>
	/// Converts pixel half-extents, taken against the base screen size, into world sizes. The
	/// offset around the centre of the 2D scene camera's viewport becomes a screen point, and the
	/// minimap camera turns that into a world point. For a base width of 1000, alice's 37 px gives
	/// viewport x from 0.463 to 0.537, so alice covers 74 by 54 base pixels; the other four share a
	/// 34 by 34 square.
	/// </summary>
	public void Initialize(Camera minimapCam)
	{
		GameObject goScene2DCam = GameObject.FindWithTag("2DScene");
		Camera cam2DScene = goScene2DCam.transform.FindChild("2DScene Camera").camera;

		Vector3 vScreenSize = TbUIManager.ms_baseScreenSize;

		Vector3 vOrgCamPosition = minimapCam.transform.position;
		Quaternion oldRotation = minimapCam.transform.rotation;

		// The camera sits at the origin with no rotation while measuring, so the corner difference
		// is a plain width and height whatever the camera's real pose.
		minimapCam.transform.position = Vector3.zero;
		minimapCam.transform.rotation = Quaternion.identity;

		Vector3 vTopLeftScreen = cam2DScene.ViewportToScreenPoint(new Vector3(0.5f - 37f/vScreenSize.x, 0.5f + 27f/vScreenSize.y, 0f));
		Vector3 vBotRightScreen = cam2DScene.ViewportToScreenPoint(new Vector3(0.5f + 37f/vScreenSize.x, 0.5f - 27f/vScreenSize.y, 0f));
		Vector3 vTopLeftWorld = minimapCam.ScreenToWorldPoint(vTopLeftScreen);
		Vector3 vBotRightWorld = minimapCam.ScreenToWorldPoint(vBotRightScreen);
		Vector2 vSizeWorld = new Vector2(vBotRightWorld.x-vTopLeftWorld.x, vTopLeftWorld.y-vBotRightWorld.y);
		// Corners are plus and minus half the size, so each mesh is centred on its own pivot at
		// local z 1; moving the transform is then enough to place it.
		m_alice.SetUIPlaneMesh(new Vector3(vSizeWorld.x*(-0.5f), vSizeWorld.y*0.5f, 1f), new Vector3(vSizeWorld.x*0.5f, vSizeWorld.y*(-0.5f), 1f), Color.white, TbResourceManager.ResourceManager.m_texGameGizmos[(int)Const.RESOURCE_GAME_GUI_2D_SCENE.MINIMAP_NAVIGATION_ALICE], true);

		vTopLeftScreen = cam2DScene.ViewportToScreenPoint(new Vector3(0.5f -17f/vScreenSize.x, 0.5f + 17f/vScreenSize.y, 0f));
		vBotRightScreen = cam2DScene.ViewportToScreenPoint(new Vector3(0.5f + 17f/vScreenSize.x, 0.5f - 17f/vScreenSize.y, 0f));
		vTopLeftWorld = minimapCam.ScreenToWorldPoint(vTopLeftScreen);
		vBotRightWorld = minimapCam.ScreenToWorldPoint(vBotRightScreen);
		vSizeWorld = new Vector2(vBotRightWorld.x-vTopLeftWorld.x, vTopLeftWorld.y-vBotRightWorld.y);
		m_duck.SetUIPlaneMesh(new Vector3(vSizeWorld.x*(-0.5f), vSizeWorld.y*0.5f, 1f), new Vector3(vSizeWorld.x*0.5f, vSizeWorld.y*(-0.5f), 1f), Color.white, TbResourceManager.ResourceManager.m_texGameGizmos[(int)Const.RESOURCE_GAME_GUI_2D_SCENE.MINIMAP_NAVIGATION_DUCK], true);
		m_eagle.SetUIPlaneMesh(new Vector3(vSizeWorld.x*(-0.5f), vSizeWorld.y*0.5f, 1f), new Vector3(vSizeWorld.x*0.5f, vSizeWorld.y*(-0.5f), 1f), Color.white, TbResourceManager.ResourceManager.m_texGameGizmos[(int)Const.RESOURCE_GAME_GUI_2D_SCENE.MINIMAP_NAVIGATION_EAGLE], true);
		m_parrot.SetUIPlaneMesh(new Vector3(vSizeWorld.x*(-0.5f), vSizeWorld.y*0.5f, 1f), new Vector3(vSizeWorld.x*0.5f, vSizeWorld.y*(-0.5f), 1f), Color.white, TbResourceManager.ResourceManager.m_texGameGizmos[(int)Const.RESOURCE_GAME_GUI_2D_SCENE.MINIMAP_NAVIGATION_PARROT], true);
		m_rat.SetUIPlaneMesh(new Vector3(vSizeWorld.x*(-0.5f), vSizeWorld.y*0.5f, 1f), new Vector3(vSizeWorld.x*0.5f, vSizeWorld.y*(-0.5f), 1f), Color.white, TbResourceManager.ResourceManager.m_texGameGizmos[(int)Const.RESOURCE_GAME_GUI_2D_SCENE.MINIMAP_NAVIGATION_RAT], true);
		
		// Scaling happens after the meshes are built. For example, a height factor of 0.75 turns
		// alice's 54-pixel height into the world height of 40.5 base pixels.
		Vector3 vScaleTemp = m_alice.transform.localScale;
		vScaleTemp.y *= TbUIManager.ms_fHeightFactor;
		m_alice.transform.localScale = vScaleTemp;
		vScaleTemp = m_duck.transform.localScale;
		vScaleTemp.y *= TbUIManager.ms_fHeightFactor;
		m_duck.transform.localScale = vScaleTemp;
		vScaleTemp = m_eagle.transform.localScale;
		vScaleTemp.y *= TbUIManager.ms_fHeightFactor;
		m_eagle.transform.localScale = vScaleTemp;
		vScaleTemp = m_parrot.transform.localScale;
		vScaleTemp.y *= TbUIManager.ms_fHeightFactor;
		m_parrot.transform.localScale = vScaleTemp;
		vScaleTemp = m_rat.transform.localScale;
		vScaleTemp.y *= TbUIManager.ms_fHeightFactor;
		m_rat.transform.localScale = vScaleTemp;

		// Position is restored exactly, but the rotation comes back with 22.5 degrees added to its
		// yaw. The camera therefore ends up turned from where it began, and each further call
		// turns it another 22.5 degrees.
		minimapCam.transform.position = vOrgCamPosition;
		Vector3 vRotationEuler = oldRotation.eulerAngles;
		vRotationEuler.y += 22.5f;
		oldRotation.eulerAngles = vRotationEuler;
		minimapCam.transform.rotation = oldRotation;

		// All markers are reset to identity first; then only alice is rolled 22.5 degrees about
		// its local z axis.
		m_alice.transform.localRotation = m_eagle.transform.localRotation = m_duck.transform.localRotation = m_parrot.transform.localRotation = m_rat.transform.localRotation = Quaternion.identity;
		Quaternion quatTemp = Quaternion.identity;
		vRotationEuler = quatTemp.eulerAngles;
		vRotationEuler.z = 22.5f;
		quatTemp.eulerAngles = vRotationEuler;
		m_alice.transform.localRotation = quatTemp;
	}

	/// <summary>
	/// Moves one marker to a world position without touching its rotation; an integer cast outside
	/// the enum reaches the default case and moves nothing.
	/// </summary>
	public void SetMinimapCharacter(MINIMAP_CHARACTER character, Vector3 vXZPosition)
	{
		switch (character)
		{
		case MINIMAP_CHARACTER.ALICE:
			m_alice.transform.position = vXZPosition;
			break;
		case MINIMAP_CHARACTER.DUCK:
			m_duck.transform.position = vXZPosition;
			break;
		case MINIMAP_CHARACTER.EAGLE:
			m_eagle.transform.position = vXZPosition;
			break;
		case MINIMAP_CHARACTER.PARROT:
			m_parrot.transform.position = vXZPosition;
			break;
		case MINIMAP_CHARACTER.RAT:
			m_rat.transform.position = vXZPosition;
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// For alice, only the yaw of vDirection's look rotation is copied into the marker's current
	/// world Euler angles, so its x and z angles stay as they were. The other four markers ignore
	/// vDirection.
	/// </summary>
	public void SetMinimapCharacter(MINIMAP_CHARACTER character, Vector3 vXZPosition, Vector3 vDirection)
	{
		switch (character)
		{
		case MINIMAP_CHARACTER.ALICE:
			m_alice.transform.position = vXZPosition;
			Vector3 vEulerAngles = m_alice.transform.rotation.eulerAngles;
			Vector3 vDirectionEulerAngles = Quaternion.LookRotation(vDirection).eulerAngles;
			vEulerAngles.y = vDirectionEulerAngles.y;
			Quaternion quatTemp = m_alice.transform.rotation;
			quatTemp.eulerAngles = vEulerAngles;
			m_alice.transform.rotation = quatTemp;
			break;
		case MINIMAP_CHARACTER.DUCK:
			m_duck.transform.position = vXZPosition;
			break;
		case MINIMAP_CHARACTER.EAGLE:
			m_eagle.transform.position = vXZPosition;
			break;
		case MINIMAP_CHARACTER.PARROT:
			m_parrot.transform.position = vXZPosition;
			break;
		case MINIMAP_CHARACTER.RAT:
			m_rat.transform.position = vXZPosition;
			break;
		default:
			break;
		}
	}
}
