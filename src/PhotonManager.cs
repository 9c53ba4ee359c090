/*
 * Wraps Photon networking behind a singleton that persists across scenes. Photon's callbacks
 * arrive at the private On* methods, and each forwards to a matching public delegate when one is
 * subscribed, so other components add handlers instead of receiving Photon messages themselves.
 * Connection, room creation, joining and status queries pass straight through to PhotonNetwork.
 * Room filtering runs as a coroutine over a snapshot of the lobby list and returns its result
 * through OnFilteredRoomListCompleted.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PhotonManager : MonoBehaviour {

    #region EVENT DELEGATES

    public delegate void SimpleDelegate();
    public delegate void PhotonPlayerDelegate(PhotonPlayer player);
    public delegate void PhotonMessageInfoDelegate(PhotonMessageInfo info);
    public delegate void RoomInfoArrayDelegate(RoomInfo[] array);

    public delegate void DisconnectCauseDelegate(DisconnectCause cause);

    #endregion

    #region EVENTS

    /// <summary>
    /// Each of these is raised by the private method for the matching Photon event. Several
    /// components can subscribe to one field, and a null field means nobody is listening.
    /// </summary>
    public SimpleDelegate OnConnectedCallback;
    public SimpleDelegate OnDisconnectedCallback;
    public SimpleDelegate OnJoinedLobbyCallback;
    public SimpleDelegate OnLeftLobbyCallback;
    public SimpleDelegate OnJoinedRoomCallback;
    public SimpleDelegate OnLeftRoomCallback;
    public SimpleDelegate OnPhotonCreateRoomFailedCallback;
    public SimpleDelegate OnPhotonJoinRoomFailedCallback;
    public SimpleDelegate OnCreatedRoomCallback;
    public SimpleDelegate OnReceivedRoomListUpdateCallback;
    public SimpleDelegate OnPhotonRandomJoinFailedCallback;
    public SimpleDelegate OnConnectedToMasterCallback;
    public SimpleDelegate OnPhotonMaxCccuReachedCallback;
    public SimpleDelegate OnPhotonCustomRoomPropertiesChangedCallback;

    /// <summary>
    /// Raised only by FilterRoomList, at least one frame after GetFilteredRoomList is called.
    /// </summary>
    public RoomInfoArrayDelegate OnFilteredRoomListCompleted;

    public PhotonPlayerDelegate OnMasterClientSwitchedCallback;
    public PhotonPlayerDelegate OnPhotonPlayerConnectedCallback;
    public PhotonPlayerDelegate OnPhotonPlayerDisconnectedCallback;
    public PhotonPlayerDelegate OnPhotonPlayerPropertiesChangedCallback;
    
    public DisconnectCauseDelegate OnConnectionFailCallback;
    public DisconnectCauseDelegate OnFailedToConnectToPhotonCallback;

    public PhotonMessageInfoDelegate OnPhotonInstantiateCallback;
    
    #endregion

    /// <summary>
    /// gameVersion is fixed in Awake. The port and application id come from Photon's server
    /// settings and are used only when connecting to a named region.
    /// </summary>
    private string gameVersion;
    private string appID;
    private int serverPort;
    private ConnectionState state;

    public enum Regions
    {
        EU,US,ASIA,JP,BEST
    }

    /// <summary>
    /// Member names double as string keys for room properties and filter tables (through ToString),
    /// and FilterRoomList looks them up as literal strings. Renaming a member therefore has to be
    /// matched in those literals.
    /// </summary>
    public enum Filters
    {
        Visible,
        Open,
        MaxPlayers,
        Full,
        Passworded,
        Map,
        Name,
        Password,
    }

    private void OnConnectedToPhoton()
    {
        if (OnConnectedCallback != null) OnConnectedCallback();
    }

    private void OnDisconnectedFromPhoton()
    {
        if (OnDisconnectedCallback != null) OnDisconnectedCallback();
    }

    private void OnJoinedLobby()
    {
        if (OnJoinedLobbyCallback != null) OnJoinedLobbyCallback();
    }

    private void OnLeftLobby()
    {
        if (OnLeftLobbyCallback != null) OnLeftLobbyCallback();
    }

    private void OnCreatedRoom()
    {
        if (OnCreatedRoomCallback != null) OnCreatedRoomCallback();
    }

    private void OnPhotonCreateRoomFailed()
    {
        if (OnPhotonCreateRoomFailedCallback != null) OnPhotonCreateRoomFailedCallback();
    }

    private void OnJoinedRoom()
    {
        // Pauses incoming messages on joining a room. They stay queued until a scene-loaded
        // handler sets the flag back to true after the map has loaded.
        PhotonNetwork.isMessageQueueRunning = false;
        if (OnJoinedRoomCallback != null) OnJoinedRoomCallback();
    }

    private void OnPhotonJoinRoomFailed()
    {
        if (OnPhotonJoinRoomFailedCallback != null) OnPhotonJoinRoomFailedCallback();
    }

    private void OnLeftRoom()
    {
        if (OnLeftRoomCallback != null) OnLeftRoomCallback();
    }

    private void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        if (OnMasterClientSwitchedCallback != null) OnMasterClientSwitchedCallback(newMasterClient);
    }

    private void OnConnectionFail(DisconnectCause cause)
    {
        if (OnConnectionFailCallback != null) OnConnectionFailCallback(cause);
    }

    private void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        if (OnFailedToConnectToPhotonCallback != null) OnFailedToConnectToPhotonCallback(cause);
    }

    private void OnReceivedRoomListUpdate()
    {
        if (OnReceivedRoomListUpdateCallback != null) OnReceivedRoomListUpdateCallback();
    }

    private void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (OnPhotonPlayerConnectedCallback != null) OnPhotonPlayerConnectedCallback(newPlayer);
    }

    private void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        if (OnPhotonPlayerDisconnectedCallback != null) OnPhotonPlayerDisconnectedCallback(otherPlayer);
    }

    private void OnPhotonRandomJoinFailed()
    {
        if (OnPhotonRandomJoinFailedCallback != null) OnPhotonRandomJoinFailedCallback();
    }

    private void OnConnectedToMaster()
    {
        if (OnConnectedToMasterCallback != null) OnConnectedToMasterCallback();
    }

    private void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        if (OnPhotonInstantiateCallback != null) OnPhotonInstantiateCallback(info);
    }

    private void OnPhotonMaxCccuReached()
    {
        if (OnPhotonMaxCccuReachedCallback != null) OnPhotonMaxCccuReachedCallback();
    }

    private void OnPhotonCustomRoomPropertiesChanged()
    {
        if (OnPhotonCustomRoomPropertiesChangedCallback != null) OnPhotonCustomRoomPropertiesChangedCallback();
    }

    private void OnPhotonPlayerPropertiesChanged(PhotonPlayer player)
    {
        if (OnPhotonPlayerPropertiesChangedCallback != null) OnPhotonPlayerPropertiesChangedCallback(player);
    }

    #region SINGLETON

    private static PhotonManager Instance;

    /// <summary>
    /// Creates the manager from the Resources prefab on first use. Awake keeps it across scene
    /// loads, so later calls return the same object.
    /// </summary>
    public static PhotonManager GetInstance()
    {
        if (Instance == null)
        {
            Instance = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Photon/PhotonManager"))).GetComponent<PhotonManager>();
        }
        return Instance;
    }

    #endregion

    #region GENERAL METHODS

    void Awake()
    {
        gameVersion = "1.0";

        serverPort = PhotonNetwork.PhotonServerSettings.ServerPort;
        appID = PhotonNetwork.PhotonServerSettings.AppID;

        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// BEST lets Photon pick the server. Any other region is lowercased into the host name (EU
    /// becomes eu) and connected with the settings' port and application id.
    /// </summary>
    public void ConnectToPhoton(Regions region)
    {
        if (region == Regions.BEST)
        {
            PhotonNetwork.ConnectToBestCloudServer(gameVersion);
        }
        else
        {
            string server = string.Format("app-{0}.exitgamescloud.com",region.ToString().ToLower());
            PhotonNetwork.Connect(server, serverPort, appID, gameVersion);
        }
    }

    public void CreateRoom(string name, bool isVisible, bool isOpen, int maxPlayers, Hashtable properties, string[] propToLobby)
    {
        PhotonNetwork.CreateRoom(name, isVisible, isOpen, maxPlayers, properties, propToLobby);

    }

    public void JoinRoomByName(string name)
    {
        PhotonNetwork.JoinRoom(name);
    }

    public void GetFilteredRoomList(Hashtable filters)
    {
        StartCoroutine(FilterRoomList(filters));
    }

    /// <summary>
    /// The list is copied before the yield, so the filtering in the next frame works on that
    /// snapshot and rooms listed in between are left out.
    /// </summary>
    IEnumerator FilterRoomList(Hashtable filters)
    {
        RoomInfo[] list = PhotonNetwork.GetRoomList();
        List<RoomInfo> filteredList = new List<RoomInfo>();
        yield return null;

        foreach (RoomInfo room in list)
        {
            // Each check applies only when its key is present. MaxPlayers must match exactly, so a
            // filter of 14 drops a room with a limit of 10.
            if (filters.ContainsKey("MaxPlayers") && (byte)filters["MaxPlayers"] != room.maxPlayers){
                continue;

            }
            if (filters.ContainsKey("Empty") && (bool)filters["Empty"] != (room.playerCount==0))
            {
                continue;
            }

            // Full is compared with playerCount == maxPlayers. With Full false, a room at 14/14 is
            // dropped and a room at 13/14 is kept.
            if (filters.ContainsKey("Full") && (bool)filters["Full"] != (room.playerCount == room.maxPlayers))
            {
                continue;
            }
            // Map and Name are case-insensitive substring matches, so dock matches a Map of
            // Old_Docks, and an empty filter text matches every room.
            if (filters.ContainsKey("Map") && !room.customProperties["Map"].ToString().ToLower().Contains(filters["Map"].ToString().ToLower()))
            {
                continue;
            }
            if (filters.ContainsKey("Passworded") && (bool)filters["Passworded"] != (bool)room.customProperties["Passworded"])
            {
                continue;
            }
            if (filters.ContainsKey("Name") && !room.name.ToLower().Contains(filters["Name"].ToString().ToLower()))
            {
                continue;
            }

            filteredList.Add(room);
        }
        // Hands the filtered rooms to the subscriber, in the order of the lobby snapshot.
        OnFilteredRoomListCompleted(filteredList.ToArray());
    }

    public ConnectionState GetConnectionState()
    {
        return PhotonNetwork.connectionState;
    }

    public PeerState GetConnectionStateDetailed()
    {
        return PhotonNetwork.connectionStateDetailed;
    }

    /// <summary>
    /// PhotonGUI uses this together with GetCurrentRoom to choose between the lobby and in-room
    /// screens.
    /// </summary>
    public bool CheckIfInLobby()
    {
        return PhotonNetwork.insideLobby;
    }

    public Room GetCurrentRoom()
    {
        return PhotonNetwork.room;
    }

    #endregion
}
