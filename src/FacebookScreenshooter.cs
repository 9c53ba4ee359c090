/*
 * Takes a screen capture, saves it to a screenshots folder, then asks through a yes/no popup
 * whether to post it on Facebook. The capture bytes and the name stay in fields between the
 * coroutine callback and the popup answer. While the component is enabled, it listens for Facebook
 * success and error events and passes them on to popups, the debug log and the optional caller
 * callbacks.
 */
using UnityEngine;

public class FacebookScreenshooter : MonoBehaviour
{
    public static FacebookScreenshooter Instance;

    private FacebookMain _facebook;

    private byte[] screenShot;
    private string screenName = "XField Screenshot";

    public delegate void MessageSend();
    public delegate void MessageError(string _error);

    public MessageSend SendCallback;
    public MessageError SendErrorCallback;

    private void Awake()
    {
        Instance = this;
        // _facebook is fetched in Awake because OnEnable, which runs after Awake, subscribes to
        // its events.
        _facebook = FacebookMain.GetInstance();
    }

    private void OnEnable()
    {
        _facebook.MessageSentCallback += MessageIsSent;
        _facebook.MessageErrorCallback += MessageGotError;
    }

    private void OnDisable()
    {
        // Unsubscribing mirrors OnEnable, so a disabled component gets no Facebook events and
        // re-enabling adds no duplicate handlers.
        _facebook.MessageSentCallback -= MessageIsSent;
        _facebook.MessageErrorCallback -= MessageGotError;
    }

    /// <summary>
    /// Call this function to take a screenshot in the device and optionally share it on Facebook
    /// </summary>
    /// <param name="_screenshotName">Name you want to set to your screenshot (it's also the name of the file)</param>
    public void TakeScreenshot(string _screenshotName)
    {
        screenName = _screenshotName;

        StartCoroutine(ScreenShooter.TakeScreenShotInByteArray(Screen.width, Screen.height, ScrenshotTaken));

		DB_Debug.AddLog("TakeScreenshot");
    }

    private void ScrenshotTaken(byte[] texture)
    {
        string messageError = ScreenShooter.SaveScreenshotOnDocumentsPath(texture, "Screenshots_XFPWalkIn", screenName);

        // A null result from the save means success; only then is the capture kept and the share
        // popup shown.
        if (messageError == null)
        {
            screenShot = texture;
            YesNoPopup.GetInstance().ShowPopup("Do you want to send this screenshot on Facebook?", SendScreenShotToFacebook, null);
        }
        else
        {
            LogError("Can't save the screenshot : \n\n" + messageError);
        }

    }

    private void SendScreenShotToFacebook(object _param)
    {
        // screenShot stays null until a save succeeds, so this catches a popup answer that arrives
        // with no stored capture.
        if (screenShot != null)
        {
			DB_Debug.AddLog("SendScreenShotToFacebook");
            _facebook.WantToPostImage(screenName, screenShot);
        }
        else
        {
            LogError("No screenshot taken !");
        }
    }

    /// <summary>
    /// When the screenshot have been shared on Facebook, this event is triggered
    /// </summary>
    public void MessageIsSent()
    {
        ValidationPopup.GetInstance().ShowPopup("Screenshot sent");

        if (SendCallback != null)
        {
            SendCallback();
        }
    }

    public void MessageGotError(string _error)
    {
        LogError("Facebook error : \n\n" + _error);
    }

    private void LogError(string _error)
    {
        ValidationPopup.GetInstance().ShowPopup("Facebook error.");
		DB_Debug.AddLog("Erreur Facebook : " + _error);

        if (SendErrorCallback != null)
        {
            SendErrorCallback(_error);
        }
    }
}
