/*
 * Connects an NGUI input field to the chat carried by PhotonChat: submitted text, stripped of NGUI
 * symbols and skipped when empty, is sent through the PhotonChat instance, and each entry
 * PhotonChat reports back is added to a text list. At Start only the master client calls
 * PhotonChat.GetInstance. When PhotonChat raises InstanceCallback, this object subscribes
 * AddChatEntry and drops that callback. It subscribes again on later enables.
 */
using UnityEngine;

public class ChatSync : MonoBehaviour
{
	[SerializeField] private UITextList textList;
	private UIInput mInput;
    private bool callbackInit = false;
    PhotonChat Chat = null;
    private static ChatSync Instance = null;
    private string defaultText = string.Empty;

	void Awake()
	{
        Instance = this;
		mInput = GetComponent<UIInput>();
        // Kept so OnSubmit can put the label back to its initial text after each submit.
        defaultText = mInput.label.text;
        PhotonChat.InstanceCallback += PhotonChatInstanciated;
	}

    void Start()
    {
        if(PhotonNetwork.isMasterClient)
        {
            PhotonChat.GetInstance();
        }
    }

    void PhotonChatInstanciated()
    {
        PhotonChat.GetInstance().ChatEntryCallback += AddChatEntry;
        PhotonChat.InstanceCallback -= PhotonChatInstanciated;

        callbackInit = true;
    }

	void OnEnable()
	{
        if(callbackInit && PhotonChat.GetInstance() != null)
		PhotonChat.GetInstance().ChatEntryCallback += AddChatEntry;
	}

	void OnDisable()
    {
        if (PhotonChat.GetInstance() != null)
		PhotonChat.GetInstance().ChatEntryCallback -= AddChatEntry;
	}

	void OnSubmit()
	{
		if (textList != null)
		{
			string text = NGUITools.StripSymbols(mInput.text);

			if (!string.IsNullOrEmpty(text))
			{
                PhotonChat.GetInstance().SendChatMessage(text, PhotonChat.TypeMessage.Message);
				mInput.text = string.Empty;
				mInput.selected = false;
			}
		}
        mInput.label.text = defaultText;
    }

    public static ChatSync GetInstance()
    {
        return Instance;
    }

    void AddChatEntry(string entry)
    {
        textList.Add(entry);
    }
}
