using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths under the jobs.</summary>
public class RulesTests
{
	const string Popups = "NGUIPopupRoot/", Join = "MenuManager/2_MenuMultiJoin/", Maps = Popups + "MapSelectionPopup(Clone)/Scroll/Grid/";

	// The main menu with the map list loaded and the presentation accepted.
	static void MainMenu()
	{
		Play.Start("_MainMenu");
		Play.Run("wait 2\ncall " + Popups + "ValidationPopup(Clone)/BtnOk OnClick");
	}

	static string Shown(string path) { return Engine.Find(path).activeInHierarchy ? "shown" : "hidden"; }

	static string Rooms()
	{
		return string.Join(" ", Engine.Find(Join + "RoomBrowser/Grid").GetComponentsInChildren<NGUIRoom>().Select(r => r.roomName.text));
	}

	static void Filter(string full, string players, string passworded, string map)
	{
		Play.Run("call " + Join + "BtnShowFilters OnClick\nset " + Join + "Filters/Full UILabel.text " + full
			+ "\nset " + Join + "Filters/MaxPlayers UILabel.text " + players + "\nset " + Join + "Filters/Passworded UILabel.text " + passworded
			+ "\nset " + Join + "Filters/MapName/Label UILabel.text " + map + "\ncall " + Join + "Filters/BtnApply OnClick\nframes 5");
	}

	[Fact]
	public void RoomBrowserFiltersKeepOnlyMatchingRooms()
	{
		MainMenu();
		Play.Run("server room Alpha Map_Free 2 4\nserver room Beta Map_Priced 4 4 pw\nserver room Gamma Map_Free 1 8 pw\nserver room Delta Map_Coming 1 4");
		Play.Run("call MenuManager/0_MenuPrincipal/BtnMulti OnClick\nwait 2");
		Assert.Equal("Alpha Gamma", Rooms()); // full rooms left out at first; a coming map's room is not listed
		Filter("YES", "INDIFFERENT", "INDIFFERENT", "You can type here");
		Assert.Equal("Beta", Rooms());
		Filter("INDIFFERENT", "8", "INDIFFERENT", "You can type here");
		Assert.Equal("Gamma", Rooms());
		Filter("INDIFFERENT", "INDIFFERENT", "YES", "FREE");
		Assert.Equal("Gamma", Rooms());
		Filter("INDIFFERENT", "INDIFFERENT", "NO", "priced");
		Assert.Equal("", Rooms());
		Assert.Equal("No room available with those filters.", Play.Text(Join + "RoomBrowser/NoRoomAvailable"));
	}

	[Fact]
	public void DebugLobbyFiltersRoomNamesWithoutCase()
	{
		Play.Start("_MultiplayerMenu");
		Play.Run("server room Alpha Map_Free 2 14\nserver room alphabet Map_Free 1 14\nserver room Beta Map_Free 1 14\nguiclick CONNECTION\nwait 1");
		Play.Run("guitype 2 ALPHA\nguiclick FILTER\nframes 3");
		Assert.Contains("alphabet", Engine.GuiDrawn);
		Assert.Contains("Alpha", Engine.GuiDrawn);
		Assert.DoesNotContain("Beta", Engine.GuiDrawn);
	}

	[Fact]
	public void MenuRequestDuringTransitionIsDroppedAndShownMenuIsTold()
	{
		MainMenu();
		Play.Run("call MenuManager/0_MenuPrincipal/BtnCredits OnClick\ncall MenuManager/0_MenuPrincipal/BtnOptions OnClick\nwait 1");
		Assert.Equal("shown hidden hidden", Shown("MenuManager/4_MenuCredits") + " " + Shown("MenuManager/3_MenuOptions") + " " + Shown("MenuManager/0_MenuPrincipal"));
		Play.Run("server room Alpha Map_Free 1 4\ncall MenuManager/4_MenuCredits/BtnBack OnClick\nwait 1\ncall MenuManager/0_MenuPrincipal/BtnMulti OnClick\nwait 2");
		Play.Run("call " + Join + "RoomBrowser/Grid/Room(Clone)/Selection OnClick\ncall " + Join + "BtnCreate OnClick\nwait 1");
		Assert.False(Play.Get<UIButton>("MenuManager/2_1_MenuMultiCreate/BtnPlay").isEnabled); // no map chosen yet
		Play.Run("call MenuManager/2_1_MenuMultiCreate/BtnBack OnClick\nwait 1");
		Assert.False(Play.Get<UIButton>(Join + "BtnPlay").isEnabled); // the browser forgot its room when shown again
		Assert.Equal("", Play.Text(Join + "RoomBrowser/RoomName"));
	}

	// Touch lines for one frame each, separated by '|': "1 100 100 began, 2 200 100 began|1 100 100 ended".
	static string Gestures(string frames)
	{
		var log = Play.Get<GUITest>("GUITest").actions;
		log.Clear();
		foreach (string frame in frames.Split('|'))
			Play.Run(frame.StartsWith("wait") ? frame : string.Join("\n", frame.Split(',').Select(t => "touch " + t.Trim())) + "\nframes 1");
		return string.Join(", ", log.Select(a => a.Split(" :")[0].Replace(" at", "")));
	}

	[Fact]
	public void TapsMakeOneDoubleTapWithinTheWindowOfTheFirst()
	{
		Play.Start("GUITest");
		Play.Run("wait 1");
		string tap = "1 100 100 began|1 100 100 ended|";
		Assert.Equal("Simple touch begin, Simple touch end, Double touch, Simple touch begin, Simple touch end, Simple touch begin, Simple touch end",
			Gestures(tap + tap + tap + "wait 0.5|" + tap.TrimEnd('|')));
	}

	[Fact]
	public void SecondFingerJoinsOnlyWithinTheDualInterval()
	{
		Play.Start("GUITest");
		Play.Run("wait 1");
		Assert.Equal("Simple touch begin, Dual touch begin, Dual touch end",
			Gestures("1 100 100 began|1 100 100 stationary, 2 300 100 began|1 100 100 ended, 2 300 100 stationary|2 300 100 ended"));
		Assert.Equal("Simple touch begin, Simple touch Stationnary, Simple touch begin",
			Gestures("wait 1|1 100 100 began|1 100 100 stationary|wait 0.5|1 100 100 stationary, 2 300 100 began"));
		Assert.Equal("", Gestures("wait 1|1 100 100 began, 2 200 100 began, 3 300 100 began"));
	}

	[Fact]
	public void DualGestureStaysZoomOrMoveOnceChosen()
	{
		Play.Start("GUITest");
		Play.Run("wait 1");
		// A spread under the zoom threshold still zooms once zooming.
		Assert.Equal("Dual touch begin, Zoom in, Zoom in, Zoom out, Dual touch end", Gestures("1 400 300 began, 2 600 300 began|1 390 300 moved, 2 610 300 moved"
			+ "|1 389 300 moved, 2 612 300 moved|1 400 300 moved, 2 600 300 moved|1 400 300 ended, 2 600 300 moved"));
		Assert.Equal("Dual touch begin, Dual touch move, Dual touch move, Dual touch end", Gestures("1 400 300 began, 2 600 300 began|1 430 300 moved, 2 634 300 moved"
			+ "|1 400 300 moved, 2 664 300 moved|1 400 300 ended, 2 664 300 stationary"));
	}
}
