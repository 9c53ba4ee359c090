/*
 * Two-choice confirmation popup. Each choice hides the popup and then calls its own callback with
 * its own stored parameter.
 */
using UnityEngine;

public class YesNoPopup : PopupBase 
{	
	#region singleton
	private static YesNoPopup Instance;
	#endregion singleton

	
	private ReponseDelegate YesCallback = null;
	private object yesParameter;	
	private ReponseDelegate NoCallback = null;
	private object noParameter;

		
	#region singleton
	public static YesNoPopup GetInstance() {
		if (Instance == null) {
			GameObject GO = NGUITools.AddChild(NGUIPopupRoot.go, (GameObject)Resources.Load ("Popup/YesNoPopup"));
			Instance = GO.GetComponent<YesNoPopup>();
		}
		
		return Instance;
	}
	#endregion singleton
	
	public void ShowPopup(string _message, ReponseDelegate _yesCallback, object _yesParameter = null)
	{
		YesCallback = _yesCallback;
		yesParameter = _yesParameter;
		// Resetting here keeps a No callback from an earlier show from firing on this one.
		NoCallback = null;
		noParameter = null;
		
		ShowPopup(_message);
	}
	
	public void ShowPopup(string _message, ReponseDelegate _yesCallback, object _yesParameter, ReponseDelegate _noCallback, object _noParameter = null)
	{
		ShowPopup(_message, _yesCallback, _yesParameter);
		// Set after the call above, because that call resets them to null.
		NoCallback = _noCallback;
		noParameter = _noParameter;
	}
	
	private void Yes()
	{
		// Hiding first keeps the background on for a popup that the callback opens, as when
		// MapSelectionPopup reopens itself after a cancelled restore.
		HidePopup();
		if (YesCallback != null)
			YesCallback(yesParameter);
	}
	
	private void No()
	{
		HidePopup();
		if (NoCallback != null)
			NoCallback(noParameter);
	}
	
}
