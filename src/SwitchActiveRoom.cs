/*
 * Clicking makes this row the browser's selected room.
 */
using UnityEngine;

public class SwitchActiveRoom : MonoBehaviour {

    public NGUIRoom room;

    void OnClick()
    {
        MenuRoomBrowser.GetInstance().SetActiveRoom(room);
    }
}
