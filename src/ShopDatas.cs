/*
 * Stores runtime state for each shop, keyed by shop ID, in a dictionary that Newtonsoft.Json
 * serializes through JsonProperty. A shop missing from the dictionary is built from its default
 * ShopSetupSO on first read and stored, so later reads and edits work on that copy rather than on
 * the asset.
 */
using System;
using System.Collections.Generic;
using static Constants;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class ShopDatas
{
    [System.Serializable]
    public struct ShopDataRaw
    {
        public Localization.EShopNames VendorName;
        [JsonProperty] public List<ShopEntryRaw> ShopEntries;
    }

    [System.Serializable]
    public struct ShopEntryRaw
    {
        public string ItemGUID;
        public bool VendorCanSell;
        public bool VendorCanBuy;
        public int OwnedAmount;    // Number of times the vendor has this item
        public string FlagCheckAvailable;
    }

    [System.Serializable]
    public class ShopDataRawDictionary : Dictionary<string, ShopDataRaw> { }

    [SerializeField][JsonProperty] private ShopDataRawDictionary _shopDatasRaw
        = new ShopDataRawDictionary();

    public void SetShopDataRaw(string shopID, ShopDataRaw rawData)
    {
        _shopDatasRaw[shopID] = rawData;
    }

    /// <summary>
    /// Returns null only when there is neither stored data nor a default setup for shopID.
    /// ShopDataRaw is a struct, so callers get a copy and must write changes back through
    /// SetShopDataRaw, although the ShopEntries list inside is the same list object as the stored
    /// one.
    /// </summary>
    public ShopDataRaw? GetShopDataRaw(string shopID)
    {
        if(_shopDatasRaw.TryGetValue(shopID, out ShopDataRaw shopDataRaw))
            return shopDataRaw;
        else {
            ShopSetupSO shopDataDefault = AssetDatabaseSO.Instance.ShopSetups.GetShopDataDefault(shopID);
            if(shopDataDefault != null) {
                ShopDataRaw rawDefault = ConvertDefaultToRaw(shopDataDefault);
                SetShopDataRaw(shopID, rawDefault);
                return rawDefault;
            }
        }

        return null;
    }

    private ShopDataRaw ConvertDefaultToRaw(ShopSetupSO defaultData)
    {
        ShopDataRaw converted = new ShopDataRaw();
        converted.VendorName = defaultData.VendorName;
        int shopEntryCount = defaultData.ShopEntries.Length;
        // Capacity is preset to the default entry count. Each entry copies the item's GUID, not a
        // reference to the item asset.
        converted.ShopEntries = new List<ShopEntryRaw>(shopEntryCount);
        for(int i = 0; i < shopEntryCount; ++i) {
            ShopSetupSO.ShopEntry entryDefault = defaultData.ShopEntries[i];
            ShopEntryRaw entryRaw = new ShopEntryRaw();
            entryRaw.ItemGUID = entryDefault.Item.ItemGUID;
            entryRaw.VendorCanBuy = entryDefault.VendorCanBuy;
            entryRaw.VendorCanSell = entryDefault.VendorCanSell;
            entryRaw.OwnedAmount = entryDefault.OwnedAmount;
            entryRaw.FlagCheckAvailable = entryDefault.FlagCheckAvailable;
            converted.ShopEntries.Add(entryRaw);
        }

        return converted;
    }
}
