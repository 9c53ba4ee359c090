/*
 * Forwards a press to a named method on a target object through SendMessage, with an optional
 * string argument. OnPress sets the held flag. With stayClicked, Update repeats the call on every
 * frame the button stays held, on top of the single call made on press.
 */
using UnityEngine;

public class NGUI_Button : MonoBehaviour {

	public GameObject ItemToCall;
	public string FunctionToCall;
	public string ParameterToSend;
	public bool stayClicked = false;

	bool isClicked;

	
	void OnPress(bool isDown)
	{
		if(isDown)
		{
			isClicked = true;
			CallFunction();
		}
		else
		{
			isClicked = false;
		}
	}

	void Update()
	{
		if(stayClicked && isClicked){
			CallFunction();
		}
	}

	void CallFunction()
	{
		if(ItemToCall != null)
		{
			if(FunctionToCall != null && FunctionToCall != string.Empty)
			{
				// When the parameter is null or empty the message is sent with no argument, so the
				// target method must then take none.
				if(ParameterToSend != null && ParameterToSend != string.Empty)
				{
					ItemToCall.SendMessage(FunctionToCall, ParameterToSend);
				}
				else
				{
					ItemToCall.SendMessage(FunctionToCall);
				}
			}
			else
			{
				DB_Debug.AddLogError(transform.name + " n'a pas de fonction à appeller");
			}
		}
		else
		{
			DB_Debug.AddLogError(transform.name + " n'a pas d'objet à appeller");
		}
	}
}
