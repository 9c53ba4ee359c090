/*
 * Starts the older screens, the debug lobby and the example scenes, one per test through Play, and
 * checks what they draw, log or change. Immediate-mode screens are read through Engine.GuiDrawn,
 * the texts the host recorded as drawn. NGUI screens are read through their objects and
 * components. Gui joins the drawn texts for whole-screen comparisons.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The older and debug screens, the examples and the small behaviours, each run through the host.</summary>
public class OtherScreensTests
{
	/// <summary>
	/// Joins the drawn texts with " | ", so a single assertion can fix both the set and the order
	/// of everything on screen.
	/// </summary>
	static string Gui { get { return string.Join(" | ", Engine.GuiDrawn); } }

	[Fact]
	public void DebugLobbyConnectsFiltersJoinsIsKickedAndCreates()
	{
		Play.Start("_MultiplayerMenu");
		// Four rooms are set up so that each one fails a different filter rule, except the one
		// that passes. Rooms are drawn only after CONNECTION is pressed.
		Play.Run("server room Open10 Map_Free 2 10\nserver room OpenFull Map_Free 10 10\nserver room OpenBig Map_Free 1 14\nserver room Other Map_Free 1 10"
			+ "\nguiclick CONNECTION\nwait 1");
		Assert.Contains("OpenBig", Engine.GuiDrawn);
		// A name holding "OPEN" whatever the case, ten players at most, not full.
		Play.Run("guitype 2 OPEN\nguitype 3 10\nguiclick FILTER\nframes 2");
		Assert.DoesNotContain("Refreshing List...", Engine.GuiDrawn);
		Assert.Contains("Open10", Engine.GuiDrawn);
		Assert.DoesNotContain("OpenFull", Engine.GuiDrawn);
		Assert.DoesNotContain("OpenBig", Engine.GuiDrawn);
		Assert.DoesNotContain("Other", Engine.GuiDrawn);

		// JOIN on the only listed room enters its map, whose GUI shows the room name.
		Play.Run("guiclick JOIN\nwait 2");
		Assert.Equal("Map_Free", Application.loadedLevelName);
		Assert.Contains("Name: Open10", Engine.GuiDrawn);
		// When the server removes the player, a SimplePopup announces a five-second countdown,
		// after which the lobby is loaded again.
		Play.Run("server leave Open10\nframes 2");
		Assert.Contains("kicked in 5 seconds", SimplePopup.GetInstance().transform.FindChild("Message").GetComponent<UILabel>().text);
		Play.Run("wait 8");
		Assert.Equal("_MultiplayerMenu", Application.loadedLevelName);
		Assert.Null(PhotonNetwork.room);
		// Returning to the lobby must leave a single PhotonGUI in the scene, and the room list is
		// drawn again.
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(PhotonGUI)));
		Assert.Contains("Open10", Engine.GuiDrawn);

		// Field 1 names the room, field 2 gives its scene and field 4 its password; GO creates the
		// room and enters it.
		Play.Run("guiclick CREATE\nframes 2\nguitype 1 Mine\nguitype 2 Map_Free\nguitype 4 pw\nframes 1\nguiclick GO\nwait 2");
		Assert.Equal("Map_Free", Application.loadedLevelName);
		Assert.Contains("Name: Mine", Engine.GuiDrawn);
		Assert.Contains("Password: pw", Engine.GuiDrawn);
	}

	[Fact]
	public void DebugLobbyJoinsTheRoomWhoseJoinWasPressed()
	{
		Play.Start("_MultiplayerMenu");
		// Locked is listed first and needs a password, so pressing the first JOIN must wait for
		// one instead of joining the open room.
		Play.Run("server room Locked Map_Free 1 10 pw\nserver room Open Map_Free 1 10\nguiclick CONNECTION\nwait 1\nguiclick JOIN\nframes 2");
		Assert.Null(PhotonNetwork.room); // the open room below is not joined instead
		// After the "Map" header, each row draws a checkbox, players over cap, the name, the scene
		// and then its JOIN button. Locked's fields come first, followed by Open's.
		Assert.Equal(new[] { "[]", "    1/10", "Locked", "Map_Free", "JOIN", "    1/10", "Open" }, Engine.GuiDrawn.SkipWhile(t => t != "Map").Skip(1).Take(7));
		// Typing the password into field 2 is enough to join the waiting room.
		Play.Run("guitype 2 pw\nframes 2");
		Assert.Equal("Locked", PhotonNetwork.room.name);
	}

	[Fact]
	public void OnlineLevelScreenRetriesListsRefusesPurchaseRestoresAndStartsFreeMap()
	{
		Play.Start("OnlineLevelManager");
		// An unreachable list leaves only the Refresh button, which loads it again.
		string url = GameData.mapListURL;
		// Play.Start set the URL to the local list, so this swap makes the first load fail.
		GameData.mapListURL = url.Replace("maps.xml", "missing.xml");
		Play.Run("wait 5");
		Assert.Equal("Refresh", Gui);
		GameData.mapListURL = url;
		Play.Run("guiclick Refresh\nwait 5");
		// Each map is drawn by name, followed by its price or coming label.
		Assert.Equal("Free Field | Priced Field | Buy for 0.99 $ | Coming Field | Coming soon | No Bundle Field", Gui);
		Play.Run("guiclick Priced Field\nframes 1\ncall NGUIPopupRoot/YesNoPopup(Clone)/BtnYes OnClick\nwait 1");
		Assert.StartsWith("Can't buy the map.", Play.Text("NGUIPopupRoot/ValidationPopup(Clone)/Message"));
		// Marking the map bought in the store and then restoring is what removes its price label.
		Store.MarkBoughtForTest("Map_Priced");
		Play.Run("call NGUIPopupRoot/ValidationPopup(Clone)/BtnOk OnClick\ncall OnlineLevelManager RestoreTransactions\nframes 1");
		Assert.DoesNotContain("Buy for 0.99 $", Engine.GuiDrawn);
		// A free map starts straight away.
		Play.Run("guiclick Free Field\nwait 3");
		Assert.Equal("Map_Free", Application.loadedLevelName);
		Assert.NotNull(MarchageManager.Instance);
	}

	[Fact]
	public void GestureLogShowsTouchesWithTheirPositions()
	{
		Play.Start("GUITest");
		// The first gesture ends with a one-second wait before two fingers begin in the same
		// frame. The dual line lists each finger's position followed by " / ".
		Play.Run("touch 0 100 100 Began\nframes 1\ntouch 0 150 100 Moved\nframes 1\ntouch 0 150 100 Ended\nframes 1\nwait 1");
		Play.Run("touch 0 100 100 Began\ntouch 1 300 300 Began\nframes 1");
		Assert.Equal(new[] { "Simple touch begin at : (100.0, 100.0)", "Simple touch move at : (150.0, 100.0)", "Simple touch end at : (150.0, 100.0)",
			"Dual touch begin at : (100.0, 100.0) / (300.0, 300.0) / " }, Engine.GuiDrawn);
	}

	[Fact]
	public void StartMenuOpensStorePageOrStartsFirstPersonMode()
	{
		Play.Start("StartMenu");
		// SwitchMode turns on the tactic player, and Host.Print(null) reports the screen and
		// cursor state.
		Play.Run("frames 2\ncall MarchageManager SwitchMode\nframes 1");
		Assert.True(MarchageManager.Instance.GetTacticPlayer().IsActivated());
		Assert.StartsWith("screen fullscreen, cursor CursorNormal", Host.Print(null));
		// A click at (778, 384) opens a URL and shows the over cursor, while the start menu stays
		// open.
		Assert.Contains("OpenURL http", Play.Log("mouse 778 384\nbutton Fire1\nframes 1"));
		Assert.StartsWith("screen fullscreen, cursor CursorOver", Host.Print(null));
		Assert.True(Engine.Find("StartMenu").activeSelf);

		// A click at the centre (512, 384) opens no URL, closes the start menu and takes the
		// player out of tactic mode.
		Assert.DoesNotContain("OpenURL", Play.Log("frames 1\nmouse 512 384\nbutton Fire1\nframes 1"));
		Assert.False(Engine.Find("StartMenu").activeSelf);
		Assert.False(MarchageManager.Instance.GetTacticPlayer().IsActivated());
	}

	[Fact]
	public void RegionPingReportsEveryRegion()
	{
		Play.Start("PingPhoton");
		// Space starts the pings. Each result is logged as a region code and a number that may be
		// negative.
		string log = Play.Log("key Space\nframes 2\nwait 1");
		Assert.Matches(@"(EU|US|JP|ASIA):-?\d+", log);
		Assert.Contains("Time to process", log);
	}

	[Fact]
	public void ExampleItemsEquipAndSwapAndChatParticipantGetsFollowingHudText()
	{
		Play.Start("Examples");
		Play.Run("frames 2");
		InvEquipment eq = Play.Get<InvEquipment>("Equipment");
		// The example equipment starts with a sword and a shield.
		InvGameItem sword = eq.GetItem(InvBaseItem.Slot.Weapon), shield = eq.GetItem(InvBaseItem.Slot.Shield);
		Assert.Equal("Sword", sword.baseItem.name);
		Assert.Equal("Shield", shield.baseItem.name);

		// Clicking the weapon slot lifts its item into UIItemSlot.draggedItem; clicking again puts
		// the same instance back.
		Play.Run("call WeaponSlot OnClick");
		Assert.Null(eq.GetItem(InvBaseItem.Slot.Weapon));
		Assert.Same(sword, UIItemSlot.draggedItem);
		Play.Run("call WeaponSlot OnClick");
		Assert.Same(sword, eq.GetItem(InvBaseItem.Slot.Weapon));

		Play.Run("call BtnRandomItem OnClick");
		// The random item replaces at least one of the two.
		Assert.True(eq.GetItem(InvBaseItem.Slot.Weapon) != sword || eq.GetItem(InvBaseItem.Slot.Shield) != shield);

		ChatParticipant p = Play.Get<ChatParticipant>("Participant");
		Assert.Contains(p, ChatManager.instance.participants);
		// Moving the participant moves its HUD text, which is a child of HUDRoot, to a screen x
		// over 600.
		Play.Run("set Participant Transform.localPosition 2,0,0\nframes 1");
		Assert.True(p.hudText.transform.IsChildOf(Engine.Find("HUDRoot").transform));
		Assert.True(p.hudText.transform.position.x > 600);
	}

	[Fact]
	public void SmallBehavioursOfTheExamples()
	{
		Play.Start("Examples");
		Play.Run("set Rotator Transform.localPosition 3,0,0\nset MainCamera Transform.localPosition 0,5,-10\nwait 1");
		Light lamp = Play.Get<Light>("Lamp");
		Transform rotator = Engine.Find("Rotator").transform;
		// The lamp intensity and the rotator heading are read after the first second, so both can
		// be compared one frame later.
		float first = lamp.intensity, angle = Vector3.Angle(Vector3.forward, rotator.forward);
		Play.Run("frames 1");
		// One frame later the intensity must be different and lie between 1.5 and 1.85.
		Assert.InRange(lamp.intensity, 1.5f, 1.85f);
		Assert.NotEqual(first, lamp.intensity);
		// 90 degrees a second.
		Assert.Equal(3f, Vector3.Angle(Vector3.forward, rotator.forward) - angle, 2);
		// Billboard looks at the camera; the mini plane faces away from the camera's level heading.
		Assert.True(Vector3.Angle(Engine.Find("Billboard").transform.forward, new Vector3(0, 5, -10)) < 1);
		Assert.True(Vector3.Angle(Engine.Find("MiniPlane").transform.forward, -Vector3.forward) < 1);

		Assert.Equal(Vector3.zero, Engine.Find("Follower").transform.position);
		// Pressing the button sends the Follower to the Rotator, which was placed at (3, 0, 0)
		// above.
		Play.Run("call NGUI_Button OnPress true\nframes 1");
		Assert.Equal(new Vector3(3, 0, 0), Engine.Find("Follower").transform.position);

		// Space adds a draggable item to the grid.
		Play.Run("key Space\nframes 2");
		Assert.NotNull(Engine.Find("UIGrid/DraggableItem(Clone)"));

		object chosen = null;
		SliderPopup popup = SliderPopup.GetInstance();
		// The callback records the value the popup hands back.
		popup.ShowPopup("Pick", o => chosen = o);
		popup.AddElementToGrid(new GameObject("Row"));
		// Yes with no row selected does nothing, and the popup stays open.
		Play.Run("call NGUIPopupRoot/SliderPopup(Clone)/BtnYes OnClick");
		Assert.True(popup.gameObject.activeSelf);
		popup.SetSelectedElement("Row");
		// Once a row is selected, Yes passes its name to the callback, hides the popup and empties
		// the grid.
		Play.Run("call NGUIPopupRoot/SliderPopup(Clone)/BtnYes OnClick\nframes 1");
		Assert.Equal("Row", chosen);
		Assert.False(popup.gameObject.activeSelf);
		Assert.Empty(popup.grid.transform.Cast<Transform>());
	}
}
