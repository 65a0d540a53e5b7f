// The title's "room" (TbTitleManager finds it by name): "spot", hidden when the book opens or the key prompt is
// answered, "camerapath" whose children "path_0".."path_7" the opening flies through (ordered by the number after
// the first five characters), and the key prompt: TbTitleManager.m_keyCamera, inactive until the fall ends, with
// its TbKeyControl key filling the camera's view, so a tap anywhere the UI leaves free answers it.
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		private static readonly Vector3[] s_cameraPath =
		{
			new Vector3(0f, 9f, 13f), new Vector3(7f, 7f, 9f), new Vector3(9f, 5f, 2f), new Vector3(6f, 4f, -5f),
			new Vector3(0f, 4f, -7f), new Vector3(-6f, 5f, -3f), new Vector3(-6f, 7f, 5f), new Vector3(0f, 10f, 10f),
		};

		private void BuildTitle()
		{
			GameObject room = Root("room");
			Child(room, "spot", new Vector3(0f, 6f, 0f));
			GameObject path = Child(room, "camerapath");
			for (int i = 0; i < s_cameraPath.Length; i++) Child(path, "path_" + i, s_cameraPath[i]);

			GameObject keyCamera = Child(room, "KeyCamera", new Vector3(0f, 50f, 0f), typeof(Camera));
			Camera cam = keyCamera.GetComponent<Camera>();
			cam.cullingMask = 1 << Layer("Default");
			cam.depth = 3f;
			GameObject key = Child(keyCamera, "key", new Vector3(0f, 0f, 2f), typeof(TbKeyControl));
			Panel(key).transform.localScale = new Vector3(0.5f, 0.5f, 1f);
			key.AddComponent<BoxCollider>().size = new Vector3(12f, 12f, 0.1f);
			keyCamera.SetActive(false);
			m_titleManager.m_keyCamera = cam;
		}
	}
}
