/*
 * Holds one room row's labels and checkbox and fills them from room data; players show as count
 * over maximum, such as 3/8.
 */
using UnityEngine;

public class NGUIRoom : MonoBehaviour {

    public UILabel roomName = null;
    public UILabel players = null;
    public UILabel mapName = null;
    public UICheckbox passworded = null;
    
	public void SetParameters(string name, string map, int playersCount, byte maxPlayers, bool _passworded)
    {
        roomName.text = name;
        players.text = playersCount + "/" + maxPlayers;
        mapName.text = map;
        passworded.isChecked = _passworded;
    }
}
