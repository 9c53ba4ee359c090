/*
 * Text-entry popup, created on first use. Its ShowPopup overloads chain from most to fewest
 * arguments, each storing one more value before the base show, and Yes or No passes the entered
 * text to the matching callback.
 */
using UnityEngine;


public class InputPopup : PopupBase 
{	
	#region singleton
	private static InputPopup Instance;
	#endregion singleton

	private ReponseDelegate YesCallback;
	private ReponseDelegate NoCallback;
	
	public UILabel input;

	
	#region singleton
	public static InputPopup GetInstance() {
		if (Instance == null) {
			GameObject GO = NGUITools.AddChild(NGUIPopupRoot.go, (GameObject)Resources.Load ("Popup/InputPopup"));
			Instance = GO.GetComponent<InputPopup>();
		}
		
		return Instance;
	}
	#endregion singleton
	
	/// <summary>
	/// Leaves NoCallback as an earlier call set it, so use the three-argument form to reset it with
	/// null.
	/// </summary>
	public void ShowPopup(string _message, ReponseDelegate _yesCallback)
	{
		YesCallback = _yesCallback;
		this.ShowPopup(_message);
	}
	
	public void ShowPopup(string _message, ReponseDelegate _yesCallback, ReponseDelegate _noCallback)
	{ 
		NoCallback = _noCallback;
		this.ShowPopup(_message, _yesCallback);
	}	
	
	public void ShowPopup(string _message, string _initialValue, ReponseDelegate _yesCallback, ReponseDelegate _noCallback)
	{
		input.text = _initialValue;
		ShowPopup(_message, _yesCallback, _noCallback);
	}

	// used by Callback method in the inspector, to use the maximum character on an entry field
	public void SetMaxCharacters(int _param)
	{
		input.transform.parent.GetComponent<UIInput>().maxChars = _param;
	}
	
	private void Yes()
	{
		// Hides before calling back, so a popup that the callback opens keeps the shared
		// background that HidePopup turns off.
		HidePopup();
		if (YesCallback != null) YesCallback(input.text);
	}
	
	private void No()
	{
		HidePopup();
		if (NoCallback != null) NoCallback(input.text);
	}
}
