/*
 * A single GameData, kept across scenes and made on the first GetInstance, holds the map list
 * parsed from mapListURL together with each map's state. LoadXML starts a download coroutine
 * tagged with a number, and only the latest one sets xmlLoaded and calls XMLLoadedCallback or
 * XMLFailLoadingCallback. The shop calls run synchronously: each asks Store, updates the maps' Buy
 * or Owned states, then calls its success or failure callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

/// <summary>
/// The online map list and the shop that sells its priced maps. Kept across scenes.
/// A priced map's store product is its scene name.
/// </summary>
public class GameData : MonoBehaviour
{
	public delegate void DefaultDelegate();
	public delegate void StringDelegate(string _error);
	public delegate void PurchaseDelegate(OnlineLevelData _map);

	/// <summary>
	/// Where the map list is fetched; its bundle and picture paths are relative to it.
	/// </summary>
	public static string mapListURL = "file://" + Path.Combine(AppContext.BaseDirectory, "MapServer", "maps.xml");

	private static GameData Instance;

	public List<OnlineLevelData> onlineMaps = new List<OnlineLevelData>();

	public DefaultDelegate XMLLoadedCallback;
	public StringDelegate XMLFailLoadingCallback;
	public DefaultDelegate shopConnectionSuccessedCallback;
	public StringDelegate shopConnectionFailedCallback;
	public DefaultDelegate getInventorySuccessedCallback;
	public StringDelegate getInventoryFailedCallback;
	public PurchaseDelegate purchaseSuccessedCallback;
	public StringDelegate purchaseFailedCallback;
	public DefaultDelegate restoreSuccessCallback;
	public StringDelegate restoreFailedCallback;

	private bool xmlLoaded = false;
	// Only the latest LoadXML reports its result.
	private int loadNumber = 0;

	public static GameData GetInstance()
	{
		if (Instance == null)
		{
			GameObject go = new GameObject("GameData");
			DontDestroyOnLoad(go);
			Instance = go.AddComponent<GameData>();
		}
		return Instance;
	}

	public bool IsXMLLoaded()
	{
		return xmlLoaded;
	}

	public void LoadXML()
	{
		xmlLoaded = false;
		loadNumber++;
		StartCoroutine(DownloadXML(loadNumber));
	}

	private IEnumerator DownloadXML(int _number)
	{
		WWW www = new WWW(mapListURL);
		yield return www;
		// A download that finishes after a newer LoadXML is dropped without any callback.
		if (_number != loadNumber)
			yield break;

		string error = www.error;
		if (string.IsNullOrEmpty(error))
			error = ParseXML(www.text);

		if (error != null)
		{
			if (XMLFailLoadingCallback != null)
				XMLFailLoadingCallback(error);
		}
		else
		{
			xmlLoaded = true;
			if (XMLLoadedCallback != null)
				XMLLoadedCallback();
		}
	}

	/// <summary>
	/// Reads the list into onlineMaps; returns null, or why the list is unreadable.
	/// </summary>
	private string ParseXML(string _text)
	{
		List<OnlineLevelData> maps = new List<OnlineLevelData>();
		try
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(_text);
			// Bundle and picture paths resolve against the list's URL: "maps/a.unity3d" in a list
			// at .../MapServer/maps.xml gives .../MapServer/maps/a.unity3d.
			Uri listUri = new Uri(mapListURL);
			foreach (XmlElement e in doc.DocumentElement.GetElementsByTagName("Map"))
			{
				OnlineLevelData map = new OnlineLevelData();
				map.Name = e.GetAttribute("name");
				map.Scene = e.GetAttribute("scene");
				map.URLMap = new Uri(listUri, e.GetAttribute("bundle")).ToString();
				map.URLTexture = new Uri(listUri, e.GetAttribute("picture")).ToString();
				// A missing version counts as 1; one that cannot be parsed makes the whole list
				// unreadable.
				map.Version = e.HasAttribute("version") ? int.Parse(e.GetAttribute("version")) : 1;
				map.Price = e.GetAttribute("price");
				// coming="true" wins over a price, and any non-empty price means Buy; Owned is set
				// only later by the shop calls.
				if (e.GetAttribute("coming") == "true")
					map.State = OnlineLevelData.LevelDataState.Coming;
				else if (map.Price != "")
					map.State = OnlineLevelData.LevelDataState.Buy;
				else
					map.State = OnlineLevelData.LevelDataState.Free;
				maps.Add(map);
			}
		}
		catch (Exception e)
		{
			return "Unreadable map list: " + e.Message;
		}
		// The list is replaced only when parsing fully succeeds, so a failed parse keeps the
		// previous maps.
		onlineMaps = maps;
		return null;
	}

	public OnlineLevelData GetLevelDataBySceneName(string _scene)
	{
		// The first map with that scene name, or null if there is none.
		return onlineMaps.Find(m => m.Scene == _scene);
	}

	/// <summary>
	/// The selection popup scrolls to the first map one may play, or to the start.
	/// </summary>
	public int GetFirstMapToShowIndex()
	{
		int index = onlineMaps.FindIndex(m => m.State == OnlineLevelData.LevelDataState.Free || m.State == OnlineLevelData.LevelDataState.Owned);
		return index < 0 ? 0 : index;
	}

	#region shop
	public void InitShopConnection()
	{
		string error = Store.Connect();
		if (error == null)
		{
			if (shopConnectionSuccessedCallback != null)
				shopConnectionSuccessedCallback();
		}
		else if (shopConnectionFailedCallback != null)
			shopConnectionFailedCallback(error);
	}

	public void GetShopInventory()
	{
		// Store is asked about the scene names of the priced maps; each of them becomes Owned if
		// it was bought and goes back to Buy if not.
		List<OnlineLevelData> priced = onlineMaps.FindAll(m => m.State == OnlineLevelData.LevelDataState.Buy || m.State == OnlineLevelData.LevelDataState.Owned);
		List<string> bought = new List<string>();
		string error = Store.GetInventory(priced.ConvertAll(m => m.Scene), bought);
		if (error != null)
		{
			if (getInventoryFailedCallback != null)
				getInventoryFailedCallback(error);
			return;
		}
		foreach (OnlineLevelData map in priced)
			map.State = bought.Contains(map.Scene) ? OnlineLevelData.LevelDataState.Owned : OnlineLevelData.LevelDataState.Buy;
		if (getInventorySuccessedCallback != null)
			getInventorySuccessedCallback();
	}

	public void BuyMap(OnlineLevelData _map)
	{
		// A null map is reported as a failure without calling Store.
		string error = _map == null ? "No map to buy." : Store.Purchase(_map.Scene);
		if (error != null)
		{
			if (purchaseFailedCallback != null)
				purchaseFailedCallback(error);
			return;
		}
		_map.State = OnlineLevelData.LevelDataState.Owned;
		if (purchaseSuccessedCallback != null)
			purchaseSuccessedCallback(_map);
	}

	public void RestoreTransactions()
	{
		List<string> restored = new List<string>();
		string error = Store.Restore(restored);
		if (error != null)
		{
			if (restoreFailedCallback != null)
				restoreFailedCallback(error);
			return;
		}
		// Restoring only raises Buy to Owned and never lowers a map's state.
		foreach (OnlineLevelData map in onlineMaps)
			if (map.State == OnlineLevelData.LevelDataState.Buy && restored.Contains(map.Scene))
				map.State = OnlineLevelData.LevelDataState.Owned;
		if (restoreSuccessCallback != null)
			restoreSuccessCallback();
	}
	#endregion
}
