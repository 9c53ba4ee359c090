/*
 * A bot keeps its team, number, posture, lean, sight state and the name of the player driving it
 * in private fields, and each setter applies the new value at once to the label, the body
 * transform or the SightLine. Init arrives as an RPC and registers the bot with the tactic player,
 * which is also told when the bot is deleted. During serialization the master writes this state
 * after DropElement's label and transform, and the other clients read it back in the same order.
 */
using UnityEngine;

/// <summary>
/// A team player dropped on the field. Its body, the child CHR_Player, takes the walker's heights
/// for its posture and leans with its inclinaison; its SightLine shows where it looks. Its menu
/// adds the buttons Posture, Inclinaison, Sight, LookAt and, for a blue bot, TakeControl, which
/// links the local player to it for play mode.
/// </summary>
public class Bot : DropElement
{
    public enum Team { Blue, Red }

    /// <summary>
    /// Degrees the body leans to either side.
    /// </summary>
    private const float angleInclinaison = 20;

    private Team team;
    private int teamNumber;
    private NavMeshAgent_Player.Posture posture = NavMeshAgent_Player.Posture.Stand;
    private NavMeshAgent_Player.Inclinaison inclinaison = NavMeshAgent_Player.Inclinaison.Droit;
    private bool sightActive = true;
    /// <summary>
    /// Empty means nobody drives the bot; SetControllerName turns null into empty.
    /// </summary>
    private string controllerName = string.Empty;

    private Transform body;
    private SightLine sightLine;

    protected override void Awake()
    {
        body = transform.FindChild("CHR_Player");
        sightLine = GetComponentInChildren<SightLine>();

        base.Awake();
    }

    [RPC]
    private void Init(int _team, int _teamNumber)
    {
        // teamNumber is set before SetTeam, because SetTeam refreshes the label, which shows the
        // number when the bot has no name.
        teamNumber = _teamNumber;
        SetTeam((Team)_team);

        OnDelete += MarchageManager.Instance.GetTacticPlayer().BotDeleted;
        MarchageManager.Instance.GetTacticPlayer().BotAdded(this);
    }

    public Team GetTeam()
    {
        return team;
    }

    public void SetTeam(Team _team)
    {
        team = _team;
        // The team colour replaces the black that DropElement.Awake gave the label.
        NGUILabel.color = team == Team.Blue ? Color.blue : Color.red;
        UpdateLabel();
    }

    public int GetTeamNumber()
    {
        return teamNumber;
    }

    public PhotonView GetPhotonView()
    {
        return GetComponent<PhotonView>();
    }

    /// <summary>
    /// A bot with no name shows its team number, and the player who drives it.
    /// </summary>
    protected override string GetDisplayedText()
    {
        // An unnamed bot 3 driven by P shows "3 (P)"; a named bot shows its name, with the driver
        // in brackets if there is one.
        string text = label == string.Empty ? teamNumber.ToString() : label;
        return controllerName == string.Empty ? text : text + " (" + controllerName + ")";
    }

    public void SetControllerName(string _name)
    {
        controllerName = _name == null ? string.Empty : _name;
        UpdateLabel();
    }

    // Body

    public NavMeshAgent_Player.Posture GetPosture()
    {
        return posture;
    }

    public void SetPosture(NavMeshAgent_Player.Posture _posture)
    {
        posture = _posture;
        UpdateBody();
    }

    public NavMeshAgent_Player.Inclinaison GetInclinaison()
    {
        return inclinaison;
    }

    public void SetInclinaison(NavMeshAgent_Player.Inclinaison _inclinaison)
    {
        inclinaison = _inclinaison;
        UpdateBody();
    }

    private void UpdateBody()
    {
        float hauteur = NavMeshAgent_Player.hauteurDebout;
        if (posture == NavMeshAgent_Player.Posture.Crouch)
            hauteur = NavMeshAgent_Player.hauteurGenoux;
        else if (posture == NavMeshAgent_Player.Posture.Crawl)
            hauteur = NavMeshAgent_Player.hauteurCouche;

        float angle = 0;
        if (inclinaison == NavMeshAgent_Player.Inclinaison.Gauche)
            angle = angleInclinaison;
        else if (inclinaison == NavMeshAgent_Player.Inclinaison.Droite)
            angle = -angleInclinaison;

        // Only Y is scaled, relative to standing height: standing gives 1, and crouching gives
        // hauteurGenoux / hauteurDebout.
        body.localScale = new Vector3(1, hauteur / NavMeshAgent_Player.hauteurDebout, 1);
        // A left lean turns the body +20 degrees around local Z, a right lean -20, and straight
        // gives 0.
        body.localRotation = Quaternion.Euler(0, 0, angle);
    }

    public bool IsSightActive()
    {
        return sightActive;
    }

    public void SetSightState(bool _active)
    {
        sightActive = _active;

        if (sightActive)
            sightLine.Activate();
        else
            sightLine.Deactivate();
    }

    // Play mode: a linked player's walker drives the bot on the master

    [RPC]
    public void SetPosition(Vector2 _position)
    {
        // The 2D position's x goes to X and its y to Z; the bot keeps its current height.
        transform.position = new Vector3(_position.x, transform.position.y, _position.y);
    }

    [RPC]
    public void SetRotation(Quaternion _rotation)
    {
        transform.rotation = _rotation;
    }

    // Menu

    protected override bool IsMenuActionAvailable(string _action)
    {
        // Every action except TakeControl is shown; TakeControl is shown only on a blue bot.
        return _action != "TakeControl" || team == Team.Blue;
    }

    /// <summary>
    /// Posture, Inclinaison and Sight step through their states and keep the menu open.
    /// </summary>
    protected override void MenuAction(string _action)
    {
        if (_action == "Posture")
        {
            // Steps to the next enum value by its integer and wraps with % 3, so 2 becomes 0.
            SetPosture((NavMeshAgent_Player.Posture)(((int)posture + 1) % 3));
        }
        else if (_action == "Inclinaison")
        {
            SetInclinaison((NavMeshAgent_Player.Inclinaison)(((int)inclinaison + 1) % 3));
        }
        else if (_action == "Sight")
        {
            SetSightState(!sightActive);
        }
        else
        {
            // The base closes the menu and handles Rename, Move and Delete; LookAt and TakeControl
            // are handled here afterwards.
            base.MenuAction(_action);

            if (_action == "LookAt")
            {
                MarchageGUI.Instance.ShowLookAtBotText();
                WaitTap(LookAtScreenPosition);
            }
            else if (_action == "TakeControl")
            {
                // The local player is linked by ID to this bot's team number.
                RolesManager.Instance.LinkPlayerToBot(PhotonNetwork.player.ID, teamNumber);
            }
        }
    }

    private void LookAtScreenPosition(Vector2 _screenPosition)
    {
        // Sphere cast of radius 0.5 against both the Ground and Couvert layers, their two layer
        // bits ORed into one mask.
        RaycastHit hit = MarchageManager.Instance.GetTacticPlayer().GetSphereCastGroundPosition(_screenPosition, 0.5f, 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("Couvert"));

        if (hit.transform != null)
        {
            Vector3 direction = hit.point - transform.position;
            // Y is zeroed so the bot turns only around the vertical axis; a tap exactly below it
            // gives zero length and leaves its facing unchanged.
            direction.y = 0;

            if (direction.magnitude > 0)
                transform.forward = direction;
        }
    }

    protected override void OnPhotonSerializeView(PhotonStream _stream, PhotonMessageInfo _info)
    {
        base.OnPhotonSerializeView(_stream, _info);

        if (_stream.isWriting)
        {
            // These four values follow the base's label, position and rotation, and are read back
            // in that same order.
            _stream.SendNext((int)posture);
            _stream.SendNext((int)inclinaison);
            _stream.SendNext(sightActive);
            _stream.SendNext(controllerName);
        }
        else
        {
            posture = (NavMeshAgent_Player.Posture)(int)_stream.ReceiveNext();
            SetInclinaison((NavMeshAgent_Player.Inclinaison)(int)_stream.ReceiveNext());
            SetSightState((bool)_stream.ReceiveNext());

            string receiveName = (string)_stream.ReceiveNext();
            // The name is applied only when it changes, so the label is not rebuilt on every
            // serialization.
            if (controllerName != receiveName)
                SetControllerName(receiveName);
        }
    }
}
