/*
 * Runs the in-game NGUI interface for a scene with an FPS view and a tactic view, and sends its
 * button presses to MarchageManager. It switches groups of GameObjects per mode, runs the start
 * countdown and the pause menu popups (save, load, reset, options, help, quit), handles drag and
 * drop of bots and labels, and toggles labels, chat and the sight panel. Awake only touches GUI
 * objects and Photon. Init(bool) must run before any method that uses Manager: it stores
 * MarchageManager.Instance and subscribes to the tactic player's bot events, which OnDisable
 * removes. The GUI camera's culling mask is also the raycast mask for GUI hit tests, so Pause and
 * Resume change which widgets are found.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MarchageGUI : MonoBehaviour {

    /// <summary>
    /// Signature of OnLabelValidation and OnLabelCancel: validation passes the entered text, cancel
    /// passes null.
    /// </summary>
    public delegate void StringDelegate(string _param);

    // The maximum number of characters of each kind of label, as ShowLabelGroup takes it.
    public static class LabelActionEnum { public const int BOUDIN = 12; public const int LABEL = 20; }

    /// <summary>
    /// Set in Awake, so the most recently awakened MarchageGUI is the one other code reaches.
    /// </summary>
    public static MarchageGUI Instance;

    /// <summary>
    /// Assigned only in Init(bool); until then every method that goes through Manager would
    /// dereference null.
    /// </summary>
    private MarchageManager Manager;

    // un code rajouté pour avoir la possibilité d'activer ou non le curseur
    private Camera GUICamera;
    /// <summary>
    /// NGUI event component on the GUI camera; Pause and Resume keep its eventReceiverMask equal to
    /// the camera's culling mask so drawn widgets and clickable widgets match.
    /// </summary>
    private UICamera nguiCameraScript;

    private bool activated = false;
    /// <summary>
    /// Becomes true at the end of the setup in Init(bool) and is never reset here.
    /// </summary>
    private bool initialized = false;
    /// <summary>
    /// When false, ActiveFPSGUI and ActiveTacticGUI switch off the onlyHost objects after the mode
    /// lists, so host-only objects stay hidden even if they also appear in those lists.
    /// </summary>
    private bool isHost = false;

    // Countdown avant le réveil
    private int countdown = 0;

    // the panel that is visible in all modes (FPS/Tactic)
    private GameObject[] basicPanels;

    /// <summary>
    /// Applied by Pause as both the culling mask and the NGUI event mask.
    /// </summary>
    public LayerMask pauseMenuMask;
    public LayerMask inGameMenuMask;
    /// <summary>
    /// Re-evaluated on every Pause: shown only while this client is the Photon master client.
    /// </summary>
    public GameObject[] masterButtons;

    public string paramsGameobject = "------- Gameobjects -------";
    /// <summary>
    /// Active in both views; only DesactiveAll switches them off.
    /// </summary>
    public List<GameObject> GlobalGameObject = new List<GameObject>();
    public List<GameObject> FPSGameObject = new List<GameObject>();
    public List<GameObject> TacticGameObject = new List<GameObject>();
    /// <summary>
    /// Never touched on the host; on other clients they are deactivated at every mode switch but
    /// not by DesactiveAll.
    /// </summary>
    public List<GameObject> onlyHost = new List<GameObject>();

    public string paramsPanels = "------- Panels -------";
    public GameObject PauseMenuParent;

    public string paramsPause = "------- Gestion pause -------";

    public string paramsVue = "------- Sight -------";
    public GameObject sightPanel;
    public UISprite panelState;

    // Gestion curseur hauteur
    public float minSliderValue = 0.3f;
    public float maxSliderValue = 2.2f;
    public UISlider Slider;
    public UILabel HauteurMetres;
    public UILabel HauteurInchs;

    public string paramsControls = "------- Controls -------";

    public GameObject BtnJoystick;
    public GameObject BtnGyro;

    public string paramsBots = "------- Bots -------";

    // Gestion du déplacement du bot
    public GameObject MoveBotText;

    // Gestion du point de visée du bot
    public GameObject LookAtBotText;

    // Game Object qui permet de générer les bots des deux équipes
    public GameObject BotTeam1DragButton;
    public UISprite BotTeam1DraggableItem;
    public GameObject BotTeam2DragButton;
    public UISprite BotTeam2DraggableItem;

    /// <summary>
    /// Kept after drag mode ends, because the delayed Reset*DraggableItemPosition calls still use
    /// it 0.05 s later.
    /// </summary>
    private UISprite draggableItem;			// object that will be instantiate
    /// <summary>
    /// While true, Update recolors draggableItem every frame according to what lies under it.
    /// </summary>
    private bool draggableItemMode;
    /// <summary>
    /// Set when a bot drag starts; its enum name is spliced into the method name that GenerateBot
    /// invokes.
    /// </summary>
    private Bot.Team draggableBotTeam;

    // GUI Teams
    public BotsGUIManager BotsGUITeam1;
    public BotsGUIManager BotsGUITeam2;
    /// <summary>
    /// Maps Bot.Team.Blue and Bot.Team.Red to their BotsGUIManager; filled once in InitPanels.
    /// </summary>
    private Hashtable GUITeams = new Hashtable();

    // Labels admin
    public string paramsLabels = "------- Labels -------";
    public GameObject labelGroup;
    public GameObject LabelDragButton;
    public UISprite LabelDraggableItem;
    /// <summary>
    /// Assigned by whatever label opened ShowLabelGroup; invoked with the text typed into the input
    /// popup.
    /// </summary>
    public StringDelegate OnLabelValidation;
    public StringDelegate OnLabelCancel;

    // Map Name
    public UILabel NomMap;

    // Countdown avant le depart
    public UILabel CountdownLabel;

    // Activation/Desactivation ShowSightView
    public UILabel showHideSightLabel;

    // Activation/Desactivation labels
    public UILabel showHideCoversLabels;
    /// <summary>
    /// Starts true to match labels that are visible at start; flipped only through
    /// Show/HideCoversGUILabels.
    /// </summary>
    private bool showCoversGUILabels = true;
    public UILabel showHidePlayersLabels;
    private bool showPlayersGUILabels = true;

    // Activation/Desactivation ShowSightView
    public string paramsShowHideSightLabels = "------- Show hide sight view button -------";

    // Activation/Desactivation labels
    public string paramsShowHideLabels = "------- Show hide Labels -------";

    // Button to start movement
    public string paramsPlayMode = "------- Play Mode -------";
    public GameObject BoutonPlayMode;
    public UISprite playModeSprite;

    // Chat parameters
    public GameObject chat;
    

    /// <summary>
    /// True from the start of a sight panel tween until iTween calls SightPanelAnimationEnded;
    /// ToggleSightPanel ignores requests meanwhile.
    /// </summary>
    private bool sightPanelMoving = false;
    /// <summary>
    /// Updated as soon as a tween starts, not when it ends.
    /// </summary>
    private bool sightPanelHidden = false;

    private void Awake()
    {
        // Stored before anything else so later code in this scene can reach the GUI through
        // Instance.
        Instance = this;
        GUICamera = transform.GetComponentInChildren<Camera>();
        nguiCameraScript = GUICamera.GetComponent<UICamera>();

        InitPanels();
        // The two Hide*Text calls also run ShowBasicPanels, so the basic panels start visible and
        // both help texts start hidden.
        HideLookAtBotText();
        HideMoveBotText();

        // On non-master clients the play button stays drawn but gets no clicks (see HidePlayMode).
        if (!PhotonNetwork.isMasterClient)
        {
            HidePlayMode();
        }

        if (PhotonNetwork.room != null)
        {
            // The map name is read from the Photon room's "Map" custom property; outside a room
            // the label keeps its default text.
            NomMap.text = PhotonNetwork.room.customProperties["Map"].ToString().ToUpper();
        }
    }

    private void InitPanels()
    {
        // Team management
        GUITeams.Add(Bot.Team.Blue, BotsGUITeam1);
        GUITeams.Add(Bot.Team.Red, BotsGUITeam2);

        // To hide and show basic panel in FPS/TacticGUI
        basicPanels = GameObject.FindGameObjectsWithTag("BasicPanel");
    }

    private void ShowBasicPanels()
    {
        for (int i = 0; i < basicPanels.Length; i++)
        {
            basicPanels[i].SetActive(true);
        }
    }

    private void HideBasicPanels()
    {
        for (int i = 0; i < basicPanels.Length; i++)
        {
            basicPanels[i].SetActive(false);
        }
    }

    // Hide or show the sight panel
    public void ToggleSightPanel()
    {
        // Requests that arrive during a tween are dropped rather than queued, so two quick taps
        // give one move.
        if (!sightPanelMoving)
        {
            sightPanelMoving = true;
            if (sightPanelHidden)
            {
                ShowSightPanel();
            }
            else
            {
                HideSightPanel();
            }
        }
    }

    private void HideSightPanel()
    {
        iTweenEvent.GetEvent(sightPanel, "HideSightPanel").Play();
        sightPanelHidden = true;
    }

    private void ShowSightPanel()
    {
        iTweenEvent.GetEvent(sightPanel, "ShowSightPanel").Play();
        sightPanelHidden = false;
    }

    // event send by iTween (OnComplete)
    private void SightPanelAnimationEnded()
    {
        sightPanelMoving = false;
    }

    // un code rajouté pour avoir la possibilité d'activer ou non le curseur
    public Camera GetGUICamera()
    {
        return GUICamera;
    }

    // Gestion GUI

    public void Init()
    {
    }
    /// <summary>
    /// Called from MarchageInit.Start with the master-client flag. The order sets a known state:
    /// all mode lists off, standing stance with the slider synced, gyro button shown, in-game masks
    /// applied.
    /// </summary>
    public void Init(bool _isHost)
    {
        isHost = _isHost;

        Manager = MarchageManager.Instance;
        DesactiveAll();
        initialized = true;
        Debout();
        DesactiveGyro();
        Resume();

        // Each call to Init(bool) adds these handlers again, so calling it twice would show and
        // hide bot slots twice per event.
        Manager.GetTacticPlayer().OnBotAdded += BotAdded;
        Manager.GetTacticPlayer().OnBotDeleted += BotDeleted;

        // Hide the objects that will be instantiate
        BotTeam1DraggableItem.gameObject.SetActive(false);
        BotTeam2DraggableItem.gameObject.SetActive(false);
    }

    void OnDisable()
    {
        Manager.GetTacticPlayer().OnBotAdded -= BotAdded;
        Manager.GetTacticPlayer().OnBotDeleted -= BotDeleted;
    }

    void Update()
    {
        // Escape always resets to the in-game state and asks to quit; the return skips rotation
        // and drag coloring for that frame.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Quit();
            return;
        }

        UpdateRotation();
        UpdateDraggableItemColor();
    }

    /// <summary>
    /// Set and cleared by the press/release button handlers; UpdateRotation applies one rotation
    /// step per frame while a button is held, left taking precedence if both are held.
    /// </summary>
    private bool rotateLeft = false;
    private bool rotateRight = false;
    private void UpdateRotation()
    {
        if (rotateLeft)
        {
            Manager.RotateFPSLeft();
        }
        else
            if (rotateRight)
            {
                Manager.RotateFPSRight();
            }
    }

    public void RotateRight()
    {
        rotateRight = true;
    }
    public void StopRotateRight()
    {
        rotateRight = false;
    }
    public void RotateLeft()
    {
        rotateLeft = true;
    }
    public void StopRotateLeft()
    {
        rotateLeft = false;
    }

    public bool IsInitialized()
    {
        return initialized;
    }

    // FPS
    public void ActiveFPSGUI()
    {
        activated = true;

        for (int i = 0; i < GlobalGameObject.Count; i++)
        {
            GlobalGameObject[i].SetActive(true);
        }
        // In each mode the last loop wins: an object listed in both FPSGameObject and
        // TacticGameObject ends up active only in the tactic view.
        for (int i = 0; i < FPSGameObject.Count; i++)
        {
            FPSGameObject[i].SetActive(true);
        }
        for (int i = 0; i < TacticGameObject.Count; i++)
        {
            TacticGameObject[i].SetActive(false);
        }
        // Runs after the mode lists so that it overrides them.
        if (!isHost)
        {
            for (int i = 0; i < onlyHost.Count; i++)
            {
                onlyHost[i].SetActive(false);
            }
        }
    }

    public void ActiveTacticGUI()
    {
        activated = true;

        for (int i = 0; i < GlobalGameObject.Count; i++)
        {
            GlobalGameObject[i].SetActive(true);
        }
        for (int i = 0; i < FPSGameObject.Count; i++)
        {
            FPSGameObject[i].SetActive(false);
        }
        for (int i = 0; i < TacticGameObject.Count; i++)
        {
            TacticGameObject[i].SetActive(true);
        }

        if (!isHost)
        {
            for (int i = 0; i < onlyHost.Count; i++)
            {
                onlyHost[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides all three mode lists; onlyHost objects keep whatever state they had.
    /// </summary>
    public void DesactiveAll()
    {
        activated = false;

        for (int i = 0; i < GlobalGameObject.Count; i++)
        {
            GlobalGameObject[i].SetActive(false);
        }
        for (int i = 0; i < FPSGameObject.Count; i++)
        {
            FPSGameObject[i].SetActive(false);
        }
        for (int i = 0; i < TacticGameObject.Count; i++)
        {
            TacticGameObject[i].SetActive(false);
        }
    }

    public bool IsThereGUIAtScreenPos(Vector3 _screenPosition)
    {
        // Physics.Raycast only hits colliders, so only widgets with colliders on layers in the
        // current culling mask count, within 1000 units of the GUI camera.
        Ray ray = GUICamera.ScreenPointToRay(_screenPosition);
        int mask = GUICamera.cullingMask;
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 1000f, mask))
        {
            return true;
        }
        return false;
    }

    public GameObject GetGUIElementAtScreenPos(Vector3 _screenPosition)
    {
        Ray ray = GUICamera.ScreenPointToRay(_screenPosition);
        int mask = GUICamera.cullingMask;
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 1000f, mask))
        {
            return hit.transform.gameObject;
        }
        return null;
    }

    public GameObject GetGUIElementAtWorldPos(Vector3 _worldPosition)
    {
        // Projects the world point through the GUI camera, then reuses the screen-space raycast.
        Vector3 screenPos = GUICamera.WorldToScreenPoint(_worldPosition);
        return GetGUIElementAtScreenPos(screenPos);
    }

    public void SwitchMode()
    {
        Manager.SwitchMode();
    }

    public void StartCountdown()
    {
        CountdownLabel.gameObject.SetActive(true);
        countdown = 4;
        CountdownLabel.text = "3";
        // countdown starts at 4 so the first tick, 0.1 s later, shows 3; ticks then show 2, 1,
        // "GO!" (unlocking movement at 0) and at -1 hide the label and stop the countdown.
        // A linked master starts it twice (as master and as linked player): one countdown runs.
        CancelInvoke("UpdateCountdown");
        InvokeRepeating("UpdateCountdown", 0.1f, 1f);
    }

    private void UpdateCountdown()
    {
        countdown--;
        if (countdown < 0)
        {
            CountdownLabel.gameObject.SetActive(false);
            CancelInvoke("UpdateCountdown");
        }
        else if (countdown < 1)
        {
            MarchageManager.Instance.GetFPSPlayer().UnlockMove();
            CountdownLabel.text = "GO!";
            
        }
        else
        {
            CountdownLabel.text = countdown.ToString();
        }
    }

    public void StopPlayMode()
    {
        // Cancelling the repeating tick means that a stop before "GO!" never reaches UnlockMove.
        CancelInvoke("UpdateCountdown");
        CountdownLabel.text = "STOP!";
        CountdownLabel.gameObject.SetActive(true);
        // "STOP!" stays visible for 3 seconds, then StopPlayModeDelayed hides the label.
        Invoke("StopPlayModeDelayed", 3f);
    }
    private void StopPlayModeDelayed()
    {
        CountdownLabel.gameObject.SetActive(false);
    }

    // Gestion pause
    public void Pause()
    {
        // The manager pauses first, then the masks switch to the pause menu layers so only those
        // widgets draw and receive events.
        Manager.ActivePause();
        GUICamera.cullingMask = pauseMenuMask;
        // pressing esc changes the mask, we need to update nguis camera
        nguiCameraScript.eventReceiverMask = pauseMenuMask;
        for (int i = 0; i < masterButtons.Length; i++)
        {
            // enable quit and the various gui buttons for the MasterClient
            if (!PhotonNetwork.isMasterClient)
            {
                masterButtons[i].SetActive(false);
            }
            else
            {
                masterButtons[i].SetActive(true);
            }
        }
    }
    public void Resume()
    {
        ShowPauseMenu();
        Manager.ResumePause();
        // Resume shows the pause menu parent while the in-game mask limits what the GUI camera
        // draws and which widgets get events.
        GUICamera.cullingMask = inGameMenuMask;
        // pressing esc changes the mask, we need to update nguis camera
        nguiCameraScript.eventReceiverMask = inGameMenuMask;
    }

    public void ShowPauseMenu()
    {
        PauseMenuParent.SetActive(true);
    }
    public void HidePauseMenu()
    {
        PauseMenuParent.SetActive(false);
    }

    // Methode liee aux boutons du menu
    // Save
    public void Save()
    {
        // The pause menu is hidden while the popup is open; every callback path reopens either the
        // menu or the popup.
        HidePauseMenu();
        SavePopup.GetInstance().ShowPopup("Save field", Manager.GetSaveGame(),
            new SavePopup.SaveGameDelegate(OnSaveField),
            new SavePopup.SaveGameDelegate(OnDeleteSave),
            new SavePopup.CancelDelegate(OnCancelSave));
    }

    private void OnSaveField(string _name)
    {
        SaveProfileManager saveProfileManager = SaveProfileManager.GetInstance();
        // The existing saves are looked up for the map currently loaded, so overwrite detection is
        // per map.
        List<string> saves = saveProfileManager.SelectProfile(Loader.GetInstance().GetActualMapName());
        if (saves.Contains(_name))
        {
            // The name is passed as the parameter of both answers, so OnAcceptOverwrite and
            // OnCancelOverwrite receive it as an object.
            YesNoPopup.GetInstance().ShowPopup("Are you sure you want to replace " + _name + "?",
                new PopupBase.ReponseDelegate(OnAcceptOverwrite),
                _name,
                new PopupBase.ReponseDelegate(OnCancelOverwrite),
                _name);
        }
        else
        {
            OnAcceptOverwrite(_name);
        }
    }

    private void OnAcceptOverwrite(object _name)
    {
        ShowPauseMenu();
        Manager.SaveGame(_name.ToString());
    }

    private void OnCancelOverwrite(object _name)
    {
        // Reopens the save popup, which fetches the save list again from the manager.
        Save();
    }

    private void OnDeleteSave(string _name)
    {
        YesNoPopup.GetInstance().ShowPopup("Are you sure you want to delete '" + _name + "' savegame?",
           new PopupBase.ReponseDelegate(OnValidDelete),
           _name,
           new PopupBase.ReponseDelegate(OnCancelDelete));
    }

    private void OnValidDelete(object _name)
    {
        Manager.DeleteSaveGame((string)_name);
        // Reopening through Save() reloads the list, so the deleted entry disappears from the
        // popup.
        Save();
    }

    private void OnCancelDelete(object _none)
    {
        Save();
    }

    private void OnCancelSave()
    {
        ShowPauseMenu();
    }

    // Load
    public void Load()
    {
        HidePauseMenu();
        // The load popup reuses SavePopup's delegate types for its choose and cancel callbacks.
        LoadPopup.GetInstance().ShowPopup("Load field", Manager.GetSaveGame(),
            new SavePopup.SaveGameDelegate(OnLoadField),
            new SavePopup.CancelDelegate(OnCancelLoad));
    }

    private void OnLoadField(string _nom)
    {
        Manager.LoadGame(_nom);
        // After loading, Resume restores the in-game masks and unpauses the manager.
        Resume();
    }

    private void OnCancelLoad()
    {
        ShowPauseMenu();
    }

    // Reset
    public void Reset()
    {
        HidePauseMenu();
        YesNoPopup.GetInstance().ShowPopup("Are you sure you want to reset the field?",
            new PopupBase.ReponseDelegate(AcceptReset),
            null,
            new PopupBase.ReponseDelegate(CancelReset));
    }

    private void AcceptReset(object _param)
    {
        // Unpauses and restores the in-game masks before the manager resets the field.
        Resume();
        Manager.Reset();
    }
    private void CancelReset(object _param)
    {
        ShowPauseMenu();
    }

    // Options
    public void Options()
    {
        HidePauseMenu();
        OptionsPopup.GetInstance().ShowPopup("Options",
            new PopupBase.DefaultDelegate(OnValidOptions),
            new PopupBase.DefaultDelegate(OnCancelOptions));
    }

    private void OnValidOptions()
    {
        ShowPauseMenu();
    }

    private void OnCancelOptions()
    {
        ShowPauseMenu();
    }

    public void Help()
    {
        HidePauseMenu();
        // Both label sets are hidden while the tutorial is shown; OnQuitHelp shows them again
        // whatever state they were in before Help.
        HideCoversGUILabels();
        HidePlayersGUILabels();
        TutoPopup.GetInstance().ShowPopup("Help",
            new PopupBase.ReponseDelegate(OnQuitHelp),
            null);
    }

    private void OnQuitHelp(object _param)
    {
        ShowCoversGUILabels();
        ShowPlayersGUILabels();
        ShowPauseMenu();
    }

    // Quit
    public void Quit()
    {
        // Resume first puts the GUI in its in-game state; if the player declines, CancelQuit
        // leaves the game paused with the pause menu, even when Escape was pressed in game.
        Resume();
        YesNoPopup.GetInstance().ShowPopup("Do you want to quit?",
            new PopupBase.ReponseDelegate(ValidQuit),
            null,
            new PopupBase.ReponseDelegate(CancelQuit));
    }

    private void ValidQuit(object _nothing)
    {
        Manager.Quit();
    }

    private void CancelQuit(object _nothing)
    {
        Pause();
    }

    // Gestion Port Arme
    public void Debout()
    {
        Manager.SetFPSStandUp();
        // A stance change changes the character's height, so the slider and the height labels are
        // re-read from the manager.
        UpdateSliderValue();
    }
    public void Genoux()
    {
        Manager.SetFPSCrouch();
        UpdateSliderValue();
    }
    public void Couche()
    {
        Manager.SetFPSCrawl();
        UpdateSliderValue();
    }

    // Gestion pop up camera
    public void CameraUp()
    {
        Manager.MonterFPSCamera();
    }
    public void CameraDown()
    {
        Manager.DescendreFPSCamera();
    }

    // Gestion Hauteur perso
    private void UpdateSliderValue()
    {
        // Normalises the height into the slider's 0..1 range: a 1.25 m height gives (1.25 - 0.3) /
        // (2.2 - 0.3) = 0.5.
        Slider.sliderValue = (Manager.GetHauteurFPSPlayer(false) - minSliderValue) / (maxSliderValue - minSliderValue);
        UpdateHeightValues();
    }
    private void UpdateHeightValues()
    {
        // The manager gives the height in inches when passed true and in metres when passed false;
        // both are shown with one decimal.
        HauteurInchs.text = Manager.GetHauteurFPSPlayer(true).ToString("0.0") + " IN";
        HauteurMetres.text = Manager.GetHauteurFPSPlayer(false).ToString("0.0") + " M";
    }
    public void OnSliderChange(float _value)
    {
        // Inverse of UpdateSliderValue: a slider value of 0.5 sets 0.3 + 0.5 * 1.9 = 1.25 m, 0
        // sets 0.3 m and 1 sets 2.2 m.
        Manager.SetHauteurFPSPlayer(minSliderValue + (_value * (maxSliderValue - minSliderValue)));
        UpdateHeightValues();
    }

    // Controls
    public void ChangeControlMode()
    {
        Manager.ChangeControlMode();
    }

    public void ActiveGyro()
    {
        // Exactly one of the two control buttons is visible at a time; in gyro mode it is the
        // joystick button.
        BtnJoystick.SetActive(true);
        BtnGyro.SetActive(false);
    }
    public void DesactiveGyro()
    {
        BtnGyro.SetActive(true);
        BtnJoystick.SetActive(false);
    }

    // Bots

    // User wants to activate Play mode
    public void TogglePlayMode()
    {
        Manager.GetTacticPlayer().TogglePlayMode();
    }

    private void HidePlayMode()
    {
        // Only the collider is disabled, so the button is still drawn but NGUI raycasts no longer
        // hit it.
        BoutonPlayMode.collider.enabled = false;
    }
    
    public void SwitchPlayModeTexture(bool play)
    {
        // The sprite shows the action that is available: a pause icon while play mode runs, a play
        // icon otherwise.
        if (play)
        {
            playModeSprite.spriteName = "Btn_pause";
            
        }
        else
        {
            playModeSprite.spriteName = "Btn_play";
        }
    }

    // User wants to delete the last line
    private void DeleteLine()
    {
        Manager.ClearLastLine();
    }

    // User wants to create a line
    public void DrawLine()
    {
        Manager.DrawLine();
    }

    // Screenshot
    public void TakeScreenshot()
    {
        Manager.WantToTakeScreenshot();
    }

    public void FullScreen()
    {
        Screen.fullScreen = !Screen.fullScreen;
        // The one-second delay gives the window time to change size before the joysticks recompute
        // their touch zones.
        Invoke("ReinitButtons", 1f);
    }

    // The joystick's touch zone comes from the screen's size (Joystick.Awake): size it again.
    void ReinitButtons()
    {
        foreach (Joystick joystick in FindObjectsOfType(typeof(Joystick)))
            joystick.SendMessage("Awake");
    }

    //ShowSightView
    public void ShowHideSightView()
    {
        NavMeshAgent_Player player = Manager.GetFPSPlayer();
        player.SwitchSightViewOnOff();
        // The label is set from the state after the switch, so it always names the next action.
        if (player.IsSightViewActive())
        {
            showHideSightLabel.text = "Hide view";
        }
        else
        {
            showHideSightLabel.text = "Show view";
        }
    }

    // GUI that can be moved using drag and drop
    public bool IsDragableModeActive()
    {
        return draggableItemMode;
    }

    private void UpdateDraggableItemColor()
    {
        if (draggableItemMode)
        {
            Vector3 draggableItemPos = GUICamera.WorldToScreenPoint(draggableItem.transform.position);

            // The bot test runs first, so an item over a bot is red even above safe ground; white
            // marks safe ground, black anything else.
            if (Manager.IsOverBot(draggableItemPos))
            {
                draggableItem.color = Color.red;
            }
            else
                if (Manager.IsOverSafeGround(draggableItemPos))
                {
                    draggableItem.color = Color.white;
                }
                else
                {
                    draggableItem.color = Color.black;
                }
        }
    }

    // Essential methods

    public void ActivateDraggableItemMode(UISprite _element)
    {
        // Only records the sprite and turns coloring on; callers make the sprite visible when it
        // needs to be.
        draggableItem = _element;
        draggableItemMode = true;
	}

    public void DeactivateDraggableItemMode()
    {
        draggableItemMode = false;
        // Clears any red or black left from hovering so the sprite is white when it is reused.
        draggableItem.color = Color.white;
    } 

    // Affiche les textes s'expliquant des comportements bots/field de base
    public void ShowMoveBotText()
    {
        // Help texts and basic panels are shown one at a time; any Hide*Text call brings the basic
        // panels back.
        HideBasicPanels();
        MoveBotText.SetActive(true);
    }
    public void HideMoveBotText()
    {
        ShowBasicPanels();
        MoveBotText.SetActive(false);
    }
    public void ShowLookAtBotText()
    {
        HideBasicPanels();
        LookAtBotText.SetActive(true);
    }
    public void HideLookAtBotText()
    {
        ShowBasicPanels();
        LookAtBotText.SetActive(false);
    }

    // Make the item visible and active the drag&drop mode for the team 1
    public void ActiveBotTeam1DragMode()
    {
        // Bots can be dragged only by the master client, while the tactic player is active and
        // play mode is off.
        if (Manager.GetTacticPlayer().IsActivated() && PhotonNetwork.isMasterClient && !Manager.GetTacticPlayer().IsPlayModeActive())
        {
            BotTeam1DraggableItem.gameObject.SetActive(true);
            ActivateDraggableItemMode(BotTeam1DraggableItem);
            draggableBotTeam = Bot.Team.Blue;
        }
    }
    // Make the item visible and active the drag&drop mode for the team 2
    public void ActiveBotTeam2DragMode()
    {
        if (Manager.GetTacticPlayer().IsActivated() && PhotonNetwork.isMasterClient && !Manager.GetTacticPlayer().IsPlayModeActive())
        {
            BotTeam2DraggableItem.gameObject.SetActive(true);
            ActivateDraggableItemMode(BotTeam2DraggableItem);
            draggableBotTeam = Bot.Team.Red;
        }
    }

    // Generate a bot when bot object is dropped
    public void GenerateBot()
    {
        // The same checks are made again on drop; if they fail, drag mode stays on and the sprite
        // stays where it was dropped.
        if (Manager.GetTacticPlayer().IsActivated() && PhotonNetwork.isMasterClient && !Manager.GetTacticPlayer().IsPlayModeActive())
        {
            // Deactivation resets the color first; the drop position is then read from the sprite
            // before it is moved back.
            DeactivateDraggableItemMode();

            Vector3 draggableItemPos = GUICamera.WorldToScreenPoint(draggableItem.transform.position);
            Manager.GenererBot(draggableItemPos, draggableBotTeam);

            // Delay to avoid coloring
            Invoke("ResetBot" + draggableBotTeam + "DraggableItemPosition", 0.05f);
        }
    }

    // Make the items visible again
    private void ResetBotBlueDraggableItemPosition()
    {
        // The sprite goes back onto its drag button and is hidden until the next drag starts.
        draggableItem.transform.position = BotTeam1DragButton.transform.position;
        draggableItem.gameObject.SetActive(false);
    }
    private void ResetBotRedDraggableItemPosition()
    {
        draggableItem.transform.position = BotTeam2DragButton.transform.position;
        draggableItem.gameObject.SetActive(false);
    }

    // Labels
    public void ActiveLabelDragMode()
    {
        // Unlike bot dragging, there is no permission check and the label sprite is neither shown
        // nor hidden here.
        ActivateDraggableItemMode(LabelDraggableItem);
    }

    // Generate a label when label object is dropped
    public void GenerateLabel()
    {
        // There is no permission check here, unlike GenerateBot.
        DeactivateDraggableItemMode();

        Vector3 draggableItemPos = GUICamera.WorldToScreenPoint(draggableItem.transform.position);
        Manager.GenererLabel(draggableItemPos);

        // Delay to avoid coloring
        Invoke("ResetLabelDraggableItemPosition", 0.05f);
    }

    // Put the label item back on its button
    private void ResetLabelDraggableItemPosition()
    {
        // Only the position is restored; the label sprite stays active.
        draggableItem.transform.position = LabelDragButton.transform.position;
    }

    // Implémentation pour obtenir tous les ID des bots pour le gui
    public void BotAdded(Bot.Team _team, int _teamNumber)
    {
        // The team number is 1-based while GUI slots are 0-based: bot number 1 of a team goes to
        // slot 0.
        BotsGUIManager teamGui = GUITeams[_team] as BotsGUIManager;
        teamGui.ShowBotAt(_teamNumber - 1);
    }
    public void BotDeleted(Bot.Team _team, int _teamNumber)
    {
        BotsGUIManager teamGui = GUITeams[_team] as BotsGUIManager;
        teamGui.HideBotAt(_teamNumber - 1);
    }

    // Teams

    public void ClearTeamBlue()
    {
        // Only an accept callback is given, so declining simply closes the popup.
        YesNoPopup.GetInstance().ShowPopup("Do you want to reset the first team ?",
            new PopupBase.ReponseDelegate(OnClearTeamBlue));
    }

    private void OnClearTeamBlue(object _param)
    {
        MarchageManager.Instance.ClearTeam(Bot.Team.Blue);
    }

    public void ClearTeamRed()
    {
        YesNoPopup.GetInstance().ShowPopup("Do you want to reset the second team ?",
            new PopupBase.ReponseDelegate(OnClearTeamRed));
    }

    private void OnClearTeamRed(object _param)
    {
        MarchageManager.Instance.ClearTeam(Bot.Team.Red);
    }

    public void ShowLabelGroup(string _text, int _maxCharacteres)
    {
        // hide fov panel & fpsbtns panel
        HideBasicPanels();

        // we use a input pop up to change the text of a GUILabel
        InputPopup inputPopup = InputPopup.GetInstance();
        inputPopup.ShowPopup("Change the name:", _text,
            new PopupBase.ReponseDelegate(OnChangeLabelValidation),
            new PopupBase.ReponseDelegate(OnChangeLabelCancel));
        // The limit is applied after the popup opens; callers pass LabelActionEnum.BOUDIN or
        // LabelActionEnum.LABEL.
        inputPopup.SetMaxCharacters(_maxCharacteres);
    }

    private void OnChangeLabelValidation(object _param)
    {
        // send the name to the concerned GUILabel
        if (OnLabelValidation != null)
            OnLabelValidation(_param.ToString());
        // show back basic functions panel
        ShowBasicPanels();
    }

    private void OnChangeLabelCancel(object _param)
    {
        // the user canceled his change, return null so that the concerned GUILabel knows it has been canceled
        if (OnLabelCancel != null)
            OnLabelCancel(null);

        ShowBasicPanels();
    }

    /// <summary>
    /// chatMoving is cleared by OnChatStopMoving when the chat tween ends; only ChangeChatSize
    /// respects it, while ExpandChat and RetractChat play their tween at once.
    /// </summary>
    bool chatMoving = false;
    bool chatExpended = false;
    public void ChangeChatSize()
    {
        if (!chatMoving)
        {
            if (chatExpended)
            {
                RetractChat();
            }
            else
            {
                ExpandChat();
            }
        }
    }

    public void ExpandChat()
    {
        chatMoving = true;
        // The expanded state is recorded when the tween starts, so the next toggle goes the other
        // way even before the tween finishes.
        chatExpended = true;
        iTweenEvent.GetEvent(chat, "ShowChat").Play();
    }
    public void RetractChat()
    {
        chatMoving = true;
        chatExpended = false;
        iTweenEvent.GetEvent(chat, "HideChat").Play();
    }

    public void OnChatStopMoving()
    {
        chatMoving = false;
    }

    // Cover labels & play labels
    public void SwitchCoversGUILabelsMode()
    {
        if (showCoversGUILabels)
        {
            HideCoversGUILabels();
        }
        else
        {
            ShowCoversGUILabels();
        }
    }
    public void ShowCoversGUILabels()
    {
        showCoversGUILabels = true;
        // Cover labels belong to the manager's BoudinManager, whereas player labels belong to the
        // tactic player; each set has its own flag and button text.
        Manager.GetBoudinManager().ShowLabels();
        showHideCoversLabels.text = "Hide labels";
    }
    public void HideCoversGUILabels()
    {
        showCoversGUILabels = false;
        Manager.GetBoudinManager().HideLabels();
        showHideCoversLabels.text = "Show labels";
    }
    public bool IsShowCoversGUILabelsActive()
    {
        return showCoversGUILabels;
    }

    public void SwitchPlayersGUILabelsMode()
    {
        if (showPlayersGUILabels)
        {
            HidePlayersGUILabels();
        }
        else
        {
            ShowPlayersGUILabels();
        }
    }
    public void ShowPlayersGUILabels()
    {
        showPlayersGUILabels = true;
        Manager.GetTacticPlayer().ShowLabels();
        showHidePlayersLabels.text = "Hide labels";
    }
    public void HidePlayersGUILabels()
    {
        showPlayersGUILabels = false;
        Manager.GetTacticPlayer().HideLabels();
        showHidePlayersLabels.text = "Show labels";
    }
    public bool IsShowPlayersGUILabelsActive()
    {
        return showPlayersGUILabels;
    }
}
