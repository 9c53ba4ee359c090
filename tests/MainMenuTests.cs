/*
 * Drives the main menu scene end to end through Play, which starts a fresh host for each test and
 * feeds it one command per line. The tests then check popups, menus, rooms and scenes through
 * Engine.Find paths. Each test begins with Play.Start or Play.MainMenu, so the fake server and
 * store are reset before it. The path constants and helpers only build those command strings:
 * Popup and ActualMenu read back what is visible, and Solo chains the map popup steps into a
 * one-player start.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The main menu's jobs, each run as a user would: buttons pressed through the host's commands.</summary>
public class MainMenuTests
{
	/// <summary>
	/// Each constant is a hierarchy path. Those ending in " OnClick" make a whole command once
	/// prefixed by "call ", so Ok gives "call NGUIPopupRoot/ValidationPopup(Clone)/BtnOk OnClick".
	/// Those ending in '/' are prefixes that the tests extend with child names.
	/// </summary>
	const string Popups = "NGUIPopupRoot/", Ok = Popups + "ValidationPopup(Clone)/BtnOk OnClick", Yes = Popups + "YesNoPopup(Clone)/BtnYes OnClick", No = Popups + "YesNoPopup(Clone)/BtnNo OnClick",
		Maps = Popups + "MapSelectionPopup(Clone)/", Main = "MenuManager/0_MenuPrincipal/", Join = "MenuManager/2_MenuMultiJoin/",
		Create = "MenuManager/2_1_MenuMultiCreate/", Options = "MenuManager/3_MenuOptions/";

	// The message of a popup while it is shown, else null.
	static string Popup(string name)
	{
		// Popups are looked up as clones under the popup root, so a popup that was never created
		// gives null here, just as a hidden one does.
		GameObject go = Engine.Find(Popups + name + "(Clone)");
		// Checking activeInHierarchy, and not only existence, is what lets Assert.Null(Popup(...))
		// hold for a popup that exists but is hidden.
		return go != null && go.activeInHierarchy ? Play.Text(Popups + name + "(Clone)/Message") : null;
	}

	/// <summary>
	/// Gives the GameObject name of the menu that MenuManager reports as current, such as
	/// "0_MenuPrincipal" or "2_MenuMultiJoin".
	/// </summary>
	static string ActualMenu() { return MenuManager.Instance.GetActualMenu().name; }

	// Solo: the map chosen (its index in the list) makes a one-player room, whose map is then downloaded.
	static void Solo(int map)
	{
		// The '#' suffix picks one of the repeated Map(Clone) rows, counted from 1 in list order.
		// With the default list, Solo(1) chooses Map_Free and Solo(4) chooses Map_NoBundle, as the
		// tests below rely on.
		Play.Run("call " + Main + "BtnSolo OnClick\nwait 2\ncall " + Maps + "Scroll/Grid/Map(Clone)#" + map + " OnClick\ncall " + Maps + "BtnYes OnClick");
	}

	[Fact]
	public void MapListLoadsAtStartWithPresentationOnceAndRetriesOnFailure()
	{
		Play.Start("_MainMenu");
		Play.Run("wait 2");
		// Play.Start points GameData.mapListURL at the local MapServer/maps.xml. After the wait,
		// that list must be loaded with its four scenes in file order.
		Assert.True(GameData.GetInstance().IsXMLLoaded());
		Assert.Equal(new[] { "Map_Free", "Map_Priced", "Map_Coming", "Map_NoBundle" }, GameData.GetInstance().onlineMaps.Select(m => m.Scene));
		// The first start shows the presentation message. After pressing OK and loading the scene
		// again, it must not show a second time.
		Assert.Contains("designed to improve", Popup("ValidationPopup"));
		Play.Run("call " + Ok + "\nload _MainMenu\nwait 2");
		Assert.Null(Popup("ValidationPopup"));

		string url = GameData.mapListURL;
		GameData.mapListURL = url.Replace("maps.xml", "missing.xml");
		// Reloading the scene with the URL pointed at a missing file makes the load fail, which
		// leaves IsXMLLoaded false and shows the error.
		Play.Run("load _MainMenu\nwait 2");
		Assert.StartsWith("Can't access the map list.", Popup("ValidationPopup"));
		Assert.False(GameData.GetInstance().IsXMLLoaded());
		// The URL is restored before pressing OK because the OK on this error is what retries the
		// load. The retry succeeding shows that it reads the URL again.
		GameData.mapListURL = url;
		Play.Run("call " + Ok + "\nwait 2");
		Assert.True(GameData.GetInstance().IsXMLLoaded());
		Assert.Null(Popup("ValidationPopup"));
	}

	[Fact]
	public void BuyingAMapIsRefusedAndRestoringFindsNothing()
	{
		Play.MainMenu();
		Play.Run("call " + Main + "BtnSolo OnClick\nwait 2");
		// Row #1 is Map_Free, shown by its texture, and row #2 is Map_Priced, whose message
		// carries its price.
		Assert.Equal("Free Field", Play.Get<UITexture>(Maps + "Scroll/Grid/Map(Clone)#1/Texture").mainTexture.name);
		Assert.Contains("Buy for \n0.99 $", Play.Text(Maps + "Scroll/Grid/Map(Clone)#2/Message"));
		Play.Run("call " + Maps + "Scroll/Grid/Map(Clone)#2 OnClick");
		// Clicking a priced map replaces the map list with the buy question.
		Assert.StartsWith("Do you want to buy Priced Field ?", Popup("YesNoPopup"));
		Assert.Null(Popup("MapSelectionPopup"));
		// Play.Start resets the store, so the purchase is refused. The refusal must close any
		// waiting SimplePopup and show its reason in a ValidationPopup.
		Play.Run("call " + Yes + "\nframes 2");
		Assert.Equal("Can't buy the map. \n\n Error : Payment not received for Map_Priced: the purchase is cancelled.", Popup("ValidationPopup"));
		Assert.Null(Popup("SimplePopup"));
		Play.Run("call " + Ok);
		// Dismissing the refusal brings the map list back.
		Assert.Equal("SELECT A MAP", Popup("MapSelectionPopup"));

		// The restore button is hidden by MapSelectionPopup.Awake; this sends what it would.
		Play.Run("call " + Maps.TrimEnd('/') + " Restore\ncall " + Yes + "\nframes 2");
		Assert.Equal("You successfully restore your transactions.", Popup("ValidationPopup"));
		// With nothing bought, the restore reports success, yet the map keeps its Buy state.
		Assert.Equal(OnlineLevelData.LevelDataState.Buy, GameData.GetInstance().GetLevelDataBySceneName("Map_Priced").State);
	}

	[Fact]
	public void SoloGameReachesTheFieldThroughTheLoader()
	{
		Play.MainMenu();
		Solo(1);
		Play.Run("frames 3");
		// Three frames after confirming, the game is in the SceneLoader scene, and the room was
		// made for one player.
		Assert.Equal("SceneLoader", Application.loadedLevelName);
		Assert.Equal(1, PhotonNetwork.room.maxPlayers);
		Play.Run("wait 3");
		// Three seconds later the loader has opened the chosen map, and its GUI shows the scene
		// name in capitals.
		Assert.Equal("Map_Free", Application.loadedLevelName);
		Assert.Equal("MAP_FREE", Play.Text("MarchageManager/GUI/Top/NomMap"));
	}

	[Fact]
	public void RoomBrowserListsSelectsAndAsksThePassword()
	{
		Play.MainMenu();
		// A "server room" line reads name, scene, players, max players and an optional password.
		// For example, Eps with "1 8 pw" is shown below as "1/8".
		Play.Run("server room Alpha Map_Free 2 8\nserver room Eps Map_Free 1 8 pw");
		Play.Run("call " + Main + "BtnMulti OnClick\nwait 2");
		Assert.Equal("Alpha Eps", Play.Rooms());
		// Play stays disabled until a room is selected.
		Assert.False(Play.Get<UIButton>(Join + "BtnPlay").isEnabled);

		// Row #2 is Eps, following the listed order "Alpha Eps".
		Play.Run("call " + Join + "RoomBrowser/Grid/Room(Clone)#2/Selection OnClick");
		Assert.Equal("Free Field", Play.Text(Join + "RoomBrowser/MapName"));
		Assert.Equal("1/8", Play.Text(Join + "RoomBrowser/Players"));
		// Eps has a password, so Play opens the InputPopup. A wrong entry keeps the popup up with
		// a red message and joins nothing.
		Play.Run("call " + Join + "BtnPlay OnClick\nset " + Popups + "InputPopup(Clone)/Input UIInput.text nope\ncall " + Popups + "InputPopup(Clone)/BtnYes OnClick\nframes 2");
		Assert.Equal("[FF0000]Wrong password![-]", Popup("InputPopup"));
		Assert.Null(PhotonNetwork.room);
		// The same popup takes the right password, and the room is joined.
		Play.Run("set " + Popups + "InputPopup(Clone)/Input UIInput.text pw\ncall " + Popups + "InputPopup(Clone)/BtnYes OnClick\nframes 2");
		Assert.Equal("Eps", PhotonNetwork.room.name);
	}

	[Fact]
	public void RoomCreatorNeedsAMapAndAFreeName()
	{
		Play.MainMenu();
		// Alpha is made on the fake server first so that its name is already taken below.
		Play.Run("server room Alpha Map_Free 2 8\ncall " + Main + "BtnMulti OnClick\nwait 2\ncall " + Join + "BtnCreate OnClick\nwait 1");
		Assert.Equal("2_1_MenuMultiCreate", ActualMenu());
		// Play stays disabled until a map has been chosen through the map popup.
		Assert.False(Play.Get<UIButton>(Create + "BtnPlay").isEnabled);
		Play.Run("call " + Create + "BtnMap OnClick\nwait 1\ncall " + Maps + "Scroll/Grid/Map(Clone)#1 OnClick\ncall " + Maps + "BtnYes OnClick");
		Assert.True(Play.Get<UIButton>(Create + "BtnPlay").isEnabled);
		Assert.Equal("Free Field", Play.Text(Create + "MapName"));
		Play.Run("set " + Create + "RoomName UIInput.text Alpha\ncall " + Create + "BtnPlay OnClick\nframes 3");
		// A name already on the server is refused with a popup, and no room is made.
		Assert.Equal("This room name is already used!", Popup("ValidationPopup"));
		Play.Run("call " + Ok + "\nset " + Create + "RoomName UIInput.text Bravo\nset " + Create + "Password UIInput.text pw\ncall " + Create + "BtnPlay OnClick\nframes 2");
		Assert.Equal("Bravo", PhotonNetwork.room.name);
		// The chosen map, and whether a password was set, are carried as the room's custom
		// properties.
		Assert.Equal("Map_Free", PhotonNetwork.room.customProperties["Map"]);
		Assert.Equal(true, PhotonNetwork.room.customProperties["Passworded"]);
	}

	[Fact]
	public void OptionsAreClampedAndSaved()
	{
		Play.MainMenu();
		Play.Run("call " + Main + "BtnOptions OnClick\nwait 1");
		Assert.NotEqual("Bob", Play.Text(Options + "Nickname/Label"));
		Play.Run("set " + Options + "TranslationSlider UISlider.sliderValue 0\nset " + Options + "RotationSlider UISlider.sliderValue 0.75\nset "
			+ Options + "Nickname UIInput.text Bob");
		// The translation slider at 0 reads 0.1, a floor above zero, while the rotation slider at
		// 0.75 reads 1.5.
		Assert.Equal("0.1", Play.Text(Options + "TranslationValue"));
		Assert.Equal("1.5", Play.Text(Options + "RotationValue"));
		Play.Run("call " + Options + "BtnSave OnClick\nwait 1");
		// Saving returns to the main menu, applies the nickname as the Photon player name and
		// writes the translation value to PlayerPrefs.
		Assert.Equal("0_MenuPrincipal", ActualMenu());
		Assert.Equal("Bob", PhotonNetwork.playerName);
		Assert.Equal(0.1f, PlayerPrefs.GetFloat("SensibiliteTranslation"), 3);
		// Opening the options again reads the saved nickname and rotation value back into the
		// widgets.
		Play.Run("call " + Main + "BtnOptions OnClick\nwait 1");
		Assert.Equal("Bob", Play.Text(Options + "Nickname/Label"));
		Assert.Equal("1.5", Play.Text(Options + "RotationValue"));
	}

	[Fact]
	public void CreditsAndBack()
	{
		Play.MainMenu();
		Play.Run("call " + Main + "BtnCredits OnClick\nwait 1");
		Assert.Equal("4_MenuCredits", ActualMenu());
		// activeSelf on the main menu object shows that the credits menu replaced it rather than
		// opening over it.
		Assert.False(Engine.Find(Main.TrimEnd('/')).activeSelf);
		Play.Run("call MenuManager/4_MenuCredits/BtnBack OnClick\nwait 1");
		Assert.Equal("0_MenuPrincipal", ActualMenu());
		Assert.False(Engine.Find("MenuManager/4_MenuCredits").activeSelf);
	}

	[Fact]
	public void FacebookLogsInOnce()
	{
		// Play.Start resets the server and the store but not this field, so it is cleared here to
		// begin from a logged-out state.
		FacebookSdk.userName = null;
		Play.MainMenu();
		Play.Run("call " + Main + "BtnFacebook OnClick");
		Assert.True(FacebookMain.GetInstance().IsLogged());
		Assert.Null(Popup("ValidationPopup"));
		// A second press while logged in only reports the existing connection.
		Play.Run("call " + Main + "BtnFacebook OnClick");
		Assert.Equal("You are already connected to Facebook.", Popup("ValidationPopup"));
	}

	[Fact]
	public void EscapeOnTheMainMenuAsksThenQuits()
	{
		Play.MainMenu();
		Play.Run("key Escape\nframes 1");
		Assert.Equal("Are you sure you want to quit the application?", Popup("YesNoPopup"));
		// Escape only asks the question; the quit request is made by answering Yes.
		Assert.False(Engine.QuitRequested);
		Play.Run("call " + Yes);
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void DroppedConnectionGoesBackToTheMainMenuAndIsToldOnce()
	{
		Play.MainMenu();
		Solo(1);
		Play.Run("wait 3");
		Assert.Equal("Map_Free", Application.loadedLevelName);
		// A server drop during a map brings the game back to the main menu, with the disconnect
		// cause in a ValidationPopup.
		Play.Run("server drop\nwait 3");
		Assert.Equal("_MainMenu", Application.loadedLevelName);
		Assert.Equal("Disconnected : \n\nDisconnectByServer", Popup("ValidationPopup"));
		// The next game starts; its way back to the menu, which sets no message, shows none.
		Play.Run("call " + Ok);
		Solo(1);
		// This game leaves through the in-game Quit and its Yes, which returns to the main menu
		// with no ValidationPopup.
		Play.Run("wait 5\ncall MarchageManager/GUI Quit\ncall MarchageManager/GUI/Popups/YesNoPopup(Clone)/BtnYes OnClick\nwait 5");
		Assert.Equal("0_MenuPrincipal", ActualMenu());
		Assert.Null(Popup("ValidationPopup"));
		// Back on the menu twice, one Photon listener still loads it once on a drop.
		Solo(1);
		// Play.Log captures console output while these lines run, so any exception the drop raised
		// would appear in the text checked below.
		string log = Play.Log("wait 5\nserver drop\nwait 3");
		Assert.Equal("Disconnected : \n\nDisconnectByServer", Popup("ValidationPopup"));
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void AMapOpensOnlyFromItsDownloadedBundle()
	{
		// Play.Start returns the host's refusal text. A priced or coming map can't be started
		// directly, and MarchageInit is not created.
		Assert.Contains("not a free map", Play.Start("Map_Priced"));
		Assert.Contains("not a free map", Play.Start("Map_Coming"));
		Assert.Null(Engine.Find("MarchageInit"));
		Play.MainMenu();
		// From the menu, loading a priced scene logs a failure, and the menu scene stays loaded
		// with its MainManager.
		Assert.Contains("couldn't be loaded", Play.Log("load Map_Priced\nframes 2"));
		Assert.Equal("_MainMenu", Application.loadedLevelName);
		Assert.NotNull(Engine.Find("MainManager"));
	}

	[Fact]
	public void NoToTheBuyQuestionGoesBackWhereItWasAskedAndALaterNoJustCloses()
	{
		Play.MainMenu();
		// Answering No to the buy question asked from the map list brings that list back.
		Play.Run("call " + Main + "BtnSolo OnClick\nwait 2\ncall " + Maps + "Scroll/Grid/Map(Clone)#2 OnClick\ncall " + No);
		Assert.Equal("SELECT A MAP", Popup("MapSelectionPopup"));
		// Closing the list, then pressing Escape and answering No to the quit question, leaves the
		// main menu with no map list open.
		Play.Run("call " + Maps + "BtnNo OnClick\nwait 1\nkey Escape\nframes 1\ncall " + No + "\nwait 1");
		Assert.Null(Popup("MapSelectionPopup"));
		Assert.Equal("0_MenuPrincipal", ActualMenu());

		// When the buy question is asked from the room browser, No closes it without opening the
		// map list and keeps the join menu.
		Play.Run("server room Beta Map_Priced 1 4\ncall " + Main + "BtnMulti OnClick\nwait 2\ncall " + Join + "RoomBrowser/Grid/Room(Clone)/Selection OnClick\ncall "
			+ Join + "BtnPlay OnClick\ncall " + No + "\nwait 1");
		Assert.Null(Popup("MapSelectionPopup"));
		Assert.Equal("2_MenuMultiJoin", ActualMenu());
	}

	[Fact]
	public void MapBundleThatFailsToDownloadIsReported()
	{
		Play.MainMenu();
		// Row #4 is Map_NoBundle, whose bundle can't be downloaded. The error names the map and
		// its version, no room is left open and the menu scene stays.
		Solo(4);
		Play.Run("wait 2");
		Assert.StartsWith("Can't download the map No Bundle Field version : 1.", Popup("ValidationPopup"));
		Assert.Null(PhotonNetwork.room);
		Assert.Equal("_MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void RefusedPurchaseFromTheRoomBrowserClosesTheWaitWithItsReason()
	{
		Play.MainMenu();
		// Beta runs on Map_Priced, so joining it from the browser first asks to buy the map.
		Play.Run("server room Beta Map_Priced 1 4\ncall " + Main + "BtnMulti OnClick\nwait 2\ncall " + Join + "RoomBrowser/Grid/Room(Clone)/Selection OnClick\ncall " + Join + "BtnPlay OnClick");
		Assert.StartsWith("Do you want to buy Priced Field ?", Popup("YesNoPopup"));
		Play.Run("call " + Yes + "\nframes 2");
		// The refused purchase closes the wait popup and shows its reason, and no room is joined.
		Assert.Null(Popup("SimplePopup"));
		Assert.Equal("Can't buy the map. \n\n Error : Payment not received for Map_Priced: the purchase is cancelled.", Popup("ValidationPopup"));
		Assert.Null(PhotonNetwork.room);
		// MainManager's purchase handlers are back: a refusal from the map list shows its reason once more.
		Play.Run("call " + Ok + "\ncall " + Join + "BtnBack OnClick\nwait 1\ncall " + Main + "BtnSolo OnClick\nwait 2\ncall " + Maps
			+ "Scroll/Grid/Map(Clone)#2 OnClick\ncall " + Yes + "\nframes 2");
		Assert.StartsWith("Can't buy the map.", Popup("ValidationPopup"));
	}
}
