using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MoonscarsUI
{
    /// <summary>
    /// A shopkeeper's wares. The stock is the save's copy of the shop, made from its setup on the
    /// first visit. Each slot lists one entry that the vendor sells, still has and whose flag (if
    /// any) is set. Buying pays the item's buy price in its currency, adds the item to the inventory
    /// and takes one from the stock. Cancel closes the shop, and closing calls back whoever opened
    /// it.
    /// </summary>
    public class ShopController : UIView
    {
        [SerializeField] private TextMeshProUGUI _vendorNameText = default;
        [SerializeField] private ButtonItemPickableShop[] _slots = default;
        [SerializeField] private InventoryItemDetailView _itemDetail = default;
        [SerializeField] private TextMeshProUGUI _priceText = default;
        [SerializeField] private Color _priceColorAble = Color.white;
        [SerializeField] private Color _priceColorUnable = Color.red;

        [Header("SFX")]
        [SerializeField] private AudioUIDictionarySO.ESoundType _openSound;
        [SerializeField] private AudioUIDictionarySO.ESoundType _closeSound;
        [SerializeField] private AudioUIDictionarySO.ESoundType _buySound;
        [SerializeField] private AudioUIDictionarySO.ESoundType _cannotBuySound;

        private string _shopID;
        private Action _onShopClosed;
        private ShopDatas.ShopDataRaw _shopData;

        /// <summary>
        /// For each slot, the index of the shop entry it shows, or -1 when the slot is unused.
        /// </summary>
        private readonly List<int> _slotEntries = new List<int>();

        /// <summary>
        /// A shop with no saved data and no setup logs an error and closes at once, so the opener's
        /// callback still runs.
        /// </summary>
        public void Show(string shopID, Action onShopClosed)
        {
            ShopDatas.ShopDataRaw? shopData = SaveSystem.SavesHandler.ActiveSave.ShopsData.GetShopDataRaw(shopID);
            if (shopData == null)
            {
                Debug.LogError("ShopController::Show() - can't find shop with id <" + shopID + ">");
                onShopClosed?.Invoke();
                return;
            }

            _shopID = shopID;
            _onShopClosed = onShopClosed;
            _shopData = shopData.Value;

            if (gameObject.activeSelf)
            {
                Init();
                return;
            }

            Show(false);
        }

        private static PlayerItemBaseSO FindItem(string guid)
        {
            return AssetDatabaseSO.Instance.ItemList.Find(guid);
        }

        private static bool IsFlagSet(string flagKey)
        {
            return string.IsNullOrEmpty(flagKey) || SaveSystem.SavesHandler.ActiveSave.GlobalFlags.GetFlagValueBool(flagKey);
        }

        private static int GetCurrencyOwned(Constants.Progression.ECurrencyType currency)
        {
            return currency == Constants.Progression.ECurrencyType.Gland ? PlayerInventory.GlandsCurrent : PlayerInventory.GoldCurrent;
        }

        private static bool CanAfford(PlayerItemBaseSO item)
        {
            return GetCurrencyOwned(item.ShopCurrencyType) >= item.ShopBuyPrice;
        }

        private static void Pay(PlayerItemBaseSO item)
        {
            if (item.ShopCurrencyType == Constants.Progression.ECurrencyType.Gland)
            {
                PlayerInventory.RemoveGland(item.ShopBuyPrice);
            }
            else
            {
                PlayerInventory.RemoveGoldCurrentInstance(item.ShopBuyPrice);
            }
        }

        private bool IsListed(ShopDatas.ShopEntryRaw entry, out PlayerItemBaseSO item)
        {
            item = null;
            if (!entry.VendorCanSell || entry.OwnedAmount <= 0 || !IsFlagSet(entry.FlagCheckAvailable))
            {
                return false;
            }

            item = FindItem(entry.ItemGUID);
            return item != null;
        }

        /// <summary>
        /// Fills the slots from the stock; slots beyond the listed entries are hidden.
        /// </summary>
        private void Init()
        {
            string vendorTerm;
            if (_vendorNameText != null && Constants.Localization.ShopNameTerms.TryGetValue(_shopData.VendorName, out vendorTerm))
            {
                _vendorNameText.text = vendorTerm.ToLocalized();
                _vendorNameText.SetLocalizedFont();
            }

            _slotEntries.Clear();
            List<ShopDatas.ShopEntryRaw> entries = _shopData.ShopEntries;
            int entryIndex = 0;
            for (int i = 0; i < _slots.Length; i++)
            {
                PlayerItemBaseSO item = null;
                int shownEntry = -1;
                while (entries != null && entryIndex < entries.Count)
                {
                    int candidate = entryIndex++;
                    if (IsListed(entries[candidate], out item))
                    {
                        shownEntry = candidate;
                        break;
                    }
                }

                _slotEntries.Add(shownEntry);
                if (shownEntry < 0)
                {
                    _slots[i].gameObject.SetActive(false);
                    continue;
                }

                _slots[i].gameObject.SetActive(true);
                // The hold is turned off for what the player cannot pay for.
                _slots[i].InitAsShopItem(item, entries[shownEntry].OwnedAmount, !CanAfford(item));
            }

            _overrideSelectable = _slots.Length > 0 && _slotEntries[0] >= 0 ? _slots[0].ButtonExpanded : null;
            ShowItemDetail(null);
        }

        private void ShowItemDetail(PlayerItemBaseSO item)
        {
            if (_itemDetail != null)
            {
                _itemDetail.Init(item);
            }

            if (_priceText == null)
            {
                return;
            }

            if (item == null)
            {
                _priceText.text = string.Empty;
                return;
            }

            Constants.Localization.ECurrencyTermType currencyTerm;
            if (item.ShopCurrencyType == Constants.Progression.ECurrencyType.Gland)
            {
                currencyTerm = item.ShopBuyPrice == 1 ? Constants.Localization.ECurrencyTermType.GlandSingular : Constants.Localization.ECurrencyTermType.GlandPlural;
            }
            else
            {
                currencyTerm = Constants.Localization.ECurrencyTermType.BonePowder;
            }

            _priceText.text = item.ShopBuyPrice + " " + Constants.Localization.CurrencyTerms[currencyTerm].ToLocalized();
            _priceText.color = CanAfford(item) ? _priceColorAble : _priceColorUnable;
            _priceText.SetLocalizedFont();
        }

        private int GetEntryIndex(ButtonItemPickable button)
        {
            int slot = Array.IndexOf(_slots, button as ButtonItemPickableShop);
            return slot >= 0 && slot < _slotEntries.Count ? _slotEntries[slot] : -1;
        }

        private void OnSlotSelected(ButtonItemPickable button)
        {
            ShowItemDetail(button.Item);
        }

        private void OnSlotClicked(ButtonItemPickable button)
        {
            int entryIndex = GetEntryIndex(button);
            if (entryIndex < 0)
            {
                return;
            }

            ShopDatas.ShopEntryRaw entry = _shopData.ShopEntries[entryIndex];
            PlayerItemBaseSO item;
            if (!IsListed(entry, out item) || !CanAfford(item))
            {
                UISoundPlayer.PlayUISound(_cannotBuySound);
                return;
            }

            Pay(item);
            PlayerInventory.AddItemToInventory(item);

            entry.OwnedAmount--;
            _shopData.ShopEntries[entryIndex] = entry;
            SaveSystem.SavesHandler.ActiveSave.ShopsData.SetShopDataRaw(_shopID, _shopData);

            UISoundPlayer.PlayUISound(_buySound);

            Init();

            // The bought item may be gone from its slot, so the selection moves to the first one,
            // cleared first so that selecting the same slot shows its details again.
            if (_overrideSelectable != null)
            {
                EventSystem.current.SetSelectedGameObject(null);
                _slots[0].SelectButton();
            }
        }

        private void OnCancelInput()
        {
            // Cancel is ignored while a popup is open or input is disabled.
            if (GenericPopupWindow.IsAnyActive || Singleton<ScreenUIController>.Instance.IsInputDisabled)
            {
                return;
            }

            Hide();
        }

        protected override void Awake()
        {
            base.Awake();

            for (int i = 0; i < _slots.Length; i++)
            {
                _slots[i].OnButtonItemClicked += OnSlotClicked;
                _slots[i].OnButtonItemSelected += OnSlotSelected;
            }
        }

        private void OnDestroy()
        {
            for (int i = 0; i < _slots.Length; i++)
            {
                if (_slots[i] != null)
                {
                    _slots[i].OnButtonItemClicked -= OnSlotClicked;
                    _slots[i].OnButtonItemSelected -= OnSlotSelected;
                }
            }
        }

        protected override void OnEnable()
        {
            // Filled before the base enable, which selects the first slot.
            Init();

            base.OnEnable();

            // Paired with the release in OnDisable; player controls stay locked while the shop is
            // open.
            Singleton<PlayerInputFacade>.Instance.RetainLockControls();
            Singleton<PlayerInputNewUI>.Instance.OnCancelPressed += OnCancelInput;

            UISoundPlayer.PlayUISound(_openSound);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            Singleton<PlayerInputNewUI>.Instance.OnCancelPressed -= OnCancelInput;
            Singleton<PlayerInputFacade>.Instance.ReleaseLockControlsDelayed();

            UISoundPlayer.PlayUISound(_closeSound);

            // Cleared before the call, so a callback that opens another shop keeps its own.
            Action onShopClosed = _onShopClosed;
            _onShopClosed = null;
            onShopClosed?.Invoke();
        }
    }
}
