// Stand-in for NGUI's UISlider: a horizontal slider holding sliderValue (0..1). Each change, from a script or from the pointer,
// sends functionName with the new value (float) to eventReceiver. Pressing or dragging on the slider's collider sets the value
// from the pointer's x across the collider's extent on the screen of the camera that sees the slider.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";

	[SerializeField]
	float rawValue = 1f;

	public float sliderValue
	{
		get { return rawValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (val == rawValue) return;
			rawValue = val;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, rawValue, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnMouseDown() { if (enabled) UpdateDrag(); }
	void OnMouseDrag() { if (enabled) UpdateDrag(); }

	void UpdateDrag()
	{
		Collider col = collider;
		Camera cam = FindCameraForLayer(gameObject.layer);
		if (col == null || cam == null) return;
		Bounds b = col.bounds;
		Vector3 min = b.min, max = b.max;
		float left = float.MaxValue, right = float.MinValue;
		for (int i = 0; i < 8; i++)
		{
			Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
			float x = cam.WorldToScreenPoint(corner).x;
			if (x < left) left = x;
			if (x > right) right = x;
		}
		if (right - left < 1e-4f) return;
		sliderValue = (Input.mousePosition.x - left) / (right - left);
	}

	// The enabled camera of highest depth whose culling mask holds the layer; Camera.main if none does.
	static Camera FindCameraForLayer(int layer)
	{
		Camera best = null;
		foreach (Camera cam in Camera.allCameras)
			if ((cam.cullingMask & (1 << layer)) != 0 && (best == null || cam.depth > best.depth)) best = cam;
		return best != null ? best : Camera.main;
	}
}
