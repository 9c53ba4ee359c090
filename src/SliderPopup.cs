/*
 * Selection popup whose grid the caller fills through AddElementToGrid. SetSelectedElement runs
 * FocusCallback and then records the choice, and Yes passes that choice to YesCallback.
 */
using UnityEngine;
using System.Collections.Generic;

public class SliderPopup : PopupBase 
{	
	public delegate void FocusDelegate();
	
	public FocusDelegate FocusCallback;
	
	#region singleton
	private static SliderPopup Instance;
	#endregion singleton
	
	private ReponseDelegate YesCallback;
	private object parameter;
	
	//Valeur en attente
	private object selectedElement;
	
	public GameObject grid;
	
	public GameObject loadingMessage;
	
	private List<GameObject> gridElements = new List<GameObject>();
	
	#region singleton
	public static SliderPopup GetInstance() {
		if (Instance == null) {
			GameObject GO = NGUITools.AddChild(NGUIPopupRoot.go, (GameObject)Resources.Load ("Popup/SliderPopup"));
			Instance = GO.GetComponent<SliderPopup>();
		}
		
		return Instance;
	}
	#endregion singleton
	
	public void ShowPopup(string _message, ReponseDelegate _yesCallback)
	{ 
		// Resets only the selection. Elements from an earlier show are removed by Yes or No, not
		// by hiding.
		selectedElement = null;
		
		YesCallback = _yesCallback;
		
		base.ShowPopup(_message);
	}
	
	private void Yes()
	{
		// With nothing selected, the popup stays open. The callback runs before the grid is
		// cleared, so it can still reach the elements.
		if(selectedElement != null)
		{
			if (YesCallback != null) 
					YesCallback(selectedElement);
		
			ClearGrid();
		
			HidePopup();
		}
	}
	
	private void No()
	{
		ClearGrid();
		HidePopup();
	}
	
	public GameObject AddElementToGrid(GameObject element)
	{
		GameObject go = NGUITools.AddChild(grid, element);

		gridElements.Add(go);

		// Looks up the UIGrid on every add and lays out the grid again.
		grid.GetComponent<UIGrid>().Reposition();
		
		return go;
	}
	
	private void ClearGrid()
	{
		foreach(GameObject go in gridElements)
		{
			Destroy(go);
		}
		
		gridElements.Clear();
	}
	
	public void SetSelectedElement(object element){
		if(FocusCallback != null)
		{	
			FocusCallback();
		}
		
		selectedElement = element;
	}
	
}
