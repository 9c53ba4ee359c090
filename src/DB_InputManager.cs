/*
 * Turns touch input into per-frame character and camera movement vectors, and relays
 * GestureManager gestures to its own public delegates. Awake stores the static Instance and
 * fetches the GestureManager. OnEnable subscribes to the gestures and reads the sensitivities, and
 * OnDisable unsubscribes. Update reads the joystick and look component that Init creates, so Init
 * must run before the first unlocked frame. While locked, Update leaves the vectors as they are
 * and every relay drops its gesture.
 */
using UnityEngine;

public class DB_InputManager : MonoBehaviour {

	public static DB_InputManager Instance;

	/// <summary>
	/// Set only by Lock and Unlock; it gates both the per-frame vector refresh and every gesture
	/// relay below.
	/// </summary>
	private bool locked = false;

	public GameObject modeleJoystick;
	private Joystick deplacementJoystick;
	private DB_Look_Joystick lookJoystick;

	/// <summary>
	/// Joystick position scaled by the translation sensitivity, rewritten on each unlocked frame
	/// and zeroed by Lock.
	/// </summary>
	public Vector2 deplacementPersonnage = Vector2.zero;
	public Vector2 deplacementCamera = Vector2.zero;

	public GestureManager gestureManager;

	/// <summary>
	/// Click-style delegates receive only the touch's screen position, while the move delegates
	/// receive the whole GestureFinger.
	/// </summary>
	public delegate void ClickEvent(Vector2 _ScreenPosition);
	public ClickEvent onClickDown;
	public ClickEvent onClickUp;
	public ClickEvent onClickStationnary;
	public ClickEvent onDoubleClick;


	public delegate void SimpleMoveEvent(GestureFinger _gesture);
	public SimpleMoveEvent onClickMove;

	public delegate void MultiMoveEvent(GestureFinger[] _gesture);
	public MultiMoveEvent onDualMove;

	public delegate void ZoomEvent(float _delta);
	public ZoomEvent onZoomIn;
	public ZoomEvent onZoomOut;

	public Gyroscopie gyro;

	float sensibilityTranslation;
	float sensibilityRotation;


	void Awake(){
		Instance = this;
		// Awake runs before OnEnable, so gestureManager is already set when OnEnable subscribes to
		// it.
		gestureManager = GestureManager.GetInstance();
	}



	void OnEnable () 
	{
		InitGestureManagerEvents();

		// Sensitivities are reread on each enable, so a PlayerPrefs change takes effect after
		// re-enabling or after an explicit UpdateSensibility call.
		UpdateSensibility();
	}


	void OnDisable()
	{
		ResetGestureManagerEvents();
	}

	/// <summary>
	/// The gyroscope is looked up among the children of _CamParent, then the mobile joysticks are
	/// set up.
	/// </summary>
	public void Init(GameObject _CamParent)
	{
		gyro = _CamParent.GetComponentInChildren<Gyroscopie>();

		InitMobile();
	}

	void InitPc()
	{
	}

	void InitMobile()
	{
		// Each call creates a fresh copy of the joystick prefab, so calling Init twice leaves two
		// joystick objects.
		GameObject obj = Instantiate(modeleJoystick) as GameObject;
		deplacementJoystick = obj.GetComponent<Joystick>();
		// The look joystick must be a component on this same GameObject.
		lookJoystick = transform.GetComponent<DB_Look_Joystick>();
	}


	void Update()
	{
		if(!locked)
		{
			UpdateMobileInput();
		}

	}


	void UpdateMobileInput()
	{
		// For example, a joystick position of (0.5, -1) with a translation sensitivity of 2 gives
		// (1, -2).
		deplacementPersonnage = deplacementJoystick.position * sensibilityTranslation;
		deplacementCamera = lookJoystick.mouvementDoigt * sensibilityRotation;
	}


	void UpdatePcInput()
	{
		deplacementPersonnage = new Vector2(Input.GetAxis("Deplacement_X"), Input.GetAxis("Deplacement_Y")) * sensibilityTranslation;
		deplacementCamera = new Vector2(Input.GetAxis("Rotation_X"), Input.GetAxis("Rotation_Y")) * sensibilityRotation;
	}


	public void DesactiveGyro()
	{
		gyro.DesactiveGyro();
	}

	public void ActiveGyro()
	{
		gyro.ActiveGyro();
	}




#region Initialisation events


	/// <summary>
	/// Every handler added here has a matching removal in ResetGestureManagerEvents, so disable and
	/// enable cycles never stack duplicate subscriptions.
	/// </summary>
	void InitGestureManagerEvents()
	{
		gestureManager.OnSimpleTouchBegin += ClickDown;
		gestureManager.OnSimpleTouchEnd += ClickUp;
		gestureManager.OnSimpleTouchStationnary += ClickStationnary;
		gestureManager.OnSimpleTouchMove += ClickMove;
		gestureManager.OnDoubleTouch += DoubleClick;

		gestureManager.OnDualTouchZoomIn += ZoomIn;
		gestureManager.OnDualTouchZoomOut += ZoomOut;
		gestureManager.OnDualTouchMove += DualClickMove;
	}

	
	void ResetGestureManagerEvents()
	{
		gestureManager.OnSimpleTouchBegin -= ClickDown;
		gestureManager.OnSimpleTouchEnd -= ClickUp;
		gestureManager.OnSimpleTouchStationnary -= ClickStationnary;
		gestureManager.OnSimpleTouchMove -= ClickMove;
		gestureManager.OnDoubleTouch -= DoubleClick;

		gestureManager.OnDualTouchZoomIn -= ZoomIn;
		gestureManager.OnDualTouchZoomOut -= ZoomOut;
		gestureManager.OnDualTouchMove -= DualClickMove;
	}


	/// <summary>
	/// Each relay follows the same pattern: it drops the event while locked and skips the call when
	/// nothing is subscribed.
	/// </summary>
	void ClickDown(GestureFinger _touch)
	{
		if(!locked)
		{
			if(onClickDown != null){
				onClickDown(_touch.position);
			}
		}
	}


	void ClickUp(GestureFinger _touch)
	{
		if(!locked)
		{
			if(onClickUp != null){
				onClickUp(_touch.position);
			}
		}
	}


	void ClickStationnary(GestureFinger _touch)
	{
		if(!locked)
		{
			if(onClickStationnary != null){
				onClickStationnary(_touch.position);
			}
		}
	}


	void ClickMove(GestureFinger _touch)
	{
		if(!locked)
		{
			if(onClickMove != null){
				onClickMove(_touch);
			}
		}
	}


	void DualClickMove(GestureFinger[] _touches)
	{
		if(!locked)
		{
			if(onDualMove != null){
				onDualMove(_touches);
			}
		}
	}


	void DoubleClick(GestureFinger _touch)
	{
		if(!locked)
		{
			if(onDoubleClick != null){
				onDoubleClick(_touch.position);
			}
		}
	}


	void ZoomIn(float _delta)
	{
		if(!locked)
		{
			if(onZoomIn != null){
				onZoomIn(_delta);
			}
		}
	}


	void ZoomOut(float _delta)
	{
		if(!locked)
		{
			if(onZoomOut != null){
				onZoomOut(_delta);
			}
		}
	}

	
	#endregion





	public float GetTranslationSensibility()
	{
		return sensibilityTranslation;
	}


	public float GetRotationSensibility()
	{
		return sensibilityRotation;
	}

	public void UpdateSensibility()
	{
		// The default of 1 applies when the key was never saved, which leaves the input unscaled.
		sensibilityTranslation = PlayerPrefs.GetFloat("SensibiliteTranslation", 1);
		sensibilityRotation = PlayerPrefs.GetFloat("SensibiliteRotation", 1);
	}


	public void ShowJoystick(){
		deplacementJoystick.Enable();
	}


	public void HideJoystick(){
		deplacementJoystick.Disable();
	}


	public void Lock(){
		locked = true;
		
		// Update stops rewriting these vectors while locked, so without this reset the last
		// frame's movement would keep being read.
		deplacementPersonnage = Vector2.zero;
		deplacementCamera = Vector2.zero;
	}

	
	public void Unlock(){
		locked = false;
	}



}
