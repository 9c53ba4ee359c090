// Stand-in for the Facebook SDK: signs a local test user in and keeps each post as a file under Application.persistentDataPath; nothing leaves the machine.
using System;
using System.IO;
using UnityEngine;

public static class FacebookSdk
{
	public static string userName = null;

	public static bool IsLoggedIn { get { return userName != null; } }

	/// <summary>Signs the local test user in; null, or the reason it failed.</summary>
	public static string Login()
	{
		userName = "Local Test User";
		return null;
	}

	/// <summary>Keeps the post as Facebook/&lt;time&gt;_&lt;message&gt;.png; null, or the reason it failed.</summary>
	public static string PostImage(string _message, byte[] _png)
	{
		if (!IsLoggedIn)
			return "Not logged in.";
		try
		{
			string folder = Path.Combine(Application.persistentDataPath, "Facebook");
			Directory.CreateDirectory(folder);
			string name = DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + "_" + string.Join("_", _message.Split(Path.GetInvalidFileNameChars()));
			File.WriteAllBytes(Path.Combine(folder, name + ".png"), _png);
			return null;
		}
		catch (Exception e)
		{
			return e.Message;
		}
	}
}
