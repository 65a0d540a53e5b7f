// Stand-in for NGUI's UICheckbox: a click toggles isChecked, and each change sends functionName with the new state (bool) to
// eventReceiver. The clicks come from the engine's mouse messages on the check box's collider.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public bool startsChecked = true;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	bool mChecked = true;
	bool mSet;

	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			mSet = true;
			if (mChecked == value) return;
			mChecked = value;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
		}
	}

	// The inspector's starting state is taken without a message, unless a script set the state first.
	void Start()
	{
		if (!mSet) mChecked = startsChecked;
	}

	void OnMouseUpAsButton() { OnClick(); }

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}
}
