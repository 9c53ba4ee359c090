using UnityEngine;

/// <summary>
/// Keep track of the HUD root the script is attached to.
/// </summary>

[AddComponentMenu("NGUI/Examples/HUD Root")]
public class HUDRoot : MonoBehaviour
{
	/// <summary>
	/// Holds the last HUDRoot to run Awake. If several exist, the last one wins.
	/// </summary>
	static public GameObject go;

	void Awake () { go = gameObject; }
}
