// Stand-in for iTween (iTweenEvent): a named tween that only keeps time: after "delay" it sends "onstart", after "time" more it sends "oncomplete"; nothing moves.
using System;
using System.Collections;
using UnityEngine;

public class iTweenEvent : MonoBehaviour
{
	public string tweenName = "";
	// delay, time (seconds); onstart, oncomplete (method names); onstarttarget, oncompletetarget (a GameObject,
	// or the name of an ancestor or a path for GameObject.Find; else this object); onstartparams, oncompleteparams.
	public Hashtable Values = new Hashtable();

	public static iTweenEvent GetEvent(GameObject obj, string name)
	{
		foreach (iTweenEvent e in obj.GetComponents<iTweenEvent>())
			if (e.tweenName == name) return e;
		throw new ArgumentException("No iTweenEvent named " + name + " on " + obj.name);
	}

	// Values are read now: a caller may change them right after.
	public void Play()
	{
		StartCoroutine(Run(Number("delay"), Number("time")));
	}

	float Number(string key) { return Values.ContainsKey(key) ? Convert.ToSingle(Values[key]) : 0f; }

	IEnumerator Run(float delay, float time)
	{
		if (delay > 0) yield return new WaitForSeconds(delay);
		Send("onstart");
		if (time > 0) yield return new WaitForSeconds(time);
		Send("oncomplete");
	}

	void Send(string key)
	{
		string method = Values[key] as string;
		if (string.IsNullOrEmpty(method)) return;
		GameObject target = Target(Values[key + "target"]);
		if (Values.ContainsKey(key + "params"))
			target.SendMessage(method, Values[key + "params"], SendMessageOptions.DontRequireReceiver);
		else
			target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
	}

	GameObject Target(object v)
	{
		GameObject go = v as GameObject;
		if (go != null) return go;
		string name = v as string;
		if (string.IsNullOrEmpty(name)) return gameObject;
		for (Transform t = transform; t != null; t = t.parent)
			if (t.name == name) return t.gameObject;
		go = GameObject.Find(name);
		if (go == null) Debug.LogError("iTweenEvent " + tweenName + ": no target " + name);
		return go != null ? go : gameObject;
	}
}
