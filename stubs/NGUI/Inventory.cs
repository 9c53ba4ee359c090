// Stand-in for the NGUI inventory example (InvBaseItem, InvGameItem, InvDatabase, InvEquipment, UIItemSlot): item kinds, item instances and an equipment with one item per slot.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class InvBaseItem
{
	public enum Slot { None, Weapon, Shield }

	public int id;
	public string name = "";
	public Slot slot;
	public int minItemLevel = 1;
	public int maxItemLevel = 50;
}

public class InvGameItem
{
	public enum Quality { }

	public int id;
	public InvBaseItem baseItem;
	public Quality quality;
	public int itemLevel = 1;

	public InvGameItem(int id, InvBaseItem bi) { this.id = id; baseItem = bi; }
}

public class InvDatabase : MonoBehaviour
{
	public List<InvBaseItem> items = new List<InvBaseItem>();

	// The databases in the scene.
	public static InvDatabase[] list { get { return Array.ConvertAll(FindObjectsOfType(typeof(InvDatabase)), o => (InvDatabase)o); } }

	public static InvBaseItem FindByID(int id)
	{
		foreach (InvDatabase db in list)
			foreach (InvBaseItem bi in db.items)
				if (bi.id == id) return bi;
		return null;
	}
}

public class InvEquipment : MonoBehaviour
{
	InvGameItem[] mItems = new InvGameItem[Enum.GetValues(typeof(InvBaseItem.Slot)).Length];

	// Puts the item in its slot; returns what was there, or the item itself if it fits no slot.
	public InvGameItem Equip(InvGameItem item)
	{
		return item == null ? null : Replace(item.baseItem.slot, item);
	}

	// Puts item (null: nothing) in slot; returns what was there, or item itself if it is not for that slot.
	public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
	{
		if (slot == InvBaseItem.Slot.None || (item != null && item.baseItem.slot != slot)) return item;
		InvGameItem prev = mItems[(int)slot];
		mItems[(int)slot] = item;
		return prev;
	}

	public InvGameItem GetItem(InvBaseItem.Slot slot) { return mItems[(int)slot]; }
}

public abstract class UIItemSlot : MonoBehaviour
{
	// The item held by the pointer, shared by every slot.
	public static InvGameItem draggedItem;

	protected abstract InvGameItem observedItem { get; }
	protected abstract InvGameItem Replace(InvGameItem item);

	// A click swaps the held item with the slot's.
	void OnClick()
	{
		draggedItem = Replace(draggedItem);
	}
}
