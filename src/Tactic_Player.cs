/*
 * Runs the top-down tactical view: an orthographic camera moved by two-finger drags and zoomed
 * within limits, with tap, double-tap and hold gestures turned by raycasts into menus, label
 * changes, player moves or position mode. It also keeps per-team lists of bots and a list of
 * labels spawned over Photon. Init must run once, after Awake: it fetches the shared managers,
 * starts with the mode off, creates the Blue and Red lists and subscribes to the input events,
 * which OnDisable unsubscribes. The actionAlreadyDone flag is cleared on each press and set by
 * drags, zooms and holds, so the release and double-tap handlers don't act on the same gesture.
 * The lists are filled and emptied by BotAdded, BotDeleted, LabelAdded and LabelDeleted, not by
 * the spawn methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tactic_Player : MonoBehaviour 
{
	public string paramsCameraDeplacement = "------- Cam deplacement -------";
	public float orthoSizeMin = 3;
	public float orthoSizeMax = 50;

	public float vitesseTranslation = 1;
	public float vitesseZoom = 100;

	public string paramsPlayerDeplacement = "------- Player deplacement -------";
	public float vitesseRotation = 20;

	public string paramsBots = "------- Bots -------";
	public int maxTeamBotsNumber = 5;
	public string paramsLabels = "------- Labels -------";
	public int maxLabelsNumber = 14;

	private MarchageGUI _GUI;

	private CharacterController _Controller;
	private DB_InputManager _Inputs;
	private Camera TacticCamera;
	private AudioListener TacticAudio;
	private NetworkedPlayer netPlayer;
	private NavMeshAgent_Player FPSPlayer;

	/// <summary>
	/// Set once the current press has become a drag, zoom or hold; checked on release, double tap
	/// and hold.
	/// </summary>
	private bool actionAlreadyDone;
	private bool eventsInitialized = false;
	private bool activated = false;
	/// <summary>
	/// Written by MoveCamera, then used and zeroed by UpdateTacticMovement on the next update while
	/// the mode is active.
	/// </summary>
	private Vector3 directionDeplacement;

	/// <summary>
	/// Maps each Bot.Team to a List&lt;Bot&gt;; InitTeamsHashtable fills it with Blue and Red.
	/// </summary>
	private Hashtable teams = new Hashtable();
	private List<DropElement> labelsList = new List<DropElement>();

	/// <summary>
	/// Reports a bot's team and its number within that team.
	/// </summary>
	public delegate void BotEvent(Bot.Team _team, int _teamNumber);
	public BotEvent OnBotAdded;
	public BotEvent OnBotDeleted;

	void Awake()
	{
		_Controller = transform.GetComponent<CharacterController>();
		TacticCamera = transform.GetComponentInChildren<Camera>();
		TacticAudio = transform.GetComponentInChildren<AudioListener>();

		// The inspector value is scaled once per instance here, so a speed of 1 becomes 4.
		vitesseTranslation *= 4;
	}

	public void Init()
	{
		// Turns off physics collisions between the Player and Couvert layers for the whole scene.
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Couvert"));
		_GUI = MarchageGUI.Instance;
		_Inputs = DB_InputManager.Instance;
		FPSPlayer = MarchageManager.Instance.GetFPSPlayer();
		netPlayer = FPSPlayer.GetComponent<NetworkedPlayer>();
		// Needs the camera and listener cached in Awake.
		DesactiveTacticMode();

		// Hashtable.Add throws on a duplicate key, so a second Init call would fail here.
		InitTeamsHashtable();
		InitEvents();
	}

	private void InitEvents()
	{
		_Inputs.gestureManager.VerifyFingerPosition += ScreenPositionIsValid;
		_Inputs.onClickDown += SimpleClickStart;
		_Inputs.onZoomIn += Zoom;
		_Inputs.onZoomOut += Zoom;
		_Inputs.onClickUp += SimpleClickEnd;
		_Inputs.onDualMove += MoveCamera;
		_Inputs.onDoubleClick += DoubleClick;
		_Inputs.onClickStationnary += StationnaryClick;

		eventsInitialized = true;
	}

	private void InitTeamsHashtable()
	{
		teams.Add(Bot.Team.Blue, new List<Bot>());
		teams.Add(Bot.Team.Red, new List<Bot>());
	}

	void OnDisable()
	{
		// Skips unsubscribing when Init never ran, since _Inputs would still be unset.
		if(eventsInitialized)
		{
			_Inputs.gestureManager.VerifyFingerPosition -= ScreenPositionIsValid;
			_Inputs.onClickDown -= SimpleClickStart;
			_Inputs.onZoomIn -= Zoom;
			_Inputs.onZoomOut -= Zoom;
			_Inputs.onClickUp -= SimpleClickEnd;
			_Inputs.onDualMove -= MoveCamera;
			_Inputs.onDoubleClick -= DoubleClick;
			_Inputs.onClickStationnary -= StationnaryClick;
			
			eventsInitialized = false;
		}
	}

	// ------------------------------------------- Activate / Desactivate -------------------------------------------

	public void ActiveTacticMode()
	{
		activated = true;
		TacticCamera.enabled = true;
		TacticAudio.enabled = true;
	}

	public void DesactiveTacticMode()
	{
		activated = false;
		TacticCamera.enabled = false;
		TacticAudio.enabled = false;
	}

	public bool IsActivated()
	{
		return activated;
	}

	// ------------------------------------------- Updates -------------------------------------------

	void Update () 
	{
		if(activated && !MarchageManager.Instance.IsInPause())
		{
			UpdateTacticMovement();

			// Keeps the first-person camera facing the same way as the player while the tactical
			// view is in use.
			FPSPlayer.GetFPSCamera().transform.forward = FPSPlayer.transform.forward;
		}
	}

	public bool ScreenPositionIsValid(Vector3 _screenPosition)
	{
		// Lets the gesture manager ignore touches that land on GUI.
		return !_GUI.IsThereGUIAtScreenPos(_screenPosition);
	}

	private void UpdateTacticMovement()
	{
		Vector3 movement = directionDeplacement * vitesseTranslation;
		// Clearing after use makes one drag event move the view once, not on every later frame.
		directionDeplacement = Vector2.zero;

		_Controller.Move(movement);
	}

	// ------------------------------------------- Events -------------------------------------------

	private void SimpleClickStart(Vector2 _screenPosition)
	{
		actionAlreadyDone = false;
	}

	private void MoveCamera(GestureFinger[] _fingers)
	{
		// Averages the two fingers' movement; fingers moving by (10, 0) and (20, 0) give (15, 0).
		Vector2 deltaPos = (_fingers[0].deltaPosition + _fingers[1].deltaPosition) / 2;

		// Negated so the view moves against the finger direction, along this object's forward and
		// right axes, scaled by the input sensitivity.
		directionDeplacement = -(transform.forward * deltaPos.y + transform.right * deltaPos.x) * _Inputs.GetTranslationSensibility();
		
		actionAlreadyDone = true;
	}

	private void Zoom(float _delta)
	{
		if(!MarchageManager.Instance.IsBotMenuOpen() && !MarchageManager.Instance.IsSelectionModeActive() && _delta != 0)
		{
			// A positive delta shrinks the orthographic size, zooming in; with size 4, delta 1,
			// vitesseZoom 100 and a 0.02 s frame, the size drops to 2 and the default minimum
			// clamps it back to 3.
			TacticCamera.orthographicSize -= _delta * vitesseZoom * Time.deltaTime;
			TacticCamera.orthographicSize = Mathf.Clamp(TacticCamera.orthographicSize, orthoSizeMin, orthoSizeMax);
			
			actionAlreadyDone = true;
		}
	}

	private void SimpleClickEnd(Vector2 _screenPosition)
	{
		// A tap acts only when tactical mode is on, the press was not a drag, zoom or hold, and no
		// drag mode, selection mode or bot menu is active.
		if(activated && !actionAlreadyDone && !_GUI.IsDragableModeActive() && !MarchageManager.Instance.IsSelectionModeActive() && !MarchageManager.Instance.IsBotMenuOpen())
		{
			Ray ray = TacticCamera.ScreenPointToRay(_screenPosition);
			// One bit per layer, so the ray can hit either layer within 1000 units and nothing
			// else.
			int layerMask = (1 << LayerMask.NameToLayer("DropElement")) | (1 << LayerMask.NameToLayer("BoudinLabel"));
			RaycastHit hit;

			if (Physics.Raycast(ray, out hit, 1000, layerMask)) 
			{
				// Opening an element menu and changing a label are limited to the master client.
				if(hit.transform.gameObject.layer == LayerMask.NameToLayer("DropElement") && PhotonNetwork.isMasterClient)
				{
					hit.transform.root.GetComponentInChildren<DropElement>().ShowMenu();
				}
				else if(hit.transform.gameObject.layer == LayerMask.NameToLayer("BoudinLabel") && PhotonNetwork.isMasterClient && !MarchageManager.Instance.IsBotMenuOpen())
				{
					hit.transform.root.GetComponentInChildren<BoudinLabel>().ChangeLabel();
				}
			}
		}
	}

	private void DoubleClick(Vector2 _screenPosition)
	{
		if(activated && !actionAlreadyDone && !_GUI.IsDragableModeActive() && !MarchageManager.Instance.IsSelectionModeActive() && !MarchageManager.Instance.IsBotMenuOpen())
		{
			Ray ray = TacticCamera.ScreenPointToRay(_screenPosition);
			int layerMask = (1 << LayerMask.NameToLayer("Ground")) | (1 << LayerMask.NameToLayer("DropElement")) | (1 << LayerMask.NameToLayer("BoudinLabel"));
			RaycastHit hit;

			if (Physics.Raycast(ray, out hit, 1000, layerMask)) 
			{
				if(hit.transform.gameObject.layer == LayerMask.NameToLayer("Ground") && !MarchageManager.Instance.IsBotMenuOpen())
				{
					Vector3 destination = hit.point;
					// Keeps the hit's horizontal position but takes the height from the hit
					// object's transform, not from the contact point.
					destination.y = hit.transform.position.y;

					FPSPlayer.GoToDestination(destination);

				}
			}
		}
	}

	private void StationnaryClick(Vector2 _screenPosition)
	{
		Debug.Log("Stationnary");
		if(activated && !actionAlreadyDone && !_GUI.IsDragableModeActive() && !MarchageManager.Instance.IsSelectionModeActive() && !MarchageManager.Instance.IsBotMenuOpen())
		{
			Ray ray = TacticCamera.ScreenPointToRay(_screenPosition);
			int layerMask = 1 << LayerMask.NameToLayer("DropElement");
			RaycastHit hit;
			
			if (Physics.Raycast(ray, out hit, 1000, layerMask)) 
			{
				// Reads DropElement from the root object itself, whereas the tap handler searches
				// its children.
				DropElement element = hit.transform.root.GetComponent<DropElement>();
				element.ActivePositionMode();
				// Marks the gesture as used, so its release does not also run the tap handler.
				actionAlreadyDone = true;
			}
		}
	}

	public RaycastHit GetSphereCastGroundPosition(Vector3 _screenPosition, float radius, int _layerMask)
	{
		Ray ray = TacticCamera.ScreenPointToRay(_screenPosition);
		RaycastHit hit;
		// When nothing is hit, the returned RaycastHit stays default with a null transform, which
		// is what callers test.
		Physics.SphereCast(ray, radius, out hit, 1000, _layerMask);
		
		return hit;
	}

	public void RotateFPSPlayerRight()
	{
		// The turn is vitesseRotation scaled by the frame time, so calling it every frame gives a
		// steady rate.
		FPSPlayer.RotateAroundY(vitesseRotation * Time.deltaTime);
	}

	public void RotateFPSPlayerLeft()
	{
		FPSPlayer.RotateAroundY(-vitesseRotation * Time.deltaTime);
	}

	public Camera GetTacticCamera()
	{
		return TacticCamera;
	}

	public bool IsOverSafeGround(Vector3 _screenPos)
	{
		// True only when the first thing under a 0.5-radius sphere is Ground; cover or a bot in
		// the way gives false.
		RaycastHit hit = GetSphereCastGroundPosition(_screenPos, 0.5f, 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("Couvert") | 1 << LayerMask.NameToLayer("Bots"));
		if(hit.transform != null && hit.transform.gameObject.layer == LayerMask.NameToLayer("Ground"))
		{
			return true;
		}

		return false;
	}

	public bool IsOverBot(Vector3 _screenPos)
	{
		RaycastHit hit = GetSphereCastGroundPosition(_screenPos, 0.5f, 1 << LayerMask.NameToLayer("DropElement"));
		if(hit.transform != null)
		{
			Bot hitBot = hit.transform.GetComponent<Bot>();
			// Only Blue bots count; other drop elements and Red bots give false.
			if(hitBot != null && hitBot.GetTeam() == Bot.Team.Blue)
			{
				return true;
			}
		}
		
		return false;
	}

	public void TogglePlayMode()
	{
		// Only the master client can toggle play mode.
		if(PhotonNetwork.isMasterClient)
		{
			netPlayer.TogglePlayMode();
		}
	}

	public bool IsPlayModeActive()
	{
		return netPlayer.IsPlayModeActive();
	}

	//--------------------------------------------- BOTS MANAGEMENT -------------------------------------------

	public Bot GenerateBotFromNGUIButtonPositionForTeam(Vector3 _screenPos, Bot.Team _team)
	{
		// Returns null when the point is over GUI, when the team already has maxTeamBotsNumber
		// bots, or when the ground check fails.
		if(!_GUI.IsThereGUIAtScreenPos(_screenPos) && GetNumberOfBotsInTeam(_team) < maxTeamBotsNumber)
		{
			RaycastHit hit = GetSphereCastGroundPosition(_screenPos, 0.5f, 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("Couvert") | 1 << LayerMask.NameToLayer("Bots"));
			if(hit.transform != null && hit.transform.gameObject.layer == LayerMask.NameToLayer("Ground"))
			{
				// Takes the lowest free number, so after bot 2 of a team is removed, the next bot
				// of that team reuses 2.
				int unusedNumber = GetUnusedTeamNumberInTeam(_team);
				return 
					GenerateBot(hit.point, Quaternion.identity, _team, unusedNumber);
			}
		}
		
		return null;
	}

	public Bot GenerateBot(Vector3 _position, Quaternion _rotation, Bot.Team _team, int _teamNumber)
	{
		GameObject newBotGo = PhotonNetwork.Instantiate("Prefabs/Marchage/Elements/PRB_BotsDropElement", _position, _rotation, 0);
		Bot newBot = newBotGo.GetComponent<Bot>();
		// Buffered, so players who join later also run Init; the team is sent as an int. The bot
		// joins its team list only when BotAdded is called.
		newBot.GetComponent<PhotonView>().RPC("Init",PhotonTargets.AllBuffered, (int)_team, _teamNumber);

		return newBot;
	}

	public void ClearAllBots()
	{
		foreach(Bot.Team key in teams.Keys)
		{
			ClearTeam(key);
		}
	}

	public void ClearTeam(Bot.Team _team)
	{
		List<Bot> list = teams[_team] as List<Bot>;

		for (int i = 0; i < list.Count; i++) 
		{
			// Each bot deletes itself through its own OnValidationDelete.
			list[i].OnValidationDelete(null);
		}
	}
	
	public void BotAdded(Bot _bot)
	{
		List<Bot> list = teams[_bot.GetTeam()] as List<Bot>;
		list.Add(_bot);
		if(PhotonNetwork.isMasterClient)
		{
			// Only the master client announces the bot in chat.
			PhotonChat.Instance.SendChatMessage(_bot.GetTeam() + " team bot number " + _bot.GetTeamNumber() + " joins the field", PhotonChat.TypeMessage.PositiveEvent);
		}

		if(OnBotAdded != null)
		{
			OnBotAdded(_bot.GetTeam(), _bot.GetTeamNumber());
		}
	}

	public void BotDeleted(DropElement _bot)
	{
		// The DropElement passed in must carry a Bot component, which gives the team and number
		// used below.
		Bot deletingBot = _bot.gameObject.GetComponent<Bot>();

		List<Bot> list = teams[deletingBot.GetTeam()] as List<Bot>;
		list.Remove(deletingBot);

		// RolesManager receives only the team number, not the team.
		RolesManager.Instance.DissociateBot(deletingBot.GetTeamNumber());

		if(PhotonNetwork.isMasterClient)
		{
			PhotonChat.Instance.SendChatMessage(deletingBot.GetTeam() + " team bot number " + deletingBot.GetTeamNumber() + " left the field.", PhotonChat.TypeMessage.NegativeEvent);
		}

		if(OnBotDeleted != null)
		{
			OnBotDeleted(deletingBot.GetTeam(), deletingBot.GetTeamNumber());
		}
	}

	public int GetNumberOfBotsInTeam(Bot.Team _team)
	{
		List<Bot> list = teams[_team] as List<Bot>;
		return list.Count;
	}

	public int GetUnusedTeamNumberInTeam(Bot.Team _team)
	{
		Hashtable nbs = new Hashtable();

		// Marks numbers 1 to maxTeamBotsNumber as free; with the default 5 and bots numbered 1, 2
		// and 4, the first free key found is 3, and -1 means every number is taken.
		for (int i = 1; i < maxTeamBotsNumber + 1; i++)
		{
			nbs.Add(i, false);
		}

		List<Bot> list = teams[_team] as List<Bot>;
		for (int i = 0; i < list.Count; i++) 
		{
			Bot bot = list[i];
			nbs[bot.GetTeamNumber()] = true;
		}

		for (int key = 1; key < maxTeamBotsNumber + 1; key++)
		{
			if(!(bool)nbs[key])
				return key;
		}

		return -1;
	}

	public Hashtable GetTeams()
	{
		// Returns the live table, so callers see and can change the same lists this class uses.
		return teams;
	}

	public List<Bot> GetTeam(Bot.Team team)
	{
		return teams[team] as List<Bot>;
	}

	public int GetBotsCount()
	{
		int count = 0;
		foreach(Bot.Team key in teams.Keys)
		{
			List<Bot> list = teams[key] as List<Bot>;
			count += list.Count;
		}

		return count;
	}

	public Bot GetBotWithTeamIDInTeam(Bot.Team _team, int _ID)
	{
		List<Bot> list = GetTeam(_team);

		for (int i = 0; i < list.Count; i++)
		{
			if(list[i].GetTeamNumber() == _ID)
			{
				return list[i];
			}
		}

		// Returns null when no bot in the team has that number.
		return null;
	}

	// ------------------------------------------- Labels -------------------------------------------

	public DropElement GenerateLabelFromNGUIButtonPosition(Vector3 _screenPos)
	{
		// Uses the same checks as bot creation, with the cap maxLabelsNumber (14 by default) on
		// labels already registered.
		if(!_GUI.IsThereGUIAtScreenPos(_screenPos) && labelsList.Count < maxLabelsNumber)
		{
			RaycastHit hit = GetSphereCastGroundPosition(_screenPos, 0.5f, 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("Couvert") | 1 << LayerMask.NameToLayer("Bots"));
			if(hit.transform != null && hit.transform.gameObject.layer == LayerMask.NameToLayer("Ground"))
			{
				return GenerateLabel(hit.point, Quaternion.identity);
			}
		}
	
		return null;
	}

	public DropElement GenerateLabel(Vector3 _position, Quaternion _rotation)
	{
		GameObject newLabelGo = PhotonNetwork.Instantiate("Prefabs/Marchage/Elements/LabelDropElement", _position, _rotation, 0);
		DropElement newLabel = newLabelGo.GetComponent<DropElement>();
		// Buffered Init with no arguments; the label enters labelsList only when LabelAdded is
		// called.
		newLabel.GetComponent<PhotonView>().RPC("Init",PhotonTargets.AllBuffered);
		
		return newLabel;
	}

	public void ClearAllLabels()
	{
		foreach(DropElement label in labelsList)
		{
			label.Delete();
		}
	}
	
	public void LabelAdded(DropElement _label)
	{
		labelsList.Add(_label);
	}
	
	public void LabelDeleted(DropElement _label)
	{
		labelsList.Remove(_label);
	}
	
	public List<DropElement> GetLabelsList()
	{
		return labelsList;
	}

	public void ShowLabels()
	{
		// Shows the placed labels, then the labels of Blue and Red bots.
		for (int i = 0; i < labelsList.Count; i++) 
		{
			labelsList[i].ShowLabel();
		}

		List<Bot> list = GetTeam(Bot.Team.Blue);
		for (int i = 0; i < list.Count; i++)
		{
			list[i].ShowLabel();
		}

		list = GetTeam(Bot.Team.Red);
		for (int i = 0; i < list.Count; i++)
		{
			list[i].ShowLabel();
		}
	}

	public void HideLabels()
	{
		// Hides the same set that ShowLabels shows, in the same order.
		for (int i = 0; i < labelsList.Count; i++) 
		{
			labelsList[i].HideLabel();
		}

		List<Bot> list = GetTeam(Bot.Team.Blue);
		for (int i = 0; i < list.Count; i++)
		{
			list[i].HideLabel();
		}
		
		list = GetTeam(Bot.Team.Red);
		for (int i = 0; i < list.Count; i++)
		{
			list[i].HideLabel();
		}
	}

}
