/*
 * Keeps the player's whole inventory as static state: owned item counts, equipped spell and amulet
 * slots, the clone weapon, gold for the original and the clone, glands, mana with its debt and
 * penalty, and reinforcement bonuses. The static constructor fills this state from the active save
 * the first time the class is used. CreateReprensetation and LoadFromRepresentation convert it to
 * and from a save representation keyed by item GUID. Item, equip and currency methods call one
 * another, so removing an item also clears any slot that holds it. Most changes raise a static
 * event for listeners. ModifyMana caps mana at the block-derived maximum minus the penalty, and
 * every change to debt clamps it between zero and current mana.
 */
using MoonscarsUI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

public static class PlayerInventory
{
    /// <summary>
    /// Maps each owned item asset to how many of it are held.
    /// </summary>
    public class InventoryEntry : Dictionary<PlayerItemBaseSO, int>
    {

    }

    /// <summary>
    /// Gold is kept separately for the original and the clone. GoldCurrent picks one of the two by
    /// SceneController.Instance.PlayingAsOriginal.
    /// </summary>
    static int _currencyGoldOriginal;
    static int _currencyGoldClone;
    static int _currencyGlands;

    /// <summary>
    /// Mana scale when every block is unlocked. Max mana is this value times the fraction of blocks
    /// unlocked.
    /// </summary>
    public const int ManaMax = 1000;
    static int _manaMaxAvailable;
    static int _manaCurrent;
    static int _manaBlocksAvailable; // How many blocks are available


    static int _manaPentaltyCount; // For how many loopings the player has to pay the penalty already	
    public static int GoldCurrent
    {
        get
        {
            if (SceneController.Instance.PlayingAsOriginal)
            {
                return _currencyGoldOriginal;
            }
            return _currencyGoldClone;
        }
    }

    public static int GlandsCurrent => _currencyGlands;
    public static int Mana => _manaCurrent;
    /// <summary>
    /// Fill of current mana against the unpenalized maximum, e.g. 250 of 500 gives 0.5.
    /// </summary>
    public static float Mana01 => (float)_manaCurrent / (float)_manaMaxAvailable;

    public static int ManaBarsAvailable => _manaBlocksAvailable;
    /// <summary>
    /// The float cast on the numerator makes this a float division, e.g. 3 of 6 blocks gives 0.5.
    /// </summary>
    static float ManaBarsAvailable01 => (float)_manaBlocksAvailable / AssetDatabaseSO.Instance.CloningSystemSettings.ManaBlocksAvailableMax;

    /// <summary>
    /// Counts unlocked blocks beyond two, e.g. 5 blocks gives 3. This is the value passed with
    /// OnManaUpgradePicked.
    /// </summary>
    public static int ManaUpgradesApplied => _manaBlocksAvailable - 2;

    public static int ManaPenaltyCount => _manaPentaltyCount;

    /// <summary>
    /// Mana withheld from the cap in ModifyMana. E.g. 3 penalties × 50 per tick × multiplier 1.0 =
    /// 150, rounded to the nearest int.
    /// </summary>
    public static int ManaPenalized => Mathf.RoundToInt(_manaPentaltyCount * AssetDatabaseSO.Instance.CloningSystemSettings.ManaPenaltyPerTick * ManaPenaltyCostMultiplier);

    public static int ManaMaxAvailable => _manaMaxAvailable;
    public static float ManaMaxAvailable01 => _manaMaxAvailable / (float)ManaMax;

    public static int ManaDebt => _manaDebt;
    static int _manaDebt;

    /// <summary>
    /// Mana not tied up by debt, e.g. 400 current with 150 debt gives 250.
    /// </summary>
    public static int ManaDebtAvailable => _manaCurrent - _manaDebt;

    /// <summary>
    /// Scales ManaPenalized. At 1.0 the configured per-tick penalty is used unchanged.
    /// </summary>
    public static float ManaPenaltyCostMultiplier { get; set; } = 1.0f;
    public static SaveSystem.WorldData.EReinforcementType ReinforcementTypeCurrent => _currentReinforcementType;
    public static float ReinforcementBonusBP => _reinforcementBonusBP;
    public static float ReinforcementBonusIchor => _reinforcementBonusIchor;
    public static float ReinforcementBonusGland => _reinforcementBonusGland;
    /// <summary>
    /// The two multipliers default to 1.0 and the gland bonus to 0.0. LoadReinforcementBonuses
    /// changes only the one that matches the save point's type.
    /// </summary>
    static float _reinforcementBonusBP = 1.0f;
    static float _reinforcementBonusIchor = 1.0f;
    static float _reinforcementBonusGland = 0.0f;
    static SaveSystem.WorldData.EReinforcementType _currentReinforcementType;

    static InventoryEntry _itemsOwning = new InventoryEntry();

    public static InventoryEntry ItemsOwning => _itemsOwning;

    public static PlayerItemSpell[] SpellsEquipped => _spellsEquipped;
    static PlayerItemSpell[] _spellsEquipped = new PlayerItemSpell[Constants.PlayerRelated.SpellSlotsCount];

    public static PlayerItemWeapon CloneWeapon => _weaponClone;
    public static PlayerItemWeapon LastWeapon => _lastWeapon;
    static PlayerItemWeapon _weaponClone;
    static PlayerItemWeapon _lastWeapon;

    public static PlayerItemAmulet[] AmuletsEquipped => _amuletsEquipped;
    static PlayerItemAmulet[] _amuletsEquipped = new PlayerItemAmulet[Constants.PlayerRelated.AmuletSlotsCount];

    /// <summary>
    /// -1 means no forced tier. GetAvailableWeaponTier returns any other value as is.
    /// </summary>
    public static int DEBUG_ForcedWeaponGenerationTier = -1;
    public static event Action<int> OnManaUpgradePicked;
    public static event Action OnManaChanged;
    public static event Action OnManaMaxAvailableChanged;
    public static event Action<PlayerItemConsumable> OnConsumableUsed;
    public static event Action<PlayerItemBaseSO> OnItemPicked;
    public static event Action<PlayerItemBaseSO> OnItemDropped;
    public static event Action<PlayerItemSpell, int> OnSpellEquipped;
    public static event Action<PlayerItemSpell, int> OnSpellUnequipped;
    public static event Action<PlayerItemSpell, int> OnSpellUseValidationFailed;
    public static event Action<PlayerItemWeapon> OnWeaponCloneAssigned;
    public static event Action<PlayerItemAmulet, int> OnAmuletEquipped;
    public static event Action<PlayerItemAmulet, int> OnAmuletUnequipped;
    public static event Action<int> OnGoldCurrentChanged;
    /// <summary>
    /// Sends the gland count before and after the change.
    /// </summary>
    public static event Action<int, int> OnGlandsCurrentChanged;
    public static event Action<SaveSystem.WorldData.EReinforcementType> OnReinforcementUpdated;

    /// <summary>
    /// Runs on the first access to the class, so the active save's inventory is read at that
    /// moment.
    /// </summary>
    static PlayerInventory()
    {
        DEBUG_ForcedWeaponGenerationTier = -1;
        LoadFromSave();
    }
    public static void LoadFromSave()
    {
        LoadFromRepresentation(SaveSystem.SavesHandler.ActiveSave.PlayerData.InventoryRepresentation);
    }

    #region Items

    /// <summary>
    /// Adds a new item or grows an existing stack. A spell that names a SpellToReplace takes that
    /// spell's place, including its equipped slot, unless doNotRemoveLowerSpell is set, as loading
    /// does. Adding an already owned non-stackable item only logs an error.
    /// </summary>
    public static void AddItemToInventory(PlayerItemBaseSO newItem, bool doNotRemoveLowerSpell = false, int amount = 1)
    {
        if (!_itemsOwning.ContainsKey(newItem))
        {
            PlayerItemSpell newItemAsSpell = newItem as PlayerItemSpell;
            if ((newItemAsSpell == null || newItemAsSpell != null && newItemAsSpell.SpellToReplace == null) || doNotRemoveLowerSpell)
            {
                _itemsOwning.Add(newItem, amount);
                OnItemPicked?.Invoke(newItem);
            }
            else
            {
                // The slot is found before removal because RemoveItemFromInventory clears any slot
                // that holds the replaced spell.
                int equipedSlot = -1;
                for (int i = 0; i < _spellsEquipped.Length && equipedSlot == -1; i++)
                {
                    if (_spellsEquipped[i] == newItemAsSpell.SpellToReplace)
                    {
                        equipedSlot = i;
                    }
                }
                RemoveItemFromInventory(newItemAsSpell.SpellToReplace);
                // An upgrade spell always starts at count 1, whatever amount was passed.
                _itemsOwning.Add(newItem, 1);
                OnItemPicked?.Invoke(newItem);
                // If the replaced spell was not equipped, the new spell stays unequipped.
                if (equipedSlot != -1)
                {
                    EquipSpell(newItemAsSpell, equipedSlot);
                }
            }
        }
        else
        {
            if (newItem.Stackable)
            {
                // Stacking adds amount.
                _itemsOwning[newItem] += amount;
            }
            else
            {
                Debug.LogError("Item already in iventory and is not Stackable.");
            }
        }
    }

    /// <summary>
    /// First frees any slot the item holds, then takes amount off a stack, or removes the whole
    /// entry for a non-stackable item. OnItemDropped is raised in every case.
    /// </summary>
    public static void RemoveItemFromInventory(PlayerItemBaseSO item, int amount = 1)
    {
        if (!_itemsOwning.ContainsKey(item))
        {
            Debug.LogWarning("PlayerInventory: can't remove item as we don't own it.");
        }

        // A spell is unequipped from every slot even when only part of its stack is removed.
        if (item.Category == PlayerItemBaseSO.EPlayerItemCategory.Spell)
        {
            for (int i = 0; i < _spellsEquipped.Length; i++)
            {
                if (_spellsEquipped[i] == item)
                {
                    UnequipSpell(_spellsEquipped[i]);
                }
            }
        }

        if( item.Category == PlayerItemBaseSO.EPlayerItemCategory.Amulet)
        {
            // An amulet stays equipped while some of its stack remains, e.g. 3 owned minus 1
            // leaves 2 and it stays slotted. It is unequipped once the count would reach 0 or
            // below.
            if (!item.Stackable || (item.Stackable && _itemsOwning[item] - amount <= 0))
            {
                for (int i = 0; i < _amuletsEquipped.Length; i++)
                {
                    if (_amuletsEquipped[i] == item)
                    {
                        UnequipAmulet(_amuletsEquipped[i]);
                    }
                }
            }
        }

        if (item.Stackable)
        {
            _itemsOwning[ item] -= amount;
            // A stack at zero or below leaves the dictionary, so IsItemOwned then reports false.
            if (_itemsOwning[item] <= 0)
            {
                _itemsOwning.Remove(item);
            }
        }
        else
        {
            _itemsOwning.Remove(item);
        }

        OnItemDropped?.Invoke(item);
    }

    public static bool IsItemOwned(PlayerItemBaseSO item)
    {
        return _itemsOwning.ContainsKey(item);
    }

    /// <summary>
    /// The Dictionary indexer throws KeyNotFoundException for an item that is not owned.
    /// IsItemOwned tests for this.
    /// </summary>
    public static int GetItemAmount(PlayerItemBaseSO item)
    {
        return _itemsOwning[item];
    }

    /// <summary>
    /// Removes every owned item with its full amount, so each removal also unequips spells and
    /// amulets and raises OnItemDropped.
    /// </summary>
    public static void ClearItems()
    {
        // Create a list of keys to iterate over
        List<PlayerItemBaseSO> keys = new List<PlayerItemBaseSO>();
        // RemoveItemFromInventory edits the dictionary, and editing a Dictionary while enumerating
        // it throws InvalidOperationException.
        foreach (var item in _itemsOwning.Keys)
        {
            keys.Add(item);
        }

         // Iterate over the list of keys instead of the dictionary directly
         for (int i = keys.Count - 1; i >= 0; i--)
         {
             var item = keys[i];
             int removeAmount = GetItemAmount(item);
             RemoveItemFromInventory(item, removeAmount);
         }
     }

    /// <summary>
    /// The item's effect runs before one unit is taken from the inventory, and OnConsumableUsed
    /// fires last.
    /// </summary>
    public static void UseConsumable(PlayerItemConsumable item)
    {
        item.UseConsumable();
        RemoveItemFromInventory(item);
        OnConsumableUsed?.Invoke(item);
    }
    #endregion

    #region Gold
    /// <summary>
    /// Changes the chosen instance's gold without raising OnGoldCurrentChanged. The CurrentInstance
    /// variants raise it.
    /// </summary>
    public static void AddGoldForInstance(int delta, bool toClone)
    {
        if (toClone)
        {
            _currencyGoldClone += delta;
        }
        else
        {
            _currencyGoldOriginal += delta;
        }
    }

    public static void AddGoldCurrentInstance(int delta)
    {
        // When not PlayingAsOriginal, the clone is being played, so the gold goes where
        // GoldCurrent reads it.
        AddGoldForInstance(delta, !SceneController.Instance.PlayingAsOriginal);
        OnGoldCurrentChanged?.Invoke(GoldCurrent);
    }

    public static void RemoveGoldForInstance(int delta, bool fromClone)
    {
        if (fromClone)
        {
            _currencyGoldClone -= delta;
        }
        else
        {
            _currencyGoldOriginal -= delta;
        }
    }

    public static void RemoveGoldCurrentInstance(int delta)
    {
        RemoveGoldForInstance(delta, !SceneController.Instance.PlayingAsOriginal);
        OnGoldCurrentChanged?.Invoke(GoldCurrent);
    }

    public static int GetGoldOwned(bool atClone)
    {
        return atClone ? _currencyGoldClone : _currencyGoldOriginal;
    }

    /// <summary>
    /// Moves all gold of the other instance into the target one. E.g. with original 0 and clone
    /// 120, TransferGold(false) reads 120 from the clone, takes it off the clone and adds it to the
    /// original.
    /// </summary>
    public static void TransferGold(bool toClone = false)
    {
        int transferGold = GetGoldOwned(!toClone);
        RemoveGoldForInstance(transferGold, !toClone);
        AddGoldForInstance(transferGold, toClone);
        // The event reports the playing instance's gold, which is not always the instance that
        // changed.
        OnGoldCurrentChanged?.Invoke(GoldCurrent);
    }
    #endregion Gold

    #region Gland

    public static void AddGlands(int amount = 1)
    {
        int oldValue = _currencyGlands;
        _currencyGlands += amount;

        OnGlandsCurrentChanged?.Invoke(oldValue, _currencyGlands);
    }

    public static void RemoveGland(int amount = 1)
    {
        int oldValue = _currencyGlands;
        _currencyGlands -= amount;
        // A removal larger than the count is logged and the count is set to 0, e.g. 2 minus 5
        // gives 0.
        if (_currencyGlands < 0)
        {
            Debug.LogError($"PlayerInventory::RemoveGland() current: {_currencyGlands + amount}, remove: {amount}, result would be negative: {_currencyGlands}. Capping to zero.");
            _currencyGlands = 0;
        }

        OnGlandsCurrentChanged?.Invoke(oldValue, _currencyGlands);
    }
    #endregion

    /// <summary>
    /// Reads the reinforcement type stored for the save point and turns it into the three bonus
    /// values.
    /// </summary>
    public static void LoadReinforcementBonuses(string savePointGUID)
    {
        _currentReinforcementType = SaveSystem.SavesHandler.ActiveSave.WorldData.GetSavePointReinforcement(savePointGUID);

        Debug.Log($"<color=yellow>Loading reinforcement:</color> <{savePointGUID}> with type {_currentReinforcementType.ToString()}");

        CloningSystemSettingSO settings = AssetDatabaseSO.Instance.CloningSystemSettings;

        // Only the matching bonus takes its configured value. Otherwise bone powder and ichor stay
        // at 1.0 and gland stays at 0.0.
        _reinforcementBonusBP = (_currentReinforcementType == SaveSystem.WorldData.EReinforcementType.BonePowder ? settings.ReinforcementBonusBP : 1.0f);
        _reinforcementBonusIchor = (_currentReinforcementType == SaveSystem.WorldData.EReinforcementType.Ichor ? settings.ReinforcementBonusIchor : 1.0f);
        _reinforcementBonusGland = (_currentReinforcementType == SaveSystem.WorldData.EReinforcementType.Gland ? settings.ReinforcementBonusGland : 0.0f);

        OnReinforcementUpdated?.Invoke(_currentReinforcementType);
     }   

    #region Weapons

    /// <summary>
    /// Builds count weapon choices. Slot 0 keeps the last weapon's type, or a random type if there
    /// is no last weapon. Each later slot draws random types until one differs from every filled
    /// earlier slot. Each slot rolls its own tier, and a slot stays null when no weapon has that
    /// tier and type.
    /// </summary>
    public static PlayerItemWeapon[] GenerateRandomWeaponOptions(int count = 3)
    {
        PlayerItemWeapon[] results = new PlayerItemWeapon[count];

        var allItems = AssetDatabaseSO.Instance.ItemList.ItemRegularList;

        List<PlayerItemWeapon> availableWeapons = new List<PlayerItemWeapon>();
        for (int j = 0; j < allItems.Count; j++)
        {
            var item = allItems[j];
            if (item.Category == PlayerItemBaseSO.EPlayerItemCategory.Weapon)
            {
                availableWeapons.Add(item as PlayerItemWeapon);
            }
        }
        int tier = GetAvailableWeaponTier();
        Constants.PlayerRelated.EPlayerWeaponType type;
        if (_lastWeapon == null)
        {
            // Random.Range with ints excludes the upper bound, so this yields 1 to
            // WeaponTypesCount.
            type = (Constants.PlayerRelated.EPlayerWeaponType)(UnityEngine.Random.Range(0, Constants.PlayerRelated.WeaponTypesCount) + 1);
        }
        else
        {
            type = _lastWeapon.WeaponType;
        }

        // When several weapons share the tier and type, the last one in the list wins.
        for (int j = 0; j < availableWeapons.Count; j++)
        {
            if (availableWeapons[j].Tier == tier && availableWeapons[j].WeaponType == type)
            {
                results[0] = availableWeapons[j];
            }
        }

        for (int i = 1; i < count; i++)
        {
            tier = GetAvailableWeaponTier();
            bool hasType = false;
            do
            {
                hasType = false;
                type = (Constants.PlayerRelated.EPlayerWeaponType)(UnityEngine.Random.Range(0, Constants.PlayerRelated.WeaponTypesCount) + 1);

                for (int j = 0; j < i; j++)
                {
                    // Skips a null earlier slot, left when no weapon matched.
                    if (results[j] != null && results[j].WeaponType == type)
                    {
                        hasType = true;
                    }
                }
            }
            while (hasType);

            for (int j = 0; j < availableWeapons.Count; j++)
            {
                if (availableWeapons[j].Tier == tier && availableWeapons[j].WeaponType == type)
                {
                    results[i] = availableWeapons[j];
                }
            }
        }

        return results;
    }

    /// <summary>
    /// Sets both the clone weapon and the last weapon. GenerateRandomWeaponOptions uses the last
    /// weapon for the first choice's type.
    /// </summary>
    public static void AssignWeaponClone(PlayerItemWeapon weapon)
    {
        _lastWeapon = _weaponClone = weapon;
        OnWeaponCloneAssigned?.Invoke(weapon);
    }

    /// <summary>
    /// Clears only the clone weapon. LastWeapon is kept, so the next generation still uses its
    /// type.
    /// </summary>
    public static void AssignNullCloneWeapon()
    {
        _weaponClone = null;
        Debug.Log("PlayerInventory::AssignNullCloneWeapon() - Assigning null weapon for clone");
        OnWeaponCloneAssigned?.Invoke(null);
    }

    /// <summary>
    /// Rolls one number and maps it through each rule whose flag is empty or set to true. Among
    /// those rules, the one checked last decides. ChanceTier1 and ChanceTier2 are cumulative
    /// thresholds: a roll of 0.5 against 0.3 and 0.7 gives tier 1. Returns -1 when no rule applies.
    /// </summary>
    public static int GetAvailableWeaponTier()
    {
        if (DEBUG_ForcedWeaponGenerationTier != -1)
        {
            return DEBUG_ForcedWeaponGenerationTier; // Force specifically for debugging
        }

        // The float overload of Random.Range includes both ends.
        float rngTier = UnityEngine.Random.Range(0.0f, 1.0f); // For Tier	

        CloningSystemSettingSO.SpecialGenerationRule[] specialGenerationRules = AssetDatabaseSO.Instance.CloningSystemSettings.SpecialGenerationRules;

        var tier = -1;
        for (int i = 0; i < specialGenerationRules.Length; i++)
        {
            bool ruleApplies = string.IsNullOrEmpty(specialGenerationRules[i].FlagRequired);

            if (!ruleApplies)
            {
                var flag = SaveSystem.SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(specialGenerationRules[i].FlagRequired);
                if (flag != null && flag.Value == true)
                {
                    ruleApplies = true;
                }
            }

            if (ruleApplies)
            {
                float chanceTier1 = specialGenerationRules[i].ChanceTier1;
                float chanceTier2 = specialGenerationRules[i].ChanceTier2;

                if (rngTier <= chanceTier1)
                {
                    tier = 0;
                    // continue moves on to the next rule, so a later rule that applies overwrites
                    // this tier.
                    continue;
                }
                else if (chanceTier1 < rngTier && rngTier <= chanceTier2)
                {
                    tier = 1;
                    continue;

                }
                else if (chanceTier2 < rngTier)
                {
                    tier = 2;
                    continue;
                }
            }
        }
        return tier;
    }

    #endregion Weapons

    #region Spells
    /// <summary>
    /// Clears the target slot, then any other slot that holds this spell, so a spell sits in at
    /// most one slot. Any OnSpellUnequipped events fire before OnSpellEquipped.
    /// </summary>
    public static void EquipSpell(PlayerItemSpell item, int slot)
    {
        if (_spellsEquipped[slot] != null)
        {
            UnequipSpell(_spellsEquipped[slot]);
        }

        for (int i = 0; i < _spellsEquipped.Length; i++)
        {
            if (_spellsEquipped[i] == item)
            {
                UnequipSpell(item);
            }
        }

        _spellsEquipped[slot] = item;
        OnSpellEquipped?.Invoke(item, slot);
    }

    /// <summary>
    /// Clears every slot that holds the item and raises OnSpellUnequipped once per cleared slot,
    /// with its index.
    /// </summary>
    public static void UnequipSpell(PlayerItemSpell item)
    {
        for (int i = 0; i < _spellsEquipped.Length; i++)
        {
            if (_spellsEquipped[i] == item)
            {
                _spellsEquipped[i] = null;
                OnSpellUnequipped?.Invoke(item, i);
            }
        }
    }

    public static bool IsSpellEquipped(PlayerItemSpell item)
    {
        if (item == null)
        {
            return false;
        }
        for (int i = 0; i < _spellsEquipped.Length; i++)
        {
            if (_spellsEquipped[i] == item)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// An empty slot does nothing. A failed ValidateCanRun raises OnSpellUseValidationFailed
    /// instead of starting the spell.
    /// </summary>
    public static void UseSpell(PlayerPawn caller, int slot)
    {
        PlayerItemSpell slottedSpell = _spellsEquipped[slot];

        if (slottedSpell != null)
        {
            if (slottedSpell.ValidateCanRun())
            {
                slottedSpell.StartAnimation(caller);
            }
            else
            {
                Debug.Log("Spell validation failed: " + slottedSpell.name);
                OnSpellUseValidationFailed?.Invoke(slottedSpell, slot);
            }
        }
    }
    #endregion Spells

    #region Amulets
    /// <summary>
    /// Works like EquipSpell and also unequips any equipped amulet listed in the new amulet's
    /// ConflictingAmulets. Only the new amulet's list is checked.
    /// </summary>
    public static void EquipAmulet(PlayerItemAmulet item, int slot)
    {
        if (_amuletsEquipped[slot] != null)
        {
            UnequipAmulet(_amuletsEquipped[slot]);
        }

        for (int i = 0; i < _amuletsEquipped.Length; i++)
        {
            PlayerItemAmulet ownedAmulet = _amuletsEquipped[i];
            if (ownedAmulet != null)
            {
                if (ownedAmulet == item)
                {
                    UnequipAmulet(item);
                }
                if (item.ConflictingAmulets.Contains(ownedAmulet))
                {
                    UnequipAmulet(ownedAmulet);
                }
            }
        }

        _amuletsEquipped[slot] = item;
        OnAmuletEquipped?.Invoke(item, slot);
    }

    public static void UnequipAmulet(PlayerItemAmulet item)
    {
        for (int i = 0; i < _amuletsEquipped.Length; i++)
        {
            if (_amuletsEquipped[i] == item)
            {
                _amuletsEquipped[i] = null;
                OnAmuletUnequipped?.Invoke(item, i);
            }
        }
    }

    public static bool IsAmuletEquipped(PlayerItemAmulet item)
    {
        if (item == null)
        {
            return false;
        }
        for (int i = 0; i < _amuletsEquipped.Length; i++)
        {
            if (_amuletsEquipped[i] == item)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Each equipped amulet marked breakable is removed from the inventory, which frees its slot
    /// when none of it is left. One leftover item is added in its place, and a system message is
    /// shown for each step.
    /// </summary>
    public static void BreakAmuletsOnDeath()
    {
        PlayerItemBaseSO amuletLeftOver = AssetDatabaseSO.Instance.AmuletLeftover;

        for (int i = 0; i < _amuletsEquipped.Length; i++)
        {
            PlayerItemAmulet ownedAmulet = _amuletsEquipped[i];
            if (ownedAmulet != null && ownedAmulet.IsBreakableOnDeath)
            {
                RemoveItemFromInventory(ownedAmulet);
                ScreenUIController.Instance.SystemMessageController.ShowMessageTemplate(SystemMessagesSO.EMessageTemplate.ItemRemoved, ownedAmulet.Icon, ownedAmulet.NameLocalized);
                AddItemToInventory(amuletLeftOver);
                ScreenUIController.Instance.SystemMessageController.ShowMessageTemplate(SystemMessagesSO.EMessageTemplate.ItemAdded, amuletLeftOver.Icon, amuletLeftOver.NameLocalized);
            }
        }
    }
    #endregion Amulets

    #region Mana
    /// <summary>
    /// Adds value (negative to spend) to current mana, clamped between 0 and the maximum minus
    /// ManaPenalized. With affectDebt set, restored mana pays off debt: debt falls by value plus
    /// any part cut off by the cap.
    /// </summary>
    public static void ModifyMana(int value, bool affectDebt = true, bool showAmountAboveHead = false)
    {
        int currentManaOld = _manaCurrent;
        _manaCurrent = Mathf.Clamp(_manaCurrent + value, 0, _manaMaxAvailable - ManaPenalized);

        int manaDeltaChanged = _manaCurrent - currentManaOld;

        // E.g. at 400 of 500 with debt 200 and value 150, mana rises by 100, and 300 − 100 = 200
        // takes debt to 0. At 300 mana with value 50, the debt falls by 100 − 50 = 50. A negative
        // value gives a negative amount, which is clamped to 0.
        int debtChanged = affectDebt ? Mathf.Clamp((value * 2) - manaDeltaChanged, 0, _manaDebt) : 0; // (value * 2) - manaDeltaChanged as manaDeltaChanged might get clampted. That is paid from the debt space!
        // Debt is also cut down to current mana, so spending mana can shrink it.
        _manaDebt = Mathf.Clamp(_manaDebt - debtChanged, 0, _manaCurrent);
        OnManaChanged?.Invoke();

        // The requested amount floats over the player, as heal and damage numbers do over units.
        if (showAmountAboveHead && SceneController.Instance.Player != null)
        {
            UnityEngine.Object.Instantiate(AssetDatabaseSO.Instance.DamageTextPrefab).Init(value, Vector2.up, Color.blue, SceneController.Instance.Player.transform);
        }
    }
    /// <summary>
    /// Sets mana to the full maximum. The penalty cap that ModifyMana applies is not used here.
    /// </summary>
    public static void RefillMana()
    {
        _manaCurrent = _manaMaxAvailable;
        OnManaChanged?.Invoke();
    }

    /// <summary>
    /// Debt is kept between 0 and current mana, e.g. 300 mana with debt 250 plus 100 gives 300.
    /// </summary>
    public static void AddManaDebt(int value)
    {
        _manaDebt = Mathf.Clamp(_manaDebt + value, 0, _manaCurrent);
        OnManaChanged?.Invoke();
    }

    /// <summary>
    /// Clears all mana debt.
    /// </summary>
    public static void RefillSpellsCooldowns()
    {
        _manaDebt = 0;
        OnManaChanged?.Invoke();
    }

    /// <summary>
    /// Does nothing at the configured block maximum. Otherwise it unlocks one block, recomputes the
    /// maximum, refills mana and reports the upgrade count.
    /// </summary>
    public static void UnlockManaBlock()
    {
        if (_manaBlocksAvailable < AssetDatabaseSO.Instance.CloningSystemSettings.ManaBlocksAvailableMax)
        {
            _manaBlocksAvailable++;
            RecalculateManaMaxAvailable(); // for max capacity
            RefillMana();

            OnManaUpgradePicked?.Invoke(ManaUpgradesApplied);
        }
    }

    /// <summary>
    /// Returns the blocks to the configured start count, with the same recompute and refill.
    /// </summary>
    public static void ResetManaBlock()
    {
        _manaBlocksAvailable = AssetDatabaseSO.Instance.CloningSystemSettings.ManaBlocksAvailableStart;
        RecalculateManaMaxAvailable(); // for max capacity
        RefillMana();
    }

    public static void IncreaseManaPenaltyCount()
    {
        _manaPentaltyCount++;
        // Written to the save at once; LoadFromRepresentation reads the penalty from the
        // representation.
        SaveSystem.SavesHandler.ActiveSave.PlayerData.ManaPenaltyCount = _manaPentaltyCount;
        RecalculateManaMaxAvailable();
    }

    /// <summary>
    /// Clears the penalty both in memory and in the active save.
    /// </summary>
    public static void ResetManaPenaltyCount()
    {
        _manaPentaltyCount = 0;
        SaveSystem.SavesHandler.ActiveSave.PlayerData.ManaPenaltyCount = 0;
        RecalculateManaMaxAvailable();
    }
    /// <summary>
    /// Max mana is ManaMax times the unlocked block fraction, plus the pawn's MaxManaBonus. E.g. 3
    /// of 6 blocks with a bonus of 50 gives 550.
    /// </summary>
    public static void RecalculateManaMaxAvailable()
    {
        int manaMaxBonus = 0;
        PlayerController playerController = SceneController.Instance.Player;
        if (playerController != null)
        {
            manaMaxBonus = playerController.PlayerPawn.PlayerModifierController.MaxManaBonus;
        }

        // Like loading, this leaves out the penalty; unlike loading, it adds the pawn's bonus; the
        // bonus is 0 when no player exists.
        _manaMaxAvailable = Mathf.RoundToInt((float)ManaMax * ManaBarsAvailable01) + manaMaxBonus;
        OnManaMaxAvailableChanged?.Invoke();
    }
    #endregion

    #region Save/Load
    /// <summary>
    /// Snapshots currencies, block and penalty counts, owned items by GUID with their counts,
    /// equipped slots and weapons. Empty slots and missing weapons are stored as null. Current mana
    /// and debt are not written.
    /// </summary>
    public static SaveSystem.SInventoryRepresentation CreateReprensetation()
    {
        SaveSystem.SInventoryRepresentation repr = new SaveSystem.SInventoryRepresentation();

        repr.CurrencyGoldOriginal = _currencyGoldOriginal;
        repr.CurrencyGoldClone = _currencyGoldClone;
        repr.CurrencyGlands = _currencyGlands;

        repr.ManaBlocksAvailable = _manaBlocksAvailable;
        repr.ManaPenaltyCount = _manaPentaltyCount;

        repr.ItemsOwningGUIDs = new SaveSystem.SInventoryRepresentation.InventoryEntryRepresentation();
        foreach (var owned in _itemsOwning)
        {
            repr.ItemsOwningGUIDs.Add(owned.Key.ItemGUID, owned.Value);
        }

        repr.EquippedSpellsGUIDs = new string[_spellsEquipped.Length];
        for (int i = 0; i < _spellsEquipped.Length; i++)
        {
            repr.EquippedSpellsGUIDs[i] = (_spellsEquipped[i] != null) ? _spellsEquipped[i].ItemGUID : null;
        }

        repr.WeaponClone = (_weaponClone != null) ? _weaponClone.ItemGUID : null;
        repr.LastWeapon = (_lastWeapon != null) ? _lastWeapon.ItemGUID : null;

        repr.EquippedAmuletsGUIDs = new string[_amuletsEquipped.Length];
        for (int i = 0; i < _amuletsEquipped.Length; i++)
        {
            repr.EquippedAmuletsGUIDs[i] = (_amuletsEquipped[i] != null) ? _amuletsEquipped[i].ItemGUID : null;
        }

        return repr;
    }

    /// <summary>
    /// Overwrites currencies and mana from the save, then adds the saved items on top of the owned
    /// dictionary, which is not cleared first. Items whose GUID is not found are skipped, and the
    /// method returns true in every case.
    /// </summary>
    public static bool LoadFromRepresentation(SaveSystem.SInventoryRepresentation target)
    {
        // currencies
        _currencyGoldOriginal = target.CurrencyGoldOriginal;
        _currencyGoldClone = target.CurrencyGoldClone;
        _currencyGlands = target.CurrencyGlands;

        // mana
        _manaBlocksAvailable = target.ManaBlocksAvailable;
        _manaPentaltyCount = target.ManaPenaltyCount;
        // Sets current and max mana from the blocks, e.g. 1000 × 0.5 = 500, with no pawn bonus;
        // the penalty is applied by the ModifyMana clamp.
        _manaCurrent = _manaMaxAvailable = Mathf.RoundToInt((float)ManaMax * ManaBarsAvailable01);

        ItemListSO itemListSO = AssetDatabaseSO.Instance.ItemList;
        foreach (var entry in target.ItemsOwningGUIDs)
        {
            PlayerItemBaseSO item = itemListSO.Find(entry.Key);
            if (item == null)
            {
                continue;
            }
            // doNotRemoveLowerSpell stops a saved upgrade from evicting a lower spell that is also
            // in the save.
            AddItemToInventory(item, true, entry.Value);
            // Equipping happens as each item is added, so a spell or amulet is slotted only after
            // it is owned.
            if (item.Category == PlayerItemBaseSO.EPlayerItemCategory.Spell)
            {
                for (int i = 0; i < target.EquippedSpellsGUIDs.Length; i++)
                {
                    if (target.EquippedSpellsGUIDs[i] == item.ItemGUID)
                    {
                        EquipSpell(item as PlayerItemSpell, i);
                    }
                }
            }
            if (item.Category == PlayerItemBaseSO.EPlayerItemCategory.Amulet)
            {
                for (int i = 0; i < target.EquippedAmuletsGUIDs.Length; i++)
                {
                    if (target.EquippedAmuletsGUIDs[i] == item.ItemGUID)
                    {
                        EquipAmulet(item as PlayerItemAmulet, i);
                    }
                }
            }
        }

        // A GUID missing from the item list, or an item that is not a weapon, leaves the field
        // null.
        _weaponClone = (target.WeaponClone != null) ? itemListSO.Find(target.WeaponClone) as PlayerItemWeapon : null;
        _lastWeapon = (target.LastWeapon != null) ? itemListSO.Find(target.LastWeapon) as PlayerItemWeapon : null;

        return true;
    }
    #endregion
}
