using UnityEngine;

public class MenuPrincipal : MonoBehaviour
{
    private PhotonManager _PhotonManager;
    private GameData _data;
	private FacebookMain _Facebook;

	/// <summary>
	/// Used to know if the client is trying to join a server.
	/// </summary>
	private bool connecting = false;

	/// <summary>
	/// Use to know which menu to open when a connection to a photon server is successful.
	/// </summary>
	private string launchingMenu = string.Empty;
    
    #region Instance Methods
	private void Awake()
    {
        _PhotonManager = PhotonManager.GetInstance();
        _data = GameData.GetInstance();
		_Facebook = FacebookMain.GetInstance();
    }

    void Start()
    {
		Loader _loader = Loader.GetInstance();

		// The Loader carries the reason the last scene disconnected, so it can be shown on
		// returning to the menu.
		if( _loader.GetBoolParameter() )
			ValidationPopup.GetInstance().ShowPopup( "Disconnected : \n\n" + _loader.GetStringParameter() );
		
	}

	private void OnEnable()
	{
	}

	
	private void OnDisable()
	{
		// Only while a connection attempt is pending are the callbacks still subscribed and the
		// waiting popup still shown.
		if ( connecting )
		{
			_PhotonManager.OnConnectedCallback -= WhenConnectionEstablished;
			_PhotonManager.OnFailedToConnectToPhotonCallback -= WhenConnectionFailed;
			
			SimplePopup.GetInstance().HidePopup();
		}
	}
	#endregion

    #region Button Events
	/// <summary>
	/// Try to connect to the Photon server firstly. Then if success, shows the solo menu.
	/// </summary>
	public void BtnSolo()
	{
		// Buttons do nothing until the map list has loaded, since the next menus need that map
		// data.
		if ( _data.IsXMLLoaded() )
		{
			if ( PhotonNetwork.connectionState == ConnectionState.Disconnected )
			{
				// Remembered so WhenConnectionEstablished can open the chosen menu once the server
				// answers.
				launchingMenu = "1_MenuSolo";
				ConnectToServer();
			}
 			else
			{
				MenuManager.Instance.ShowMenuAction("1_MenuSolo");
			}
		}
	}

	/// <summary>
	/// Try to connect to the Photon server firstly. Then if success, shows the multi menu.
	/// </summary>
	public void BtnMulti()
	{
		if ( _data.IsXMLLoaded() )
		{
			if ( PhotonNetwork.connectionState == ConnectionState.Disconnected )
			{
				launchingMenu = "2_MenuMultiJoin";
				ConnectToServer();
			}
			else
			{
				MenuManager.Instance.ShowMenuAction("2_MenuMultiJoin");
			}
		}
	}

	/// <summary>
	/// First, check if online and show an message if the device is offline. Then shows the connection popup and connect to the photon server.
	/// </summary>
	private void ConnectToServer()
	{
		// Guards against double taps subscribing the callbacks twice and starting a second
		// connection.
		if ( connecting == false )
		{
			if ( Application.internetReachability == NetworkReachability.NotReachable )
			{
				ValidationPopup.GetInstance().ShowPopup( "Connection failed: \nPlease check your internet connection." );
			}
			else
			{
				SimplePopup.GetInstance().ShowPopup( "Connecting to Server, please wait." );
				connecting = true;
				_PhotonManager.OnConnectedCallback += WhenConnectionEstablished;
				_PhotonManager.OnFailedToConnectToPhotonCallback += WhenConnectionFailed;
				// The string passed here is the game version; Photon only matches players using
				// the same version string.
				PhotonNetwork.ConnectUsingSettings( "2.0" );
			}
		}
	}

	/// <summary>
	/// Shows the options menu.
	/// </summary>
	public void BtnOptions()
	{
		MenuManager.Instance.ShowMenuAction("3_MenuOptions");
	}
	
	/// <summary>
	/// Shows the credits menu.
	/// </summary>
	public void BtnCredits()
	{
		MenuManager.Instance.ShowMenuAction("4_MenuCredits");
	}

	public void BtnFacebook()
	{
		if ( _Facebook.IsLogged() == false )
			_Facebook.Login();
		else
			ValidationPopup.GetInstance().ShowPopup( "You are already connected to Facebook." );
	}
	#endregion

    #region Connection Establisement

	/// <summary>
	/// When the connection was successful, hides the connection popup and the listener and shows the next menu.
	/// </summary>
    private void WhenConnectionEstablished()
    {
        SimplePopup.GetInstance().HidePopup();
		connecting = false;
        // Both handlers go: the attempt is over.
        _PhotonManager.OnConnectedCallback -= WhenConnectionEstablished;
        _PhotonManager.OnFailedToConnectToPhotonCallback -= WhenConnectionFailed;
		MenuManager.Instance.ShowMenuAction(launchingMenu);
    }

    private void WhenConnectionFailed(DisconnectCause cause)
    {
        SimplePopup.GetInstance().HidePopup();
		connecting = false;
        // Both handlers go: the attempt is over.
        _PhotonManager.OnConnectedCallback -= WhenConnectionEstablished;
        _PhotonManager.OnFailedToConnectToPhotonCallback -= WhenConnectionFailed;
        ValidationPopup.GetInstance().ShowPopup("Connection failed: \n" + cause);
    }
    #endregion

    #region Buttons OnClick
	private void BtnXFPaintball()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.bridarex.XFPaintballBetaA");
	}
	#endregion
}
