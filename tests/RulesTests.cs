/*
 * Covers the rules behind the main menu, the gesture layer, the tactic view and the field, one
 * case per test, each started fresh through Play. Helpers turn short specs into host commands and
 * read results back as compact strings. Filter sets the browser's filter labels, and Gestures
 * replays touches frame by frame. Shown, Slots, MapMessages and Materials summarise visibility,
 * bot slots, map labels and line materials, so a single assertion can check several things at
 * once.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths under the jobs.</summary>
public class RulesTests
{
	/// <summary>
	/// Maps here is the map popup's grid, so rows are written as Maps + "Map(Clone)#n".
	/// </summary>
	const string Popups = "NGUIPopupRoot/", Join = "MenuManager/2_MenuMultiJoin/", Maps = Popups + "MapSelectionPopup(Clone)/Scroll/Grid/";

	static string Shown(string path)
	{
		// Gives "shown" only for an object that exists and is active in the hierarchy, so several
		// results can be joined into one string and compared at once.
		GameObject go = Engine.Find(path);
		return go != null && go.activeInHierarchy ? "shown" : "hidden";
	}

	static void Filter(string full, string players, string passworded, string map)
	{
		// Each filter is set directly on its label text before Apply. "INDIFFERENT" leaves a
		// filter off, and the map label's default text "You can type here" stands for no map
		// filter.
		Play.Run("call " + Join + "BtnShowFilters OnClick\nset " + Join + "Filters/Full UILabel.text " + full
			+ "\nset " + Join + "Filters/MaxPlayers UILabel.text " + players + "\nset " + Join + "Filters/Passworded UILabel.text " + passworded
			+ "\nset " + Join + "Filters/MapName/Label UILabel.text " + map + "\ncall " + Join + "Filters/BtnApply OnClick\nframes 5");
	}

	[Fact]
	public void RoomBrowserFiltersKeepOnlyMatchingRooms()
	{
		Play.MainMenu();
		// The rooms are Alpha at 2/4, Beta full at 4/4 with a password on the priced map, Gamma at
		// 1/8 with a password, and Delta on the coming map.
		Play.Run("server room Alpha Map_Free 2 4\nserver room Beta Map_Priced 4 4 pw\nserver room Gamma Map_Free 1 8 pw\nserver room Delta Map_Coming 1 4");
		Play.Run("call MenuManager/0_MenuPrincipal/BtnMulti OnClick\nwait 2");
		Assert.Equal("Alpha Gamma", Play.Rooms()); // full rooms left out at first; a coming map's room is not listed
		// Setting Full to YES keeps only the full room, Beta.
		Filter("YES", "INDIFFERENT", "INDIFFERENT", "You can type here");
		Assert.Equal("Beta", Play.Rooms());
		// A cap of 8 leaves Gamma alone.
		Filter("INDIFFERENT", "8", "INDIFFERENT", "You can type here");
		Assert.Equal("Gamma", Play.Rooms());
		// "FREE" matches Gamma's map whatever the case, and Gamma has a password.
		Filter("INDIFFERENT", "INDIFFERENT", "YES", "FREE");
		Assert.Equal("Gamma", Play.Rooms());
		// Beta, the only room on the priced map, has a password, so nothing is left and the
		// empty-list message shows.
		Filter("INDIFFERENT", "INDIFFERENT", "NO", "priced");
		Assert.Equal("", Play.Rooms());
		Assert.Equal("No room available with those filters.", Play.Text(Join + "RoomBrowser/NoRoomAvailable"));
	}

	[Fact]
	public void MenuRequestDuringTransitionIsDroppedAndShownMenuIsTold()
	{
		Play.MainMenu();
		// Options is requested while the change to credits is under way. That request is dropped,
		// so credits ends up shown and both other menus hidden.
		Play.Run("call MenuManager/0_MenuPrincipal/BtnCredits OnClick\ncall MenuManager/0_MenuPrincipal/BtnOptions OnClick\nwait 1");
		Assert.Equal("shown hidden hidden", Shown("MenuManager/4_MenuCredits") + " " + Shown("MenuManager/3_MenuOptions") + " " + Shown("MenuManager/0_MenuPrincipal"));
		Play.Run("server room Alpha Map_Free 1 4\ncall MenuManager/4_MenuCredits/BtnBack OnClick\nwait 1\ncall MenuManager/0_MenuPrincipal/BtnMulti OnClick\nwait 2");
		// A room is selected before leaving for the creator, so the test can see the selection
		// cleared on return.
		Play.Run("call " + Join + "RoomBrowser/Grid/Room(Clone)/Selection OnClick\ncall " + Join + "BtnCreate OnClick\nwait 1");
		Play.Run("call MenuManager/2_1_MenuMultiCreate/BtnBack OnClick\nwait 1");
		Assert.False(Play.Get<UIButton>(Join + "BtnPlay").isEnabled); // the browser forgot its room when shown again
		Assert.Equal("", Play.Text(Join + "RoomBrowser/RoomName"));
	}

	// Touch lines for one frame each, separated by '|': "1 100 100 began, 2 200 100 began|1 100 100 ended".
	static string Gestures(string frames)
	{
		// actions is cleared so the result holds only this call's gestures.
		var log = Play.Get<GUITest>("GUITest").actions;
		log.Clear();
		foreach (string frame in frames.Split('|'))
			Play.Run(frame.StartsWith("wait") ? frame : string.Join("\n", frame.Split(',').Select(t => "touch " + t.Trim())) + "\nframes 1");
		// Each entry is cut at " :" and loses " at", so "Simple touch begin at : (100.0, 100.0)"
		// becomes "Simple touch begin".
		return string.Join(", ", log.Select(a => a.Split(" :")[0].Replace(" at", "")));
	}

	[Fact]
	public void TapsMakeOneDoubleTapWithinTheWindowOfTheFirst()
	{
		Play.Start("GUITest");
		Play.Run("wait 1");
		// A tap is one frame with "began" and one with "ended" for the same finger at the same
		// point.
		string tap = "1 100 100 began|1 100 100 ended|";
		// The second tap gives a Double touch in place of its own begin and end. The third tap is
		// not paired with the second and stays single, and after half a second the fourth is
		// single too.
		Assert.Equal("Simple touch begin, Simple touch end, Double touch, Simple touch begin, Simple touch end, Simple touch begin, Simple touch end",
			Gestures(tap + tap + tap + "wait 0.5|" + tap.TrimEnd('|')));
	}

	[Fact]
	public void SecondFingerJoinsOnlyWithinTheDualInterval()
	{
		Play.Start("GUITest");
		Play.Run("wait 1");
		// A second finger beginning in the very next frame joins as a dual touch, which ends when
		// either finger lifts.
		Assert.Equal("Simple touch begin, Dual touch begin, Dual touch end",
			Gestures("1 100 100 began|1 100 100 stationary, 2 300 100 began|1 100 100 ended, 2 300 100 stationary|2 300 100 ended"));
		// After half a second of holding, a new finger starts a fresh simple touch rather than a
		// dual one.
		Assert.Equal("Simple touch begin, Simple touch Stationnary, Simple touch begin",
			Gestures("wait 1|1 100 100 began|1 100 100 stationary|wait 0.5|1 100 100 stationary, 2 300 100 began"));
		// Three fingers at once give no gesture at all.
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
		// At first both fingers move the same way, so this is a move. Later steps spread them 264
		// apart, yet it stays a move.
		Assert.Equal("Dual touch begin, Dual touch move, Dual touch move, Dual touch end", Gestures("1 400 300 began, 2 600 300 began|1 430 300 moved, 2 634 300 moved"
			+ "|1 400 300 moved, 2 664 300 moved|1 400 300 ended, 2 664 300 stationary"));
	}

	[Fact]
	public void FingerThatLiftsOverTheGuiStillEndsItsTouch()
	{
		Play.Tactic();
		// With positions checked, the tactic view rejects touches on its GUI (the blue bot button is at 40, 464).
		Play.Run("set GestureManager GestureManager.verifyIfFingerPositionIsValid true");
		int ends = 0;
		// Each onClickUp raise adds one, so this counts the touches that ended.
		DB_InputManager.Instance.onClickUp += p => ends++;
		// The touch begins on open ground and lifts at (40, 464) over the bot button, and it must
		// still end once.
		Play.Run("touch 0 768 576 Began\nframes 1\ntouch 0 40 464 Moved\nframes 1\ntouch 0 40 464 Ended\nframes 1\nwait 1");
		Assert.Equal(1, ends);
		Play.Run("touch 0 768 576 Began\nframes 1\ntouch 0 768 576 Ended\nframes 1");
		Assert.Equal(2, ends); // the same finger's next tap ends once
	}

	static string MapMessages()
	{
		// Newlines are removed from each row's message so that the rows join on one line.
		return string.Join(" | ", Engine.Find(Maps.TrimEnd('/')).GetComponentsInChildren<MapSelectionDetails>().Select(m => m.message.text.Replace("\n", "")));
	}

	[Fact]
	public void MapStatesComeFromTheListAndTheStore()
	{
		// The list is written to its own file so that all four states can be tested apart from the
		// shared MapServer list.
		string list = Path.Combine(Path.GetTempPath(), "planner-tests", System.Guid.NewGuid() + ".xml");
		Directory.CreateDirectory(Path.GetDirectoryName(list));
		// Soon is coming, Sold and Mine have prices, and Open has none.
		File.WriteAllText(list, "<Maps><Map name='Soon' scene='Map_Soon' price='1 $' coming='true'/><Map name='Sold' scene='Map_Sold' price='2 $'/>"
			+ "<Map name='Mine' scene='Map_Mine' price='3 $'/><Map name='Open' scene='Map_Open'/></Maps>");
		Play.Start("_MainMenu");
		// The URL is set after Play.Start, which would otherwise overwrite it with the shared
		// list.
		GameData.mapListURL = "file://" + list;
		// Marking Map_Mine bought before the reload makes its row read PLAY.
		Store.MarkBoughtForTest("Map_Mine");
		Play.Run("load _MainMenu\nwait 2\ncall " + Popups + "ValidationPopup(Clone)/BtnOk OnClick");
		Play.Run("call MenuManager/0_MenuPrincipal/BtnSolo OnClick\nwait 2\ncall " + Maps + "Map(Clone)#3 OnClick");
		Assert.Equal("[FFFF00]COMING SOON[-] | [FFFF00]Buy for 2 $[-] | PLAY | [FFFF00]FREE DOWNLOAD[-]", MapMessages());
		Assert.Equal("shown", Shown(Maps + "Map(Clone)#3/Focus")); // an owned map is chosen like a free one
	}

	[Fact]
	public void MapClickFollowsItsState()
	{
		Play.MainMenu();
		// Row #3 is Map_Coming in the default list. Clicking it and then Yes chooses nothing, and
		// the popup stays open.
		Play.Run("call MenuManager/0_MenuPrincipal/BtnSolo OnClick\nwait 2\ncall " + Maps + "Map(Clone)#3 OnClick\ncall " + Popups + "MapSelectionPopup(Clone)/BtnYes OnClick");
		Assert.Equal("shown hidden", Shown(Popups + "MapSelectionPopup(Clone)") + " " + Shown(Maps + "Map(Clone)#3/Focus")); // coming: nothing chosen
		// Clicking #1 and then #4 moves the focus, so only one row is focused at a time.
		Play.Run("call " + Maps + "Map(Clone)#1 OnClick\ncall " + Maps + "Map(Clone)#4 OnClick");
		Assert.Equal("hidden shown", Shown(Maps + "Map(Clone)#1/Focus") + " " + Shown(Maps + "Map(Clone)#4/Focus"));
	}

	/// <summary>
	/// Gui ends in a space, for "call &lt;path&gt; &lt;method&gt;" lines; G ends in a slash, for
	/// child paths.
	/// </summary>
	const string Gui = "MarchageManager/GUI ", G = "MarchageManager/GUI/";

	static string Slots(int team)
	{
		// Writes each of a team's five slots as its number if shown, else as '-', giving strings
		// such as "1-345".
		return string.Concat(Enumerable.Range(1, 5).Select(i => Shown(G + "Tactic/Team" + team + "/Bot" + i) == "shown" ? i.ToString() : "-"));
	}

	[Fact]
	public void BotsTakeTheFreeTeamNumbersUpToTheCap()
	{
		Play.Tactic();
		// Five bots fill team 1 along y 150.
		foreach (int x in new[] { -200, -100, 0, 100, 200 }) Play.DropBot(1, x, 150);
		// By DropBot's mapping, the touch at (412, 534) is the second bot's screen spot, 512 − 100
		// and 384 + 150. That touch opens the bot's menu so it can be deleted.
		Play.Run("touch 0 412 534 Began\nframes 1\ntouch 0 412 534 Ended\nframes 2\ncall MarchageManager/HUD/BotMenu(Clone)/Delete OnClick\nframes 1");
		Play.Run("call " + G + "Popups/YesNoPopup(Clone)/BtnYes OnClick\nframes 2");
		Assert.Equal("1-345", Slots(1));
		Play.DropBot(1, 0, -150); // takes the freed number
		Play.DropBot(1, 100, -150); // refused: the team is full again
		Play.DropBot(2, 200, -150);
		// Five bots on team 1 and one on team 2 make six.
		Assert.Equal("12345", Slots(1));
		Assert.Equal(4, Slots(2).Count(c => c == '-'));
		Assert.Equal(6, MarchageManager.Instance.GetTacticPlayer().GetBotsCount());
	}

	static string Materials()
	{
		// Each line's material name is read without "Line", so the colours alone are compared.
		return string.Join(" ", LineDrawer.GetInstance().lines.Select(l => l.GetComponent<LineRenderer>().material.name.Replace("Line", "")));
	}

	[Fact]
	public void LinesTakeMaterialsInTurnAndTheOldestGoesFirst()
	{
		Play.Field();
		// Each DrawLine adds one line with the next material in turn.
		for (int i = 0; i < 11; i++) Play.Run("call " + Gui + "DrawLine\nframes 1");
		// Ten at most: the eleventh takes the place of the oldest (the first red).
		Assert.Equal("Blue Green Yellow Red Blue Green Yellow Red Blue Green", Materials());
		Play.Run("call " + Gui + "Reset\ncall " + G + "Popups/YesNoPopup(Clone)/BtnYes OnClick\nframes 2\ncall " + Gui + "DrawLine\nframes 1");
		Assert.Equal("Red", Materials()); // a reset field starts the turn again
	}

	[Fact]
	public void PostureFollowsEyeHeightWhichStaysWithinBounds()
	{
		Play.Field();
		string postures = "";
		foreach (string slider in new[] { "0.13", "0.19", "0.47", "0.53" }) // 0.55, 0.66, 1.19 and 1.31 m
		{
			// Each slider value sets the eye height before a line is drawn, and the drawn line
			// records the posture.
			Play.Run("set " + G + "FPS/Slider UISlider.sliderValue " + slider + "\ncall " + Gui + "DrawLine\nframes 1");
			postures += LineDrawer.GetInstance().lines.Last().Posture + " ";
		}
		Assert.Equal("Crawl Crouch Crouch Stand ", postures);
		// 150 CameraUp calls go past the top, so the height stops at 3.
		Play.Run(string.Concat(Enumerable.Repeat("call " + Gui + "CameraUp\n", 150)) + "frames 1");
		Assert.Equal(3f, Engine.Find("CamParent").transform.position.y, 3);
		// 250 CameraDown calls go past the bottom, so the height stops at 0.
		Play.Run(string.Concat(Enumerable.Repeat("call " + Gui + "CameraDown\n", 250)) + "frames 1");
		Assert.Equal(0f, Engine.Find("CamParent").transform.position.y, 3);
	}

	[Fact]
	public void JoystickReportsNothingInsideItsDeadZone()
	{
		Play.Field();
		// The dead zone is 0.2 on x and 0.1 on y, with normalize on.
		Play.Run("set Joystick(Clone) Joystick.deadZone 0.2,0.1\nset Joystick(Clone) Joystick.normalize true\ntouch 0 200 200 Began\nframes 1\ntouch 0 240 392 Moved\nframes 1");
		Joystick stick = Play.Get<Joystick>("Joystick(Clone)");
		Assert.Equal(0, stick.position.x); // 0.16 is inside the dead zone
		// Outside the dead zone the value is rescaled from the zone's edge: (0.5 − 0.1) / (1 −
		// 0.1).
		Assert.Equal(0.4f / 0.9f, stick.position.y, 3); // 0.5 rescaled past it
		Play.Run("touch 0 72 230 Moved\nframes 1");
		// On x, a raw −0.5 gives (−0.5 + 0.2) / (1 − 0.2), with the sign kept.
		Assert.Equal(-0.3f / 0.8f, stick.position.x, 3);
		Assert.Equal(0, stick.position.y); // 0.08
	}

	[Fact]
	public void HelpPagesHideTheButtonsAtTheirEnds()
	{
		Play.Field();
		string tuto = G + "Popups/TutoPopup(Clone)/";
		string State() { return Play.Get<UITexture>(tuto + "Texture").mainTexture.name + " " + Shown(tuto + "BtnPrevious") + " " + Shown(tuto + "BtnNext"); }
		// Help is opened from the pause screen.
		Play.Run("call " + Gui + "Pause\ncall " + Gui + "Help\nframes 1");
		Assert.Equal("Page1 hidden shown", State());
		// Three Next presses from page 1 stop at page 3, the last, where Next is hidden.
		Play.Run("call " + tuto + "BtnNext OnClick\ncall " + tuto + "BtnNext OnClick\ncall " + tuto + "BtnNext OnClick\nframes 1");
		Assert.Equal("Page3 shown hidden", State());
		Play.Run("call " + tuto + "BtnPrevious OnClick\nframes 1");
		Assert.Equal("Page2 shown shown", State());
		// Quitting and reopening starts again at page 1.
		Play.Run("call " + tuto + "BtnQuit OnClick\ncall " + Gui + "Help\nframes 1");
		Assert.Equal("Page1 hidden shown", State());
	}

	[Fact]
	public void PlansOfOtherMapsAndMissingOrEmptyFilesLeaveTheFieldAsItIs()
	{
		Play.Field();
		// Saves are read from a folder per map under persistentDataPath.
		string saves = Path.Combine(Application.persistentDataPath, "SaveGames"), popup = G + "Popups/LoadPopup(Clone)/";
		// Aaa and Zzz sort on either side of Map_Free, so the list must leave out other maps'
		// files on both sides.
		foreach (string map in new[] { "Aaa", "Map_Free", "Zzz" }) Directory.CreateDirectory(Path.Combine(saves, map));
		File.WriteAllText(Path.Combine(saves, "Aaa", "Foreign"), "");
		File.WriteAllText(Path.Combine(saves, "Zzz", "Foreign"), "");
		File.WriteAllText(Path.Combine(saves, "Map_Free", "Gone"), "");
		// A line is drawn first so the test can later confirm that loading leaves it in place.
		Play.Run("call " + Gui + "DrawLine\ncall " + Gui + "Pause\ncall " + Gui + "Load\nframes 1");
		Assert.Equal(new[] { "Gone" }, Engine.Find(popup + "List").GetComponentsInChildren<UILabel>().Select(l => l.text));
		// After the rename, loading the listed "Gone" finds no file, and the second try loads the
		// empty "Empty" file.
		File.Move(Path.Combine(saves, "Map_Free", "Gone"), Path.Combine(saves, "Map_Free", "Empty"));
		Play.Run("call " + popup + "List/SaveRow(Clone) OnClick\ncall " + popup + "BtnLoad OnClick\nframes 2"); // missing
		// A failed load still closes the pause.
		Assert.False(MarchageManager.Instance.IsInPause());
		Play.Run("call " + Gui + "Pause\ncall " + Gui + "Load\nframes 1\ncall " + popup + "List/SaveRow(Clone) OnClick\ncall " + popup + "BtnLoad OnClick\nframes 2"); // empty
		Assert.False(MarchageManager.Instance.IsInPause());
		// Both failed loads leave the single drawn line in place.
		Assert.Single(LineDrawer.GetInstance().lines);
	}
}
