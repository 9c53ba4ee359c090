/*
 * Shows a full-screen loading label for two seconds and then runs the callback. Active starts a
 * coroutine that raises the flag OnGUI draws from, waits, lowers the flag and calls back. The
 * object is made on the first GetInstance call and is not kept across scenes.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Covers the screen for a while, then calls back.
/// </summary>
public class SplashScreen : MonoBehaviour
{
	public delegate void SplashDelegate();

	private const float duration = 2f;
	private const string text = "Loading...";

	private static SplashScreen Instance;

	private bool shown = false;

	public static SplashScreen GetInstance()
	{
		if (Instance == null)
			Instance = new GameObject("SplashScreen").AddComponent<SplashScreen>();
		return Instance;
	}

	public void Active(SplashDelegate _callback)
	{
		StartCoroutine(Show(_callback));
	}

	private IEnumerator Show(SplashDelegate _callback)
	{
		shown = true;
		// With two overlapping calls, the first to end lowers the flag while the other still
		// waits.
		yield return new WaitForSeconds(duration);
		shown = false;
		if (_callback != null)
			_callback();
	}

	private void OnGUI()
	{
		if (shown)
			GUI.Label(new Rect(0, 0, Screen.width, Screen.height), text);
	}
}
