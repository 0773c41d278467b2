/*
 * Finds a shop's default setup by ID, returning the first match in ShopDataDefaults or null.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ShopSetup_Dictionary", menuName = "Shop System/Shop Setup Dictionary")]
public class ShopSetupDatabaseSO : ScriptableObject
{
    public ShopSetupSO[] ShopDataDefaults;

    public ShopSetupSO GetShopDataDefault(string shopID)
    {
        for (int i = 0; i < ShopDataDefaults.Length; i++)
        {
            // String == is ordinal and case-sensitive, so "Shop1" and "shop1" do not match.
            if (ShopDataDefaults[i].ShopID == shopID)
            {
                return ShopDataDefaults[i];
            }
        }

        return null;
    }
}
