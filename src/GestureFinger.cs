/*
 * Tracks one finger's id, last screen position and movement since its previous update, built from
 * Unity Touch values.
 */
using UnityEngine;

public class GestureFinger {

	public int fingerId;
	public Vector2 position;
	public Vector2 deltaPosition;

	bool initialized = false;

	public GestureFinger(){
	}

	public GestureFinger(Touch _touch){
		UpdateGestureFinger(_touch);
	}

	public void UpdateGestureFinger(Touch _touch){
		fingerId = _touch.fingerId;
		// The first update has no earlier position, so deltaPosition stays zero until the second
		// update.
		if(initialized){
			deltaPosition = (_touch.position - position) * Time.deltaTime;
		}
		else{
			initialized = true;
		}
		position = _touch.position;
	}
}
