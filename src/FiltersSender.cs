/*
 * Builds a room filter table from five labels when clicked and passes it to the room browser's
 * SetFilters. The browser reference is fetched once in Awake.
 */
using UnityEngine;
using System.Collections;

public class FiltersSender : MonoBehaviour
{
	private MenuRoomBrowser RoomBrowser;

	public UILabel empty;
	public UILabel full;
	public UILabel maxPlayers;
	public UILabel mapName;
	public UILabel passworded;

	void Awake()
	{
		RoomBrowser = MenuRoomBrowser.GetInstance();
	}

	void OnClick()
	{
		Hashtable prop = new Hashtable();

		// A label reading INDIFFERENT leaves its key out, so that filter is not sent. Any text
		// other than YES stores false.
		if ( passworded.text != "INDIFFERENT" )
			prop["Passworded"] = ( passworded.text == "YES" ? true : false );

		if ( empty.text != "INDIFFERENT" )
			prop["Empty"] = (empty.text == "YES" ? true : false );

		if ( full.text != "INDIFFERENT" )
			prop["Full"] = full.text == "YES" ? true : false;

		if ( maxPlayers.text != "INDIFFERENT" )
			prop["MaxPlayers"] = byte.Parse(maxPlayers.text);

        if (mapName.text != "You can type here")
             prop["Map"] = mapName.text ;

		RoomBrowser.SetFilters(prop);
	}
}
