/*
 * Save dialog that lists existing save names as radio rows, like LoadPopup, plus a name label and
 * a delete action. Clicking a row selects it and copies its name into saveNameLabel. Save passes
 * the label text to the save callback, Delete passes the selected row's name, and hiding destroys
 * all rows.
 */
using UnityEngine;
using System.Collections.Generic;

public class SavePopup : PopupBase 
{	
	#region singleton
	private static SavePopup Instance;
	#endregion singleton
	
	public UIGrid listParent;
	public GameObject validationButton;
	public UILabel saveNameLabel;

	public delegate void SaveGameDelegate(string _selectedName);
	public delegate void CancelDelegate();
	
	SaveGameDelegate OnClickSaveButton;
	SaveGameDelegate OnClickDeleteButton;
	CancelDelegate OnClickCancelButton;
	
	public GameObject gridElementPrefab;
	public string BaseElements = "------- Base elements -------";
	//Valeur en attente
	private GameObject selectedElement;

	public string GridElements = "------- Grid elements -------";
	private List<GameObject> gridElements = new List<GameObject>();
	
	#region singleton
	public static SavePopup GetInstance() {
		if (Instance == null) {
			GameObject GO = NGUITools.AddChild(NGUIPopupRoot.go, (GameObject)Resources.Load ("Popup/SavePopup"));
			Instance = GO.GetComponent<SavePopup>();
		}
		
		return Instance;
	}
	#endregion singleton
	
	public void ShowPopup(string _title, string[] _saveNames, SaveGameDelegate _save, SaveGameDelegate _delete, CancelDelegate _cancel)
	{ 
		base.ShowPopup(_title);
		
		OnClickSaveButton = _save;
		OnClickDeleteButton = _delete;
		OnClickCancelButton = _cancel;
		
		// Reset le label de nom de save
		saveNameLabel.text = string.Empty;
		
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
		// Called by name through UIButtonMessage, so renaming SelectSaveName breaks selection
		// without a compile error.
		buttonMessage.functionName = "SelectSaveName";
		
		UICheckbox checkbox = elementSaveGO.GetComponent<UICheckbox>();
		// One radio group per grid keeps a single row checked.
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

	public void SelectSaveName(GameObject _object)
	{
		selectedElement = _object;
		saveNameLabel.text = _object.transform.FindChild("Label").GetComponent<UILabel>().text;		
	}
	
	public void Save()
	{
		// Uses the label rather than the selected row, so a save goes ahead with no row chosen,
		// using whatever text the label holds.
		if(OnClickSaveButton != null)
			OnClickSaveButton(saveNameLabel.text);
		
		HidePopup();
	}

	public void Delete()
	{
		if(selectedElement != null){
			// With no selection, nothing happens and the popup stays open. The row's label is
			// still readable after HidePopup because Unity destroys objects only at the end of the
			// frame.
			HidePopup();
			
			if(OnClickDeleteButton != null)
				OnClickDeleteButton(selectedElement.transform.FindChild("Label").GetComponent<UILabel>().text);		
		}		
	}	
	
	public void Cancel()
	{
		// Cancel always closes the popup, with or without a callback.
		if(OnClickCancelButton != null)
			OnClickCancelButton();
		
		HidePopup();
	}
	
}
