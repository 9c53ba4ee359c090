// Stand-in for Photon Unity Networking's players and rooms (PhotonPlayer, RoomInfo, Room), as the server stand-in holds them.
using System.Collections;
using System.Collections.Generic;

public class PhotonPlayer
{
	public int ID { get; internal set; }
	public string name;
	public readonly bool isLocal;

	internal PhotonPlayer(bool isLocal, int id, string name) { this.isLocal = isLocal; ID = id; this.name = name; }

	public bool isMasterClient { get { return PhotonNetwork.room != null ? PhotonNetwork.room.master == this : isLocal && PhotonNetwork.offlineMode; } }
	public override string ToString() { return "#" + ID + " '" + name + "'"; }
}

public class RoomInfo
{
	public string name { get; internal set; }
	public byte maxPlayers { get; internal set; }
	public bool open { get; internal set; }
	public bool visible { get; internal set; }
	/// <summary>
	/// customProperties is a System.Collections.Hashtable here, while PUN's RoomInfo holds an
	/// ExitGames.Client.Photon.Hashtable.
	/// </summary>
	public Hashtable customProperties { get; internal set; }
	internal int count;
	public virtual int playerCount { get { return count; } }
}

public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal PhotonPlayer master;
	internal int lastActor;
	readonly string[] lobbyKeys;

	internal Room(string name, bool visible, bool open, byte maxPlayers, Hashtable properties, string[] propsToLobby)
	{
		this.name = name;
		this.visible = visible;
		this.open = open;
		this.maxPlayers = maxPlayers;
		customProperties = properties != null ? (Hashtable)properties.Clone() : new Hashtable();
		lobbyKeys = propsToLobby ?? new string[0];
	}

	public override int playerCount { get { return players.Count; } }

	// What the lobby lists: only the properties named for the lobby.
	internal RoomInfo Listing()
	{
		RoomInfo info = new RoomInfo { name = name, maxPlayers = maxPlayers, open = open, visible = visible, count = players.Count, customProperties = new Hashtable() };
		foreach (string key in lobbyKeys)
			if (key != null && customProperties.ContainsKey(key)) info.customProperties[key] = customProperties[key];
		return info;
	}
}
