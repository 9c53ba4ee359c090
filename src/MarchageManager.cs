using UnityEngine;
using System.Collections;

/// <summary>
/// The field's hub, on the MarchageManager prefab with the inputs and the GUI: it holds the walker
/// and the tactic player, switches between their views, and carries the GUI's orders to them
/// (postures, bots, labels, lines, plans, pause, quit).
/// </summary>
public class MarchageManager : MonoBehaviour
{
    public delegate void SimpleDelegate();

    public static MarchageManager Instance;

    public SimpleDelegate TacticModeActivatedCallback;
    public SimpleDelegate TacticModeDeactivatedCallback;

    private NavMeshAgent_Player FPSPlayer;
    private Tactic_Player TacticPlayer;
    private BoudinManager boudinManager = new BoudinManager();

    private bool pause = false;
    private bool gyroMode = false;
    private bool botMenuOpen = false;
    private bool selectionMode = false;

    private void Awake()
    {
        Instance = this;
    }

    public void Init(NavMeshAgent_Player _FPSPlayer, Tactic_Player _tacticPlayer)
    {
        FPSPlayer = _FPSPlayer;
        TacticPlayer = _tacticPlayer;
        TacticPlayer.Init();

        // The master makes the cover labels; the other players get them through the network.
        if (PhotonNetwork.isMasterClient)
        {
            boudinManager.GenererStartBoudinLabels();
        }

        StartCoroutine(StartMode());
    }

    /// <summary>
    /// Waits a frame: after this Init, MarchageInit.Start initialises the walker and the GUI, which
    /// switch their own mode off.
    /// </summary>
    private IEnumerator StartMode()
    {
        yield return null;
        ActiveFPSMode();
    }

    public NavMeshAgent_Player GetFPSPlayer()
    {
        return FPSPlayer;
    }

    public Tactic_Player GetTacticPlayer()
    {
        return TacticPlayer;
    }

    public BoudinManager GetBoudinManager()
    {
        return boudinManager;
    }

    // Modes

    public void SwitchMode()
    {
        if (TacticPlayer.IsActivated())
        {
            ActiveFPSMode();
        }
        else
        {
            ActiveTacticMode();
        }
    }

    public void ActiveFPSMode()
    {
        TacticPlayer.DesactiveTacticMode();
        FPSPlayer.ActiveFPSMode();
        MarchageGUI.Instance.ActiveFPSGUI();
        DB_InputManager.Instance.ShowJoystick();

        if (TacticModeDeactivatedCallback != null)
            TacticModeDeactivatedCallback();
    }

    private void ActiveTacticMode()
    {
        FPSPlayer.DesactiveFPSMode();
        TacticPlayer.ActiveTacticMode();
        MarchageGUI.Instance.ActiveTacticGUI();
        DB_InputManager.Instance.HideJoystick();

        if (TacticModeActivatedCallback != null)
            TacticModeActivatedCallback();
    }

    // Pause

    public bool IsInPause()
    {
        return pause;
    }

    public void ActivePause()
    {
        pause = true;
        DB_InputManager.Instance.Lock();
    }

    public void ResumePause()
    {
        pause = false;
        DB_InputManager.Instance.Unlock();
    }

    // Walker

    public void RotateFPSLeft()
    {
        TacticPlayer.RotateFPSPlayerLeft();
    }

    public void RotateFPSRight()
    {
        TacticPlayer.RotateFPSPlayerRight();
    }

    public void SetFPSStandUp()
    {
        FPSPlayer.PositionnementDebout();
    }

    public void SetFPSCrouch()
    {
        FPSPlayer.PositionnementGenoux();
    }

    public void SetFPSCrawl()
    {
        FPSPlayer.PositionnementCouche();
    }

    public void MonterFPSCamera()
    {
        FPSPlayer.MonterCamera();
    }

    public void DescendreFPSCamera()
    {
        FPSPlayer.DescendreCamera();
    }

    public float GetHauteurFPSPlayer(bool _inch)
    {
        return FPSPlayer.GetHauteurActuelle(_inch);
    }

    public void SetHauteurFPSPlayer(float _hauteur)
    {
        FPSPlayer.SetCameraAltitude(_hauteur);
    }

    /// <summary>
    /// Kept here rather than read from the gyroscope, which never turns on where the device has none.
    /// </summary>
    public void ChangeControlMode()
    {
        gyroMode = !gyroMode;

        if (gyroMode)
        {
            DB_InputManager.Instance.ActiveGyro();
            MarchageGUI.Instance.ActiveGyro();
        }
        else
        {
            DB_InputManager.Instance.DesactiveGyro();
            MarchageGUI.Instance.DesactiveGyro();
        }
    }

    // Bots and labels

    public void GenererBot(Vector3 _screenPosition, Bot.Team _team)
    {
        TacticPlayer.GenerateBotFromNGUIButtonPositionForTeam(_screenPosition, _team);
    }

    public void GenererLabel(Vector3 _screenPosition)
    {
        TacticPlayer.GenerateLabelFromNGUIButtonPosition(_screenPosition);
    }

    public bool IsOverBot(Vector3 _screenPosition)
    {
        return TacticPlayer.IsOverBot(_screenPosition);
    }

    public bool IsOverSafeGround(Vector3 _screenPosition)
    {
        return TacticPlayer.IsOverSafeGround(_screenPosition);
    }

    public void ClearTeam(Bot.Team _team)
    {
        TacticPlayer.ClearTeam(_team);
    }

    public bool IsBotMenuOpen()
    {
        return botMenuOpen;
    }

    public void SetBotMenuOpen(bool _open)
    {
        botMenuOpen = _open;
    }

    public bool IsSelectionModeActive()
    {
        return selectionMode;
    }

    public void ActiveSelectionMode()
    {
        selectionMode = true;
    }

    public void DeactivateSelectionMode()
    {
        selectionMode = false;
    }

    // Lines

    public void DrawLine()
    {
        Transform view = FPSPlayer.GetFPSCamera().transform;
        int mask = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("Couvert") | 1 << LayerMask.NameToLayer("Bots");
        RaycastHit hit;

        if (Physics.Raycast(view.position, view.forward, out hit, 1000, mask))
        {
            LineDrawer.GetInstance().AddLine(view.position, hit.point, FPSPlayer.GetCurrentPosture());
        }
    }

    public void ClearLastLine()
    {
        LineDrawer.GetInstance().ClearLastLine();
    }

    // Plans

    private SaveProfileManager SelectMapProfile()
    {
        SaveProfileManager saveProfileManager = SaveProfileManager.GetInstance();
        saveProfileManager.SelectProfile(Loader.GetInstance().GetActualMapName());
        return saveProfileManager;
    }

    public string[] GetSaveGame()
    {
        return SelectMapProfile().GetActualProfileSaveGameList().ToArray();
    }

    public void SaveGame(string _name)
    {
        UserData data = new UserData(LineDrawer.GetInstance(), TacticPlayer.GetLabelsList(), TacticPlayer.GetTeams(), boudinManager.GetBoudinLabels());
        SelectMapProfile().SaveGame(_name, data);
    }

    public void LoadGame(string _name)
    {
        UserData data = SelectMapProfile().LoadGame<UserData>(_name);

        if (data != null)
        {
            ClearField();
            StartCoroutine(LoadField(data));
        }
    }

    /// <summary>
    /// The cleared elements leave the lists when they are destroyed, at the end of the frame, so
    /// the plan comes a frame later: a leaving bot then cannot free the number of a loaded one.
    /// </summary>
    private IEnumerator LoadField(UserData _data)
    {
        yield return null;
        _data.Load();
    }

    public void DeleteSaveGame(string _name)
    {
        SelectMapProfile().DeleteSaveGame(_name);
    }

    public void Reset()
    {
        ClearField();

        if (PhotonNetwork.isMasterClient)
        {
            boudinManager.GenererStartBoudinLabels();
        }
    }

    private void ClearField()
    {
        TacticPlayer.ClearAllBots();
        TacticPlayer.ClearAllLabels();
        LineDrawer.GetInstance().ResetAll();
        boudinManager.ClearBoudinLabels();
    }

    public void WantToTakeScreenshot()
    {
        FacebookScreenshooter.Instance.TakeScreenshot(Loader.GetInstance().GetActualMapName() + System.DateTime.Now.ToString(" yyyy-MM-dd HH-mm-ss"));
    }

    public void Quit()
    {
        if (PhotonNetwork.room != null)
            PhotonNetwork.LeaveRoom();
        // A field started offline must not leave the menu offline: it would list no room.
        PhotonNetwork.offlineMode = false;
        Loader.GetInstance().LoadMap("_MainMenu");
    }
}
