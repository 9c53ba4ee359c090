using UnityEngine;

/// <summary>
/// Continuous rotation script.
/// </summary>

public class Rotate : MonoBehaviour { public Vector3 axis; public float rate;
	/// <summary>
	/// axis * rate is degrees per second. Scaling by deltaTime keeps it frame-rate independent.
	/// </summary>
	void Update () { transform.Rotate(axis * Time.deltaTime * rate); }
}
