using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Each frame, sorts touches into began, moved, stationary and ended lists and groups them into
/// GestureAction entries of one or two fingers. It then raises the matching delegates, each only
/// when it has a listener.
/// </summary>
public class GestureManager : MonoBehaviour {

	//singleton
	static private GestureManager Instance;

	/// <summary>
	/// When true, VerifyFingerPosition must be assigned, or invoking the null delegate throws.
	/// Rejected touches are left out of every list for that frame; a finger that lifts is never
	/// rejected, so an action that began in a valid place still ends.
	/// </summary>
	public bool verifyIfFingerPositionIsValid;
	public ValidPositionDelegate VerifyFingerPosition;
	public SingleTouchDelegate OnSimpleTouchBegin , OnSimpleTouchMove , OnSimpleTouchStationnary , OnSimpleTouchEnd , OnDoubleTouch;
	public DualTouchDelegate OnDualTouchBegin , OnDualTouchMove , OnDualTouchStationnary , OnDualTouchEnd;
	public FloatDelegate OnDualTouchZoomIn , OnDualTouchZoomOut;

	/// <summary>
	/// A second finger landing within this many seconds of a lone single-touch action joins it as a
	/// dual touch instead of starting its own action.
	/// </summary>
	public float dualTouchInterval = 0.3f;
	public float doubletapIntervalTime = 0.4f;
	public float stationnaryDelay = 0.5f;
	public float deltaZoomDetection = 0.25f;

	private List<Touch> touchingFingers = new List<Touch>();
	private List<Touch> movingFingers  = new List<Touch>();
	private List<Touch> stationnaryFingers  = new List<Touch>();
	private List<Touch> endingFingers  = new List<Touch>();

	private	List<GestureAction> actionList = new List<GestureAction>();

	private int nbrTaps = 0;
	private float lastMultitapTime;
	private float lastMouseUpdate = 0;

	public enum Gesture{ZoomIn,ZoomOut,Move,Stationnary};

	/// <summary>
	/// Awake sets Instance during Instantiate, so the assignment below points to the same
	/// component. The prefab must sit at Resources/Gesture/GestureManager.
	/// </summary>
	public static GestureManager GetInstance(){
		//new instance
		if(Instance==null){
			//create instance
			var newGestureManager = Instantiate(Resources.Load("Gesture/GestureManager")) as GameObject;
			newGestureManager.name = "GestureManager";
			Instance = newGestureManager.GetComponent<GestureManager>();
		}
		return Instance;
	}

	/// <summary>
	/// The last instance to wake becomes the singleton. Earlier ones are not removed.
	/// </summary>
	void Awake () {
		Instance = this;
	}

	void Update () {
		//update tactil gestures
		UpdateTactileGesture();
	}

	//..PC GESTURES
	private void UpdatePCGesture(){
		//on mouse begin
		if( (!verifyIfFingerPositionIsValid) || (verifyIfFingerPositionIsValid && VerifyFingerPosition(Input.mousePosition) ) ){
			if(Input.GetButtonDown("Fire1")){
				var newFinger = new GestureFinger();
				newFinger.fingerId = 1;
				newFinger.position = Input.mousePosition;

				//check double
				CheckDoubleTap(newFinger);

				//sendEvent
				if(OnSimpleTouchBegin!=null){
					OnSimpleTouchBegin(newFinger);
				}

				lastMouseUpdate = Time.fixedTime;

			}else if(Input.GetButtonDown("Fire2")){
				//sendEvent
				if(OnDualTouchBegin!=null){
					var newFinger1 = new GestureFinger();
					newFinger1.fingerId = 1;
					newFinger1.position = Input.mousePosition;

					var newFinger2 = new GestureFinger();
					newFinger2.fingerId = 2;
					newFinger2.position = Input.mousePosition;

					OnDualTouchBegin(new GestureFinger[2]{newFinger1,newFinger2});

					lastMouseUpdate = Time.fixedTime;
				}

			}else if(Input.GetButton("Fire1")){
				var deltaMove = new Vector2(Input.GetAxis("Rotation_X"),Input.GetAxis("Rotation_Y"));
				var newFinger = new GestureFinger();
				newFinger.fingerId = 1;
				newFinger.position = Input.mousePosition;
				newFinger.deltaPosition = deltaMove;

				if(deltaMove.magnitude < 0.05f){
					if(lastMouseUpdate + stationnaryDelay <= Time.fixedTime ){

						if(OnSimpleTouchStationnary!=null){
							OnSimpleTouchStationnary(newFinger);
						}

						lastMouseUpdate = Time.fixedTime;
					}
				}else{
					if(OnSimpleTouchMove!=null){
						OnSimpleTouchMove(newFinger);
					}

					lastMouseUpdate = Time.fixedTime;
				}

			}else if(Input.GetButton("Fire2")){
				var deltaMove = new Vector2(Input.GetAxis("Rotation_X"),Input.GetAxis("Rotation_Y"));

				var newFinger = new GestureFinger();
				newFinger.fingerId = 1;
				newFinger.position = Input.mousePosition;
				newFinger.deltaPosition = deltaMove;

				var newFinger2 = new GestureFinger();
				newFinger2.fingerId = 2;
				newFinger2.position = Input.mousePosition;
				newFinger2.deltaPosition = deltaMove;

				if(deltaMove.magnitude < 0.05f){
					if(OnDualTouchStationnary!=null){
						OnDualTouchStationnary(new GestureFinger[2]{newFinger,newFinger2});
					}
					lastMouseUpdate = Time.fixedTime;
				}else{
					if(OnDualTouchMove!=null){
						OnDualTouchMove(new GestureFinger[2]{newFinger,newFinger2});
					}
					lastMouseUpdate = Time.fixedTime;
				}

			}else if(Input.GetButtonUp("Fire1")){
				if(OnSimpleTouchEnd!=null){
					var newFinger = new GestureFinger();
					newFinger.fingerId = 1;
					newFinger.position = Input.mousePosition;

					OnSimpleTouchEnd(newFinger);

					lastMouseUpdate = Time.fixedTime;
				}
			}else if(Input.GetButtonUp("Fire2")){
				//sendEvent
				if(OnDualTouchEnd!=null){
					var newFinger1 = new GestureFinger();
					newFinger1.fingerId = 1;
					newFinger1.position = Input.mousePosition;

					var newFinger2 = new GestureFinger();
					newFinger2.fingerId = 2;
					newFinger2.position = Input.mousePosition;

					OnDualTouchEnd(new GestureFinger[2]{newFinger1,newFinger2});

					lastMouseUpdate = Time.fixedTime;
				}
			}else if(Input.GetAxis("Mouse ScrollWheel")>0){
				if(OnDualTouchZoomIn!=null){
					OnDualTouchZoomIn(Input.GetAxis("Mouse ScrollWheel"));
				}

				lastMouseUpdate = Time.fixedTime;
			}else if(Input.GetAxis("Mouse ScrollWheel")<0){
				if(OnDualTouchZoomOut!=null){
					OnDualTouchZoomOut(Input.GetAxis("Mouse ScrollWheel"));
				}

				lastMouseUpdate = Time.fixedTime;
			}
		}
	}

	//...TACTIL GESTURES
	private void UpdateTactileGesture(){

		// The lists hold only this frame's touches.
		ResetTouchLists();

		//........check all touches
		for(int i = 0 ; i<Input.touchCount;i++){
			//..get the touch 
			var touch = Input.touches[i];

			//verify if the touch is in validPosition
			if( (!verifyIfFingerPositionIsValid) || touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled || (verifyIfFingerPositionIsValid && VerifyFingerPosition(touch.position) ) ){
				//classify touchs
				if(touch.phase == TouchPhase.Began){
					touchingFingers.Add(touch);
				}else if(touch.phase == TouchPhase.Moved) {
					movingFingers.Add(touch);
				}else if(touch.phase == TouchPhase.Stationary){
					stationnaryFingers.Add(touch);
				}else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled){
					endingFingers.Add(touch);
				}	
			}
		}


		//..manages actions
		ManageActions();

		//..create new actions for fingers that begin
		CreateNewGestureAction(touchingFingers);

	}

	private void ResetTouchLists(){
		//reset
		touchingFingers.Clear();
		movingFingers.Clear();
		stationnaryFingers.Clear();
		endingFingers.Clear();
	}

	/// <summary>
	/// Returns the first single-touch action of a different finger started no more than
	/// _maxLifeTime seconds ago (Time.fixedTime), or null.
	/// </summary>
	private GestureAction FindOtherTouchInInterval(int _fingerId , float _maxLifeTime){
		for(int i = 0 ; i< actionList.Count ; i++){
			if(actionList[i].GetNumberOfTouch()==1 && actionList[i].GetTouches()[0].fingerId != _fingerId &&  (actionList[i].GetStartTime() + _maxLifeTime) >= Time.fixedTime ){
				return actionList[i];
			}
		}
		return null;
	}	

	//(ex : for detecting if there will be a multi finger drag & drop after a multi tap )
	private GestureAction FindGestureWithXFingersInIntervalTime(int _nbrFingers , float _maxInterval){
		for(int i = 0 ; i< actionList.Count ; i++){
			if(actionList[i].GetNumberOfTouch()==_nbrFingers && (actionList[i].GetStartTime() + _maxInterval) >= Time.fixedTime ){
				return actionList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Only one or two fingers beginning in the same frame are handled. Three or more begin
	/// nothing.
	/// </summary>
	private void CreateNewGestureAction(List<Touch> touches){
		//.check
		if(touches.Count>0){
			//..create action
			var newAction = new GestureAction(touches.ToArray());

			//.for 1
			if(touches.Count==1){
				//... detect dualtouch matching
				var action = FindOtherTouchInInterval(touches[0].fingerId,dualTouchInterval);
				if(action!=null){
					//update
					action.ChangeToDual(touches[0]);

					//send event
					if(OnDualTouchBegin!=null){
						OnDualTouchBegin(action.GetTouches());
					}
				}else{
					//then try to detect a double tap
					if(!CheckDoubleTap(newAction.GetTouches()[0])){
						actionList.Add(newAction);
						//send event
						if(OnSimpleTouchBegin!=null){
							OnSimpleTouchBegin(newAction.GetTouches()[0]);
						}
					}
				}
			}else if(touches.Count==2){
				//send event
				actionList.Add(newAction);
				if(OnDualTouchBegin!=null){
					OnDualTouchBegin(newAction.GetTouches());
				}
			}
		}
	}

	/// <summary>
	/// Each action gets at most one kind of event per frame, in priority order: end, then move,
	/// then stationary.
	/// </summary>
	private void ManageActions(){
		//reinit all
		for(int j = 0 ; j< actionList.Count ; j++){
			// Reinit runs on every action before any event of this frame is raised.
			actionList[j].Reinit();
		}


		//manage execution of functions
		for(int i = 0 ; i < actionList.Count ; i++){
			//check
			bool stopSearch = false;

			//take the action
			var action = actionList[i];

			//find type of valid action

			//...ending touch
			for(int j = 0 ; j < endingFingers.Count ; j++){
				//get touch
				var touch = endingFingers[j];	

				//check if action contains
				if(action.ContainTouchWithFingerId(touch.fingerId)){
					//check if not already treat
					if(!action.IsAlreadyDone()){
						//call event
						var numberOftouch = action.GetNumberOfTouch();
						var fingers = action.GetTouches();

						if(numberOftouch==1){
							if(OnSimpleTouchEnd!=null){
								OnSimpleTouchEnd(fingers[0]);
							}
						}else if(numberOftouch==2){
							//set me as done
							action.Done();

							if(OnDualTouchEnd!=null){
								OnDualTouchEnd(fingers.ToArray());
							}
						}

						//delete action
						actionList.Remove(action);
						// Steps back after removal so the action shifted into this index is not
						// skipped.
						i--;
					}

					//stop
					stopSearch = true;
					break;
				}
			} //end found ending finger

			// An action that ended this frame is not also handled as moved or stationary.
			if(stopSearch){continue;}

			//...move
			for(int j = 0 ; j < movingFingers.Count ; j++){
				//get touch
				var touch = movingFingers[j];	

				//check if action contains (!)
				if(action.ContainTouchWithFingerId(touch.fingerId)){
					//check if not already treat
					if(!action.IsAlreadyDone()){
						int numberOfTouch = action.GetNumberOfTouch();
						var fingers = action.GetTouches();

						//for one touch
						if(numberOfTouch==1){
							//update touch
							action.UpdateGestureFingerWithId(touch.fingerId,touch);

							if(OnSimpleTouchMove!=null){
								OnSimpleTouchMove(fingers[0]);
							}

							//update last action
							action.SetLastAction(Gesture.Move);

						//for two touch
						}else if(numberOfTouch==2){
							//set me as done
							action.Done();

							// Both fingers are refreshed from the same group. A partner in another
							// phase (for example stationary while this one moves) keeps its
							// previous data.
							UpdateGestureActionTouches(action,touch,movingFingers);

							//detect dualGestureType
							DetectDualGesture(action);
						}

					}//end not already done

					//stop
					stopSearch = true;
					break;
				}
			}//end found moving finger

			if(stopSearch){continue;}

			//...stationnary
			for(int j = 0 ; j < stationnaryFingers.Count ; j++){
				//get touch
				var touch = stationnaryFingers[j];	

				//check if action contains (!)
				if(action.ContainTouchWithFingerId(touch.fingerId)){
					//check if not already treat
					if(!action.IsAlreadyDone() && action.GetStationnaryTimer() + stationnaryDelay <= Time.fixedTime){
						int numberOfTouch = action.GetNumberOfTouch();
						var fingers = action.GetTouches();
						//for one touch
						if(numberOfTouch==1){
							//update touch
							action.UpdateGestureFingerWithId(touch.fingerId,touch);

							if(OnSimpleTouchStationnary!=null){
								OnSimpleTouchStationnary(fingers[0]);
							}
						//for 2 touch
						}else if(numberOfTouch==2){
							//set me as done
							action.Done();

							UpdateGestureActionTouches(action,touch,stationnaryFingers);

							//send event
							if(OnDualTouchStationnary!=null){
								OnDualTouchStationnary(fingers.ToArray());
							}
						}

						//update last gesture
						action.SetLastAction(Gesture.Stationnary);
					}
					break;
				}
			}//end found stationnary finger
		}//end for each action



	}

	/// <summary>
	/// Always updates the touch that triggered the call. The other finger is updated only if it
	/// appears in grpTouches.
	/// </summary>
	private void UpdateGestureActionTouches(GestureAction _action,Touch _touch , List<Touch> grpTouches){
		//.. get second finger id (id different from moving touch)
		var secondFinger = _action.GetGestureFingersWithIdDifferentFrom (_touch.fingerId) [0];

		//.. find the second finger
		var secondTouches = grpTouches.Where (f => f.fingerId == secondFinger.fingerId).ToArray ();

		//.. update the moving touch
		_action.UpdateGestureFingerWithId (_touch.fingerId, _touch);

		//.. if we found the second finger , update it
		if (secondTouches.Length > 0) {
			//.. update the second touch
			_action.UpdateGestureFingerWithId (secondFinger.fingerId, secondTouches [0]);
		}
	}

	//detect zoom or move
	private void DetectDualGesture(GestureAction _action){
		//get touched
		var touches = _action.GetTouches();

		//calculate delta2 finger
		float previousDist = Vector2.Distance(touches[0].position-touches[0].deltaPosition,touches[1].position-touches[1].deltaPosition);
		// Example: 100 px apart before, 110 now gives zoomDelta +10, sent as ZoomIn(10); 110 to 100
		// gives ZoomOut(-10).
		float dist = Vector2.Distance(touches[0].position,touches[1].position);

		float zoomDelta = dist - previousDist;

		//manage zoomDelta
		var lastAction = _action.GetLastAction();

		//check last action
		if( lastAction != Gesture.Move && (lastAction == Gesture.ZoomIn || lastAction == Gesture.ZoomOut || Mathf.Abs(zoomDelta) > deltaZoomDetection ) ){
			//for zoom out
			if(previousDist>dist){
				//send event
				if(OnDualTouchZoomOut!=null){
					OnDualTouchZoomOut(zoomDelta);
				}

				//set last action
				_action.SetLastAction(GestureManager.Gesture.ZoomOut);

			//for zoomin
			}else if(previousDist<dist){
				//send event
				if(OnDualTouchZoomIn!=null){
					OnDualTouchZoomIn(zoomDelta);
				}

				//set last action
				_action.SetLastAction(GestureManager.Gesture.ZoomIn);
			}
		
		}else{
			if(OnDualTouchMove!=null){
				OnDualTouchMove(touches);
			}
			_action.SetLastAction(GestureManager.Gesture.Move);
		}
	}

	/// <summary>
	/// Taps are counted at touch begin. With the 0.4 s default, a tap at 0 s and another at 0.3 s
	/// raise OnDoubleTouch on the second. The window runs from the first tap, and the count
	/// restarts at 1 afterwards. Time.fixedTime moves in fixed steps, so intervals are measured at
	/// that granularity.
	/// </summary>
	private bool CheckDoubleTap(GestureFinger _touch){

		//verify interval or reinit
		if(lastMultitapTime + doubletapIntervalTime < Time.fixedTime){
			nbrTaps = 1;
		}

		//increment nbrTaps
		if(nbrTaps >= 2){
			//send event
			if(OnDoubleTouch!=null){
				OnDoubleTouch(_touch);
			}
			nbrTaps = 1;
			return true;
		}else{
			nbrTaps++;
			lastMultitapTime = Time.fixedTime;
			return false;
		}
	}

	//---------
	///delegates
	//--------
	public delegate void SingleTouchDelegate(GestureFinger _fingers);
	public delegate void DualTouchDelegate(GestureFinger[] _fingers);
	public delegate void FloatDelegate(float _distance);
	public delegate bool ValidPositionDelegate(Vector3 _position);
}
