using UnityEngine;
using System.Collections;

public class MenuSolo : MonoBehaviour
{
	/// <summary>
	/// Reference to the photon manager : used to connect to a dedicated server to play solo.
	/// </summary>
	private PhotonManager _PhotonManager;

	/// <summary>
	/// The init system.
	/// </summary>
	private bool inited = false;

	/// <summary>
	/// Used to return to the previous menu with a clean declaration and to hide the map selection popup.
	/// </summary>
	public void BtnBack()
	{
		MapSelectionPopup.GetInstance().ExitSoloMenu();
		MenuManager.Instance.ShowMainMenu();
	}

	/// <summary>
	/// Init variables.
	/// </summary>
	private void Awake()
	{
		_PhotonManager = PhotonManager.GetInstance();
	}
	
	/// <summary>
	/// Shows the map selection popup to select a map.
	/// </summary>
	private void OnEnable()
	{
		// The first OnEnable is skipped, so the popup opens only when the menu is shown later, not
		// when the scene first activates it.
		if ( inited )
		{
			MapSelectionPopup.GetInstance().EnterSoloMenu();
			SelectMap();
		}
		else
		{
			inited = true;
		}
	}

	private void SelectMap()
	{
		MapSelectionPopup.GetInstance().ShowPopup( "SELECT A MAP", WhenMapSelected, BtnBack );
	}

	/// <summary>
	/// Creates a passworded game room for a single player on the selected map.
	/// </summary>
	/// <param name='mapDetails'>
	/// The details of the selected map.
	/// </param>
	private void WhenMapSelected(object mapDetails)
	{
        MapSelectionDetails _details = (MapSelectionDetails)mapDetails;
        OnlineLevelData _data = _details.map;

		Hashtable _prop = new Hashtable();
		// The solo room carries a password so others cannot join it from the room browser.
		_prop["Password"] = "<SOLO_ROOM_PASSWORD>";
		_prop["Passworded"] = true;
        _prop["Map"] = _data.Scene;

		// Room limited to 1 player; the listed keys are exposed to the lobby so filters can match
		// "Passworded" and "Map".
		_PhotonManager.CreateRoom(null , true, true, 1, _prop, new string[] { "Password", "Passworded", "Map" } );
	}
}
