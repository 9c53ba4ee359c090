/*
 * Captures a full save snapshot: shoot lines, drop labels, bots grouped by team and boudin labels,
 * each converted to its save type. The full constructor fills all four lists, and Load restores
 * them in a fixed order: lines, labels, teams, then boudin labels.
 */
using System.Collections;
using System.Collections.Generic;

public class UserData
{
    public LineDrawer_Save lineDrawer;
    public List<BoudinLabels_Save> boudinsLabels;
    public List<DropElement_Save> labels;
    public List<TeamData> teams;

    /// <summary>
    /// An empty constructor lets serializers create the object before filling its fields.
    /// </summary>
    public UserData()
    {
    }

    /// <summary>
    /// Each value in _bots is read as a List&lt;Bot&gt; keyed by its Bot.Team.
    /// </summary>
    public UserData(LineDrawer _lineDrawer, List<DropElement> _labels, Hashtable _bots, List< BoudinLabel > _boudinLabels )
    {
        lineDrawer = new LineDrawer_Save(_lineDrawer);

        SetLabels(_labels);
        SetTeams(_bots);
        SetBoudinLabels( _boudinLabels );
    }

    #region Label

    public void SetLabels( List< DropElement > _labels )
    {
        labels = new List<DropElement_Save>();

        for( int i = 0; i < _labels.Count; i++ )
        {
            labels.Add( new DropElement_Save( _labels[i] ) );
        }
    }

    #endregion

    #region Team

    public void SetTeams(Hashtable _bots)
    {
        teams = new List<TeamData>();

        // Team order in the saved list follows the Hashtable's key enumeration, which does not
        // promise insertion order.
        foreach(Bot.Team team in _bots.Keys)
        {
            // The as cast yields null when a value is not a List<Bot>.
            List<Bot_Save> bots = CreateTeamSave(_bots[team] as List<Bot>);
            TeamData teamData = new TeamData(team, bots);
            teams.Add(teamData);
        }
    }

    public List<Bot_Save> CreateTeamSave(List<Bot> _bots)
    {
        List<Bot_Save> bots_Save = new List<Bot_Save>();

        for (int i = 0; i < _bots.Count; i++)
        {
            bots_Save.Add(new Bot_Save(_bots[i]));
        }

        return bots_Save;
    }

    #endregion

    #region BoudinLabels
    public void SetBoudinLabels(List<BoudinLabel> _boudinLabels)
    {
        boudinsLabels = new List<BoudinLabels_Save>();

        for(int i = 0; i < _boudinLabels.Count; i++)
        {
            boudinsLabels.Add(new BoudinLabels_Save(_boudinLabels[i]));
        }
    }
    #endregion

    public void Load()
    {
        lineDrawer.Load();

        for(int i = 0; i < labels.Count; i++)
        {
            labels[i].Load();
        }

        for(int i = 0; i < teams.Count; i++)
        {
            teams[i].Load();
        }

        // Boudin labels are handled last, after lines, labels and bots are restored.
        ChargerBoudins();
    }

    private void ChargerBoudins()
    {
        // When the save holds no boudin labels, GenererStartBoudinLabels is called on the boudin
        // manager instead of loading any.
        if( boudinsLabels.Count > 0 )
        {
            for (int i = 0; i < boudinsLabels.Count; i++)
            {
                boudinsLabels[i].Load();
            }
        }
        else
        {
            MarchageManager.Instance.GetBoudinManager().GenererStartBoudinLabels();
        }
    }
}
