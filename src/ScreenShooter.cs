using UnityEngine;
using System;
using System.Collections;
using System.IO;

/// <summary>
/// Reads the screen into PNG bytes and saves them under the application's data folder.
/// </summary>
public static class ScreenShooter
{
	public delegate void ScreenShotDelegate(byte[] _png);

	/// <summary>
	/// A coroutine: the screen is read once the frame has been drawn.
	/// </summary>
	public static IEnumerator TakeScreenShotInByteArray(int _width, int _height, ScreenShotDelegate _callback)
	{
		yield return new WaitForEndOfFrame();

		Texture2D texture = new Texture2D(_width, _height);
		texture.ReadPixels(new Rect(0, 0, _width, _height), 0, 0);
		byte[] png = texture.EncodeToPNG();
		UnityEngine.Object.Destroy(texture);

		_callback(png);
	}

	/// <summary>
	/// Writes persistentDataPath/_folder/_name.png; returns null, or the error's text.
	/// </summary>
	public static string SaveScreenshotOnDocumentsPath(byte[] _png, string _folder, string _name)
	{
		try
		{
			string folder = Path.Combine(Application.persistentDataPath, _folder);
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(Path.Combine(folder, _name + ".png"), _png);
			return null;
		}
		catch (Exception e)
		{
			return e.Message;
		}
	}
}
