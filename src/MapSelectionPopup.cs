/*
 * Map picker built from GameData's online map list. Each ShowPopup clears the selection, stores
 * the message and callbacks, fills the grid with one Map prefab per map, and later scrolls to the
 * first map to show. SetSelectedElement records the chosen object, and Yes passes it to
 * YesCallback. RefreshXML and Restore close the popup, hook GameData events, and reopen it through
 * RefreshPopup when a refresh ends or a restore is cancelled. HidePopup always empties the grid,
 * which ShowPopup relies on to avoid listing every map twice.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapSelectionPopup : PopupBase 
{	
	public delegate void FocusDelegate();
	
	public FocusDelegate FocusCallback;
	
	#region singleton
	private static MapSelectionPopup Instance;
	#endregion singleton

	private DefaultDelegate NoCallback;
	private ReponseDelegate YesCallback;
	private object parameter;
	
	//Valeur en attente
	private object selectedElement;
	
	public GameObject grid;
	private UIGrid uiGrid;
	private UIDraggablePanel uiDraggable;
	
	public GameObject loadingMessage;
	
	/// <summary>
	/// When true, RefreshPopup reopens through the three-argument overload, so the No callback is
	/// kept.
	/// </summary>
	bool inMenuSolo = false;
	string Message;
	public string paramNGUIButtons = "------- NGUI comp -------";
	public GameObject restoreButton;
	
	private List<GameObject> gridElements = new List<GameObject>();
	
	#region singleton
	public static MapSelectionPopup GetInstance() {
		if (Instance == null) {
			GameObject GO = NGUITools.AddChild(NGUIPopupRoot.go, (GameObject)Resources.Load ("Popup/MapSelectionPopup"));
			Instance = GO.GetComponent<MapSelectionPopup>();
		}
		
		return Instance;
	}
	#endregion singleton
	
	protected override void Awake()
	{
		base.Awake();
		uiGrid = grid.GetComponent<UIGrid>();
		// The draggable panel sits on the grid's parent; ForceFocusedElement moves its horizontal
		// scroll bar.
		uiDraggable = grid.transform.parent.GetComponent<UIDraggablePanel>();
		
		restoreButton.SetActive( false );
	}
	
	
	public void RefreshPopup()
	{
		// Reuses the message and callbacks from the last ShowPopup.
		if(inMenuSolo){
			ShowPopup(Message, YesCallback, NoCallback);			
		}else{
			ShowPopup(Message, YesCallback);
		}
	}

	public void ShowPopup(string _message, ReponseDelegate _yesCallback)
	{ 
		selectedElement = null;
		
		YesCallback = _yesCallback;
		
		
		Message = _message;
		base.ShowPopup(_message);
		
		Init ();
		// Invoked by name after 0.2 seconds through MonoBehaviour.Invoke, so renaming
		// ForceFocusedElement silently disables the scroll.
		Invoke("ForceFocusedElement", 0.2f);
	}

	
	public void ShowPopup(string _message, ReponseDelegate _yesCallback, DefaultDelegate _noCallback)
	{
		NoCallback = _noCallback;
		
		this.ShowPopup(_message, _yesCallback);
	}	
	
	
	private void Init()
	{
		// Each map gets its own instance of this prefab, set up through its MapSelectionDetails
		// component.
		GameObject toCreate = (GameObject)Resources.Load ("Prefabs/NGUI/Map");
		
		foreach(OnlineLevelData map in GameData.GetInstance().onlineMaps)
		{	
			GameObject go = AddElementToGrid(toCreate);

			go.GetComponent<MapSelectionDetails>().SetParameters(map);
			
		}
	}
	
	private void ForceFocusedElement()
	{
		GameData instance = GameData.GetInstance();
		int firstIndex = instance.GetFirstMapToShowIndex();
    	// Scroll ratio of the first map, plus 0.07; map 5 of 20 gives 0.32. With no maps the bar
    	// stays where it is.
    	if (instance.onlineMaps.Count > 0)
    		uiDraggable.horizontalScrollBar.scrollValue = (float)firstIndex / (float)instance.onlineMaps.Count + 0.07f;
	}
	
	
	private void Yes()
	{
		// With nothing selected, the popup stays open and no callback runs.
		if(selectedElement != null)
		{
			if (YesCallback != null) 
					YesCallback(selectedElement);
		
			HidePopup();
		}
		
	}
	
	private void No()
	{
		if (NoCallback != null)
			NoCallback();
		
		HidePopup();
	}
		
	public GameObject AddElementToGrid(GameObject element)
	{
		GameObject go = NGUITools.AddChild(grid, element);

		gridElements.Add(go);

		uiGrid.Reposition();
		
		return go;
	}
	
	public void ClearGrid()
	{
		foreach(GameObject go in gridElements)
		{
			Destroy(go);
		}
		
		gridElements.Clear();
	}
	
	
	public void SetSelectedElement(object element)
	{
		if(FocusCallback != null)
		{	
			FocusCallback();
		}
		
		selectedElement = element;
	}

	/// <summary>
	/// Clears the map cells and swaps the grid for the loading message; EndLoading swaps them back
	/// but does not rebuild the grid.
	/// </summary>
	void Loading()
	{
		ClearGrid();
		loadingMessage.SetActive(true);
		grid.SetActive(false);
	}
	
	void EndLoading()
	{
		grid.SetActive(true);
		loadingMessage.SetActive(false);
	}
	
	private void RefreshXML(){
		ActiveRefreshEvents();
		HidePopup();
		// The handlers are attached before the refresh starts, so a result that arrives at once
		// still reaches them.
		MainManager.Instance.Refresh(null);
	}
	
	private void ActiveRefreshEvents(){
		
		GameData gd = GameData.GetInstance();
		// CancelRefreshEvents can remove these with new delegate instances because C# delegates
		// compare equal by target and method.
		gd.XMLFailLoadingCallback += new GameData.StringDelegate(this.OnRefreshFail);
		gd.getInventorySuccessedCallback += new GameData.DefaultDelegate(this.OnRefreshEnd);
		gd.getInventoryFailedCallback += new GameData.StringDelegate(this.OnRefreshFail);
	}
	
	private void CancelRefreshEvents(){
		
		GameData gd = GameData.GetInstance();
		gd.XMLFailLoadingCallback -= new GameData.StringDelegate(this.OnRefreshFail);
		gd.getInventorySuccessedCallback -= new GameData.DefaultDelegate(this.OnRefreshEnd);
		gd.getInventoryFailedCallback -= new GameData.StringDelegate(this.OnRefreshFail);
	}
	
	private void OnRefreshEnd(){
		this.CancelRefreshEvents();
		this.RefreshPopup();
	}
	
	/// <summary>
	/// A failed refresh only detaches the handlers and leaves the popup closed.
	/// </summary>
	private void OnRefreshFail(string _error){
		this.CancelRefreshEvents();
	}
	
	
	private void Restore(){
		ActiveRestoreEvents();
		HidePopup();
		// Only failure is hooked. Accepting starts RestoreTransactions, and cancelling reopens
		// this popup through RefreshPopup.
		YesNoPopup.GetInstance().ShowPopup("Do you really want to restore your transactions?", OnAcceptRestore, null, OnCancelRestore, null);	
	}
	
	private void ActiveRestoreEvents(){
		
		GameData gd = GameData.GetInstance();
		gd.restoreFailedCallback += new GameData.StringDelegate(this.OnRestoreFail);
	}
	
	private void CancelRestoreEvents(){
		
		GameData gd = GameData.GetInstance();
		gd.restoreFailedCallback -= new GameData.StringDelegate(this.OnRestoreFail);
	}
	
	private void OnAcceptRestore(object _param){
		GameData.GetInstance().RestoreTransactions();
	}
	
	private void OnCancelRestore(object _param){
		RefreshPopup();
	}
	
	private void OnRestoreFail(string _error){
		CancelRestoreEvents();
	}
	
	public override void HidePopup ()
	{
		ClearGrid();
		
		base.HidePopup ();
	}
	
	public void EnterSoloMenu()
	{
		inMenuSolo = true;
	}
	
	public void ExitSoloMenu()
	{
		inMenuSolo = false;
		// Leaving solo mode also drops the stored No callback, so a later refresh cannot call it.
		NoCallback = null;
	}
	
}
