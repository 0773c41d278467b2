/*
 * Player progress stored as a struct: unlocked abilities and skill tree categories, collectible
 * counts, discovered weapons, an inventory snapshot, and the runtime data for the original player
 * and an optional clone. IsControllingOriginal chooses which of the two is controlled, and the
 * clone counts as present only while PlayerCloneDataActive is set. Counters and unlocks raise
 * events for listeners. Changes made through a copy of the struct do not reach the stored value.
 */
using static Constants;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SaveSystem
{
    /// <summary>
    /// Runtime state for one player body, used for both the original and the clone. Health and mana
    /// are stored as the amount missing, with mana debt kept separately.
    /// </summary>
    [Serializable]
    public class PlayerInstanceData
    {
        public Vector2 Position;
        public ShadingSettingsSO.EShadingChoice ShadingType;
        public string SavePointGUID;

        public int CurrentHealthMissing;
        public int CurrentManaMissing;
        public int CurrentManaDebt;
    }

    [Serializable]
    public struct PlayerData
    {
        #region Abilities

        public bool Upgrade_Gauntlet;
        public bool Upgrade_LongDash;
        public bool Upgrade_FleshWall;

        #endregion


        public SInventoryRepresentation InventoryRepresentation;
        public PlayerInstanceData PlayerOriginalData;
        public PlayerInstanceData PlayerCloneData;
        public bool PlayerCloneDataActive;
        public bool IsControllingOriginal;
        /// <summary>
        /// True only when the original is controlled and a clone also exists.
        /// </summary>
        public bool IsDoppelgangerActive => IsControllingOriginal && PlayerCloneDataActive;

        #region Tutorial Unlocks

        public bool TutorialParryUnlocked;
        public bool TutorialMoonhungerShowed;
        public bool TutorialGravesShowed;
        #endregion


        #region Events

        public event Action OnAbilityUnlockedFleshWall;
        public event Action<int> OnCollectibleHealthBonusCountChanged;
        public event Action<int> OnCollectibleDamageBonusCountChanged;
        public event Action<PlayerRelated.EPlayerWeaponType> OnNewWeaponDiscovered;

        #endregion

        // Skill Tree
        public bool SkillTreeUnlockedSpells;
        public bool SkillTreeUnlockedBuffs;
        public bool SkillTreeUnlockedCombatSkills;

        public int CollectiblesFoundCountMaxHP;
        public int CollectiblesFoundCountDamage;
        public int ManaPenaltyCount;

        public int MaxWeaponTierAvailable;
        public List<PlayerRelated.EPlayerWeaponType> DiscoveredWeapons;

        /// <summary>
        /// The snapshot comes from PlayerInventory; SaveData.SaveToDisk calls this before writing,
        /// except for a new save.
        /// </summary>
        public void UpdateInventoryRepresentation()
        {
            InventoryRepresentation = PlayerInventory.CreateReprensetation();
        }

        /// <summary>
        /// When the clone is controlled, this returns PlayerCloneData, which DeleteCloneInstance
        /// sets to null.
        /// </summary>
        public PlayerInstanceData GetControlledPlayerInstanceData()
        {
            if (!IsControllingOriginal)
            {
                return PlayerCloneData;
            }
            return PlayerOriginalData;
        }

        /// <summary>
        /// Clears both the data and the flag, so IsDoppelgangerActive and GetEvilCloneActiveForGUID
        /// report false.
        /// </summary>
        public void DeleteCloneInstance()
        {
            PlayerCloneData = null;
            PlayerCloneDataActive = false;
        }

        /// <summary>
        /// Returns true when no clone is currently active.
        /// </summary>
        public bool IsNewClonePossible()
        {
            return PlayerCloneDataActive == false;
        }

        public PlayerInstanceData CreateAndUseNewCloneInstanceData()
        {
            // Replaces any earlier clone data with a fresh object holding default values.
            PlayerCloneData = new PlayerInstanceData();
            PlayerCloneDataActive = true;

            return PlayerCloneData;
        }

        public bool GetEvilCloneActiveForGUID(string guid)
        {
            // The flag is checked first, so SavePointGUID is only read when a clone exists.
            return PlayerCloneDataActive && PlayerCloneData.SavePointGUID == guid;
        }

        // Ability unlocks...
        public void AddCollectibleHealthBonus()
        {
            CollectiblesFoundCountMaxHP++;
            OnCollectibleHealthBonusCountChanged?.Invoke(CollectiblesFoundCountMaxHP);
        }
        public void ResetCollectibleHealthBonus()
        {
            CollectiblesFoundCountMaxHP = 0;
            OnCollectibleHealthBonusCountChanged?.Invoke(CollectiblesFoundCountMaxHP);
        }
        public void AddCollectibleDamageBonus()
        {
            CollectiblesFoundCountDamage++;
            OnCollectibleDamageBonusCountChanged?.Invoke(CollectiblesFoundCountDamage);
        }
        public void ResetCollectibleDamageBonus()
        {
            CollectiblesFoundCountDamage = 0;
            OnCollectibleDamageBonusCountChanged?.Invoke(CollectiblesFoundCountDamage);
        }
        public void UnlockAbilityFleshWall()
        {
            // A second unlock does nothing, so the event fires only on the first unlock.
            if (Upgrade_FleshWall)
            {
                return;
            }
            Upgrade_FleshWall = true;
            OnAbilityUnlockedFleshWall?.Invoke();
        }

        // Weapons
        public void WeaponDiscovered(PlayerRelated.EPlayerWeaponType weaponType)
        {
            // None is ignored. The list is created on first use because the struct's default
            // leaves it null. The event fires only for a weapon type not yet in the list.
            if (weaponType == PlayerRelated.EPlayerWeaponType.None)
            {
                return;
            }
            if (DiscoveredWeapons == null)
            {
                DiscoveredWeapons = new List<PlayerRelated.EPlayerWeaponType>();
            }
            if (!DiscoveredWeapons.Contains(weaponType))
            {
                DiscoveredWeapons.Add(weaponType);
                OnNewWeaponDiscovered?.Invoke(weaponType);
            }
        }
    }
}
