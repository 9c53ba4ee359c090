// Stand-in for the Photon server: rooms held in this process, driven by the host and tests (PhotonServer is not a Photon API).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class PhotonServer
{
	internal static readonly List<Room> rooms = new List<Room>();
	internal static bool refuse;

	// Forgets every room and puts the client back to disconnected.
	public static void Reset()
	{
		rooms.Clear();
		refuse = false;
		PhotonNetwork.ResetClient();
	}

	// A visible, open room made by another player, who is its master, with players-1 more players.
	public static void AddRoom(string name, string map, int players, int max, string password)
	{
		if (Find(name) != null) throw new ArgumentException("Room " + name + " exists.");
		Hashtable props = new Hashtable();
		props["Map"] = map;
		props["Password"] = password ?? "";
		props["Passworded"] = !string.IsNullOrEmpty(password);
		Room r = new Room(name, true, true, (byte)max, props, new[] { "Password", "Passworded", "Map" });
		for (int i = 0; i < players; i++) r.players.Add(new PhotonPlayer(false, ++r.lastActor, "Player" + r.lastActor));
		r.master = r.players.Count > 0 ? r.players[0] : null;
		if (r.master != null) rooms.Add(r);
		ListChanged();
	}

	// Another player leaves the room: its master if that is not this client, else the last other one.
	public static void PlayerLeaves(string roomName)
	{
		Room r = Find(roomName);
		PhotonPlayer p = r == null ? null : r.master != null && !r.master.isLocal ? r.master : r.players.FindLast(x => !x.isLocal);
		if (p == null)
		{
			Debug.LogWarning("PlayerLeaves: no other player in room " + roomName + ".");
			return;
		}
		bool wasMaster = r.master == p;
		Remove(r, p);
		if (PhotonNetwork.room == r)
		{
			PhotonNetwork.Later(delegate
			{
				Engine.Broadcast("OnPhotonPlayerDisconnected", p);
				if (wasMaster) Engine.Broadcast("OnMasterClientSwitched", r.master);
			});
		}
		ListChanged();
	}

	// The next connection attempt fails: OnFailedToConnectToPhoton.
	public static void RefuseNextConnection() { refuse = true; }

	// The server drops this client: OnConnectionFail, then OnDisconnectedFromPhoton.
	public static void DropClient()
	{
		if (PhotonNetwork.offlineMode || PhotonNetwork.connectionState == ConnectionState.Disconnected)
		{
			Debug.LogWarning("DropClient: the client is not connected.");
			return;
		}
		if (PhotonNetwork.room != null) Remove(PhotonNetwork.room, PhotonNetwork.player);
		PhotonNetwork.Later(delegate
		{
			PhotonNetwork.room = null;
			PhotonNetwork.insideLobby = false;
			PhotonNetwork.connectionState = ConnectionState.Disconnected;
			Engine.Broadcast("OnConnectionFail", DisconnectCause.DisconnectByServer);
			Engine.Broadcast("OnDisconnectedFromPhoton");
		});
	}

	internal static Room Find(string name) { return rooms.Find(r => r.name == name); }

	// The player leaves; an empty room goes away, and a master who left is replaced (by this client if it is there).
	internal static void Remove(Room r, PhotonPlayer p)
	{
		r.players.Remove(p);
		if (r.players.Count == 0) rooms.Remove(r);
		else if (r.master == p) r.master = r.players.Find(x => x.isLocal) ?? r.players[0];
	}

	static void ListChanged()
	{
		if (PhotonNetwork.insideLobby) PhotonNetwork.Later(delegate { if (PhotonNetwork.insideLobby) Engine.Broadcast("OnReceivedRoomListUpdate"); });
	}
}
