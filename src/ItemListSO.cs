/*
 * Keeps the list of registered player items and finds one by its GUID with a linear scan.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ItemList", menuName = "Global SO/Item List")]
public class ItemListSO : ScriptableObject
{
    public List<PlayerItemBaseSO> ItemRegularList;

    /// <summary>
    /// Logs an error and returns false when the item's GUID is null or empty, or when the same item
    /// object is already listed. Otherwise it appends the item and returns true.
    /// </summary>
    public bool Register(PlayerItemBaseSO item)
    {
        if (string.IsNullOrEmpty(item.ItemGUID))
        {
            Debug.LogError("Item GUID not assigned");
            return false;
        }

        if (ItemRegularList.Contains(item))
        {
            Debug.LogError("Item already registered");
            return false;
        }

        ItemRegularList.Add(item);
        return true;
    }

    public PlayerItemBaseSO Find(string guid)
    {
        for(int i = 0; i < ItemRegularList.Count; ++i)
        {
            // The first match wins; a guid that matches no item falls through to null.
            if (ItemRegularList[i].ItemGUID == guid)
                return ItemRegularList[i];
        }

        return null;
    }
}
