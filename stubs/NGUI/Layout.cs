// Stand-in for NGUI (UIGrid, UIDraggablePanel, UIScrollBar, UIFollowTarget, UICamera, UITextList): layout, scrolling, following and lists, as plain positions and values.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	// Lays the active children out in child order, in one row (Horizontal) or one column (Vertical).
	public void Reposition()
	{
		int i = 0;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeSelf) continue;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(i * cellWidth, 0f, t.localPosition.z)
				: new Vector3(0f, -i * cellHeight, t.localPosition.z);
			i++;
		}
	}
}

public class UIScrollBar : MonoBehaviour
{
	[SerializeField] float mValue;

	public float scrollValue
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}

public class UIDraggablePanel : MonoBehaviour
{
	public UIScrollBar horizontalScrollBar;
}

public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
	public Camera gameCamera;

	// Puts this object at the target's screen position, in pixels.
	void Update()
	{
		// With no camera given (ChatParticipant gives none), the main camera sees the target.
		Camera cam = gameCamera != null ? gameCamera : Camera.main;
		if (target == null || cam == null) return;
		Vector3 s = cam.WorldToScreenPoint(target.position);
		transform.position = new Vector3(s.x, s.y, 0f);
	}
}

public class UICamera : MonoBehaviour
{
	// Layers whose widgets take clicks and touches.
	public LayerMask eventReceiverMask = -1;
}

public class UITextList : MonoBehaviour
{
	public UILabel textLabel;
	public int maxEntries = 50;
	public List<string> lines = new List<string>();

	// Keeps the last maxEntries lines, shown on textLabel one per line.
	public void Add(string text)
	{
		lines.Add(text);
		if (maxEntries > 0 && lines.Count > maxEntries) lines.RemoveRange(0, lines.Count - maxEntries);
		if (textLabel != null) textLabel.text = string.Join("\n", lines);
	}
}
