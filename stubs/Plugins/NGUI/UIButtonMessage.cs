// Stand-in for NGUI's UIButtonMessage: when its object is clicked (or pressed, released, hovered, as the trigger says) it sends
// functionName with its own object as the argument to target (its own object if none). The clicks come from the engine's mouse
// messages on the button's collider.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	const float DOUBLE_CLICK_TIME = 0.25f;

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren = false;

	float mLastClick = -1f;

	void OnMouseEnter() { if (enabled && trigger == Trigger.OnMouseOver) Send(); }
	void OnMouseExit() { if (enabled && trigger == Trigger.OnMouseOut) Send(); }
	void OnMouseDown() { OnPress(true); }
	void OnMouseUp() { OnPress(false); }
	void OnMouseUpAsButton() { OnClick(); }

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}

	void OnClick()
	{
		if (!enabled) return;
		if (trigger == Trigger.OnClick) Send();
		else if (trigger == Trigger.OnDoubleClick)
		{
			if (mLastClick >= 0f && Time.realtimeSinceStartup - mLastClick <= DOUBLE_CLICK_TIME)
			{
				mLastClick = -1f;
				Send();
			}
			else mLastClick = Time.realtimeSinceStartup;
		}
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		GameObject go = target != null ? target : gameObject;
		if (includeChildren)
		{
			foreach (Transform t in go.GetComponentsInChildren<Transform>())
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
