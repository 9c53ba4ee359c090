// Stand-in for the Unity engine (UnityEngine): downloads of file:// and http:// addresses, asset bundles as plain files (each holds the scene it is named after), local pings.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	// file:// is read at once; http:// is fetched in the background and polled through isDone.
	public class WWW
	{
		static readonly HttpClient client = new HttpClient();
		public readonly string url;
		Task<byte[]> task;
		byte[] data;
		string err;
		AssetBundle bundle;

		public WWW(string url)
		{
			this.url = url;
			try
			{
				if (url.StartsWith("http://") || url.StartsWith("https://"))
				{
					task = client.GetByteArrayAsync(url);
				}
				else if (url.StartsWith("file://"))
					data = File.ReadAllBytes(new Uri(url).LocalPath);
				else
					err = "Unsupported URL: " + url;
			}
			catch (Exception e) { err = e.Message; }
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public bool isDone { get { return task == null || task.IsCompleted; } }
		public float progress { get { return isDone ? 1 : 0; } }
		public string error { get { Collect(); return err; } }
		public byte[] bytes { get { Collect(); return data ?? new byte[0]; } }
		public string text { get { Collect(); return data == null ? "" : new StreamReader(new MemoryStream(data)).ReadToEnd(); } }
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}
		// Any downloaded file is a bundle.
		public AssetBundle assetBundle
		{
			get
			{
				Collect();
				if (bundle == null && data != null)
				{
					bundle = new AssetBundle { name = Path.GetFileNameWithoutExtension(url) };
					Engine.BundleScenes.Add(bundle.name);
				}
				return bundle;
			}
		}

		void Collect()
		{
			if (task == null || !task.IsCompleted) return;
			if (task.IsCompletedSuccessfully) data = task.Result;
			else err = task.IsCanceled ? "Aborted" : task.Exception.GetBaseException().Message;
			task = null;
		}
	}

	public class AssetBundle : Object
	{
		public void Unload(bool unloadAllLoadedObjects) { Engine.BundleScenes.Remove(name); }
	}

	// Pings only this machine's own addresses; others, like silent ones, give -1.
	public sealed class Ping
	{
		public readonly string ip;
		volatile bool done;
		int result = -1;

		public Ping(string address)
		{
			ip = address;
			IPAddress a;
			bool local = IPAddress.TryParse(address, out a) && IsLocal(a);
			// Loopback answers within a millisecond: pinged at once, so frames of game time find it done.
			if (local && IPAddress.IsLoopback(a)) Send(a);
			else Task.Run(() => { if (local) Send(a); done = true; });
		}

		void Send(IPAddress a)
		{
			try
			{
				using (System.Net.NetworkInformation.Ping p = new System.Net.NetworkInformation.Ping())
				{
					PingReply r = p.Send(a, 1000);
					if (r.Status == IPStatus.Success) result = (int)r.RoundtripTime;
				}
			}
			catch (Exception) { }
			done = true;
		}

		static bool IsLocal(IPAddress a)
		{
			return IPAddress.IsLoopback(a) || NetworkInterface.GetAllNetworkInterfaces()
				.SelectMany(n => n.GetIPProperties().UnicastAddresses).Any(u => u.Address.Equals(a));
		}

		public bool isDone { get { return done; } }
		public int time { get { return done ? result : -1; } }
	}
}
