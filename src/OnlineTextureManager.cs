/*
 * Downloads each map's picture once and keeps it by name, handing out a shared placeholder until
 * the picture arrives. GetInstance creates the manager on first use, on an object kept across
 * scenes; AddComponent runs Awake at once, so the placeholder exists before the instance is
 * returned. RegisterAndDownload reserves the name and starts a download coroutine, which fills the
 * entry when it succeeds. GetTexture treats a missing name and a still-empty entry alike.
 * ClearAllTextures stops pending downloads first, so none can land in the emptied table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The maps' pictures, downloaded once and kept by name. Kept across scenes.
/// </summary>
public class OnlineTextureManager : MonoBehaviour
{
	/// <summary>
	/// Given until a picture has arrived; callers compare names with it.
	/// </summary>
	public Texture2D waitingTexture;

	private static OnlineTextureManager Instance;

	private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

	public static OnlineTextureManager GetInstance()
	{
		if (Instance == null)
		{
			GameObject go = new GameObject("OnlineTextureManager");
			DontDestroyOnLoad(go);
			Instance = go.AddComponent<OnlineTextureManager>();
		}
		return Instance;
	}

	private void Awake()
	{
		waitingTexture = new Texture2D(2, 2);
		waitingTexture.name = "WaitingTexture";
	}

	public void RegisterAndDownload(string _name, string _url)
	{
		if (textures.ContainsKey(_name))
			return;
		// The null entry makes later calls for this name return early, both while the download
		// runs and after it fails, so a failed picture is not fetched again.
		textures[_name] = null;
		StartCoroutine(Download(_name, _url));
	}

	private IEnumerator Download(string _name, string _url)
	{
		WWW www = new WWW(_url);
		yield return www;

		if (string.IsNullOrEmpty(www.error))
		{
			Texture2D texture = www.texture;
			texture.name = _name;
			textures[_name] = texture;
		}
		else
			DB_Debug.AddLogError("Can't download the picture of " + _name + " : " + www.error);
	}

	public Texture2D GetTexture(string _name)
	{
		Texture2D texture;
		if (textures.TryGetValue(_name, out texture) && texture != null)
			return texture;
		return waitingTexture;
	}

	public void ClearAllTextures()
	{
		StopAllCoroutines();
		foreach (Texture2D texture in textures.Values)
			if (texture != null)
				Destroy(texture);
		textures.Clear();
	}
}
