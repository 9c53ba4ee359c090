/*
 * Drives a player carried by a NavMeshAgent and seen through a first-person camera. Init wires the
 * agent, the shared input manager, the given camera with its audio listener and its Sight child,
 * and subscribes to the tactic-mode callbacks. Update then keeps the camera's parent above the
 * agent at the current height and, in FPS mode, turns the camera and moves the agent from input.
 * Camera height is always clamped to hauteurMin..hauteurMax, and the posture is read back from it.
 */
using UnityEngine;

public class NavMeshAgent_Player : MonoBehaviour {
	private NavMeshAgent _NavAgent;
	private DB_InputManager _Inputs;
	private Camera FPSCamera;
	private AudioListener FPSAudio;
	private Sight _SightView;

	/// <summary>
	/// initialised turns true only in InitBaseOffset, one second after Init; activated follows
	/// ActiveFPSMode and DesactiveFPSMode.
	/// </summary>
	private bool initialised = false, activated = false;

	private bool canMove = true;

	/// <summary>
	/// Static presets shared by every instance; they pass through SetCameraAltitude, so the clamp
	/// still applies.
	/// </summary>
	public static float hauteurDebout = 1.6f, hauteurGenoux = 0.9f, hauteurCouche = 0.3f;
	public float hauteurMin;
	/// <summary>
	/// Height added to the agent's position to place the camera; only SetCameraAltitude writes it.
	/// </summary>
	private float hauteurActuelle;

	public string paramsFPS = "------- FPS -------";
	public float vitesseFPS = 5;
	public float vitesseRotationX = 2;
	public float vitesseRotationY =10;
	public float ecartCamMax = 50;

	public string paramsCam = "------- HauteurCam -------";
	public float hauteurMax = 3;
	public float vitesseVariationHauteur = 0.5f;

	/// <summary>
	/// Holds the user's choice; ChangeForFPSView hides the object without clearing it, so
	/// ChangeForTacticView can restore it.
	/// </summary>
	private bool sightViewActive = true;

	// Use this for initialization
	public void Init () {

	}
	/// <summary>
	/// Must run before Update or any other call, since the agent, input and camera fields stay null
	/// until then.
	/// </summary>
	public void Init (Camera _vueJoueur) {

		_NavAgent = transform.GetComponent<NavMeshAgent>();

		// Instanciation des variables
		_Inputs = DB_InputManager.Instance;

		FPSCamera = _vueJoueur;
		FPSAudio = FPSCamera.GetComponent<AudioListener>();

		// Requires a child named Sight under the camera, with a Sight component on it or below it.
		_SightView = _vueJoueur.transform.FindChild("Sight").GetComponentInChildren<Sight>();

		MarchageManager.Instance.TacticModeActivatedCallback += ChangeForTacticView;
		MarchageManager.Instance.TacticModeDeactivatedCallback += ChangeForFPSView;


		// On désactive le mode FPS par défaut
		DesactiveFPSMode();

		// On est par défaut debout
		PositionnementDebout();

		HideSightView();

		// One second later the standing height is set again and Update starts working.
		Invoke("InitBaseOffset",1f);
	}

	void OnDisable(){
		MarchageManager.Instance.TacticModeActivatedCallback -= ChangeForTacticView;
		MarchageManager.Instance.TacticModeDeactivatedCallback -= ChangeForFPSView;
	}

	void InitBaseOffset(){
		PositionnementDebout();

		initialised = true;
	}

	public bool IsSightViewActive(){
		return sightViewActive;
	}

	public void SwitchSightViewOnOff(){
		if(sightViewActive){
			HideSightView();
		}else{
			ShowSightView();
		}
	}

	public void ShowSightView(){
		_SightView.gameObject.SetActive(true);
		sightViewActive=true;
	}
	public void HideSightView(){
		_SightView.gameObject.SetActive(false);
		sightViewActive=false;
	}

	/// <summary>
	/// Shows the sight again only if the user left it on.
	/// </summary>
	public void ChangeForTacticView(){
		if(sightViewActive){
			ShowSightView();
		}
	}

	public void ChangeForFPSView(){
		// On cache la sightView
		_SightView.gameObject.SetActive(false);
	}

	public void GoToDestination(Vector3 _destination){
		if(canMove){
			_NavAgent.SetDestination(_destination);
		}
	}

	/// <summary>
	/// The agent is disabled while the transform is set directly, then re-enabled; after LockMove
	/// it is already off, so only the position changes.
	/// </summary>
	public void SetPosition(Vector3 _position){
		if(canMove){
			_NavAgent.Stop();
			_NavAgent.enabled = false;
		}

		transform.position = _position;

		if(canMove){
			_NavAgent.enabled = true;
		}
	}

	public Camera GetFPSCamera(){
		return FPSCamera;
	}

	// Update is called once per frame
	void Update () {
		// The camera follows the body even outside FPS mode.
		if(initialised && !MarchageManager.Instance.IsInPause()){
			Vector3 pos = transform.position;
			pos.y += hauteurActuelle;
			FPSCamera.transform.parent.position = pos;

			if ( activated ) {
				UpdateFPSCamera();

				if(canMove){
					UpdateFPSMouvements();
				}

				Vector3 forward = FPSCamera.transform.forward;
				forward.y = 0;

				// With y zeroed, the body only yaws and never tilts.
				transform.forward = forward;
			}
		}
	}

	void UpdateFPSMouvements () {
		// Déplacement (avec la caméra)
		if ( _Inputs.deplacementPersonnage.magnitude>0 ) {
			//reset the existing path
			_NavAgent.ResetPath();

			var forward = FPSCamera.transform.forward;
			var right = FPSCamera.transform.right;

			// Example: input (0,1), vitesseFPS 5, deltaTime 0.02 moves 0.1 units along the
			// camera's forward.
			var deplacement = ( forward * _Inputs.deplacementPersonnage.y + right * _Inputs.deplacementPersonnage.x ) * vitesseFPS * Time.deltaTime;

			_NavAgent.Move(deplacement);
		}
	}

	void UpdateFPSCamera () {
		// Déplacement angulaire de la caméra
		if ( !_Inputs.gyro.IsGyroActive() ) {
			// Yaw turns around world up, and pitch around the camera's own right axis with y
			// inverted; both are skipped while the gyro is active.
			FPSCamera.transform.RotateAround(Vector3.up, 		_Inputs.deplacementCamera.x * vitesseRotationY * Time.deltaTime );
			FPSCamera.transform.RotateAround(FPSCamera.transform.right, -_Inputs.deplacementCamera.y * vitesseRotationX * Time.deltaTime );
		}
	}

	/// <summary>
	/// Wraps at most once by 360, then clamps: -400 becomes -40 before Mathf.Clamp.
	/// </summary>
	public static float ClampAngle(float angle, float min, float max) {
		if (angle < -360F)
			angle += 360F;
		if (angle > 360F)
			angle -= 360F;
		return Mathf.Clamp(angle, min, max);
	}

	public void ActiveFPSMode () {
		activated = true;
		FPSCamera.enabled = true;
		FPSAudio.enabled = true;

		_Inputs.gyro.Unlock();
	}
	public void DesactiveFPSMode () {
		activated = false;
		FPSCamera.enabled = false;
		FPSAudio.enabled = false;

		_Inputs.gyro.Lock();
	}

	public void SetCameraAltitude (float _altitude) {
		// Example: with hauteurMin 0.5, the crawl preset 0.3 becomes 0.5.
		_altitude = Mathf.Clamp(_altitude, hauteurMin, hauteurMax);
		hauteurActuelle = _altitude;
	}
	public void RotateAroundY (float _angle) {
		transform.Rotate( new Vector3(0,_angle,0) );
	}
	public void ResetRotation () {
	}

	public void PositionnementDebout () {
		SetCameraAltitude( hauteurDebout );
	}
	public void PositionnementGenoux () {
		SetCameraAltitude( hauteurGenoux );
	}
	public void PositionnementCouche () {
		SetCameraAltitude( hauteurCouche );
	}

	public void MonterCamera () {
		// vitesseVariationHauteur is a rate per second, scaled by the frame time.
		SetCameraAltitude( hauteurActuelle + vitesseVariationHauteur * Time.deltaTime );
	}
	public void DescendreCamera () {
		SetCameraAltitude( hauteurActuelle - vitesseVariationHauteur * Time.deltaTime );
	}
	
	public float GetHauteurActuelle (bool inch) {
		if ( inch ) {
			// 100 cm divided by 2.54 cm per inch: 1.6 returns about 63.
			return hauteurActuelle * 100 / 2.54f;
		} else {
			return hauteurActuelle;
		}
	}
	public Posture GetCurrentPosture () {
		// The limits are the midpoints between presets, 0.6 and 1.25, so a height of 1.0 gives
		// Crouch.
		if ( hauteurActuelle <= (hauteurCouche + hauteurGenoux)/2 ) {
			return Posture.Crawl;
		} else if ( hauteurActuelle <= (hauteurGenoux + hauteurDebout)/2 ) {
			return Posture.Crouch;
		} else {
			return Posture.Stand;
		}
	}

	/// <summary>
	/// With canMove false, GoToDestination and SetPosition make no agent calls.
	/// </summary>
	public void LockMove(){
		canMove = false;
		_NavAgent.enabled = false;
	}

	public void UnlockMove(){
		canMove = true;
		_NavAgent.enabled = true;
	}

	public enum Inclinaison { Droit, Gauche, Droite }
	public enum Posture { Stand, Crouch, Crawl }
}
