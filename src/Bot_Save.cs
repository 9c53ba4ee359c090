/*
 * Saves a Bot's team, number in that team, posture, lean and sight flag, on top of the pose and
 * label that DropElement_Save records. Load rebuilds the bot by spawning a new one through the
 * tactic player and applying those values again.
 */
using UnityEngine;

public class Bot_Save : DropElement_Save
{
	public Bot.Team team;
	public int teamNumber;
	public NavMeshAgent_Player.Posture postureActual;
	public NavMeshAgent_Player.Inclinaison inclinaisonActual;
	public bool sightActif = true;
	
	public Bot_Save()
	{
		
	}
	
	public Bot_Save(DropElement _dropElement)
	{
		// The element must carry a Bot component. That Bot is then passed to InitDropElement as a
		// DropElement.
		Bot botComponent = _dropElement.GetComponent<Bot>();
		
		InitDropElement(botComponent);
		
		team = botComponent.GetTeam();
		teamNumber = botComponent.GetTeamNumber();
		postureActual = botComponent.GetPosture();
		inclinaisonActual = botComponent.GetInclinaison();
		sightActif = botComponent.IsSightActive();
	}
	

	public override void Load()
	{
		Bot botComponent = MarchageManager.Instance.GetTacticPlayer().GenerateBot(position, rotation, team, teamNumber);
		botComponent.SetLabel(label);
		botComponent.SetTeam(team);
		botComponent.SetPosture(postureActual);
    	botComponent.SetInclinaison(inclinaisonActual);
		botComponent.SetSightState(sightActif);
	}

}
