/*
 * Drives the field scene through scripts of host commands (touch, frames, wait, call, set, key)
 * handed to Play.Run, then checks the result on the object tree found by path, on shown texts and
 * on the managers' state. Each test starts its own scene with Play.Field (walking view) or
 * Play.Tactic (top view). The helpers wrap the input sequences the tests repeat: taps, two-finger
 * moves, the walking stick, label drops, button clicks and renames through the input popup. Screen
 * coordinates are chosen through the mapping below, so each tap lands on a known ground point.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The field's jobs, each on a map scene started offline, through the host's commands.</summary>
public class FieldTests
{
	// Screen (sx, sy) shows ground x = (sx / 512 - 1) * 40, z = (sy / 384 - 1) * 30 in the tactic view at start;
	// a GUI widget at local (x, y) is at screen (512 + x, 384 + y).
	const string M = "MarchageManager/GUI ", G = "MarchageManager/GUI/", Hud = "MarchageManager/HUD/", Popups = G + "Popups/";

	/// <summary>
	/// Began and Ended one frame apart make a tap; the half-second wait lets whatever the tap opens
	/// or moves play out before the caller asserts.
	/// </summary>
	static void Tap(int x, int y) { Play.Run($"touch 0 {x} {y} Began\nframes 1\ntouch 0 {x} {y} Ended\nframes 1\nwait 0.5"); }

	// Two fingers from (512 +- d0, y0) to (512 +- d1, y1) in two moves: a pan or a pinch.
	static void Pinch(int y0, int d0, int y1, int d1)
	{
		Play.Run($"touch 0 {512 - d0} {y0} Began\ntouch 1 {512 + d0} {y0} Began\nframes 1");
		for (int i = 1; i <= 2; i++)
		{
			// Multiplying before dividing keeps the midpoint exact for even differences:
			// Pinch(400, 100, 500, 100) moves through y 450 then 500 with the spread held at 100,
			// a pan; Pinch(400, 100, 400, 250) holds y and spreads d through 175 then 250, a pinch
			// outward.
			int y = y0 + (y1 - y0) * i / 2, d = d0 + (d1 - d0) * i / 2;
			Play.Run($"touch 0 {512 - d} {y} Moved\ntouch 1 {512 + d} {y} Moved\nframes 1");
		}
		Play.Run($"touch 0 {512 - d1} {y1} Ended\ntouch 1 {512 + d1} {y1} Ended\nframes 1\nwait 0.5");
	}

	// The walking stick: a finger on the screen's left half pushed up.
	static void Walk(int frames)
	{
		// x 200 is left of the screen's middle at 512; the finger then stays held at y 300 for the
		// given number of frames before it lifts.
		Play.Run("touch 0 200 200 Began\nframes 1\ntouch 0 200 300 Moved\nframes 1");
		for (int i = 0; i < frames; i++) Play.Run("touch 0 200 300 Stationary\nframes 1");
		Play.Run("touch 0 200 300 Ended\nframes 1");
	}

	static void DropLabel(int x, int y)
	{
		// The local position picks the ground point: DropLabel(100, 150) lands on screen (612,
		// 534), so ground x = (612 / 512 - 1) * 40 ≈ 7.8 and z = (534 / 384 - 1) * 30 ≈ 11.72.
		Play.Run($"call {G}Tactic/Host/LabelDragButton OnClick\nset {G}Tactic/Host/LabelDraggableItem Transform.localPosition {x},{y},0\nframes 1\ncall {M}GenerateLabel\nwait 0.2");
	}

	/// <summary>
	/// Two frames after OnClick give the popup or menu it opens time to appear.
	/// </summary>
	static void Click(string path) { Play.Run("call " + path + " OnClick\nframes 2"); }

	static void Rename(string text)
	{
		Play.Run($"set {Popups}InputPopup(Clone)/Input UIInput.text {text}");
		Click(Popups + "InputPopup(Clone)/BtnYes");
	}

	/// <summary>
	/// activeInHierarchy is false when the object or any of its parents is inactive.
	/// </summary>
	static bool Shown(string path) { return Engine.Find(path).activeInHierarchy; }

	static Tactic_Player Tactics { get { return MarchageManager.Instance.GetTacticPlayer(); } }

	static Transform At(string path) { return Engine.Find(path).transform; }

	// The texts of the shown tags under the HUD.
	static string[] Tags()
	{
		// Labels on inactive objects are left out, so hidden tags drop from the result.
		return Engine.Find("MarchageManager/HUD").GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray();
	}

	[Fact]
	public void StartsWalkingWithOneCameraAndItsGui()
	{
		Play.Field();
		Assert.True(Play.Get<Camera>("CamParent/VueJoueur").enabled);
		Assert.False(Play.Get<Camera>("TacticPlayer/Camera").enabled);
		Assert.True(Shown(G + "FPS") && Shown(G + "Top") && Shown("Joystick(Clone)"));
		Assert.False(Shown(G + "Tactic"));
		// The same four labels are expected again after a reset.
		Assert.Equal(4, MarchageManager.Instance.GetBoudinManager().GetBoudinLabels().Count);
	}

	[Fact]
	public void WalksLooksAndSetsPostureAndEyeHeight()
	{
		Play.Field();
		Vector3 view = At("CamParent/VueJoueur").forward;
		Walk(5);
		// The walker starts at z -20, so moving past -19.9 shows the pushed stick walked it
		// forward.
		Assert.True(At("PersoMarchage").position.z > -19.9f);
		// A second finger dragged sideways on the right half turns the view.
		Play.Run("touch 1 800 400 Began\nframes 1\ntouch 1 900 400 Moved\nframes 1\ntouch 1 900 400 Ended\nframes 2");
		Assert.NotEqual(view, At("CamParent/VueJoueur").forward);

		Play.Run("call " + M + "Genoux\nframes 1");
		Assert.Equal("0.9 M", Play.Text(G + "FPS/HauteurMetres"));
		Assert.Equal(0.9f, At("CamParent").position.y, 2);
		// 0.9 m is 35.4 inches, as 0.9 / 0.0254 ≈ 35.43; likewise 0.3 m gives 11.8.
		Assert.Equal("35.4 IN", Play.Text(G + "FPS/HauteurInchs"));
		Play.Run("call " + M + "Couche\nframes 1");
		Assert.Equal("0.3 M", Play.Text(G + "FPS/HauteurMetres"));
		Assert.Equal("11.8 IN", Play.Text(G + "FPS/HauteurInchs"));
		Play.Run("call " + M + "OnSliderChange 1\nframes 1");
		Assert.Equal("2.2 M", Play.Text(G + "FPS/HauteurMetres"));
		Assert.Equal(2.2f, At("CamParent").position.y, 2);

		Quaternion turn = At("PersoMarchage").rotation;
		Play.Run("call " + M + "RotateLeft\nframes 3\ncall " + M + "StopRotateLeft");
		Assert.NotEqual(turn, At("PersoMarchage").rotation);
	}

	[Fact]
	public void TacticViewSwitchesPansZoomsAndWalksOnDoubleTap()
	{
		Play.Tactic();
		Assert.True(Play.Get<Camera>("TacticPlayer/Camera").enabled);
		Assert.False(Play.Get<Camera>("CamParent/VueJoueur").enabled);
		Assert.True(Shown(G + "Tactic") && !Shown(G + "FPS") && !Shown("Joystick(Clone)"));

		// Ground (20, 0, 15): the walker, at (0, 0, -20), heads there.
		Play.Run("touch 0 768 576 Began\nframes 1\ntouch 0 768 576 Ended\nframes 3\ntouch 0 768 576 Began\nframes 1\ntouch 0 768 576 Ended\nwait 3");
		Vector3 walker = At("PersoMarchage").position;
		// Three seconds of walking need only reach part of the way toward (20, 15).
		Assert.True(walker.x > 3 && walker.z > -15);

		Pinch(400, 100, 500, 100);
		// Fingers moved 100 pixels down with an unchanged spread pan the camera rig back along z.
		Assert.True(At("TacticPlayer").position.z < -5);
		Pinch(400, 100, 400, 250);
		// 30 is the half-height of the ground shown at start, so a smaller size means a zoom in.
		Assert.True(Play.Get<Camera>("TacticPlayer/Camera").orthographicSize < 30);

		Play.Run("call " + M + "SwitchMode\nframes 1");
		Assert.True(Play.Get<Camera>("CamParent/VueJoueur").enabled && Shown(G + "FPS"));
	}

	[Fact]
	public void BotsAreDroppedMovedDeletedAndCleared()
	{
		Play.Tactic();
		// Team 1 is blue: local (0, 150) is ground (0, 11.72); team 2 at local (0, -100) is ground
		// (0, -7.8).
		Play.DropBot(1, 0, 150);
		Play.DropBot(2, 0, -100);
		Assert.Equal(1, Tactics.GetTeam(Bot.Team.Blue)[0].GetTeamNumber());
		Assert.Equal("Bot1", Assert.Single(Engine.Find(G + "Tactic/Team1").GetComponentsInChildren<UISprite>()).name);
		Assert.Contains("Blue team bot number 1 joins the field", Play.Text(G + "Chat/TextList"));

		// The red bot, at ground (0, -7.8): its menu, without TakeControl; then moved to ground (20, -15).
		Tap(512, 284);
		Assert.True(Shown(Hud + "BotMenu(Clone)/Posture") && !Shown(Hud + "BotMenu(Clone)/TakeControl"));
		Click(Hud + "BotMenu(Clone)/Move");
		Assert.True(Shown(G + "MoveBotText"));
		// Screen (768, 192) is ground x = 0.5 * 40 = 20, z = -0.5 * 30 = -15.
		Tap(768, 192);
		Bot red = Tactics.GetTeam(Bot.Team.Red)[0];
		Assert.Equal(20, red.transform.position.x, 0);
		Assert.Equal(-15, red.transform.position.z, 0);
		Assert.False(Shown(G + "MoveBotText"));

		// Tapping the red bot at its new place opens its menu again.
		Tap(768, 192);
		Click(Hud + "BotMenu(Clone)/Delete");
		Click(Popups + "YesNoPopup(Clone)/BtnYes");
		Assert.Empty(Tactics.GetTeam(Bot.Team.Red));
		Assert.Empty(Engine.Find(G + "Tactic/Team2").GetComponentsInChildren<UISprite>());

		Play.DropBot(2, 0, -100);
		Play.Run("call " + M + "ClearTeamBlue\nframes 1");
		Click(Popups + "YesNoPopup(Clone)/BtnYes");
		// Only the blue team is cleared; the red bot dropped just before stays.
		Assert.Equal(0, Tactics.GetNumberOfBotsInTeam(Bot.Team.Blue));
		Assert.Equal(1, Tactics.GetNumberOfBotsInTeam(Bot.Team.Red));
		Assert.Contains("left the field", Play.Text(G + "Chat/TextList"));
	}

	[Fact]
	public void LabelsAndCoverLabelsAreDroppedRenamedShownAndHidden()
	{
		Play.Tactic();
		// Local x runs from -80 to 60 in steps of 10 at y 150; the assertion expects one of the
		// fifteen drops not to become a label.
		for (int i = 0; i < 15; i++) DropLabel(i * 10 - 80, 150);
		Assert.Equal(14, Tactics.GetLabelsList().Count);

		// A label at ground (0.8, 11.7): its menu, renamed (20 characters at most).
		Tap(522, 534);
		Click(Hud + "LabelMenu(Clone)/Rename");
		Rename("A very long label name here");
		// The 27-character name keeps its first 20 characters.
		Assert.Contains("A very long label na", Tags());

		// The wall's cover label at ground (0, -10): renamed (12 characters at most).
		Tap(512, 256);
		Rename("Wall number one");
		// "Wall number one" keeps its first 12 characters, trailing space included.
		Assert.Contains("Wall number ", Tags());

		Play.Run("call " + M + "SwitchPlayersGUILabelsMode\nframes 1");
		Assert.DoesNotContain("A very long label na", Tags());
		Assert.Contains("Wall number ", Tags());
		Assert.Equal("Show labels", Play.Text(G + "Tactic/BtnPlayersLabels"));
		Play.Run("call " + M + "SwitchCoversGUILabelsMode\nframes 1");
		// With both kinds switched off no tag under the HUD is shown.
		Assert.Empty(Tags());
		Play.Run("call " + M + "SwitchPlayersGUILabelsMode\ncall " + M + "SwitchCoversGUILabelsMode\nframes 1");
		Assert.Contains("A very long label na", Tags());
		Assert.Contains("Wall number ", Tags());
	}

	[Fact]
	public void ShootingLinesAreDrawnAndTheLastDeleted()
	{
		Play.Field();
		for (int i = 0; i < 2; i++) Play.Run("call " + M + "DrawLine\nframes 1");
		LineDrawer drawer = LineDrawer.GetInstance();
		Assert.Equal(2, drawer.lines.Count);
		// From the walker's eyes to the wall ahead.
		Assert.Equal(new Vector3(0, 1.6f, -20), drawer.lines[0].Start);
		Assert.Equal(-10.5f, drawer.lines[0].End.z, 2);
		ShootLine last = drawer.lines[1];
		Play.Run("call " + M + "DeleteLine\nframes 1");
		Assert.Equal(1, drawer.lines.Count);
		Assert.DoesNotContain(last, drawer.lines);
	}

	[Fact]
	public void PlansAreSavedOverwrittenLoadedDeletedAndReset()
	{
		Play.Tactic();
		Play.Run("call " + M + "DrawLine");
		Play.DropBot(1, 0, 150);
		DropLabel(100, 150);
		Tap(512, 256);
		Rename("Wall");

		// The save name is set only after a frame, once the save popup exists.
		Play.Run("call " + M + "Pause\ncall " + M + "Save\nframes 1\nset " + Popups + "SavePopup(Clone)/SaveName UIInput.text Plan1");
		Click(Popups + "SavePopup(Clone)/BtnSave");
		string file = Path.Combine(Application.persistentDataPath, "SaveGames", "Map_Free", "Plan1");
		Assert.True(File.Exists(file));

		Play.Run("call " + M + "Resume");
		Play.DropBot(2, 0, -100);
		// Saving again under the same name asks before replacing.
		Play.Run("call " + M + "Pause\ncall " + M + "Save\nframes 1\nset " + Popups + "SavePopup(Clone)/SaveName UIInput.text Plan1");
		Click(Popups + "SavePopup(Clone)/BtnSave");
		Assert.Contains("replace Plan1", Play.Text(Popups + "YesNoPopup(Clone)/Message"));
		Click(Popups + "YesNoPopup(Clone)/BtnYes");
		// The replaced file now holds the red bot dropped after the first save.
		Assert.Contains("<team>Red</team><bots><Bot_Save>", File.ReadAllText(file));

		Play.Run("call " + M + "Reset\nframes 1");
		Click(Popups + "YesNoPopup(Clone)/BtnYes");
		Assert.Equal(0, Tactics.GetBotsCount());
		Assert.Empty(Tactics.GetLabelsList());
		Assert.Empty(LineDrawer.GetInstance().lines);
		// A reset leaves the four starting labels, as at start.
		Assert.Equal(4, MarchageManager.Instance.GetBoudinManager().GetBoudinLabels().Count);
		Assert.DoesNotContain("Wall", Tags());

		// Clicking the listed save selects it for the Load button.
		Play.Run("call " + M + "Load\nframes 1\ncall " + Popups + "LoadPopup(Clone)/List/SaveRow(Clone) OnClick");
		Click(Popups + "LoadPopup(Clone)/BtnLoad");
		Assert.Equal(2, Tactics.GetBotsCount());
		Assert.Single(Tactics.GetLabelsList());
		Assert.Single(LineDrawer.GetInstance().lines);
		// Exactly one "Wall" tag shows after loading, not one per load.
		Assert.Equal(new[] { "Wall" }, Tags().Where(t => t == "Wall"));

		// Deleting goes through the save popup's list and a confirmation.
		Play.Run("call " + M + "Save\nframes 1\ncall " + Popups + "SavePopup(Clone)/List/SaveRow(Clone) OnClick");
		Click(Popups + "SavePopup(Clone)/BtnDelete");
		Click(Popups + "YesNoPopup(Clone)/BtnYes");
		Assert.False(File.Exists(file));
		Assert.Empty(MarchageManager.Instance.GetSaveGame());
	}

	[Fact]
	public void PauseOptionsHelpAndQuitBackToTheMenuOnline()
	{
		Play.Field();
		Play.Run("call " + M + "Pause");
		Walk(3);
		// While paused, three frames of the stick leave the walker at z -20.
		Assert.Equal(-20, At("PersoMarchage").position.z, 3);
		// Only the Menu layer is drawn by the GUI camera during the pause.
		Assert.Equal(1 << LayerMask.NameToLayer("Menu"), (int)Play.Get<Camera>("MarchageManager/GUI").cullingMask);

		Play.Run("call " + M + "Options\nframes 1\nset " + Popups + "OptionsPopup(Clone)/TranslationSlider UISlider.sliderValue 1");
		Assert.False(Shown(G + "PauseMenu"));
		Click(Popups + "OptionsPopup(Clone)/BtnYes");
		// The slider at 1 gives a translation sensitivity of 2.
		Assert.Equal(2, DB_InputManager.Instance.GetTranslationSensibility());
		Assert.True(Shown(G + "PauseMenu"));

		Play.Run("call " + M + "Help\nframes 1");
		Assert.True(Shown(Popups + "TutoPopup(Clone)"));
		// The tutorial hides the cover tags; closing it shows them and the pause menu again.
		Assert.False(MarchageGUI.Instance.IsShowCoversGUILabelsActive());
		Click(Popups + "TutoPopup(Clone)/BtnQuit");
		Assert.True(MarchageGUI.Instance.IsShowCoversGUILabelsActive() && Shown(G + "PauseMenu"));

		Play.Run("call " + M + "Resume");
		Walk(3);
		Assert.True(At("PersoMarchage").position.z > -20);

		// No to quitting goes back to the pause; a later question's No is its own.
		Play.Run("key Escape\nframes 1");
		Assert.Equal("Do you want to quit?", Play.Text(Popups + "YesNoPopup(Clone)/Message"));
		Click(Popups + "YesNoPopup(Clone)/BtnNo");
		Assert.True(MarchageManager.Instance.IsInPause());
		// No to a question asked outside the pause must not reopen the pause.
		Play.Run("call " + M + "Resume\ncall " + M + "ClearTeamRed\nframes 1");
		Click(Popups + "YesNoPopup(Clone)/BtnNo");
		Assert.False(MarchageManager.Instance.IsInPause());
		Play.Run("key Escape\nframes 1");
		Click(Popups + "YesNoPopup(Clone)/BtnYes");
		// Three seconds let the main menu load after quitting.
		Play.Run("wait 3");
		Assert.NotNull(Engine.Find("MenuManager/0_MenuPrincipal"));
		Assert.Null(Engine.Find("MarchageManager"));
		// Quitting leaves offline mode.
		Assert.False(PhotonNetwork.offlineMode);
	}

	[Fact]
	public void PlayModeCountsDownAndTheLinkedPlayerMovesItsBot()
	{
		Play.Tactic();
		Play.DropBot(1, 0, 150);
		// Screen (512, 534) is the blue bot at ground (0, 11.72).
		Tap(512, 534);
		Click(Hud + "BotMenu(Clone)/TakeControl");
		Bot bot = Tactics.GetTeam(Bot.Team.Blue)[0];
		Assert.Equal(bot, RolesManager.Instance.GetBotControlledByPlayer(PhotonNetwork.player.ID));

		Click(G + "Top/BtnPlayMode");
		Assert.Equal("Btn_pause", Play.Get<UISprite>(G + "Top/BtnPlayMode/Sprite").spriteName);
		// Play mode puts the walker at the linked bot's z.
		Assert.Equal(bot.transform.position.z, At("PersoMarchage").position.z, 2);
		Assert.False(Shown("PRB_BotsDropElement(Clone)/CHR_Player"));
		Play.Run("wait 0.2");
		// The countdown reads 3 at 0.2 s, 2 at 1.2 s and GO! at 3.2 s.
		Assert.Equal("3", Play.Text(G + "Countdown"));
		Play.Run("wait 1");
		Assert.Equal("2", Play.Text(G + "Countdown"));
		Play.Run("wait 2");
		Assert.Equal("GO!", Play.Text(G + "Countdown"));

		Play.Run("call " + M + "SwitchMode\nframes 1");
		float z = bot.transform.position.z;
		Walk(3);
		Assert.True(bot.transform.position.z > z);
		// Walking now carries the linked bot with the walker.
		Assert.Equal(At("PersoMarchage").position.z, bot.transform.position.z, 3);

		Play.Run("wait 1");
		Assert.Contains("Game switched to play mode!", Play.Text(G + "Chat/TextList"));

		Click(G + "Top/BtnPlayMode");
		Assert.Equal("STOP!", Play.Text(G + "Countdown"));
		// Stopping play mode shows the player marker again.
		Assert.True(Shown("PRB_BotsDropElement(Clone)/CHR_Player"));
	}

	[Fact]
	public void ChatSendsWhatIsTypedToTheList()
	{
		Play.Field();
		Play.Run("set " + G + "Chat/Input UIInput.text Hello team\ncall " + G + "Chat/Input OnSubmit\nframes 1");
		Assert.Contains("Hello team", Play.Text(G + "Chat/TextList"));
		// Submitting empties the input.
		Assert.Equal("", Play.Get<UIInput>(G + "Chat/Input").text);
	}

	[Fact]
	public void ScreenshotIsSavedAndShared()
	{
		Play.Field();
		Play.Run("call " + M + "TakeScreenshot\nframes 3");
		Assert.Contains("screenshot on Facebook", Play.Text(Popups + "YesNoPopup(Clone)/Message"));
		Click(Popups + "YesNoPopup(Clone)/BtnYes");
		Assert.Equal("Screenshot sent", Play.Text(Popups + "ValidationPopup(Clone)/Message"));
		// Single needs the folder to hold no earlier screenshot of this map.
		Assert.Single(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Facebook"), "*Map_Free*.png"));
	}

	[Fact]
	public void SightViewSightLineAndFullScreen()
	{
		Play.Tactic();
		Assert.False(Shown("CamParent/VueJoueur/Sight"));
		Play.Run("call " + M + "ShowHideSightView\nframes 1");
		Assert.True(Shown("CamParent/VueJoueur/Sight"));
		Assert.Equal("Hide view", Play.Text(G + "Sight/BtnSightView"));

		Play.DropBot(1, 0, 150);
		Tap(512, 534);
		// At eye height over the low cover ahead, to full range; looking at ground (30, 0), to the right cover.
		GameObject sight = Engine.Find("PRB_BotsDropElement(Clone)/SightLine");
		// The line runs 100 units straight ahead from the bot at eye height.
		Assert.Contains("[LineRenderer (0,1.6,11.72)-(0,1.6,111.72)]", Host.Print(sight));
		Click(Hud + "BotMenu(Clone)/LookAt");
		// Screen (896, 384) is ground x = 0.75 * 40 = 30, z = 0; the line now ends at x 14.5, cut
		// short by the cover.
		Tap(896, 384);
		Assert.Contains("[LineRenderer (0,1.6,11.72)-(14.5,1.6,", Host.Print(sight));
		Tap(512, 534);
		Click(Hud + "BotMenu(Clone)/Sight");
		// The first Sight click marks the line off; the second enables its renderer again.
		Assert.EndsWith(") off] [SightLine]", Host.Print(sight).Trim());
		Click(Hud + "BotMenu(Clone)/Sight");
		Assert.True(Play.Get<LineRenderer>("PRB_BotsDropElement(Clone)/SightLine").enabled);

		// Printing null gives the screen state, which FullScreen turns from full screen to
		// windowed.
		Assert.StartsWith("screen fullscreen,", Host.Print(null));
		string log = Play.Log("call " + M + "FullScreen\nwait 1.5");
		Assert.StartsWith("screen windowed,", Host.Print(null));
		Assert.DoesNotContain("Error", log);
	}

	[Fact]
	public void BotOnDemandPlacesABlueBotWhereTheWalkerStands()
	{
		Play.Field();
		Play.Run("call " + M + "Genoux\nframes 1");
		// Called directly, not through a script; the two frames that follow let the bot appear.
		RPCManager.GetInstance().BotOnDemand();
		Play.Run("frames 2");
		Bot bot = Assert.Single(Tactics.GetTeam(Bot.Team.Blue));
		Assert.Equal(At("PersoMarchage").position, bot.transform.position);
		// The kneeling set just before gives the bot a crouched posture.
		Assert.Equal(NavMeshAgent_Player.Posture.Crouch, bot.GetPosture());
	}
}
