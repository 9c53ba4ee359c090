/*
 * Equipment slot UI bound to one slot of an equipment component; with no equipment set, it shows
 * no item and Replace hands back the given item unchanged.
 */
using UnityEngine;

/// <summary>
/// Slot for the equipment
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Equipment Slot")]
public class UIEquipmentSlot : UIItemSlot
{
	public InvEquipment equipment;
	public InvBaseItem.Slot slot;
	
	protected override InvGameItem observedItem
	{
		get 
		{ 
			return equipment != null ? equipment.GetItem(slot) : null;
		}
	}
	
	protected override InvGameItem Replace (InvGameItem item)
	{
		return equipment != null ? equipment.Replace(slot, item) : item;
	}
}
