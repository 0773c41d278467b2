/*
 * Describes one shop: its ID, vendor name and the items it trades, each with buy and sell
 * permissions, an owned amount and an availability flag. The context-menu command opens the shop
 * through the screen UI controller by ID, and only in Play mode.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ShopSetup_New", menuName = "Shop System/Shop Setup Instance")]
public class ShopSetupSO : ScriptableObject
{
    [System.Serializable]
    public enum EExchangeType
    {
        Buy,
        Sell
    }

    [System.Serializable]
    public struct ShopEntry
    {
        public PlayerItemBaseSO Item;
        public bool VendorCanBuy;
        public bool VendorCanSell;
        public int OwnedAmount;
        [GlobalFlagAttribute]
        public string FlagCheckAvailable;
    }

    public string ShopID;
    public Constants.Localization.EShopNames VendorName;
    public ShopEntry[] ShopEntries;

    [ContextMenu("Open Shop")]
    void OpenShop()
    {
        if (!Application.isPlaying) return;

        // Only ShopID is passed, so the controller is handed this shop's ID rather than the asset
        // itself.
        Singleton<MoonscarsUI.ScreenUIController>.Instance.ShowShop(ShopID, null);
    }
}
