using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fun script showing how to generate a random new item, and equip it.
/// You can use this script as an example for adding new loot to your game.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;
		// Only the first database list is drawn from. An empty list equips nothing.
		List<InvBaseItem> list = InvDatabase.list[0].items;
		if (list.Count == 0) return;

		// Random available item
		int count = 12;
	
		// The integer Range excludes list.Count, so the index is always valid.
		int itemIndex = Random.Range(0, list.Count);
		InvBaseItem bi = list[itemIndex];

		// New item instance
		InvGameItem item = new InvGameItem(itemIndex, bi);
		item.quality = (InvGameItem.Quality)Random.Range(0, count);
		item.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);

		// Equip the item automatically
		equipment.Equip(item);
	}
}
