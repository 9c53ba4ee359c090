/*
 * Ties this client's first-person view to a Blue-team bot over Photon. When RolesManager reports a
 * link, the master client unlinks the bot's previous player on every client and labels the bot
 * with its new controller's name, while the linked client keeps a reference to the bot. In play
 * mode each frame sends this object's ground position and rotation to the master through the bot's
 * RPCs. Play mode is toggled on the master, which relays the toggle to the other clients and runs
 * a chat countdown; a linked client then moves its camera onto the bot and locks movement, or
 * restores things on pause.
 */
using UnityEngine;
using System.Linq;

public class NetworkedPlayer : MonoBehaviour
{
	private Transform CamParent, VueJoueur;
	private Bot linkedBot;
	private bool initialized, playMode;
	private int countdown;
	
	void Awake ()
	{
		// A fixed view ID gives this object the same Photon identity on every client, which the
		// RPCs sent through it rely on.
		GetComponent<PhotonView>().viewID = 11;
	}

	public void Init ()
	{
		RolesManager.Instance.PlayerLinkedToBotCallback += PlayerLinked;
		RolesManager.Instance.PlayerUnlinkedCallback += PlayerUnlinked;
		initialized = true;
	}

	void OnEnable ()
	{
		// Subscribing only after Init has run keeps the first enable from adding handlers that
		// Init adds again.
		if (initialized)
		{
			RolesManager.Instance.PlayerLinkedToBotCallback += PlayerLinked;
			RolesManager.Instance.PlayerUnlinkedCallback += PlayerUnlinked;
		}
	}

	void OnDisable ()
	{
		RolesManager.Instance.PlayerLinkedToBotCallback -= PlayerLinked;
		RolesManager.Instance.PlayerUnlinkedCallback -= PlayerUnlinked;
	}

	void PlayerLinked (int id, int botID)
	{
		if (PhotonNetwork.isMasterClient)
		{
			// The bot's current player is unlinked on all clients before the bot is relabelled, so
			// one bot keeps a single controller.
			int playerToUnlink = RolesManager.Instance.GetPlayerIDOfBot(botID);
			GetComponent<PhotonView>().RPC ("TriggerPlayerUnlinked", PhotonTargets.All, playerToUnlink);
			Bot bot = MarchageManager.Instance.GetTacticPlayer().GetBotWithTeamIDInTeam(Bot.Team.Blue, botID);
			bot.SetControllerName(PhotonNetwork.playerList.Where(p => p.ID == id).FirstOrDefault().name);
		}
		if (id == PhotonNetwork.player.ID)
		{
			linkedBot = MarchageManager.Instance.GetTacticPlayer().GetBotWithTeamIDInTeam(Bot.Team.Blue, botID);
		}
	}

	void PlayerUnlinked (int id)
	{
		if (PhotonNetwork.isMasterClient)
		{
			Bot previousBot = RolesManager.Instance.GetBotControlledByPlayer(id);
			if (previousBot != null)
			{
				previousBot.SetControllerName(string.Empty);
			}
		}
		if (id == PhotonNetwork.player.ID)
		{
			linkedBot = null;
		}
	}

	void Update ()
	{
		if (linkedBot != null && playMode)
		{
			SyncPosition ();
			SyncRotation ();
		}
	}

	void SyncPosition ()
	{
		// Height is dropped: a position of (3, 1.5, 7) is sent as (3, 7).
		Vector2 position = new Vector2(transform.position.x, transform.position.z);
		linkedBot.GetPhotonView().RPC("SetPosition", PhotonTargets.MasterClient, position);
	}

	void SyncRotation ()
	{
		linkedBot.GetPhotonView().RPC("SetRotation", PhotonTargets.MasterClient, transform.rotation);
	}

	[RPC]
	public void TogglePlayMode ()
	{
		playMode = !playMode;
		if (PhotonNetwork.isMasterClient)
		{
			GetComponent<PhotonView>().RPC("TogglePlayMode", PhotonTargets.Others);
			if (playMode == true)
			{
				MarchageGUI.Instance.StartCountdown();
				// With a first call at time 0, the value 4 prints nothing, then 3, 2 and 1 follow
				// at one-second steps, and the play-mode message comes at four seconds.
				this.countdown = 4;
				InvokeRepeating("StartCountdown", 0, 1.0f);
			}
			else if (playMode == false)
			{
				// A countdown still running must not announce play mode during the pause.
				CancelInvoke("StartCountdown");
				PhotonChat.Instance.SendChatMessage("Game switched to pause! Linked players won't move bots.", PhotonChat.TypeMessage.Message);
			}
		}
		if (linkedBot != null)
		{
			if (playMode == true)
			{
				MarchageManager.Instance.GetFPSPlayer().SetPosition(linkedBot.transform.position);
				MarchageManager.Instance.GetFPSPlayer().GetFPSCamera().transform.rotation = linkedBot.transform.rotation;
				MarchageManager.Instance.GetFPSPlayer().LockMove();
				MarchageGUI.Instance.StartCountdown();
				linkedBot.transform.FindChild("CHR_Player").gameObject.SetActive(false);
				MarchageManager.Instance.GetFPSPlayer().GetFPSCamera().transform.FindChild("PastillePosition").gameObject.SetActive(false);
			}
			else
			{
				MarchageGUI.Instance.StopPlayMode();
				linkedBot.transform.FindChild("CHR_Player").gameObject.SetActive(true);
				MarchageManager.Instance.GetFPSPlayer().GetFPSCamera().transform.FindChild("PastillePosition").gameObject.SetActive(true);
			}
		}
		MarchageGUI.Instance.SwitchPlayModeTexture(playMode);
	}

	void StartCountdown ()
	{
		if (countdown <= 3 && countdown > 0)
		{
			PhotonChat.Instance.SendChatMessage("Get ready: " + countdown, PhotonChat.TypeMessage.Message);
		}
		else if (countdown <= 0)
		{
			PhotonChat.Instance.SendChatMessage("Game switched to play mode! Linked players now move bots.", PhotonChat.TypeMessage.Message);
			// The parameterless CancelInvoke stops every pending Invoke on this behaviour, which
			// ends the repeating countdown.
			CancelInvoke();
		}
		countdown--;
	}

	[RPC]
	void TriggerPlayerUnlinked (int playerID)
	{
		// Calling the delegate directly runs PlayerUnlinked on each client that receives this RPC.
		RolesManager.Instance.PlayerUnlinkedCallback(playerID);
	}
	public bool IsPlayModeActive ()
	{
		return playMode;
	}
}
