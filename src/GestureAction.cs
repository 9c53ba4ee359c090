/*
 * Tracks one multi-touch gesture. The constructor wraps each Touch in a GestureFinger and stamps
 * the start and stationary times from Time.fixedTime. Later touch updates are routed by finger id
 * to the matching GestureFinger and refresh the stationary timer. ChangeToDual restarts the timing
 * when a second finger joins. Callers set and read a done flag and the last recognized gesture.
 */
using System;
using System.Linq;
using UnityEngine;

public class GestureAction {
	private bool			alreadyDone;
	private GestureFinger[]	fingers;
	private	float			startTime;
	private	float			stationnaryTimer;
	private GestureManager.Gesture lastAction;

	// Use this for initialization
	public GestureAction (Touch[] _touches) {
		fingers = new GestureFinger[_touches.Length];
		for (int i = 0; i < _touches.Length; i++) {
			fingers[i] = new GestureFinger(_touches[i]);	
		}
		startTime			= Time.fixedTime;
		stationnaryTimer	= startTime;
		// The gesture counts as Stationnary until a caller sets another action.
		lastAction			= GestureManager.Gesture.Stationnary;

	}

	public void		Done () {
		alreadyDone = true;
	}

	public void		Reinit () {
		alreadyDone = false;
	}

	public bool		IsAlreadyDone () {
		return (alreadyDone);
	}

	public void		ChangeToDual (Touch _touch) {
		startTime			= Time.fixedTime;
		stationnaryTimer	= startTime;
		// Only the first existing finger is kept, so the gesture must already hold at least one
		// finger.
		GestureFinger[]	newFingers = new GestureFinger[2];
		newFingers[0] = fingers[0];
		newFingers[1] = new GestureFinger(_touch);
		fingers = newFingers;
	}

	public bool		ContainTouchWithFingerId (int _id) {
		if (fingers.Where(t => t.fingerId == _id).Count () > 0)
			return (true);
		return (false);
	}

	public GestureFinger	GetGestureFingerWithId (int _fingerId) {
		// If finger ids repeat, the first match wins.
		GestureFinger[]	finger = fingers.Where (f => f.fingerId == _fingerId).ToArray ();

		if (finger.Length > 0)
			return (finger [0]);
		DB_Debug.AddLogError ("No gesture finger with Id : " + _fingerId);
		return (null);
	}

	public GestureFinger[]	GetGestureFingersWithIdDifferentFrom (int _excludeId) {
		return (fingers.Where (f => f.fingerId != _excludeId).ToArray ());
	}

	public GestureManager.Gesture	GetLastAction () {
		return (lastAction);
	}

	public void SetLastAction (GestureManager.Gesture _action) {
		lastAction = _action;
	}

	public int	GetNumberOfTouch () {
		return (fingers.Length);
	}

	public GestureFinger[]	GetTouches () {
		return (fingers);
	}

	public void	SetStationnaryTimer (float _time) {
		stationnaryTimer = _time;
	}

	public float	GetStationnaryTimer () {
		return (stationnaryTimer);
	}

	public float	GetStartTime () {
		return (startTime);
	}

	public	void	UpdateGestureFingerWithId (int _fingerId, Touch _touch) {
		// The id should already be in the gesture, because GetGestureFingerWithId logs an error
		// and returns null otherwise.
		GestureFinger finger = GetGestureFingerWithId (_fingerId);
		finger.UpdateGestureFinger(_touch);
		SetStationnaryTimer (Time.fixedTime);
	}
}
