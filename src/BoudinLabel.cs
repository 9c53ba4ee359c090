/*
 * Attaches a text tag to a networked object. On wake it creates an NGUI panel under the HUD root
 * that follows a marker transform, picks the tactic or FPS camera for projecting it, and registers
 * with the boudin manager. While enabled, it switches cameras through the manager's tactic-mode
 * callbacks. The text is edited through the MarchageGUI label frame, whose validation and cancel
 * events are subscribed for one edit at a time, and it is synced over Photon by writing the string
 * on each serialization. Destroying the object removes the panel and notifies OnDelete listeners.
 */
using UnityEngine;

public class BoudinLabel : MonoBehaviour
{
    public delegate void PlaceHolderDelegate(BoudinLabel _boudin);

    private string label;

    public PlaceHolderDelegate OnDelete;

    public GameObject NGUIPanelLabelPrefab;

    public Transform labelPosition;

    private UILabel NGUILabel;
    private UIFollowTarget UIFollow;

    private void Awake()
    {
        // InitLabel must come before SetDefault, since SetLabel writes to the NGUILabel found
        // there; InitLabel always selects the tactic camera, so the next step switches to the FPS
        // camera when tactic mode is off.
        InitLabel();

        SetDefault();

        if (!MarchageManager.Instance.GetTacticPlayer().IsActivated())
        {
            LeaveTacticMode();
        }

        OnDelete += MarchageManager.Instance.GetBoudinManager().BoudinDeleted;

        AddToManager();
    }

    private void AddToManager()
    {
        MarchageManager.Instance.GetBoudinManager().BoudinAdded(this);
    }

    private void InitLabel()
    {
        GameObject tmpPanel = NGUITools.AddChild(HUDRoot.go, NGUIPanelLabelPrefab);
        UIFollow = tmpPanel.GetComponent<UIFollowTarget>();
        UIFollow.target = labelPosition;

        NGUILabel = tmpPanel.GetComponentInChildren<UILabel>();
        NGUILabel.color = Color.black;

        StartTacticMode();
    }

    private void OnEnable()
    {
        // When no manager instance exists, no mode callbacks are subscribed.
        if (MarchageManager.Instance != null)
        {
            MarchageManager.Instance.TacticModeActivatedCallback += StartTacticMode;
            MarchageManager.Instance.TacticModeDeactivatedCallback += LeaveTacticMode;
        }
    }

    private void OnDisable()
    {
        MarchageManager.Instance.TacticModeActivatedCallback -= StartTacticMode;
        MarchageManager.Instance.TacticModeDeactivatedCallback -= LeaveTacticMode;
    }

    public void SetDefault()
    {
        SetLabel(string.Empty);
    }

    public void StartTacticMode()
    {
        UIFollow.gameCamera = MarchageManager.Instance.GetTacticPlayer().GetTacticCamera();
    }

    public void LeaveTacticMode()
    {
        UIFollow.gameCamera = MarchageManager.Instance.GetFPSPlayer().GetFPSCamera();
    }

    public void Delete()
    {
        // The network destroy leads to OnDestroy, which does the panel cleanup and notification.
        PhotonNetwork.Destroy(gameObject);
    }

    private void OnDestroy()
    {
        // The tag's panel lives under HUDRoot, not under the label: it goes with it.
        if (UIFollow != null)
            Destroy(UIFollow.gameObject);

        if (OnDelete != null)
            OnDelete(this);
    }

    public void SetLabel(string _label)
    {     
        label = _label;

        NGUILabel.text = label;

        // The panel is the label's grandparent; it is hidden when cover labels are turned off in
        // the GUI or the text is empty, so SetLabel("") always hides it.
        if (!MarchageGUI.Instance.IsShowCoversGUILabelsActive() || label == string.Empty)
            NGUILabel.transform.parent.parent.gameObject.SetActive(false);
        else
            NGUILabel.transform.parent.parent.gameObject.SetActive(true);
    }

    public string GetLabel()
    {
        return label;
    }

    public void ChangeLabel()
    {
        // inform MarchageManager that we need to rename this label
        MarchageManager.Instance.ActiveSelectionMode();

        // display label edition frame
        MarchageGUI.Instance.ShowLabelGroup(GetLabel(), MarchageGUI.LabelActionEnum.BOUDIN);

        // CancelChangeLabel removes both handlers, so either validation or cancel ends the edit
        // and leaves none attached.
        MarchageGUI.Instance.OnLabelValidation += LabelValidation;
        MarchageGUI.Instance.OnLabelCancel += LabelCancel;
    }

    public void CancelChangeLabel()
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

    public void ShowLabel()
    {
        // Only a non-empty label is shown; the GUI cover-label setting is not checked here.
        if (label != string.Empty)
            NGUILabel.transform.parent.parent.gameObject.SetActive(true);
    }

    public void HideLabel()
    {
        NGUILabel.transform.parent.parent.gameObject.SetActive(false);
    }

    void OnPhotonSerializeView(PhotonStream _stream, PhotonMessageInfo _info)
    {
        if (_stream.isWriting)
        {
            _stream.SendNext(label);
        }
        else
        {
            // The received text is applied only when it differs, which avoids calling SetLabel and
            // toggling the panel on every update.
            string receiveText = (string)_stream.ReceiveNext();

            if (label != receiveText)
            {
                SetLabel(receiveText);
            }
        }
    }
}
