// Stand-in for EasyTouch's EasyTouch: the scene's instance reads the engine's Input each frame, the mouse being the single finger
// (as EasyTouch does in the editor), and raises the static touch events: On_TouchStart when the button goes down, On_TouchDown
// on each later frame it is held, On_TouchUp when it is released, and On_SimpleTap after On_TouchUp when the touch was short
// and the finger stayed near where it started.
using UnityEngine;

public class EasyTouch : MonoBehaviour
{
	public delegate void TouchStartHandler(Gesture gesture);
	public delegate void TouchDownHandler(Gesture gesture);
	public delegate void TouchUpHandler(Gesture gesture);
	public delegate void SimpleTapHandler(Gesture gesture);

	public static event TouchStartHandler On_TouchStart;
	public static event TouchDownHandler On_TouchDown;
	public static event TouchUpHandler On_TouchUp;
	public static event SimpleTapHandler On_SimpleTap;

	// A touch held longer than this (seconds), or moved farther than the tolerance (pixels), is not a tap.
	public float longTapTime = 0.5f;
	public float StationnaryTolerance = 15f;

	bool mTouching;
	float mStartTime;
	Vector2 mStartPosition;
	bool mMoved;

	void Update()
	{
		Vector2 pos = Input.mousePosition;
		if (Input.GetMouseButtonDown(0) && !mTouching)
		{
			mTouching = true;
			mMoved = false;
			mStartTime = Time.realtimeSinceStartup;
			mStartPosition = pos;
			if (On_TouchStart != null) On_TouchStart(Make(pos));
		}
		else if (mTouching && Input.GetMouseButton(0))
		{
			if (On_TouchDown != null) On_TouchDown(Make(pos));
		}
		if (mTouching && (pos - mStartPosition).magnitude > StationnaryTolerance) mMoved = true;
		if (mTouching && (Input.GetMouseButtonUp(0) || !Input.GetMouseButton(0)))
		{
			mTouching = false;
			if (On_TouchUp != null) On_TouchUp(Make(pos));
			if (!mMoved && Time.realtimeSinceStartup - mStartTime < longTapTime && On_SimpleTap != null) On_SimpleTap(Make(pos));
		}
	}

	void OnDisable()
	{
		mTouching = false;
	}

	static Gesture Make(Vector2 pos)
	{
		Gesture gesture = new Gesture();
		gesture.position = pos;
		return gesture;
	}
}
