using UnityEngine;
using System.Collections;

/// <summary>
/// Downloads a map's bundle (through the cache) and keeps it loaded until the next map. Kept across scenes.
/// </summary>
public class AssetBundleDownloader : MonoBehaviour
{
	public delegate void SuccessDelegate();
	public delegate void FailDelegate(string _error);

	public SuccessDelegate successEvent;
	public FailDelegate failEvent;

	private static AssetBundleDownloader Instance;

	private WWW download = null;
	private AssetBundle bundle = null;

	public static AssetBundleDownloader GetInstance()
	{
		if (Instance == null)
		{
			GameObject go = new GameObject("AssetBundleDownloader");
			DontDestroyOnLoad(go);
			Instance = go.AddComponent<AssetBundleDownloader>();
		}
		return Instance;
	}

	public void LoadMap(string _url, int _version)
	{
		// A bundle can't be loaded twice, so the previous map goes first.
		if (bundle != null)
		{
			bundle.Unload(false);
			bundle = null;
		}
		StartCoroutine(Download(_url, _version));
	}

	private IEnumerator Download(string _url, int _version)
	{
		WWW www = WWW.LoadFromCacheOrDownload(_url, _version);
		download = www;
		yield return www;
		// A later LoadMap replaced this one.
		if (download != www)
			yield break;

		string error = www.error;
		if (string.IsNullOrEmpty(error))
		{
			bundle = www.assetBundle;
			if (bundle == null)
				error = "Not a map bundle : " + _url;
		}

		if (!string.IsNullOrEmpty(error))
		{
			if (failEvent != null)
				failEvent(error);
		}
		else if (successEvent != null)
			successEvent();
	}

	/// <summary>
	/// Progress of the current download, in percent.
	/// </summary>
	public float GetAvancement()
	{
		return download == null ? 0f : download.progress * 100f;
	}
}
