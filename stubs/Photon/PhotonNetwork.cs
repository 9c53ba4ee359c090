// Stand-in for Photon Unity Networking's client (PhotonNetwork and its settings): talks to PhotonServer in this process, no socket, no network.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum ConnectionState { Disconnected, Connecting, Connected }
public enum PeerState { Disconnected, Connecting, ConnectedToMaster, JoinedLobby, Joined }
public enum DisconnectCause { ExceptionOnConnect, DisconnectByServer }
public enum PhotonTargets { All, Others, MasterClient, AllBuffered }

public class ServerSettings
{
	// The address standing for the cloud: this machine.
	public string ServerAddress = "127.0.0.1";
	public int ServerPort = 5055;
	public string AppID = "local";
}

public class NetworkingPeer
{
	public int DisconnectTimeout = 10000;
}

public static class PingCloudRegions
{
	// Every region host resolves to the server stand-in.
	public static string ResolveHost(string hostName) { return PhotonNetwork.PhotonServerSettings.ServerAddress; }
}

public static class PhotonNetwork
{
	public static ServerSettings PhotonServerSettings = new ServerSettings();
	public static NetworkingPeer networkingPeer = new NetworkingPeer();
	public static bool isMessageQueueRunning = true;
	public static ConnectionState connectionState { get; internal set; }
	public static bool insideLobby { get; internal set; }
	public static Room room { get; internal set; }
	public static PhotonPlayer player { get; internal set; }

	static bool offline;
	static int lastViewID;
	static readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();
	static PhotonHandler handler;

	static PhotonNetwork() { ResetClient(); }

	internal static void ResetClient()
	{
		connectionState = ConnectionState.Disconnected;
		insideLobby = offline = false;
		isMessageQueueRunning = true;
		room = null;
		player = new PhotonPlayer(true, -1, "");
		lastViewID = 1000;
		queue.Clear();
	}

	public static bool offlineMode
	{
		get { return offline; }
		set
		{
			if (value == offline) return;
			if (!offline && connectionState != ConnectionState.Disconnected)
			{
				Debug.LogError("Can't change offlineMode while connected to the server: the online room goes on.");
				return;
			}
			offline = value;
			room = null;
			if (offline) player.ID = 1;
			connectionState = offline ? ConnectionState.Connected : ConnectionState.Disconnected;
		}
	}

	public static PeerState connectionStateDetailed
	{
		get
		{
			if (connectionState != ConnectionState.Connected) return connectionState == ConnectionState.Connecting ? PeerState.Connecting : PeerState.Disconnected;
			return room != null ? PeerState.Joined : insideLobby ? PeerState.JoinedLobby : PeerState.ConnectedToMaster;
		}
	}

	public static string playerName { get { return player.name; } set { player.name = value; } }
	public static bool isMasterClient { get { return player.isMasterClient; } }
	public static PhotonPlayer[] playerList { get { return room != null ? room.players.ToArray() : new[] { player }; } }
	/// <summary>
	/// Gives 0 whenever connected, unlike PUN, which reports the measured round trip to the server.
	/// </summary>
	public static int GetPing() { return connectionState == ConnectionState.Connected ? 0 : -1; }

	// Whatever the address, the connection reaches the server stand-in.
	public static void ConnectUsingSettings(string gameVersion) { Connect(null, 0, null, gameVersion); }
	public static void ConnectToBestCloudServer(string gameVersion) { Connect(null, 0, null, gameVersion); }
	public static void Connect(string serverAddress, int port, string appID, string gameVersion)
	{
		if (offline || connectionState != ConnectionState.Disconnected)
		{
			Debug.LogWarning("Connect: already connected or offline.");
			return;
		}
		connectionState = ConnectionState.Connecting;
		Later(delegate
		{
			if (connectionState != ConnectionState.Connecting) return;
			if (PhotonServer.refuse)
			{
				PhotonServer.refuse = false;
				connectionState = ConnectionState.Disconnected;
				Engine.Broadcast("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
				return;
			}
			connectionState = ConnectionState.Connected;
			Engine.Broadcast("OnConnectedToPhoton");
			EnterLobby();
		});
	}

	static void EnterLobby()
	{
		insideLobby = true;
		Engine.Broadcast("OnJoinedLobby");
		Engine.Broadcast("OnReceivedRoomListUpdate");
	}

	// Connected and in no room; checked again when the answer comes, as the state may have changed meanwhile.
	static bool ReadyToJoin { get { return connectionState == ConnectionState.Connected && room == null; } }

	static bool CanJoin()
	{
		if (ReadyToJoin) return true;
		Debug.LogError("Can't create or join a room: not connected, or already in a room.");
		return false;
	}

	public static void CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsToListInLobby)
	{
		if (!CanJoin()) return;
		Later(delegate
		{
			if (!ReadyToJoin) return;
			if (roomName == null) roomName = Guid.NewGuid().ToString();
			if (!offline && PhotonServer.Find(roomName) != null)
			{
				Engine.Broadcast("OnPhotonCreateRoomFailed");
				return;
			}
			Room r = new Room(roomName, isVisible, isOpen, (byte)maxPlayers, customRoomProperties, propsToListInLobby);
			if (!offline) PhotonServer.rooms.Add(r);
			Enter(r);
			Engine.Broadcast("OnCreatedRoom");
			Engine.Broadcast("OnJoinedRoom");
		});
	}

	public static void JoinRoom(string roomName)
	{
		if (!CanJoin()) return;
		Later(delegate
		{
			if (!ReadyToJoin) return;
			Room r = offline ? new Room(roomName, true, true, 0, null, null) : PhotonServer.Find(roomName);
			if (r == null || !r.open || (r.maxPlayers > 0 && r.playerCount >= r.maxPlayers))
			{
				Engine.Broadcast("OnPhotonJoinRoomFailed");
				return;
			}
			Enter(r);
			Engine.Broadcast("OnJoinedRoom");
		});
	}

	static void Enter(Room r)
	{
		player.ID = ++r.lastActor;
		r.players.Add(player);
		if (r.master == null) r.master = player;
		room = r;
		insideLobby = false;
	}

	public static void LeaveRoom()
	{
		if (room == null)
		{
			Debug.LogWarning("LeaveRoom: not in a room.");
			return;
		}
		Later(delegate
		{
			if (room == null) return;
			PhotonServer.Remove(room, player);
			room = null;
			Engine.Broadcast("OnLeftRoom");
			if (!offline && connectionState == ConnectionState.Connected) EnterLobby();
		});
	}

	// The server's visible rooms, as the lobby lists them.
	public static RoomInfo[] GetRoomList()
	{
		if (offline || connectionState != ConnectionState.Connected) return new RoomInfo[0];
		return PhotonServer.rooms.FindAll(r => r.visible).ConvertAll(r => r.Listing()).ToArray();
	}

	/// <summary>
	/// The object is made on this client only; PUN also makes it on the other players in the room.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		if (!offline && room == null)
		{
			Debug.LogError("Can't Instantiate " + prefabName + ": not in a room and not in offline mode.");
			return null;
		}
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("Can't Instantiate " + prefabName + ": no such prefab in Resources.");
			return null;
		}
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>(true))
		{
			view.viewID = ++lastViewID;
			view.owner = player;
		}
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(player), SendMessageOptions.DontRequireReceiver);
		return go;
	}

	/// <summary>
	/// Destroys the object on this client only, unlike PUN, which removes it for every player in
	/// the room.
	/// </summary>
	public static void Destroy(GameObject go) { UnityEngine.Object.Destroy(go); }

	// Runs the action on the next frame, as an answer from the server would come.
	internal static void Later(Action action)
	{
		if (handler == null)
		{
			GameObject go = new GameObject("PhotonMono");
			UnityEngine.Object.DontDestroyOnLoad(go);
			handler = go.AddComponent<PhotonHandler>();
		}
		queue.Add(new KeyValuePair<int, Action>(Time.frameCount + (Engine.inFrame ? 1 : 0), action));
	}

	internal static void Flush()
	{
		List<KeyValuePair<int, Action>> due = queue.FindAll(q => q.Key <= Time.frameCount);
		queue.RemoveAll(q => q.Key <= Time.frameCount);
		foreach (var q in due) q.Value();
	}
}

// The hidden object whose Update delivers the queued answers.
internal class PhotonHandler : MonoBehaviour
{
	void Update() { PhotonNetwork.Flush(); }
}
