using UnityEngine;

/// <summary>
/// A single user in a chat session. It's possible in this example to have more than
/// one instance of an object having this script attached. This is different from the default NGUI implementation.
/// </summary>

[AddComponentMenu("NGUI/Examples/Chat Participant")]
public class ChatParticipant : MonoBehaviour
{
	public GameObject prefab;
	public Transform lookAt;

	HUDText mText;

	public HUDText hudText { get { return mText; } }

	/// <summary>
	/// HUDRoot must have run Awake before this Start. Otherwise there is nowhere to put the HUD
	/// text and this component removes itself.
	/// </summary>
	void Start ()
	{
		if (HUDRoot.go == null)
		{
			Destroy(this);
			return;
		}

		GameObject child = NGUITools.AddChild(HUDRoot.go, prefab);
		mText = child.GetComponentInChildren<HUDText>();
		// The HUD text tracks this object's transform, not lookAt.
		child.AddComponent<UIFollowTarget>().target = transform;

		// Registration is skipped when no ChatManager exists, so the participant then gets no
		// messages.
		if (ChatManager.instance != null)
		{
			ChatManager.instance.AddParticipant(this);
		}
	}
}
