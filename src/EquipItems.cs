/*
 * Builds a randomly rolled item for each listed ID found in the item database, equips it on this
 * object's equipment component, then removes itself so this runs once.
 */
using UnityEngine;

/// <summary>
/// Example script showing how to automatically equip some items on startup.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	public int[] itemIDs;

	void Start ()
	{
        if( itemIDs != null )
        {
            if (itemIDs.Length > 0) {

                InvEquipment eq = GetComponent<InvEquipment>();
                // An equipment component is added when none exists, so the equip calls below have
                // a target.
                if (eq == null) eq = gameObject.AddComponent<InvEquipment>();

                // Quality is drawn from 0 to 11, since integer Random.Range excludes its upper
                // bound of 12.
                int count = 12;

                for (int i = 0, imax = itemIDs.Length; i < imax; ++i) {

                    int id = itemIDs[i];
                    InvBaseItem bi = InvDatabase.FindByID(id);
					
					if (bi != null) {
                        InvGameItem item = new InvGameItem(id, bi);
						item.quality = (InvGameItem.Quality)Random.Range(0, count);
						item.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);
						eq.Equip(item);
					}
                    else Debug.LogWarning("Can't resolve the item ID of " + id);
				}
			}
		}

		Destroy(this);
	}
}
