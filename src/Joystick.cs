using UnityEngine;


public class Boundary
{
	public Vector2 min = Vector2.zero;
	public Vector2 max = Vector2.zero;
}


/// <summary>
/// Either a touchpad, where position comes from drag distance since touchdown inside touchZone, or
/// a thumb stick whose graphic follows the finger. Output is in [-1, 1] on each axis.
/// </summary>
public class Joystick : MonoBehaviour
{
	
	static private Joystick[] joysticks;					// A static collection of all joysticks
	static private bool enumeratedJoysticks = false;
	static private float tapTimeDelta = 0.3f;

	bool activated;

	public bool touchPad = true;							// Is this a TouchPad?
	public GameObject fondJoystickModel;
	public GameObject fondJoystick;
	Rect zoneActivation;					// Activation area for TouchPad
	public Rect touchZone;					// Activation area for TouchPad

	public Vector2 deadZone = Vector2.zero;					// Control when position is output
	public bool normalize = false;							// Normalize output after the dead-zone?
	public Vector2 position;								// [-1, 1] in x,y
	public int tapCount;										// Current tap count

	public int lastFingerId = -1;							// Finger last used for this joystick
	float tapTimeWindow = 0;								// How much time there is left for a tap to occur
	Vector2 fingerDownPos;									// Touch position when finger starts
	float fingerDownTime;									// Time touch  started
	
	float firstDeltaTime = 0.5f;							// Control how quickly TouchPad cursor moves
	
	GUITexture gui;											// Joystick graphic
	Rect defaultRect;										// Joystick graphic area
	Boundary guiBoundary = new Boundary();					// Boundary for joystick graphic
	Vector2 guiTouchOffset = new Vector2();					// Offset to apply to touch input
	Vector2 guiCenter = new Vector2();						// Center of joystick


	
	Vector3 positionTemp;
	Vector3 viewPortTemp;


#region Events

	void Awake()
	{
		zoneActivation = new Rect(Screen.width * 0.073f,Screen.height * 0.11f, Screen.width * 0.42f, Screen.height * 0.25f);

		gui = GetComponent<GUITexture>();
		// A new joystick (as in a reloaded scene) makes the list be gathered again.
		enumeratedJoysticks = false;
	}
	
	
	void Start()
	{
		gui = GetComponent<GUITexture>();
		
		// Cache the default values
		defaultRect = gui.pixelInset;
		// Both sides use Screen.width so the graphic stays square, with size and offset scaling
		// with the screen.
		defaultRect.width = Screen.width * 0.09f;
		defaultRect.height = Screen.width * 0.09f;
		defaultRect.x += Screen.width * 0.2f;
		defaultRect.y += Screen.height * 0.24f;

		// Anchors the pixel inset at the screen's lower-left, so defaultRect reads as screen
		// pixels.
		transform.position = new Vector3(0,0, transform.position.z);

		if (touchPad)
		{
			// If a texture has been assigned, then use the rect ferom the gui as our touchZone
			if (gui.texture){
				touchZone = defaultRect;
			}
			
		} 
		else
		{
			// Half the graphic size; touches are shifted by it so the graphic centres on the
			// finger.
			guiTouchOffset = new Vector2(defaultRect.width * 0.5f, defaultRect.height * 0.5f);

			guiCenter.x = defaultRect.x + guiTouchOffset.x;
			guiCenter.y = defaultRect.y + guiTouchOffset.y;
			
			// The maximum bounds of the thumb stick.
			guiBoundary.min.x = defaultRect.x - guiTouchOffset.x;
			guiBoundary.max.x = defaultRect.x + guiTouchOffset.x;
			guiBoundary.min.y = defaultRect.y - guiTouchOffset.y;
			guiBoundary.max.y = defaultRect.y + guiTouchOffset.y;
		}
	}


	public void Enable()
	{
		gameObject.SetActive(true);
		enumeratedJoysticks = false;
	}


	public void Disable()
	{
		gameObject.SetActive(false);
		enumeratedJoysticks = false;
	}

	
	public void ResetJoystick()
	{
		// Release the finger control and set the joystick back to the default position
		gui.pixelInset = defaultRect;
		lastFingerId = -1;
		position = Vector2.zero;
		fingerDownPos = Vector2.zero;
		
		// A released touchpad fades almost out; a latched one is shown at 0.15 alpha.
		if (touchPad){
			Color col = gui.color;
			col.a = 0.025F;
			gui.color = col;
		}
	}
	

	bool IsFingerDown ()
	{
		return (lastFingerId != -1);
	}

	
	/// <summary>
	/// Called by other joysticks when they latch a finger, so two sticks never follow the same
	/// finger.
	/// </summary>
	void LatchedFinger (int fingerId)
	{
		// If another joystick has latched this finger, then we must release it
		if (lastFingerId == fingerId)
		{
			ResetJoystick();
		}
	}

#endregion
	
	void Update ()
	{
		int i = 0;
		int touchCount  = 0;
		
		// The joystick list is gathered once and rebuilt only after the flag is cleared.
		if (!enumeratedJoysticks)
		{
			// Collect all joysticks in the game, so we can relay finger latching messages
			joysticks = FindObjectsOfType(typeof(Joystick)) as Joystick[];
			enumeratedJoysticks = true;
		}
		
		touchCount  = Input.touchCount;
		
		// Decrement the tap time window while active
		if (tapTimeWindow > 0)
		{
			tapTimeWindow -= Time.deltaTime;
		}
		else{
			// Once the window runs out, the tap count falls back to 0.
			tapCount = 0;
		}
		
		if (touchCount == 0) {
			// With no touch at all, the stick recentres every frame.
			ResetJoystick();
		}
		else
		{
		for(i = 0; i < touchCount; i ++)
		{
			Touch touch = Input.GetTouch(i);
			
			// Compute the offset in video to apply to Input.GetTouch
			Vector2 guiTouchPos = touch.position - guiTouchOffset;
			
			bool shouldLatchFinger = false;
			if (touchPad)
			{
				if (touchZone.Contains(touch.position)){
					shouldLatchFinger = true;
				} 

			}
			else if (gui.HitTest(touch.position)){
				shouldLatchFinger = true;
			} 
				
			
			if (shouldLatchFinger)
			{
				// Latch the finger if this is a new touch
				if (lastFingerId == -1 || lastFingerId != touch.fingerId)
				{
					if (touchPad)
					{
						Color col = gui.color;
						col.a = 0.15F;
						gui.color = col;
						
						lastFingerId = touch.fingerId;
						fingerDownPos = touch.position;
						fingerDownTime = Time.time;
					}
					
					lastFingerId = touch.fingerId;	
					
					// Accumulate taps if it is within the time window
					if (this.tapTimeWindow > 0){
						this.tapCount++;
					}
					else{
						this.tapCount = 1;
						this.tapTimeWindow = tapTimeDelta;
					}

					foreach (Joystick j in joysticks)
					{	
						if (j != this ){
							j.LatchedFinger(touch.fingerId);
						}
					}
				}
			}
			
			if (lastFingerId == touch.fingerId)
			{
				// Override the tap count with what the iPhone SDK reports if it is greater
				// This is a workaround, since the iPhone SDK does not currently track taps
				// for multiple touches
				if (touch.tapCount > tapCount){
					tapCount = touch.tapCount;
				}
				
				if (touchPad)
				{
					// For a touchpad, let's just set the position directly based on distance from initial touchdown
					position.x = Mathf.Clamp((touch.position.x - fingerDownPos.x) / (touchZone.width / 2), -1, 1);
					position.y = Mathf.Clamp((touch.position.y - fingerDownPos.y) / (touchZone.height / 2), -1, 1);
				}
				else
				{
					// Change the location of the joystick graphic to match where the touch is
					Rect r = gui.pixelInset;
					r.x = Mathf.Clamp(guiTouchPos.x, guiBoundary.min.x, guiBoundary.max.x);
					r.y = Mathf.Clamp(guiTouchPos.y, guiBoundary.min.y, guiBoundary.max.y);
					gui.pixelInset = r;
				}
				
				// Check for finger lift
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled){
					ResetJoystick();
				}
			}
		}
		}
		if (!touchPad)
		{
			// Compute the final value as a vector
			position.x = (gui.pixelInset.x + guiTouchOffset.x - guiCenter.x) / guiTouchOffset.x;
			position.y = (gui.pixelInset.y + guiTouchOffset.y - guiCenter.y) / guiTouchOffset.y;
		}
		
		// Handle the dead zone and normalize
		float absoluteX = Mathf.Abs(position.x);
		float absoluteY = Mathf.Abs(position.y);
		
		// Keep deadZone below 1, since normalize divides by 1 - deadZone. With 0.2 and |x| = 0.6
		// the output is (0.6 - 0.2) / 0.8 = 0.5.
		if (absoluteX < deadZone.x)
		{
			// Report the joystick as being at the center if it is within the dead zone
			position.x = 0;
		}
		else if (normalize)
		{
			// Rescale the output after taking the dead zone into account
			position.x = Mathf.Sign(position.x) * (absoluteX - deadZone.x) / (1 - deadZone.x);
		}
		
		if (absoluteY < deadZone.y)
		{
			// Report the joystick as being at the center if it is within the dead zone
			position.y = 0;
		}
		else if (normalize)
		{
			// Rescale the output after taking the dead zone into account
			position.y = Mathf.Sign(position.y) * (absoluteY - deadZone.y) / (1 - deadZone.y);
		}
	}
	
	public void Destroy()
	{
		// The background object is not a child, so it is destroyed separately.
		Destroy(fondJoystick);
		Destroy(this.gameObject);
		enumeratedJoysticks = false;
	}
}
