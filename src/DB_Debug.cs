using UnityEngine;

/// <summary>
/// Debug messages of the project, sent to the engine's log.
/// </summary>
public static class DB_Debug
{
	public static void AddLog(string _message)
	{
		Debug.Log(_message);
	}

	public static void AddLogError(string _message)
	{
		Debug.LogError(_message);
	}
}
