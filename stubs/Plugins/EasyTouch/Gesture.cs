// Stand-in for EasyTouch's Gesture: what a touch event tells its handlers. The scripts read the finger's screen position.
using UnityEngine;

public class Gesture
{
	public Vector2 position;
}
