// Stand-in for the NGUI HUDText and chat examples (HUDText, ChatManager): the HUD text holder and the list of chat participants.
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
}

public class ChatManager : MonoBehaviour
{
	public static ChatManager instance;
	// ChatParticipant lives in the game's scripts, so participants are kept as behaviours.
	public List<MonoBehaviour> participants = new List<MonoBehaviour>();

	void Awake() { instance = this; }

	void OnDestroy() { if (instance == this) instance = null; }

	public void AddParticipant(MonoBehaviour p)
	{
		if (!participants.Contains(p)) participants.Add(p);
	}
}
