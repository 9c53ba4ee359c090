/*
 * Shared show and hide for every popup. Showing activates the object and the shared background,
 * sets the message label and raises PopupShown; hiding reverses this and raises PopupHiden.
 */
using UnityEngine;

public class PopupBase : MonoBehaviour 
{
	public delegate void DefaultDelegate();
	public delegate void ReponseDelegate(object param );

	
	public DefaultDelegate PopupShown;
	public DefaultDelegate PopupHiden;

	protected bool activated = false;
	protected string message;
	private UILabel Label;


	protected virtual void Awake()
	{
		// Every popup prefab needs a child named Message that holds a UILabel, or Awake throws.
		Label = transform.FindChild("Message").GetComponent<UILabel>();
	}
	
	protected virtual void Start ()
	{
		transform.localPosition = new Vector3(0,0,-14);
		
	}
	
	public void SetMessage(string message){
		Label.text = message;
	}
	
	public virtual void ShowPopup(string _message)
	{
		NGUITools.SetActive(this.gameObject, true);
		NGUIPopupRoot.ShowPopupBackground();
		
		this.SetMessage(_message);
		
		activated = true;
		
		if (PopupShown != null) PopupShown();
	}
	
	public virtual void HidePopup()
	{
		NGUITools.SetActive(this.gameObject, false);
		
		NGUIPopupRoot.HidePopupBackground();

		activated = false;
		
		if (PopupHiden != null) PopupHiden();
	}	
	
}
