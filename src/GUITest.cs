/*
 * Builds an on-screen log of GestureManager events for testing. Awake subscribes every gesture
 * event of the inspector-assigned manager to a handler, so manager must be set before Awake. Each
 * handler formats one text line through AddActionText, which keeps a bounded list, and OnGUI draws
 * that list as labels stacked down the screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUITest : MonoBehaviour {

	public GestureManager manager;

	public List<string> actions = new List<string>();

	void Awake(){
			manager.OnSimpleTouchBegin += SimpleTouchBegin;
	manager.OnSimpleTouchMove += SimpleTouchMove;
	manager.OnSimpleTouchStationnary += SimpleTouchStationnary;
	manager.OnSimpleTouchEnd += SimpleTouchEnd;
	manager.OnDoubleTouch += DoubleTouch;

	manager.OnDualTouchBegin += DualTouchBegin;
	manager.OnDualTouchMove += DualTouchMove;
	manager.OnDualTouchStationnary += DualTouchStationnary;
	manager.OnDualTouchEnd += DualTouchEnd;

	manager.OnDualTouchZoomIn += DualTouchZoomIn;
	manager.OnDualTouchZoomOut += DualTouchZoomOut;
		DB_Debug.AddLog("Init");
	}

	void OnGUI()
	{
		for(int i = 0; i < actions.Count; i ++)
		{
			// Row i sits at 15% plus 5% times i of the screen height, with each row 5% tall, so
			// the fifteenth row (i = 14) ends at 90%.
			GUI.Label(new Rect(Screen.width * 0.05f, Screen.height * 0.15f + Screen.height * 0.05f*i, Screen.width * 0.9f, Screen.height * 0.05f), actions[i]);
		}
	}

	public void AddActionText(string _action)
	{
		actions.Add(_action);
		// Capping the list at 15 entries and dropping the oldest keeps it within the rows OnGUI
		// lays out.
		if(actions.Count > 15)
		{
			actions.RemoveAt(0);
		}
	}

	
	
	string GetPositionFromTouch(GestureFinger[] _touches)
	{
		string s = string.Empty;
		
		for(int i = 0; i < _touches.Length; i++)
		{
			// Every position is followed by " / ", including the last, so two fingers yield "p1 /
			// p2 / ".
			s += _touches[i].position + " / ";
		}
		
		return s;
	}

	public void SimpleTouchBegin(GestureFinger touche){
		AddActionText("Simple touch begin at : " + touche.position);
	}

	public void SimpleTouchMove(GestureFinger touche){
		AddActionText("Simple touch move at : " + touche.position);
	}

	public void SimpleTouchStationnary(GestureFinger touche){
		AddActionText("Simple touch Stationnary at : " + touche.position);
	}

	public void SimpleTouchEnd(GestureFinger touche){
		AddActionText("Simple touch end at : " + touche.position);
	}



	public void DoubleTouch(GestureFinger touche){
		AddActionText("Double touch at : " + touche.position);
	}




	public void DualTouchBegin(GestureFinger[] touches){
		AddActionText("Dual touch begin at : " + GetPositionFromTouch(touches));
	}

	public void DualTouchMove(GestureFinger[] touches){
		AddActionText("Dual touch move at : " + GetPositionFromTouch(touches));
	}
	
	public void DualTouchStationnary(GestureFinger[] touches){
		AddActionText("Dual touch stationnary at : " + GetPositionFromTouch(touches));
	}

	public void DualTouchEnd(GestureFinger[] touches){
		AddActionText("Dual touch end at : " + GetPositionFromTouch(touches));
	}
	
	/// <summary>
	/// The zoom handlers print the float exactly as the manager passes it.
	/// </summary>
	public void DualTouchZoomIn(float _distance)
	{
		AddActionText("Zoom in : " + _distance);
	}
	
	public void DualTouchZoomOut(float _distance)
	{
		AddActionText("Zoom out : " + _distance);
	}
}
