/*
 * Runs the room browser menu: it asks PhotonManager for rooms matching the current filters, builds
 * one NGUI row per room whose map is not marked Coming, and lets the player pick a row and join
 * it. A join can take a detour first: a map in the Buy state starts a purchase whose success
 * handler retries the join, and a passworded room asks for the password in a popup and compares it
 * with the room's Password property. Answers to list requests arrive through
 * OnFilteredRoomListCompleted, which is only subscribed while this object is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System.Linq;

public class MenuRoomBrowser : MonoBehaviour
{
    private static MenuRoomBrowser Instance = null;

    /// <summary>
    /// Filter set sent with every list request; InitFilters resets it to only Full = false, and
    /// SetFilters replaces it whole.
    /// </summary>
    private Hashtable roomFilters = new Hashtable();

    /// <summary>
    /// Rows built by DisplayRoomList; they are destroyed before each new list is requested or
    /// shown.
    /// </summary>
    private List<GameObject> roomsGameObjects = new List<GameObject>();

    public UILabel noRoomAvailable = null;

    public UILabel pseudo = null;

    private PhotonManager _PhotonManager = null;

    [SerializeField]
    private GameObject UIGrid = null;

    /// <summary>
    /// Row the player clicked; null until SetActiveRoom and reset to null each time the menu is
    /// shown, and JoinRoomByName does nothing while it is null.
    /// </summary>
    private NGUIRoom ActiveRoom = null;

    /// <summary>
    /// Room info matched by name at join time; WhenPasswordEntered reads its Password property.
    /// </summary>
    private RoomInfo roomSelected = null;

    public GameObject filters;
    public GameObject roomBrowser;
    public GameObject showFilters;

    public UIButton boutonPlay;
    public UIButton boutonBack;
    public UIButton boutonCreate;
    public UIButton boutonRefresh;

    public UILabel nickname;

    public UILabel roomName;
    public UILabel players;
    public UITexture mapTexture;
    public UILabel mapName;
    void Awake ()
    {
        Instance = this;
        _PhotonManager = PhotonManager.GetInstance();
    }

    void OnEnable()
    {
        _PhotonManager.OnFilteredRoomListCompleted += WhenRoomListFiltered;
    }

    void OnDisable()
    {
        _PhotonManager.OnFilteredRoomListCompleted -= WhenRoomListFiltered;
    }
    
    /// <summary>
    /// Each showing clears the selection and restores the saved nickname, or BomberGuest when none
    /// is stored. Resetting the filters also requests a fresh list, and SetNickname then stores the
    /// nickname and sets the Photon player name from the pseudo label.
    /// </summary>
    void WhenMenuShown()
    {
        ResetActiveRoom();
        nickname.text = PlayerPrefs.GetString("Pseudo", "BomberGuest");
        InitFilters();

        ValidNickName();
    }

    public void ValidNickName()
    {
        SetNickname();
    }

    public static MenuRoomBrowser GetInstance()
    {
        return Instance;
    }

    void InitFilters()
    {
        Hashtable res = new Hashtable();
        res["Full"] = false;

        roomFilters = res;

        CreateRoomList();
    }

    /// <summary>
    /// Called with the filter panel's result: it turns back on the four buttons ShowFilters
    /// disabled, swaps the panels back and requests a list with the new filters.
    /// </summary>
    public void SetFilters(Hashtable filtersToApply)
    {
        boutonRefresh.isEnabled = true;
        boutonCreate.isEnabled = true;
        boutonBack.isEnabled = true;
        boutonPlay.isEnabled = true;

        roomBrowser.SetActive(true);
        filters.SetActive(false);
        showFilters.SetActive(true);

        roomFilters = filtersToApply;

        CreateRoomList();
    }

    void CreateRoomList()
    {
        DestroyRoomsObjects();

        _PhotonManager.GetFilteredRoomList(roomFilters);
    }

    void DestroyRoomsObjects()
    {
        foreach (GameObject aRoom in roomsGameObjects)
        {
            Destroy(aRoom);
        }
    }

    /// <summary>
    /// On an empty result the message tells no rooms at all apart from rooms hidden by filters by
    /// checking the unfiltered list PhotonNetwork holds.
    /// </summary>
    void WhenRoomListFiltered(RoomInfo[] rooms)
    {
        // A list still being shown gives way to this newer one.
        StopAllCoroutines();
        DestroyRoomsObjects();

        if (rooms.Length > 0)
        {
            if (noRoomAvailable.gameObject.activeSelf)
            {
                noRoomAvailable.gameObject.SetActive(false);
            }

            StartCoroutine(DisplayRoomList(rooms));
        }
        else
        {
            if (!noRoomAvailable.gameObject.activeSelf)
            {
                noRoomAvailable.gameObject.SetActive(true);
            }

            if (PhotonNetwork.GetRoomList().Length > 0)
            {
                noRoomAvailable.text = "No room available with those filters.";
            }
            else
            {
                noRoomAvailable.text = "No room available.";
            }
        }
    }

    /// <summary>
    /// Builds at most one row per frame, yielding after every room, skipped ones included. Each
    /// room needs Map and Passworded custom properties, as MenuRoomCreator sets them, and the map's
    /// scene name must be known to GameData.
    /// </summary>
    IEnumerator DisplayRoomList(RoomInfo[] rooms)
    {
        foreach (RoomInfo room in rooms)
        {
            string mapName = (string)room.customProperties["Map"];

            OnlineLevelData mapData = GameData.GetInstance().GetLevelDataBySceneName(mapName);

            if (mapData.State != OnlineLevelData.LevelDataState.Coming)
            {
                GameObject roomGameObject = NGUITools.AddChild(UIGrid, Resources.Load("Prefabs/NGUI/Room") as GameObject);
                Transform selection = roomGameObject.transform.FindChild("Selection");

                // Rooting every row's checkbox at this object groups the rows as radio buttons, so
                // only one row stays checked.
                selection.GetComponent<UICheckbox>().radioButtonRoot = transform;

                NGUIRoom nRoom = roomGameObject.GetComponent<NGUIRoom>();

                bool passworded = (bool)room.customProperties["Passworded"];

                nRoom.SetParameters(room.name, mapName, room.playerCount, room.maxPlayers, passworded);
                
                // The map name shows red for a map still to be bought and green for one that can
                // be joined directly.
                if(mapData.State == OnlineLevelData.LevelDataState.Buy)
                {
                    nRoom.mapName.color = Color.red;
                }
                else
                {
                    nRoom.mapName.color = Color.green;
                }

                RefreshNGUIGrid();

                roomsGameObjects.Add(roomGameObject);
            }

            yield return null;
        }
    }

    void RefreshNGUIGrid()
    {
        UIGrid.GetComponent<UIGrid>().repositionNow = true;
    }


    public void SetActiveRoom(NGUIRoom room)
    {
        boutonPlay.isEnabled = true;
        ActiveRoom = room;
        RefreshSelectedGameProperties();
    }

    /// <summary>
    /// Looks the map up by the scene name held in the row's label, then shows the map's display
    /// Name and the texture OnlineTextureManager keeps under that Name.
    /// </summary>
    void RefreshSelectedGameProperties()
    {
        Debug.Log(ActiveRoom.mapName.text);
        OnlineLevelData map = GameData.GetInstance().GetLevelDataBySceneName(ActiveRoom.mapName.text);

        roomName.text = ActiveRoom.roomName.text;
        players.text = ActiveRoom.players.text;
        mapName.text = map.Name;

        mapTexture.enabled = true;
        mapTexture.mainTexture = OnlineTextureManager.GetInstance().GetTexture(map.Name);
    }

    
    void JoinRoomByName()
    {
        if (ActiveRoom != null)
        {
            // A room gone since the list was shown is asked for all the same: the server refuses it.
            roomSelected = PhotonNetwork.GetRoomList().Where(r => r.name == ActiveRoom.roomName.text).FirstOrDefault();

            OnlineLevelData map = GameData.GetInstance().GetLevelDataBySceneName(ActiveRoom.mapName.text);

            // Coming maps can't be joined. Buy maps go to purchase first, and OnPurchaseOk calls
            // this method again once the map is bought.
            if (map.State != OnlineLevelData.LevelDataState.Coming)
            {
                if (map.State == OnlineLevelData.LevelDataState.Buy)
                {
                    BuyMapBeforeJoin(map);
                }
                else
                {
                    // The Passworded flag comes from the fresh room list, not from the shown row's
                    // checkbox.
                    if (roomSelected != null && (bool)roomSelected.customProperties["Passworded"])
                    {
                        InputPopup.GetInstance().ShowPopup("This game requires a password:", WhenPasswordEntered);
                    }
                    else
                    {
                        _PhotonManager.JoinRoomByName(ActiveRoom.roomName.text);
                    }
                }
            }
        }
    }

    void SetNickname()
    {
        PlayerPrefs.SetString("Pseudo", nickname.text);
        PhotonNetwork.player.name = pseudo.text;
    }

    void WhenPasswordEntered(object pwd)
    {
        // Plain text comparison with the Password custom property that MenuRoomCreator publishes
        // with the room.
        if ((string)pwd == roomSelected.customProperties["Password"].ToString())
        {
            InputPopup.GetInstance().HidePopup();
            _PhotonManager.JoinRoomByName(ActiveRoom.roomName.text);
        }
        else
        {
            // Yes has already hidden the popup: show it again with the reason.
            InputPopup.GetInstance().ShowPopup("[FF0000]Wrong password![-]", WhenPasswordEntered);
        }
    }

    void BackToMainMenu()
    {
        MenuManager.Instance.ShowMainMenu();
    }

    void ShowRoomCreatorMenu()
    {
        MenuManager.Instance.ShowMenuAction("2_1_MenuMultiCreate");
    }

    /// <summary>
    /// The four buttons stay disabled while the filter panel is open, and SetFilters turns them
    /// back on.
    /// </summary>
    void ShowFilters()
    {
        boutonRefresh.isEnabled = false;
        boutonCreate.isEnabled = false;
        boutonBack.isEnabled = false;
        boutonPlay.isEnabled = false;

        roomBrowser.SetActive(false);
        filters.SetActive(true);
        showFilters.SetActive(false);
    }

    void ResetActiveRoom()
    {
        boutonPlay.isEnabled = false;
        ActiveRoom = null;

        roomName.text = string.Empty;
        players.text = string.Empty;
        mapName.text = string.Empty;

        mapTexture.enabled = false;
    }


    void BuyMapBeforeJoin(OnlineLevelData _map)
    {
        ActiveBuyEvents();

        MainManager.Instance.WantToBuyMap(_map);
    }

    /// <summary>
    /// Subscribes this menu's purchase handlers and calls RemoveBasicShopCallback before the
    /// purchase. Both handlers undo this on their first call.
    /// </summary>
    void ActiveBuyEvents()
    {
        GameData _Data = GameData.GetInstance();
        _Data.purchaseSuccessedCallback += OnPurchaseOk;
        _Data.purchaseFailedCallback += OnPurchaseFail;

        MainManager.Instance.RemoveBasicShopCallback();
    }

    void DeactivateBuyEvents()
    {
        GameData _Data = GameData.GetInstance();
        _Data.purchaseSuccessedCallback -= OnPurchaseOk;
        _Data.purchaseFailedCallback -= OnPurchaseFail;

        MainManager.Instance.AddBasicShopCallback();
    }

    void OnPurchaseOk(object _param)
    {
        DeactivateBuyEvents();

        ValidationPopup.GetInstance().HidePopup();

        JoinRoomByName();
    }

    void OnPurchaseFail(object _param)
    {
        DeactivateBuyEvents();

        SimplePopup.GetInstance().HidePopup();
        ValidationPopup.GetInstance().ShowPopup("Can't buy the map. \n\n Error : " + _param, null);
    }
}
