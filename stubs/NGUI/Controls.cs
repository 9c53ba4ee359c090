// Stand-in for NGUI (UIButton, UIButtonMessage, UICheckbox, UISlider, UIInput): the controls; clicks and submits arrive as OnClick/OnSubmit messages.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	[SerializeField] bool mEnabled = true;

	// A disabled button also disables its collider, so it cannot be hit.
	public bool isEnabled
	{
		get { return mEnabled; }
		set
		{
			mEnabled = value;
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value;
		}
	}
}

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	// Sends functionName to target (else this object), passing the clicked object to methods that take one.
	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		(target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UICheckbox : MonoBehaviour
{
	public Transform radioButtonRoot;
	[SerializeField] bool mChecked;

	// Checking one unchecks the others that share its radioButtonRoot.
	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (value && radioButtonRoot != null)
				foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
					if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.mChecked = false;
			mChecked = value;
		}
	}

	// A radio button is checked by a click, a lone checkbox toggles.
	void OnClick()
	{
		if (enabled) isChecked = radioButtonRoot != null || !mChecked;
	}
}

public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	[SerializeField] float mValue = 1f;
	bool mSending;

	// 0..1; every set sends functionName(value) to eventReceiver, except a set made by that receiver while it handles it.
	public float sliderValue
	{
		get { return mValue; }
		set
		{
			mValue = Mathf.Clamp01(value);
			if (mSending || eventReceiver == null || string.IsNullOrEmpty(functionName)) return;
			mSending = true;
			try { eventReceiver.SendMessage(functionName, mValue, SendMessageOptions.DontRequireReceiver); }
			finally { mSending = false; }
		}
	}
}

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public int maxChars;
	public bool selected;
	[SerializeField] string mText = "";

	// The typed text, cut to maxChars (0: no limit) and shown on label.
	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			if (maxChars > 0 && mText.Length > maxChars) mText = mText.Substring(0, maxChars);
			if (label != null) label.text = mText;
		}
	}
}
