/*
 * Collects a room name, a password, a player limit and a chosen map. It then asks PhotonManager to
 * create a room whose custom properties carry the password, a Passworded flag and the map scene,
 * with all three keys named in the lobby key list. The Play button stays disabled until a map is
 * picked in the selection popup, and LaunchGame does nothing before then.
 */
using UnityEngine;
using System.Collections;

public class MenuRoomCreator : MonoBehaviour
{
    public static MenuRoomCreator Instance = null;

    private PhotonManager _PhotonManager = null;

    public UILabel roomName;
    public UILabel password;
    public UILabel maxPlayers;
    public UILabel map;

    public UITexture mapTexture;
    public UILabel mapName;

    public UIButton buttonPlay;

    OnlineLevelData mapToLoad = null;

    void Awake()
    {
        Instance = this;
        _PhotonManager = PhotonManager.GetInstance();
    }

    public void SelectionMap()
    {
        MapSelectionPopup.GetInstance().ShowPopup("Select a map", WhenMapSelected);
    }


    void CreateRoom(string scene)
    {
        Hashtable param = new Hashtable();
        // The field's hint text counts as no password, so an untouched field makes Passworded
        // false.
        password.text = (password.text == "You can type here") ? string.Empty : password.text;

        param["Password"] = password.text;
        param["Passworded"] = (password.text.Length > 0);
        param["Map"] = scene;

        string[] lobbyroomflags = new string[] { "Password", "Passworded", "Map" };

        // An empty field reads as 0, which Photon takes as no player limit.
        int players;
        int.TryParse(maxPlayers.text, out players);
        _PhotonManager.CreateRoom(roomName.text, true, true, players, param, lobbyroomflags);
    }

    void BtnBack()
    {
        MenuManager.Instance.ShowMenuAction("2_MenuMultiJoin");
    }


    /// <summary>
    /// The popup passes a MapSelectionDetails boxed as object; any other type makes the cast throw.
    /// </summary>
    void WhenMapSelected(object mapDetails)
    {
        buttonPlay.isEnabled = true;
        MapSelectionDetails details = (MapSelectionDetails)mapDetails;

        map.text = details.map.Name;

        mapToLoad = details.map;

        mapTexture.mainTexture = OnlineTextureManager.GetInstance().GetTexture(mapToLoad.Name);
        mapName.text = mapToLoad.Name;

    }

    void LaunchGame()
    {
        if (mapToLoad != null)
        {
            CreateRoom(mapToLoad.Scene);
        }
    }

    void WhenMenuShown()
    {
        if(mapToLoad == null)
        {
            buttonPlay.isEnabled = false;
        }
    }
}
