/*
 * Lists save names as grid rows and reports the chosen one. Each row is a prefab whose button
 * sends SelectSaveName back to this popup and whose checkbox joins one radio group. Load passes
 * the selected row's label text to the load callback. Hiding destroys every row, so the next
 * ShowPopup starts from an empty list.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadPopup : PopupBase 
{	
	#region singleton
	private static LoadPopup Instance;
	#endregion singleton
	
	public UIGrid listParent;
	public GameObject validationButton;

	SavePopup.SaveGameDelegate OnClickLoadButton;
	SavePopup.CancelDelegate OnClickCancelButton;
	
	public GameObject gridElementPrefab;
	public string BaseElements = "------- Base elements -------";
	//Valeur en attente
	private GameObject selectedElement;

	public string GridElements = "------- Grid elements -------";
	private List<GameObject> gridElements = new List<GameObject>();
	
	#region singleton
	public static LoadPopup GetInstance() {
		if (Instance == null) {
			GameObject GO = NGUITools.AddChild(NGUIPopupRoot.go, (GameObject)Resources.Load ("Popup/LoadPopup"));
			Instance = GO.GetComponent<LoadPopup>();
		}
		
		return Instance;
	}
	#endregion singleton
	
	public void ShowPopup(string _title, string[] _saveNames, SavePopup.SaveGameDelegate _save, SavePopup.CancelDelegate _cancel)
	{ 
		base.ShowPopup(_title);
		
		OnClickLoadButton = _save;
		OnClickCancelButton = _cancel;
		
		foreach(string name in _saveNames)
		{
			AddElementToGrid(name);
		}
	}
	
	public override void HidePopup ()
	{
		ClearGrid();
		
		base.HidePopup ();
	}

	public GameObject AddElementToGrid(string _name)
	{
		GameObject elementSaveGO = NGUITools.AddChild(listParent.gameObject, gridElementPrefab);
		elementSaveGO.transform.FindChild("Label").GetComponent<UILabel>().text = _name;
		
		UIButtonMessage buttonMessage = elementSaveGO.GetComponent<UIButtonMessage>();
		buttonMessage.target = gameObject;
		// Called by name, so renaming SelectSaveName breaks row selection without a compile error.
		buttonMessage.functionName = "SelectSaveName";
		
		UICheckbox checkbox = elementSaveGO.GetComponent<UICheckbox>();
		// Using the grid as the shared radio root keeps only one row checked at a time.
		checkbox.radioButtonRoot = listParent.transform;

		gridElements.Add(elementSaveGO);

		listParent.Reposition();
		
		return elementSaveGO;
	}

	private void ClearGrid()
	{
		foreach(GameObject go in gridElements)
		{
			Destroy(go);
		}
		
		gridElements.Clear();
	}

	/// <summary>
	/// Stores the clicked row object; its name is read from the row's Label child only when Load
	/// runs.
	/// </summary>
	public void SelectSaveName(GameObject _object)
	{
		selectedElement = _object;
	}
	
	public void Load()
	{
		// With no row selected, nothing is loaded and the popup just closes. The label is read
		// before HidePopup destroys the rows.
		if(OnClickLoadButton != null && selectedElement != null)
			OnClickLoadButton(selectedElement.transform.FindChild("Label").GetComponent<UILabel>().text);
			
		HidePopup();
	}
	
	public void Cancel()
	{
		if(OnClickCancelButton != null)
			OnClickCancelButton();
			
		HidePopup();
	}
	
}
