using UnityEngine;

public class MapSelectionDetails : MonoBehaviour
{
	/// <summary>
	/// Assign from Editor : the "message" that is displayed above each picture : shows if the map is free or not.
	/// </summary>
	public UILabel message;

	/// <summary>
	/// Display the preview picture.
	/// </summary>
	public UITexture texture;

	/// <summary>
	/// Details associated to the map selection.
	/// </summary>
    [HideInInspector]
	public OnlineLevelData map;

	/// <summary>
	/// GUI object for displaying that this map is the one selected.
	/// </summary>
	public GameObject focus;

	/// <summary>
	/// Registers the callback for losing the focus.
	/// </summary>
    void OnEnable()
    {
        MapSelectionPopup.GetInstance().FocusCallback += UnFocus;
	}

	/// <summary>
	/// Unregisters the callback for losing the focus.
	/// </summary>
    void OnDisable()
    {
        MapSelectionPopup.GetInstance().FocusCallback -= UnFocus;
		// Stops the texture polling, which would otherwise go on running for a disabled entry.
		CancelInvoke("ChechIfTextureLoaded");
    }

    public void SetParameters(OnlineLevelData level)
    {
        map = level;

        string _message = string.Empty;
        switch (level.State)
        {
            case OnlineLevelData.LevelDataState.Buy:
                _message = "[FFFF00]Buy for \n" + level.Price + "[-]";
                break;
            case OnlineLevelData.LevelDataState.Coming:
                _message = "[FFFF00]COMING \nSOON[-]";
                break;
            case OnlineLevelData.LevelDataState.Free:
                _message = "[FFFF00]FREE \nDOWNLOAD[-]";
                break;
            case OnlineLevelData.LevelDataState.Owned:
                _message = "PLAY";
                break;
        }
        message.text = _message;
        // Polls every second, starting now, until the texture manager returns something other than
        // its waiting texture.
        InvokeRepeating("ChechIfTextureLoaded", 0, 1);
    }

    private void ChechIfTextureLoaded() {
        
        Texture2D _texture = OnlineTextureManager.GetInstance().GetTexture(map.Name);
        texture.mainTexture = _texture;

		// Compared by name, so a loaded picture sharing the waiting texture's name would keep
		// polling.
		if ( _texture.name != OnlineTextureManager.GetInstance().waitingTexture.name )
            CancelInvoke("ChechIfTextureLoaded");
    }

    /// <summary>
	/// Selects this map if it is free or owned.
	/// If the map is not free, shows the pop up to suggest buying it.
    /// </summary>
    private void SelectMap()
    {
		// Maps marked Coming do nothing when selected.
		if ( map.State == OnlineLevelData.LevelDataState.Owned || map.State == OnlineLevelData.LevelDataState.Free )
        {
            MapSelectionPopup.GetInstance().SetSelectedElement(this);
			focus.SetActive(true);
        }
		else if ( map.State == OnlineLevelData.LevelDataState.Buy )
        {
            WantToBuyMap();
        }
    }

    /// <summary>
    /// Hides the map selection popup and asks to buy the map.
    /// </summary>
    private void WantToBuyMap()
    {
        MapSelectionPopup pop = MapSelectionPopup.GetInstance();
        // The selection popup is hidden before the buy dialog opens; the purchase outcome handlers
        // refresh it afterwards.
        pop.HidePopup();
        MainManager.Instance.WantToBuyMap(map);
    }

    /// <summary>
    /// The map wanted losing its focus.
    /// </summary>
    private void UnFocus()
    {
		focus.SetActive(false);
    }
}
