/*
 * Draws the immediate-mode multiplayer screens and drives the path from connecting to playing a
 * map. On each pass, OnGUI picks a screen from Photon's connection state: a connect button, a
 * status label, the lobby (options, room browser and filters), the room creator, or a small
 * in-room readout. Joining a room starts a chain through subscribed callbacks: game data XML is
 * loaded, then the room's map bundle is downloaded, then the scene is loaded, and finally the
 * message queue that PhotonManager paused on join is resumed. A master-client switch starts a
 * countdown that leaves the room and returns to the multiplayer menu.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

public class PhotonGUI : MonoBehaviour
{
    #region GUI VARIABLES
    private string roomName = string.Empty;
    private string playerName = "Anonymous";
    private string maxPlayers = "14";
    private string secret = string.Empty;
    private string mapName = "Millenium_Bitburg_2013";
    private string mapFilter = string.Empty;
    private string nameFilter = string.Empty;
    private string password = string.Empty;
    private string roomToJoin = string.Empty;
    /// <summary>
    /// Read once in Awake, and every window and button is sized as a fraction of it, so a later
    /// resolution change doesn't move the layout.
    /// </summary>
    private Vector2 screenSize;
    private Vector2 scrollPos = Vector2.zero;

    [SerializeField]
    private PhotonManager.Regions region = PhotonManager.Regions.BEST;

    private bool creatingRoom = false;
    private bool joiningRoom = false;
    private bool privateRoom = false;
    private bool hiddenRoom = false;
    private bool filterFull = false;
    private bool filterPwd = false;
    private bool refreshingList = false;
    private bool filterVisible = true;
    private bool beingKicked = false;

    /// <summary>
    /// The exact player limit a room must have to pass the filter. It is kept as a byte because
    /// PhotonManager unboxes the filter value as a byte.
    /// </summary>
    private byte filterPlayers = 14;

    /// <summary>
    /// The rooms RoomBrowser shows: the whole lobby list after joining the lobby, or the filtered
    /// list after FILTER.
    /// </summary>
    private RoomInfo[] gamesList;
    #endregion

    private PhotonManager photonManager;
    private AssetBundleDownloader AssetDownloader;
    private GameData Data;
    private Loader SceneLoader;

    private OnlineLevelData mapToLoad;

    /// <summary>
    /// Countdown state for KickTimer. secondsBeforeKicked is the starting value, copied in when a
    /// kick begins.
    /// </summary>
    private int secondsLeftBeforeKicked = 0;
    private int secondsBeforeKicked = 5;

    void Awake()
    {
        AssetDownloader = AssetBundleDownloader.GetInstance();
        photonManager = PhotonManager.GetInstance();
        Data = GameData.GetInstance();
        SceneLoader = Loader.GetInstance();
        screenSize = new Vector2(Screen.width, Screen.height);

        SetPlayerName(playerName);
        // Back from a room, the lobby was joined before this screen was made.
        if (photonManager.CheckIfInLobby()) WhenLobbyIsJoined();

        // Keeps the parent object alive through scene loads, so the join chain and the kick
        // countdown continue after the map loads. KickTimer destroys it.
        DontDestroyOnLoad(transform.parent);
    }

    void OnEnable()
    {
        photonManager.OnJoinedLobbyCallback += WhenLobbyIsJoined;
        photonManager.OnJoinedRoomCallback += WhenRoomIsJoined;
        photonManager.OnFilteredRoomListCompleted += WhenRoomListRefreshed;
        photonManager.OnMasterClientSwitchedCallback += KickPlayers;
        Data.XMLLoadedCallback += WhenXMLLoaded;
        AssetDownloader.successEvent += WhenMapDownloaded;
        SceneLoader.WhenSceneLoadedCallback += WhenSceneIsLoaded;
    }

    void OnDisable()
    {
        photonManager.OnJoinedLobbyCallback -= WhenLobbyIsJoined;
        photonManager.OnJoinedRoomCallback -= WhenRoomIsJoined;
        photonManager.OnFilteredRoomListCompleted -= WhenRoomListRefreshed;
        photonManager.OnMasterClientSwitchedCallback -= KickPlayers;
        Data.XMLLoadedCallback -= WhenXMLLoaded;
        AssetDownloader.successEvent -= WhenMapDownloaded;
        SceneLoader.WhenSceneLoadedCallback -= WhenSceneIsLoaded;
    }

    /// <summary>
    /// Unity calls this several times per frame, and the nested checks pick one screen. When
    /// connected but neither in a lobby nor in a room, nothing is drawn.
    /// </summary>
    void OnGUI()
    {
        if (photonManager.GetConnectionState() == ConnectionState.Disconnected)
        {
            DisconnectedGUI();
        }
        else if (photonManager.GetConnectionState() == ConnectionState.Connected)
        {
            if (photonManager.CheckIfInLobby())
            {
                if (creatingRoom)
                {
                    RoomCreationGUI();
                }
                else
                {
                    LobbyGUI();
                }
            }
            else if(photonManager.GetCurrentRoom()!=null)
            {
                InGameGUI();
            }
        }
        else if (photonManager.GetConnectionState() == ConnectionState.Connecting)
        {
            ConnectingGUI();
        }
    }

    #region GUI METHODS

    void DisconnectedGUI()
    {
        Vector2 buttonSize = new Vector2(screenSize.x * 0.15f, screenSize.y * 0.1f);
        Rect button = new Rect(screenSize.x / 2 - buttonSize.x / 2, screenSize.y / 2 - buttonSize.y / 2, buttonSize.x, buttonSize.y);
        if (GUI.Button(button, "CONNECTION"))
        {
            Connect();
        }
    }

    void ConnectingGUI()
    {
        GUILayout.Label(photonManager.GetConnectionState().ToString());
    }

    void LobbyGUI()
    {
        // PLAYER OPTIONS
        Vector2 playerOptionsSize = new Vector2(screenSize.x * 0.8f, screenSize.y * 0.15f);
        // The three windows stack top to bottom, each starting where the previous one ends. On a
        // 600-pixel-high screen, the options cover 0–90, the browser 90–390 and the filters
        // 390–510, with CREATE and FILTER centered at 570.
        Rect playerOptionsPos = new Rect(screenSize.x / 2 - playerOptionsSize.x / 2, 0, playerOptionsSize.x, playerOptionsSize.y);
        GUI.Window(0, playerOptionsPos, PlayerOptions, "Options");

        // ROOM BROWSER
        Vector2 lobbySize = new Vector2(screenSize.x * 0.8f, screenSize.y*0.5f);
        Rect lobbyPos = new Rect(screenSize.x / 2 - lobbySize.x / 2, playerOptionsSize.y + playerOptionsPos.y, lobbySize.x, lobbySize.y);
        GUI.Window(1, lobbyPos, RoomBrowser, "Room Browser");

        // FILTERS
        Vector2 filtersSize = new Vector2(screenSize.x * 0.8f, screenSize.y * 0.2f);
        Rect filtersPos = new Rect(screenSize.x / 2 - filtersSize.x / 2, lobbySize.y + lobbyPos.y, filtersSize.x, filtersSize.y);
        GUI.Window(2, filtersPos, FilterWindow, "Filters");

        Vector2 buttonSize = new Vector2(screenSize.x * 0.15f, screenSize.y * 0.1f);

        if (GUI.Button(new Rect(screenSize.x / 2 - buttonSize.x, screenSize.y*0.95f - buttonSize.y / 2, buttonSize.x,buttonSize.y),"CREATE"))
        {
            // This only sets the flag. While still in the lobby, OnGUI shows RoomCreationGUI on
            // the next pass.
            creatingRoom = true;
        }

        if (GUI.Button(new Rect(screenSize.x / 2, screenSize.y * 0.95f - buttonSize.y / 2, buttonSize.x, buttonSize.y), "FILTER"))
        {
            // Starts an asynchronous filter. The browser shows its refreshing label until
            // WhenRoomListRefreshed delivers the result.
            FilterRoomList();
        }
    }

    void InGameGUI()
    {
        GUILayout.Label("Ping: "+PhotonNetwork.GetPing());
        GUILayout.Label("Password: " + PhotonNetwork.room.customProperties[PhotonManager.Filters.Password.ToString()]);
        GUILayout.Label("Name: " + PhotonNetwork.room.name);
    }

    #region LOBBY METHODS

    void PlayerOptions(int id)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label("Player Name:");
        playerName = GUILayout.TextField(playerName, GUILayout.Width(150));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        if (GUILayout.Button("OK", GUILayout.Width(50)))
        {
            // The typed name only reaches Photon when OK is pressed. Awake sends the default.
            SetPlayerName(playerName);
        }
    }

    void RoomBrowser(int id)
    {
        if (refreshingList)
        {
            GUILayout.Label("Refreshing List...");
        }
        else if (gamesList.Length == 0)
        {
            GUILayout.Label("No games running at the moment.\nYou can wait or create a game yourself.");
        }
        else
        {
            GUILayout.BeginHorizontal();
            GUILayout.Space(110);
            GUILayout.Label("Players", GUILayout.Width(110));
            GUILayout.Label("Title");
            GUILayout.Label("Map");
            GUILayout.EndHorizontal();
            scrollPos = GUILayout.BeginScrollView(scrollPos);
            foreach (RoomInfo roomInfo in gamesList)
            {
                string count = roomInfo.playerCount + "/" + roomInfo.maxPlayers;
                // A room without a player limit (maxPlayers below 1) shows only its count, for
                // example 3 instead of 3/0.
                if (roomInfo.maxPlayers < 1) count = "" + roomInfo.playerCount;
                GUILayout.BeginHorizontal();
                GUILayout.Space(10);
                // Only the room whose JOIN was pressed is joined, and only once.
                if (joiningRoom && roomInfo.name == roomToJoin)
                {
                    // A room created with an empty password is joined at once. Otherwise a
                    // password field replaces the JOIN button, and the join fires on the first
                    // pass where the typed text equals the stored password, with no separate
                    // confirm step.
                    if (roomInfo.customProperties[PhotonManager.Filters.Password.ToString()].ToString() == string.Empty)
                    {
                        photonManager.JoinRoomByName(roomInfo.name);
                        joiningRoom = false;
                    }
                    else
                    {
                        secret = GUILayout.TextField(secret, GUILayout.Width(50));
                        if (secret == roomInfo.customProperties[PhotonManager.Filters.Password.ToString()].ToString())
                        {
                            photonManager.JoinRoomByName(roomInfo.name);
                            joiningRoom = false;
                        }
                    }
                }
                else
                {
                    if (GUILayout.Button("JOIN", GUILayout.Width(100)))
                    {
                        joiningRoom = true;
                        roomToJoin = roomInfo.name;
                    }
                }
                GUILayout.Label("    " + count, GUILayout.Width(110));
                GUILayout.Label(roomInfo.name);
                // The room needs a Map property in its lobby properties, and RoomCreator sets one
                // for every room it makes.
                GUILayout.Label(roomInfo.customProperties[PhotonManager.Filters.Map.ToString()].ToString());
                GUILayout.EndHorizontal();
            }
            GUILayout.EndScrollView();
        }
    }

    void RoomCreationGUI()
    {
        Vector2 windowSize = new Vector2(screenSize.x * 0.9f, screenSize.y * 0.9f);
        Rect windowPos = new Rect(screenSize.x / 2 - windowSize.x / 2, screenSize.y * 0.5f - windowSize.y / 2, windowSize.x, windowSize.y);
        GUI.Window(0, windowPos, RoomCreator, "Create Room");
    }

    void RoomCreator(int id)
    {
        GUILayout.Label("Room Name:");
        roomName = GUILayout.TextField(roomName, GUILayout.Width(150));

        GUILayout.Label("Map Name:");
        mapName = GUILayout.TextField(mapName, GUILayout.Width(150));

        GUILayout.Label("Max Players:");
        maxPlayers = GUILayout.TextField(maxPlayers, GUILayout.Width(150));
        // Strips non-digits on every pass, so typing 1a4 leaves 14 in the field.
        maxPlayers = Regex.Replace(maxPlayers, "[^0-9]", string.Empty);

        privateRoom = GUI.Toggle(new Rect(10, 250, 100, 50), privateRoom, "Private");
        hiddenRoom = GUI.Toggle(new Rect(100, 250, 100, 50), hiddenRoom, "Hidden");

        GUILayout.Label("Password:");
        password = GUILayout.TextField(password, GUILayout.Width(150));

        // Password and Map become room properties and are named for the lobby listing. This is how
        // RoomBrowser and the filter can read them from RoomInfo before joining.
        Hashtable filters = new Hashtable();
        filters[PhotonManager.Filters.Password.ToString()] = password;
        filters[PhotonManager.Filters.Map.ToString()] = mapName;
        string[] customFiltersAvailableInLobby = new string[] { 
            PhotonManager.Filters.Password.ToString(), 
            null,
            PhotonManager.Filters.Map.ToString()
        };

        if (GUI.Button(new Rect(screenSize.x / 2 - 100, screenSize.y*0.75f - 50, 100, 50), "GO"))
        {
            // An empty field reads as 0, which Photon takes as no player limit.
            int players;
            // A number too large for int also fails to parse and gives 0.
            int.TryParse(maxPlayers, out players);
            // Hidden becomes not visible and Private becomes not open before the values reach
            // Photon.
            photonManager.CreateRoom(roomName, !hiddenRoom, !privateRoom, players, filters, customFiltersAvailableInLobby);
        }
    }

    void FilterWindow(int id)
    {
        GUILayout.BeginHorizontal();

        GUILayout.Label("Room Name:");
        nameFilter = GUILayout.TextField(nameFilter, GUILayout.Width(150));
        byte parsedPlayers;
        // Text that fails byte.TryParse (letters, or a value above 255) keeps the old value, and
        // the field shows it again on the next pass, so typing 300 snaps back to the previous
        // number.
        if (byte.TryParse(GUILayout.TextField(filterPlayers+"", GUILayout.Width(150)), out parsedPlayers)) filterPlayers = parsedPlayers;
        mapFilter = GUILayout.TextField(mapFilter, GUILayout.Width(150));
        
        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();

        // Writes the same privateRoom field that RoomCreator reads, so the choice carries between
        // the filter and creation screens.
        privateRoom = GUI.Toggle(new Rect(15, 50, 100, 50), privateRoom, "Private");
        filterVisible = GUI.Toggle(new Rect(135, 50, 100, 50), filterVisible, "Visible");
        filterFull = GUI.Toggle(new Rect(255, 50, 100, 50), filterFull, "Full");
        filterPwd = GUI.Toggle(new Rect(355, 50, 100, 50), filterPwd, "PWD");
    }
    #endregion

    #endregion

    #region GENERAL METHODS

    void Connect()
    {
        photonManager.ConnectToPhoton(region);
    }

    void SetPlayerName(string name)
    {
        PhotonNetwork.playerName = name;
    }

    void FilterRoomList()
    {
        refreshingList = true;
        // Keys are Filters member names, matching the literal keys that
        // PhotonManager.FilterRoomList looks up. With the defaults (14 players, Full off, empty
        // name and map text), only rooms with a limit of exactly 14 that are not full pass,
        // because an empty text is contained in every name and map.
        Hashtable filters = new Hashtable();
        filters[PhotonManager.Filters.Open.ToString()] = !privateRoom;
        filters[PhotonManager.Filters.Name.ToString()] = nameFilter;
        filters[PhotonManager.Filters.Full.ToString()] = filterFull;
        filters[PhotonManager.Filters.MaxPlayers.ToString()] = filterPlayers;
        filters[PhotonManager.Filters.Visible.ToString()] = filterVisible;
        filters[PhotonManager.Filters.Map.ToString()] = mapFilter;
        photonManager.GetFilteredRoomList(filters);
    }

    /// <summary>
    /// Runs on every master-client switch. beingKicked stops repeated switches during a countdown
    /// from starting a second timer, and WhenLobbyIsJoined clears it.
    /// </summary>
    void KickPlayers(PhotonPlayer player)
    {
        if (!beingKicked)
        {
            beingKicked = true;
            secondsLeftBeforeKicked = secondsBeforeKicked;
            // Calls KickTimer now and then once a second until CancelInvoke.
            InvokeRepeating("KickTimer", 0, 1);
        }
    }

    void KickTimer()
    {
        SimplePopup.GetInstance().ShowPopup(string.Format("Host has left. You will be kicked in {0} seconds.", secondsLeftBeforeKicked));
        // Starting from 5, the popup shows 5, 4, 3, 2, 1 and 0 over six calls. The sixth call
        // drops the count to -1, so the room is left about five seconds after the switch.
        secondsLeftBeforeKicked -= 1;

        if (secondsLeftBeforeKicked <= -1)
        {
            SimplePopup.GetInstance().HidePopup();
            PhotonNetwork.LeaveRoom();
            SceneLoader.LoadMap("_MultiplayerMenu");
            // The lobby scene brings its own lobby: this kept one goes.
            Destroy(transform.parent.gameObject);
            CancelInvoke();
        }
    }

    #region CALLBACKS
    void WhenLobbyIsJoined()
    {
        // Takes Photon's current lobby room list and clears the flags left from a kick, a room
        // creation or a pending join.
        gamesList = PhotonNetwork.GetRoomList();
        beingKicked = false;
        creatingRoom = false;
        joiningRoom = false;
    }

    void WhenRoomListRefreshed(RoomInfo[] refreshedList)
    {
        refreshingList = false;
        gamesList = refreshedList;
    }

    void WhenRoomIsJoined()
    {
        // The room's map is known from the list, downloaded, then loaded (WhenXMLLoaded, WhenMapDownloaded).
        Data.LoadXML();
    }

    void WhenXMLLoaded()
    {
        DownloadMap();
    }

    void DownloadMap()
    {
        // The map comes from the room's Map property and is looked up by scene name in the loaded
        // game data. Its URL and version go to the downloader, whose success event leads to
        // WhenMapDownloaded.
        string sceneName = photonManager.GetCurrentRoom().customProperties[PhotonManager.Filters.Map.ToString()].ToString();
        mapToLoad = Data.GetLevelDataBySceneName(sceneName);
        AssetDownloader.LoadMap(mapToLoad.URLMap, mapToLoad.Version);
    }

    void WhenMapDownloaded()
    {
        // Loads the scene named by the same Map property. The loader's completion callback then
        // resumes the message queue.
        SceneLoader.LoadMap(photonManager.GetCurrentRoom().customProperties[PhotonManager.Filters.Map.ToString()].ToString());
    }

    void WhenSceneIsLoaded()
    {
        // Resumes the messages held since PhotonManager.OnJoinedRoom paused the queue, now that
        // the map scene is in place.
        PhotonNetwork.isMessageQueueRunning = true;
    }

    #endregion

    #endregion
}
