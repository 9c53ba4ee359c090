// Stand-in for NGUI (NGUITools): the helpers the scripts call.
using System.Text.RegularExpressions;
using UnityEngine;

public static class NGUITools
{
	// A copy of prefab under parent, at the parent's origin, on the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static void SetActive(GameObject go, bool state) { go.SetActive(state); }

	// Drops the [rrggbb] and [-] colour codes.
	public static string StripSymbols(string text)
	{
		return text == null ? null : Regex.Replace(text, @"\[([0-9a-fA-F]{6}|-)\]", "");
	}

	// Both ends included.
	public static int RandomRange(int min, int max)
	{
		return min >= max ? min : Random.Range(min, max + 1);
	}
}
