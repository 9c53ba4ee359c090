/*
 * A single FacebookMain, kept across scenes and made on the first GetInstance, wraps the SDK's
 * login and image posting, with a null error meaning success. WantToPostImage logs in first when
 * needed and reports through MessageSentCallback or MessageErrorCallback.
 */
using UnityEngine;

/// <summary>
/// Facebook sign-in and posting, through the SDK. Kept across scenes.
/// </summary>
public class FacebookMain : MonoBehaviour
{
	public delegate void MessageDelegate();
	public delegate void ErrorDelegate(string _error);

	public MessageDelegate MessageSentCallback;
	public ErrorDelegate MessageErrorCallback;

	private static FacebookMain Instance;

	public static FacebookMain GetInstance()
	{
		if (Instance == null)
		{
			GameObject go = new GameObject("FacebookMain");
			DontDestroyOnLoad(go);
			Instance = go.AddComponent<FacebookMain>();
		}
		return Instance;
	}

	public bool IsLogged()
	{
		return FacebookSdk.IsLoggedIn;
	}

	/// <summary>
	/// Returns null once logged in, or why not.
	/// </summary>
	public string Login()
	{
		string error = FacebookSdk.Login();
		DB_Debug.AddLog(error == null ? "Facebook logged in." : "Facebook login failed : " + error);
		return error;
	}

	public void WantToPostImage(string _name, byte[] _png)
	{
		// A failed login skips the post, and its error goes to MessageErrorCallback.
		string error = IsLogged() ? null : Login();
		if (error == null)
			error = FacebookSdk.PostImage(_name, _png);

		if (error == null)
		{
			if (MessageSentCallback != null)
				MessageSentCallback();
		}
		else if (MessageErrorCallback != null)
			MessageErrorCallback(error);
	}
}
