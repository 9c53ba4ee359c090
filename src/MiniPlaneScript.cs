/*
 * Each frame, turns this object to face opposite the camera's horizontal heading.
 */
using UnityEngine;

public class MiniPlaneScript : MonoBehaviour {

	public Transform FPSCamera;

	void Update(){
		Vector3 forward = FPSCamera.transform.forward;
		forward.y = 0;

		transform.forward = -forward;
	}
}
