/*
 * One-button confirmation. ShowPopup stores a callback and an optional parameter, and Yes hides
 * the popup before passing that parameter back.
 */
using UnityEngine;

public class ValidationPopup : PopupBase 
{	
	#region singleton
	private static ValidationPopup Instance;
	#endregion singleton

	
	private ReponseDelegate YesCallback;
	private object parameter;

	#region singleton
	public static ValidationPopup GetInstance() {
		if (Instance == null) {
			GameObject GO = NGUITools.AddChild(NGUIPopupRoot.go, (GameObject)Resources.Load ("Popup/ValidationPopup"));
			Instance = GO.GetComponent<ValidationPopup>();
		}
		
		return Instance;
	}
	#endregion singleton
	
	public void ShowPopup(string _message, ReponseDelegate _yesCallback, object _parameter = null)
	{
		YesCallback = _yesCallback;
		this.parameter = _parameter;
		ShowPopup(_message);
	}
	
	private void Yes()
	{
		HidePopup();
		// Hiding first keeps the shared background on for any popup the callback shows.
		if (YesCallback != null) YesCallback(parameter);
	}
	
}
