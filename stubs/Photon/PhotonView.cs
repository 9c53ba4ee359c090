// Stand-in for Photon Unity Networking's views and RPCs (PhotonView, [RPC], PhotonMessageInfo, PhotonStream): RPCs run in this process.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public sealed class RPC : Attribute { }

public class PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	internal PhotonMessageInfo(PhotonPlayer sender) { this.sender = sender; }
}

// Serialisation has no other client to go to; the type is there for OnPhotonSerializeView.
public class PhotonStream
{
	readonly Queue<object> data = new Queue<object>();
	public bool isWriting { get; private set; }
	internal PhotonStream(bool write) { isWriting = write; }
	public void SendNext(object obj) { data.Enqueue(obj); }
	public object ReceiveNext() { return data.Dequeue(); }
}

public class PhotonView : MonoBehaviour
{
	public int viewID;
	// Null for a view of the scene, which belongs to the master client.
	public PhotonPlayer owner { get; internal set; }

	public bool isMine { get { return owner == null ? PhotonNetwork.isMasterClient : owner == PhotonNetwork.player; } }

	// No other client exists, so only calls meant for this player run: All/AllBuffered here, MasterClient when master.
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (!PhotonNetwork.offlineMode && PhotonNetwork.room == null)
		{
			Debug.LogError("RPC " + methodName + " not sent: not in a room and not in offline mode.");
			return;
		}
		if (parameters == null) parameters = new object[] { null };
		if (target == PhotonTargets.Others || (target == PhotonTargets.MasterClient && !PhotonNetwork.isMasterClient)) return;
		PhotonMessageInfo info = new PhotonMessageInfo(PhotonNetwork.player);
		bool found = false;
		foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
			foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (m.Name != methodName || !m.IsDefined(typeof(RPC), true)) continue;
				object[] args = Arguments(m.GetParameters(), parameters, info);
				if (args == null) continue;
				found = true;
				try { m.Invoke(mb, args); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			}
		if (!found) Debug.LogError("PhotonView " + viewID + " has no [RPC] method " + methodName + " taking these parameters.");
	}

	// The arguments for this method, or null if it does not take them.
	static object[] Arguments(ParameterInfo[] ps, object[] args, PhotonMessageInfo info)
	{
		if (ps.Length == 1 && ps[0].ParameterType == typeof(object[])) return new object[] { args };
		bool withInfo = ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo);
		if (ps.Length != args.Length && !withInfo) return null;
		for (int i = 0; i < args.Length; i++)
		{
			Type t = ps[i].ParameterType;
			if (args[i] == null ? t.IsValueType : !t.IsInstanceOfType(args[i])) return null;
		}
		if (!withInfo) return args;
		object[] all = new object[ps.Length];
		args.CopyTo(all, 0);
		all[args.Length] = info;
		return all;
	}
}
