/*
 * Lets any client request a bot at its FPS player's pose. BotOnDemand sends the
 * GenerateBotOnDemand RPC to the master client, which spawns the bot in the Blue team. GetInstance
 * network-instantiates the RPC object on first use.
 */
using UnityEngine;

public class RPCManager : MonoBehaviour {

	
	private static RPCManager Instance;
	
	[RPC]
	public void GenerateBotOnDemand(Vector3 _pos, Quaternion _rotation, NavMeshAgent_Player.Posture _posture)
	{
		Tactic_Player tacticPlayer = MarchageManager.Instance.GetTacticPlayer();
		int number = tacticPlayer.GetUnusedTeamNumberInTeam(Bot.Team.Blue);
		// -1 means the Blue team has no free number, so no bot is spawned.
		if(number != -1)
			tacticPlayer.GenerateBot(_pos, _rotation, Bot.Team.Blue, number).SetPosture(_posture);
	}
	
	public void BotOnDemand()
	{
		NavMeshAgent_Player p = MarchageManager.Instance.GetFPSPlayer();
		GetComponent<PhotonView>().RPC("GenerateBotOnDemand",PhotonTargets.MasterClient, p.transform.position, p.transform.rotation, p.GetCurrentPosture());
	}
	
	
	public static RPCManager GetInstance()
	{
		if(Instance == null){
			Instance = PhotonNetwork.Instantiate("Prefabs/Sandbox/RPCs",Vector3.zero,Quaternion.identity, 0).GetComponent<RPCManager>();
		}
		return Instance;
	}
	
	
	
}
