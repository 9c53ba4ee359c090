/*
 * A networked field element owns two NGUI panels made on HUDRoot, a text tag and a tap menu, which
 * follow labelPosition through the tactic camera or the FPS camera according to the mode that
 * MarchageManager's callbacks report. Menu buttons send OnMenuButton here, which dispatches
 * MenuAction by the button's name; subclasses add actions and hide buttons through the virtual
 * methods. Rename waits for the label dialog, while Move and similar actions wait for one tap
 * through WaitTap, and CancelChangeLabel and EndTapMode undo those subscriptions. Destroying the
 * object removes both panels and raises OnDelete.
 */
using UnityEngine;

/// <summary>
/// An element the host drops on the field: a label, or a Bot. It shows a text tag like
/// BoudinLabel's (a panel on HUDRoot following labelPosition) and, on a tap in the tactic view, a
/// menu of what it does. The menu's buttons carry a UIButtonMessage and are named after their
/// action: Rename, Move, Delete, Close (and Bot's).
/// </summary>
public class DropElement : MonoBehaviour
{
    public delegate void DropElementDelegate(DropElement _element);
    public delegate void TapDelegate(Vector2 _screenPosition);

    /// <summary>
    /// Raised from OnDestroy with this element; Init hooks the tactic player's LabelDeleted to it.
    /// </summary>
    public DropElementDelegate OnDelete;

    public GameObject NGUIPanelLabelPrefab;
    public GameObject NGUIPanelMenuPrefab;

    public Transform labelPosition;

    /// <summary>
    /// The user's text; while it is empty the tag stays hidden.
    /// </summary>
    protected string label = string.Empty;
    protected UILabel NGUILabel;

    private GameObject labelPanel;
    private UIFollowTarget UIFollow;
    /// <summary>
    /// The menu panel, created on the first ShowMenu and reused afterwards.
    /// </summary>
    private GameObject menu;

    /// <summary>
    /// Non-null only while a tap is awaited; EndTapMode uses it to know whether there is anything
    /// to unsubscribe.
    /// </summary>
    private TapDelegate OnTap;
    private bool tapStarted;

    protected virtual void Awake()
    {
        labelPanel = NGUITools.AddChild(HUDRoot.go, NGUIPanelLabelPrefab);
        UIFollow = labelPanel.GetComponent<UIFollowTarget>();
        UIFollow.target = labelPosition;

        NGUILabel = labelPanel.GetComponentInChildren<UILabel>();
        NGUILabel.color = Color.black;

        // The camera is chosen here for the current mode, since the callbacks report only later
        // changes.
        if (MarchageManager.Instance.GetTacticPlayer().IsActivated())
            StartTacticMode();
        else
            LeaveTacticMode();

        UpdateLabel();
    }

    private void OnEnable()
    {
        // With no manager present nothing is subscribed, and this element does not follow mode
        // changes.
        if (MarchageManager.Instance != null)
        {
            MarchageManager.Instance.TacticModeActivatedCallback += StartTacticMode;
            MarchageManager.Instance.TacticModeDeactivatedCallback += LeaveTacticMode;
        }
    }

    private void OnDisable()
    {
        if (MarchageManager.Instance != null)
        {
            MarchageManager.Instance.TacticModeActivatedCallback -= StartTacticMode;
            MarchageManager.Instance.TacticModeDeactivatedCallback -= LeaveTacticMode;
        }
    }

    /// <summary>
    /// Private, so that Bot's Init(team, teamNumber) is the only Init a bot answers.
    /// </summary>
    [RPC]
    private void Init()
    {
        OnDelete += MarchageManager.Instance.GetTacticPlayer().LabelDeleted;
        MarchageManager.Instance.GetTacticPlayer().LabelAdded(this);
    }

    private void StartTacticMode()
    {
        UIFollow.gameCamera = MarchageManager.Instance.GetTacticPlayer().GetTacticCamera();
    }

    private void LeaveTacticMode()
    {
        UIFollow.gameCamera = MarchageManager.Instance.GetFPSPlayer().GetFPSCamera();
        // Leaving the tactic view closes the menu and cancels any awaited tap.
        CloseMenu();
        EndTapMode();
    }

    // Label

    public void SetLabel(string _label)
    {
        label = _label == null ? string.Empty : _label;
        UpdateLabel();
    }

    public string GetLabel()
    {
        return label;
    }

    protected virtual string GetDisplayedText()
    {
        return label;
    }

    /// <summary>
    /// The tag stays hidden while its text is empty or the players' labels toggle is off.
    /// </summary>
    protected void UpdateLabel()
    {
        NGUILabel.text = GetDisplayedText();
        // The tag is shown only when the players' labels toggle is on and the text is not empty.
        labelPanel.SetActive(MarchageGUI.Instance.IsShowPlayersGUILabelsActive() && NGUILabel.text != string.Empty);
    }

    public void ShowLabel()
    {
        // Unlike UpdateLabel, this ignores the toggle but still keeps an empty tag hidden.
        if (NGUILabel.text != string.Empty)
            labelPanel.SetActive(true);
    }

    public void HideLabel()
    {
        labelPanel.SetActive(false);
    }

    private void ChangeLabel()
    {
        MarchageManager.Instance.ActiveSelectionMode();
        MarchageGUI.Instance.ShowLabelGroup(GetLabel(), MarchageGUI.LabelActionEnum.LABEL);

        // Both handlers are removed on validation or on cancel, so a later dialog does not reach
        // this element.
        MarchageGUI.Instance.OnLabelValidation += LabelValidation;
        MarchageGUI.Instance.OnLabelCancel += LabelCancel;
    }

    private void CancelChangeLabel()
    {
        MarchageGUI.Instance.OnLabelValidation -= LabelValidation;
        MarchageGUI.Instance.OnLabelCancel -= LabelCancel;

        MarchageManager.Instance.DeactivateSelectionMode();
    }

    private void LabelValidation(string _param)
    {
        SetLabel(_param);
        CancelChangeLabel();
    }

    private void LabelCancel(string _param)
    {
        CancelChangeLabel();
    }

    // Menu

    public void ShowMenu()
    {
        if (menu == null)
        {
            menu = NGUITools.AddChild(HUDRoot.go, NGUIPanelMenuPrefab);
            UIFollowTarget follow = menu.GetComponent<UIFollowTarget>();
            follow.target = labelPosition;
            follow.gameCamera = MarchageManager.Instance.GetTacticPlayer().GetTacticCamera();

            foreach (UIButtonMessage button in menu.GetComponentsInChildren<UIButtonMessage>())
            {
                // Each button sends OnMenuButton to this object, passing itself; availability is
                // checked only here, when the menu is first built.
                button.target = gameObject;
                button.functionName = "OnMenuButton";
                button.gameObject.SetActive(IsMenuActionAvailable(button.name));
            }
        }

        menu.SetActive(true);
        MarchageManager.Instance.SetBotMenuOpen(true);
    }

    private void CloseMenu()
    {
        // Only a menu that is actually open reports closing, so the manager is not told twice.
        if (menu != null && menu.activeSelf)
        {
            menu.SetActive(false);
            MarchageManager.Instance.SetBotMenuOpen(false);
        }
    }

    protected virtual bool IsMenuActionAvailable(string _action)
    {
        return true;
    }

    private void OnMenuButton(GameObject _button)
    {
        MenuAction(_button.name);
    }

    protected virtual void MenuAction(string _action)
    {
        CloseMenu();

        if (_action == "Rename")
        {
            ChangeLabel();
        }
        else if (_action == "Move")
        {
            ActivePositionMode();
        }
        else if (_action == "Delete")
        {
            // Choosing yes calls OnValidationDelete, which destroys the element across the
            // network.
            YesNoPopup.GetInstance().ShowPopup("Do you want to delete this element?",
                new PopupBase.ReponseDelegate(OnValidationDelete), null, null, null);
        }
    }

    // Move

    public void ActivePositionMode()
    {
        // Only the master moves elements; on other clients Move does nothing beyond the menu that
        // MenuAction already closed.
        if (PhotonNetwork.isMasterClient)
        {
            CloseMenu();
            MarchageGUI.Instance.ShowMoveBotText();
            WaitTap(PlaceAt);
        }
    }

    private void PlaceAt(Vector2 _screenPosition)
    {
        Tactic_Player tacticPlayer = MarchageManager.Instance.GetTacticPlayer();

        // A tap that is not over safe ground leaves the element where it was, though tap mode has
        // already ended.
        if (tacticPlayer.IsOverSafeGround(_screenPosition))
        {
            transform.position = tacticPlayer.GetSphereCastGroundPosition(_screenPosition, 0.5f, 1 << LayerMask.NameToLayer("Ground")).point;
        }
    }

    /// <summary>
    /// The next tap goes to _onTap. Only a press that starts afterwards counts, so the release of
    /// the press that began the mode is not taken for it.
    /// </summary>
    protected void WaitTap(TapDelegate _onTap)
    {
        MarchageManager.Instance.ActiveSelectionMode();
        OnTap = _onTap;
        tapStarted = false;

        DB_InputManager.Instance.onClickDown += TapDown;
        DB_InputManager.Instance.onClickUp += TapUp;
    }

    private void TapDown(Vector2 _screenPosition)
    {
        tapStarted = true;
    }

    private void TapUp(Vector2 _screenPosition)
    {
        if (tapStarted)
        {
            // OnTap is copied before EndTapMode clears it, and the mode ends before the callback
            // runs, so a callback that starts a new WaitTap is not undone.
            TapDelegate onTap = OnTap;
            EndTapMode();
            onTap(_screenPosition);
        }
    }

    private void EndTapMode()
    {
        if (OnTap != null)
        {
            OnTap = null;
            DB_InputManager.Instance.onClickDown -= TapDown;
            DB_InputManager.Instance.onClickUp -= TapUp;

            MarchageGUI.Instance.HideMoveBotText();
            MarchageGUI.Instance.HideLookAtBotText();
            MarchageManager.Instance.DeactivateSelectionMode();
        }
    }

    // Delete

    public void OnValidationDelete(object _param)
    {
        Delete();
    }

    public void Delete()
    {
        PhotonNetwork.Destroy(gameObject);
    }

    private void OnDestroy()
    {
        // An awaited tap or an open menu is released here, so the manager's selection and menu
        // state are reset when the element goes away.
        EndTapMode();

        if (labelPanel != null)
            Destroy(labelPanel);
        if (menu != null)
        {
            if (menu.activeSelf)
                MarchageManager.Instance.SetBotMenuOpen(false);
            Destroy(menu);
        }

        if (OnDelete != null)
            OnDelete(this);
    }

    /// <summary>
    /// The master's element is the one that moves and changes; the others follow it. As in
    /// BoudinLabel, the text is applied only when it differs, so a HideLabel is not undone.
    /// </summary>
    protected virtual void OnPhotonSerializeView(PhotonStream _stream, PhotonMessageInfo _info)
    {
        if (_stream.isWriting)
        {
            _stream.SendNext(label);
            _stream.SendNext(transform.position);
            _stream.SendNext(transform.rotation);
        }
        else
        {
            string receiveText = (string)_stream.ReceiveNext();

            // A differing text goes through SetLabel, which refreshes the tag.
            if (label != receiveText)
            {
                SetLabel(receiveText);
            }

            transform.position = (Vector3)_stream.ReceiveNext();
            transform.rotation = (Quaternion)_stream.ReceiveNext();
        }
    }
}
