/*
 * Lives across scene loads and links two flows to global state. When a connection fails, it
 * returns to the _MainMenu scene with the disconnect cause as text. When the loader reports a
 * finished scene, it resumes Photon's message queue. Handlers are added in OnEnable and removed in
 * OnDisable.
 */
using UnityEngine;

public class PhotonEventListener : MonoBehaviour
{
    PhotonManager _PhotonManager;
    Loader _Loader;

    void Awake()
    {
        PhotonNetwork.networkingPeer.DisconnectTimeout = 30000; // 30 seconds
        DontDestroyOnLoad(this.gameObject);
        _PhotonManager = PhotonManager.GetInstance();
        _Loader = Loader.GetInstance();
    }

    void OnEnable()
    {
        _Loader.WhenSceneLoadedCallback += WhenSceneIsLoaded;
        InitPhotonEvents();
    }

    void OnDisable()
    {
        _Loader.WhenSceneLoadedCallback -= WhenSceneIsLoaded;
        ResetPhotonEvents();
    }

    void InitPhotonEvents()
    {
        _PhotonManager.OnConnectionFailCallback += WhenDisconnected;
    }

    void ResetPhotonEvents()
    {
        _PhotonManager.OnConnectionFailCallback -= WhenDisconnected;
    }

    void WhenSceneIsLoaded()
    {
        PhotonNetwork.isMessageQueueRunning = true;
    }

    void WhenDisconnected(DisconnectCause cause)
    {
        Loader.GetInstance().LoadMap("_MainMenu", cause.ToString(), true);
    }


}
