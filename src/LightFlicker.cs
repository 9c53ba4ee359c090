/*
 * Each frame, sets the light's intensity from two position-offset sine waves: the sum in [-2, 2]
 * is scaled to [0, 1], giving intensity between 1.5 and 1.85.
 */
using UnityEngine;

/// <summary>
/// Fun lamp flicker script.
/// </summary>

public class LightFlicker : MonoBehaviour
{
	void Update ()
	{
		float val = Mathf.Sin(transform.position.x + 15.58213f * Time.time) + Mathf.Sin(transform.position.y + 6.4624f * Time.time);
		val *= 0.25f;
		val += 0.5f;
		light.intensity = 1.5f + 0.35f * val;
	}
}
