// The scene's cameras: "Main Camera" (tagged MainCamera) and "Sub Camera", which TbCameraManager takes in its
// Awake, the default camera target "Cube", and the rig tagged "2DScene" that the 2D illustrations, the map and
// the game overlays draw on: "2DScene Camera" (orthographic, at the origin, looking down +Z), the illustration
// skip button, the "scroll" (Scene, Scroll01, Scroll02), "2DStoryBook" and "FadeEffector". The NGUI cameras are
// built with their UI roots (UI.cs, Loading.cs), the title's key camera with the room (Title.cs).
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		private Camera m_mainCamera;
		private Camera m_2DSceneCamera;
		private GameObject m_2DScene;

		/// <summary>The 3D cameras see every layer but the 2D scene's and NGUI's.</summary>
		private static int WorldMask { get { return ~((1 << Layer("2DScene Layer")) | (1 << Layer("GUI Layer"))); } }

		private void BuildCameras()
		{
			GameObject main = Root("Main Camera", typeof(Camera), typeof(AudioListener));
			main.tag = "MainCamera";
			main.transform.position = new Vector3(0f, 13f, 9f);
			main.transform.rotation = Quaternion.Euler(60f, 180f, 0f);
			m_mainCamera = main.GetComponent<Camera>();
			m_mainCamera.cullingMask = WorldMask;
			m_mainCamera.depth = 0f;

			Camera sub = Root("Sub Camera", typeof(Camera)).GetComponent<Camera>();
			sub.cullingMask = WorldMask;
			sub.depth = 1f;
			Root("Cube");

			// The 2D rig: its camera is drawn over the 3D ones (TbUIManager.SetActive2DSceneButtons drops it to 2).
			m_2DScene = Root("2DScene");
			m_2DScene.tag = "2DScene";
			m_2DScene.layer = Layer("2DScene Layer");
			m_2DSceneCamera = Child(m_2DScene, "2DScene Camera", typeof(Camera)).GetComponent<Camera>();
			m_2DSceneCamera.orthographic = true;
			m_2DSceneCamera.orthographicSize = 1f;
			m_2DSceneCamera.nearClipPlane = 0.3f;
			m_2DSceneCamera.farClipPlane = 10f;
			m_2DSceneCamera.cullingMask = 1 << Layer("2DScene Layer");
			m_2DSceneCamera.depth = 10f;

			// Shown by the illustration when its first caption appears; its Awake then lays it out.
			GameObject skip = Child(m_2DScene, "2DSceneSkipBtn", typeof(TbUIPlaneMesh));
			Set(skip.AddComponent<TbIllustButton>(), "m_2DSceneCam", m_2DSceneCamera);
			skip.SetActive(false);

			GameObject scroll = Child(m_2DScene, "scroll");
			Anim(scroll, ("open", 1f));
			GameObject scene = Child(scroll, "Scene");
			SkinnedMeshRenderer smr = scene.AddComponent<SkinnedMeshRenderer>();
			smr.sharedMesh = Quad();
			smr.sharedMaterial = new Material(Shader.Find("UnlitAlpha"));
			scene.transform.localScale = new Vector3(2.5f, 2f, 1f);
			scene.AddComponent<TbIllustEffector>();
			foreach (string name in new[] { "Scroll01", "Scroll02" })
			{
				GameObject part = Child(scroll, name, new Vector3(name == "Scroll01" ? -1.3f : 1.3f, 0f, 0f));
				Panel(part, "UnlitAlpha");
				part.transform.localScale = new Vector3(0.2f, 2.1f, 1f);
				part.AddComponent<TbIllustEffector>();
			}
			scroll.SetActive(false);

			Child(m_2DScene, "2DStoryBook", typeof(TbUIPlaneMesh));
			Child(m_2DScene, "FadeEffector", typeof(TbUIPlaneMesh));
		}
	}
}
