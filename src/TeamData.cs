/*
 * Serializable pairing of a team with its saved bots; Load calls each bot save's Load in list
 * order.
 */
using System.Collections.Generic;

[System.Serializable]
public class TeamData
{
    public Bot.Team team;

    public List<Bot_Save> bots;

    public TeamData()
    {

    }

    public TeamData(Bot.Team _team, List<Bot_Save> _bots)
    {
        team = _team;
        bots = _bots;
    }

    public void Load()
    {
        for(int i = 0; i < bots.Count; i++)
        {
            bots[i].Load();
        }
    }
}
