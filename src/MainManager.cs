using UnityEngine;
using System;
using System.Xml.Schema;

/// <summary>
/// This main manager is used to control actions on the main menu scene.
/// </summary>
public class MainManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so other scripts can only rely on it from their own Start onward; a later
	/// MainManager overwrites it.
	/// </summary>
	public static MainManager Instance;

	private GameData _data;
	private AssetBundleDownloader AssetDownloader;
	private OnlineTextureManager TexturesManager;
	private PhotonManager _PhotonManager;

	/// <summary>
	///  Reference of the menu manager use to toggle differents scene 
	/// </summary>
	public MenuManager _MenuManager;

	/// <summary>
	/// The downloading map : use to get information about an online map.
	/// </summary>
	private OnlineLevelData downloadingMap;

	/// <summary>
	/// To know if we're trying to buy an online map wa can toggle the restore shop functionality.
	/// </summary>
	private bool showSelectionMapMenu = true;


	/// <summary>
	/// Initialize the Main Manager :
	/// Link to the differents part of the game.
	/// </summary>
	private void Awake()
	{
		Instance = this;

		_data = GameData.GetInstance();
		AssetDownloader = AssetBundleDownloader.GetInstance();
		TexturesManager = OnlineTextureManager.GetInstance();
		_PhotonManager = PhotonManager.GetInstance();
		// A negative sleep timeout keeps the screen awake while the menus are open, including
		// during long downloads.
		Screen.sleepTimeout = -1;
	}

	private void Start()
	{
		// Runs once on scene start; the same method is reused as the retry callback of the map
		// list error popup, which is why it takes an object parameter.
		Refresh(null);
	}

	private void Update()
	{
		// Exit the game when pression the esc touch on android device
		if ( Input.GetKeyDown( KeyCode.Escape ) && _MenuManager.IsActualMenuTheMainMenu() )
			YesNoPopup.GetInstance().ShowPopup( "Are you sure you want to quit the application?" , QuitApplication );

		// Show a popup about the map before connecting to it
		if ( downloadingMap != null )
			SimplePopup.GetInstance().ShowPopup( "Loading online content... \n\n " + downloadingMap.Name + " \n\n " + AssetDownloader.GetAvancement().ToString("0") + "%" );
	}

	/// <summary>
	/// Init the events.
	/// </summary>
	private void OnEnable()
	{
		InitEvents();
		InitDownloaderEvents();
		InitPhotonEvents();
	}

	/// <summary>
	/// Reset Events.
	/// </summary>
	private void OnDisable()
	{
		ResetEvents();
		ResetDownloaderEvents();
		ResetPhotonEvents();
	}

	#region Events Wrapper

	#region General Events
	/// <summary>
	/// Inits the game data events.
	/// </summary>
	private void InitEvents()
	{
		// That events ensure the game can work even if there is no Internet.
		_data.XMLLoadedCallback += XMLLoadSuccess;
		// Subscribed before the first Refresh in Start, so an early load result is not missed.
		_data.XMLFailLoadingCallback += XMLLoadFail;

		_data.shopConnectionSuccessedCallback += ShopConnectionSuccess;
		_data.shopConnectionFailedCallback += ShopConnectionFail;

		_data.getInventorySuccessedCallback += ShopGetInventorySuccess;
		_data.getInventoryFailedCallback += ShopGetInventoryFail;

		_data.restoreSuccessCallback += RestoreSuccess;
		_data.restoreFailedCallback += RestoreFail;
		
		// Also sets showSelectionMapMenu to true; the purchase handlers are added and removed as a
		// pair through these two methods.
		AddBasicShopCallback();
	}

	/// <summary>
	/// Resets the events.
	/// </summary>
	private void ResetEvents()
	{
		_data.XMLLoadedCallback -= XMLLoadSuccess;
		_data.XMLFailLoadingCallback -= XMLLoadFail;

		_data.shopConnectionSuccessedCallback -= ShopConnectionSuccess;
		_data.shopConnectionFailedCallback -= ShopConnectionFail;
		
		_data.getInventorySuccessedCallback -= ShopGetInventorySuccess;
		_data.getInventoryFailedCallback -= ShopGetInventoryFail;

		_data.restoreSuccessCallback -= RestoreSuccess;
		_data.restoreFailedCallback -= RestoreFail;
		
		// Clears showSelectionMapMenu; calling this while purchase handlers are already removed
		// leaves the flag false and does nothing to the events.
		RemoveBasicShopCallback();
	}

	/// <summary>
	/// Adds the basic shop callback.
	/// </summary>
	public void AddBasicShopCallback()
	{
		// Each call adds the handlers again, so calling it twice without a remove makes each
		// purchase result run its handler twice.
		showSelectionMapMenu = true;
		_data.purchaseSuccessedCallback += ShopPurchaseMapSuccess;
		_data.purchaseFailedCallback += ShopPurchaseMapFail;
	}

	/// <summary>
	/// Removes the basic shop callback.
	/// </summary>
	public void RemoveBasicShopCallback()
	{
		showSelectionMapMenu = false;
		_data.purchaseSuccessedCallback -= ShopPurchaseMapSuccess;
		_data.purchaseFailedCallback -= ShopPurchaseMapFail;
	}

	#endregion

	#region Photon Events

	/// <summary>
	/// Inits the photon events.
	/// </summary>
	private void InitPhotonEvents()
	{
		_PhotonManager.OnJoinedRoomCallback += WhenRoomJoined;
		_PhotonManager.OnPhotonJoinRoomFailedCallback += WhenRoomJoinedFail;
		_PhotonManager.OnPhotonCreateRoomFailedCallback += WhenCreateRoomFail;
	}

	/// <summary>
	/// Resets the photon events.
	/// </summary>
	private void ResetPhotonEvents()
	{
		_PhotonManager.OnJoinedRoomCallback -= WhenRoomJoined;
		_PhotonManager.OnPhotonJoinRoomFailedCallback -= WhenRoomJoinedFail;
		_PhotonManager.OnPhotonCreateRoomFailedCallback -= WhenCreateRoomFail;
	}

	/// <summary>
	/// Whens the room joined.
	/// </summary>
	private void WhenRoomJoined()
	{
		// The room's "Map" custom property holds a scene name, as set when the room is created; it
		// is resolved back to the level entry so its URL and version can be downloaded.
		string mapName = _PhotonManager.GetCurrentRoom().customProperties["Map"].ToString();
		OnlineLevelData _map = _data.GetLevelDataBySceneName(mapName);
		StartDownloadMap(_map);
	}

	/// <summary>
	/// If we can't join the room
	/// </summary>
	private void WhenRoomJoinedFail()
	{
		ValidationPopup.GetInstance().ShowPopup( "Can't join this room" );
	}

	/// <summary>
	/// If we can't create the room
	/// </summary>
	private void WhenCreateRoomFail()
	{
		ValidationPopup.GetInstance().ShowPopup( "This room name is already used!" );
	}
	#endregion


	private void XMLLoadSuccess()
	{
		// download the maps picture
		InitMapTextures( );
		
		SimplePopup.GetInstance().HidePopup();
		// The shop is contacted only after the map list has loaded, so purchase results can refer
		// to known maps.
		_data.InitShopConnection();

		ShowPresentationPopup();
	}

	/// <summary>
	/// Displays the presentation popup telling what is XF Walking.
	/// </summary>
	private void ShowPresentationPopup()
	{
		// -1 means the key was never stored; once the popup is accepted the key holds 1 and the
		// presentation never shows again.
		int wif = PlayerPrefs.GetInt( "PresentationWIF" , -1 );
		if ( wif == -1 )
			ValidationPopup.GetInstance().ShowPopup( "'Walk In the Field' is an application designed to improve your tactical skills in your favourite sport : the paintball.\n'Walk In the Field' allows you to discover the official layouts and walk on it with your teammates.\nGather your teammates and prepare your own strategy!" , OnAcceptValidationPopup );
	}

	private void OnAcceptValidationPopup(object _param )
	{
		PlayerPrefs.SetInt( "PresentationWIF" , 1 );
	}

	private void XMLLoadFail( string _error )
	{
		SimplePopup.GetInstance().HidePopup();
		// Accepting this popup calls Refresh, which reloads the map list.
		ValidationPopup.GetInstance().ShowPopup( "Can't access the map list. \n\n Error : " + _error, Refresh, 1 );
	}

	#region shop events
	/// <summary>
	/// FUnction called when the shop connection is successed
	/// </summary>
	private void ShopConnectionSuccess()
	{
		_data.GetShopInventory();
	}

	/// <summary>
	/// Function called when there  is an error with the shop connection.
	/// </summary>
	private void ShopConnectionFail( string _error )
	{
		ValidationPopup.GetInstance().ShowPopup( "Can't connect to the shop. \n\n Error : " + _error );
	}
	#endregion

	#region get shop inventory
	/// <summary>
	/// Function called when we success getting the shop inventory.
	/// </summary>
	private void ShopGetInventorySuccess()
	{
		DB_Debug.AddLog("Shop get inventory");
	}

	/// <summary>
	/// Function called when there  is an error with the shop when we getting the shop inventory.
	/// </summary>
	private void ShopGetInventoryFail( string _error)
	{
		ValidationPopup.GetInstance().ShowPopup( "Can't access purchase datas. \n\n Error : " + _error );
	}
	#endregion

	#region purchase shop
	/// <summary>
	/// Function called when we success to purchase an online map.
	/// </summary>
	private void ShopPurchaseMapSuccess( OnlineLevelData _map )
	{
		SimplePopup.GetInstance().HidePopup();
		ValidationPopup.GetInstance().ShowPopup( "Congratulation! \n\n You successfully buy the map " + _map.Name + "!" , ValidationFinAchat );
	}

	/// <summary>
	/// Function called when there an error when we purchase an online map.
	/// </summary>
	private void ShopPurchaseMapFail( string _error )
	{
		SimplePopup.GetInstance().HidePopup();
		ValidationPopup.GetInstance().ShowPopup( "Can't buy the map. \n\n Error : " + _error, AnnulationAchat );
	}
	#endregion


	#region restore
	/// <summary>
	/// Function called when we success to restore an online map.
	/// </summary>
	private void RestoreSuccess()
	{
		DB_Debug.AddLog("Interface restore success.");
		// Any popup already showing stays open here, unlike the failure path, which hides it
		// first.
		ValidationPopup.GetInstance().ShowPopup( "You successfully restore your transactions.", AnnulationAchat );
	}

	/// <summary>
	/// Function called when there an error when we restore an online map.
	/// </summary>
	private void RestoreFail( string _error )
	{
		SimplePopup.GetInstance().HidePopup();
		ValidationPopup.GetInstance().ShowPopup( "Can't restore purchases. \n\n Error : " + _error, AnnulationAchat );
	}
	#endregion

	#endregion


	#region Downloader Events
	private void InitDownloaderEvents()
	{
		AssetDownloader.failEvent += DownloadLevelFail;
		AssetDownloader.successEvent += DownloadLevelSuccess;
	}

	private void ResetDownloaderEvents()
	{
		AssetDownloader.failEvent -= DownloadLevelFail;
		AssetDownloader.successEvent -= DownloadLevelSuccess;
	}

	public void StartDownloadMap( OnlineLevelData _Level )
	{
		DB_Debug.AddLog( "Downloading map "+_Level.Name+" URL : " + _Level.URLMap );
		SimplePopup.GetInstance().ShowPopup("Downloading map " + _Level.Name);
		// Set before the download starts, because the success and failure handlers and the
		// per-frame progress popup all read it.
		downloadingMap = _Level;
		AssetDownloader.LoadMap( _Level.URLMap , _Level.Version );
	}

	private void DownloadLevelSuccess()
	{
		SimplePopup.GetInstance().ShowPopup( "Map : " + downloadingMap.Name + " loaded!" );
		// The scene name is read before downloadingMap is cleared, because the success and failure
		// handlers dereference it.
		StartMap( downloadingMap.Scene );
		downloadingMap = null;

	}

	private void DownloadLevelFail( string _error )
	{
		// Leaves the room joined in WhenRoomJoined, since the player cannot walk the map without
		// its content.
		PhotonNetwork.LeaveRoom();
		SimplePopup.GetInstance().HidePopup();
		// Read before it is set to null below.
		ValidationPopup.GetInstance().ShowPopup( "Can't download the map "+ downloadingMap.Name + " version : "+ downloadingMap.Version + ". \n\n Error : " + _error);
		downloadingMap = null;
	}
	#endregion

	/// <summary>
	/// Use to retrieve the map pictures.
	/// </summary>
	private void InitMapTextures()
	{
		for ( int i = 0; i < _data.onlineMaps.Count; i++ )
		{
			// Each texture is registered under the map name, the same key MapSelectionDetails uses
			// to look it up.
			TexturesManager.RegisterAndDownload( _data.onlineMaps[i].Name , _data.onlineMaps[i].URLTexture );
		}
	}

	/// <summary>
	/// Try to load the selected map
	/// </summary>
	/// <param name='_name'>
	/// _name the name of the scene.
	/// </param>
	private void StartMap( string _name )
	{
		Loader.GetInstance().LoadMap( _name );
	}

	/// <summary>
	/// Refreshes the map list.
	/// </summary>
	/// <param name='_param'>
	/// _param.
	/// </param>
	public void Refresh( object _param )
	{
		// Cancels any progress popup left over from an interrupted download before reloading the
		// list.
		downloadingMap = null;
		// Textures are cleared so the list that LoadXML produces downloads its pictures again.
		TexturesManager.ClearAllTextures();
		_data.LoadXML();
		SimplePopup.GetInstance().ShowPopup("Loading online content...");
	}

	/// <summary>
	/// Ask to buy the map
	/// </summary>
	/// <param name='_map'>
	/// _map.
	/// </param>
	public void WantToBuyMap( OnlineLevelData _map )
	{
		// The map is passed as the popup parameter and comes back as an object in
		// WantToBuyMapValidation.
		YesNoPopup.GetInstance().ShowPopup( "Do you want to buy " + _map.Name + " ? \n\n You will be redirected to the store.", WantToBuyMapValidation, _map, AnnulationAchat );
	}

	/// <summary>
	/// Map wanted being selected
	/// </summary>
	/// <param name='_map'>
	/// _map.
	/// </param>
	private void WantToBuyMapValidation( object _map )
	{
		SimplePopup.GetInstance().ShowPopup( "Waiting for payment validation..." );
		// Uses "as", so an argument of another type gives null rather than an exception here.
		OnlineLevelData _mapToBuy = _map as OnlineLevelData;
		GameData.GetInstance().BuyMap( _mapToBuy );
	}

	/// <summary>
	/// Show the popup telling that the map as been sucessfully purchased.
	/// </summary>
	/// <param name='_empty'>
	/// _empty.
	/// </param>
	private void ValidationFinAchat( object _empty )
	{
		MapSelectionPopup.GetInstance().RefreshPopup();
	}

	/// <summary>
	/// Show the manu discplaying the map list.
	/// </summary>
	/// <param name='_empty'>
	/// _empty.
	/// </param>
	private void AnnulationAchat( object _empty )
	{
		if (showSelectionMapMenu)
			MapSelectionPopup.GetInstance().RefreshPopup();
	}

	private void QuitApplication( object parameter )
	{
		Application.Quit();
	}
}
