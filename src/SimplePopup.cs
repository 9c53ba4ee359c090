/*
 * Message-only popup with no callbacks. GetInstance creates it once under the popup root, and the
 * base ShowPopup and HidePopup do the rest.
 */
using UnityEngine;

public class SimplePopup : PopupBase 
{	
	#region singleton
	private static SimplePopup Instance;
	#endregion singleton

	#region singleton
	public static SimplePopup GetInstance() {
		if (Instance == null) {
			GameObject GO = NGUITools.AddChild(NGUIPopupRoot.go, (GameObject)Resources.Load ("Popup/SimplePopup"));
			Instance = GO.GetComponent<SimplePopup>();
		}
		
		return Instance;
	}
	#endregion singleton

}
