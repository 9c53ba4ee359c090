using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Which player drives which blue bot in play mode. Every player keeps the same table: links
/// reach them all by RPC, and a deleted bot is dropped on each of them.
/// </summary>
public class RolesManager : MonoBehaviour
{
	public delegate void PlayerLinkedDelegate(int _playerID, int _botID);
	public delegate void PlayerUnlinkedDelegate(int _playerID);

	public static RolesManager Instance;

	public PlayerLinkedDelegate PlayerLinkedToBotCallback;
	public PlayerUnlinkedDelegate PlayerUnlinkedCallback;

	// blue bot's team number -> player ID
	private Dictionary<int, int> botsPlayers = new Dictionary<int, int>();

	void Awake()
	{
		Instance = this;
		// Each player makes the manager alone, so a fixed view ID, as NetworkedPlayer's, lets the
		// RPCs reach it.
		GetComponent<PhotonView>().viewID = 12;
	}

	public void LinkPlayerToBot(int _playerID, int _botID)
	{
		GetComponent<PhotonView>().RPC("PlayerLinkedToBot", PhotonTargets.All, _playerID, _botID);
	}

	/// <summary>
	/// A player drives one bot: he first leaves the one he had. The table changes after the
	/// callback, which still reads the bot's previous player.
	/// </summary>
	[RPC]
	void PlayerLinkedToBot(int _playerID, int _botID)
	{
		int previousBot = GetBotIDOfPlayer(_playerID);
		if (previousBot != -1 && previousBot != _botID)
		{
			if (PlayerUnlinkedCallback != null)
				PlayerUnlinkedCallback(_playerID);
			botsPlayers.Remove(previousBot);
		}

		if (PlayerLinkedToBotCallback != null)
			PlayerLinkedToBotCallback(_playerID, _botID);

		botsPlayers[_botID] = _playerID;
	}

	public int GetPlayerIDOfBot(int _botID)
	{
		int playerID;
		return botsPlayers.TryGetValue(_botID, out playerID) ? playerID : -1;
	}

	private int GetBotIDOfPlayer(int _playerID)
	{
		foreach (KeyValuePair<int, int> link in botsPlayers)
		{
			if (link.Value == _playerID)
				return link.Key;
		}
		return -1;
	}

	public Bot GetBotControlledByPlayer(int _playerID)
	{
		return MarchageManager.Instance.GetTacticPlayer().GetBotWithTeamIDInTeam(Bot.Team.Blue, GetBotIDOfPlayer(_playerID));
	}

	public void DissociateBot(int _botNumber)
	{
		botsPlayers.Remove(_botNumber);
	}
}
