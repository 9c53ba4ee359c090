/*
 * Publishes the popup root object and its PopupBackground child as statics in Awake. Every popup's
 * GetInstance parents its prefab under go, so this Awake must run first.
 */
using UnityEngine;

public class NGUIPopupRoot : MonoBehaviour
{
	public static GameObject go;
	private static GameObject popupBackground;
	
	void Awake()
	{
		go = gameObject;
		popupBackground = go.transform.FindChild("PopupBackground").gameObject;
	}
	
	public static void ShowPopupBackground()
	{
		popupBackground.SetActive(true);
	}
	
	public static void HidePopupBackground()
	{
		popupBackground.SetActive(false);
	}
}
