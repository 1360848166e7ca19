/*
 * Ordered catalogue of item assets in which each item's ID is its list index. ValidateIDs writes
 * those indices back onto the assets, GetItemById reads by index, and GetID finds an asset's
 * index.
 */
using System.Collections.Generic;
using System.Linq;
using UFS3;
using UnityEngine;

[CreateAssetMenu(fileName = "ItemDatabase", menuName = "Scriptable Objects/ItemDatabase")]
public class ItemDatabase : ScriptableObject
{
    [Header("VERY IMPORTANT, DONT REMOVE, CHANGE ORDER OF LIST, ONLY ADD NEW ITEMS")]
    public List<BaseItemData> Items;

    public BaseItemData GetItemById(int id)
    {
        // The ID is a list index, so it must lie between 0 and Count minus 1. An empty slot
        // returns null.
        return Items[id];
    }

    public void ValidateIDs()
    {
        int id = 0;
        foreach (var item in Items)
        {
            // A null slot still consumes an index, so every later item keeps its position-based
            // ID.
            if (item == null)
            {
                Debug.LogError($"ItemDatabase: Item with id {id} has null item, skipping.");
                id++;
                continue;
            }
            item.ID = id;
            id++;
        }
    }

    public int GetID(BaseItemData item)
    {
        // Duplicate assets would make IndexOf return only the first slot, so the lookup is refused
        // with -1 instead. Empty slots are not duplicates.
        var filled = Items.Where(i => i != null);
        if (filled.Count() != filled.Distinct().Count())
        {
            Debug.LogError("Have duplicate IDs");
            return -1;
        }

        int id = Items.IndexOf(item);
        if (id == -1) Debug.LogError("No item found returns -1");
        return id;
    }
}
