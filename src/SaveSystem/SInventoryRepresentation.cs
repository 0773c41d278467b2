/*
 * A serializable snapshot of the player's inventory: currencies, mana blocks, owned items as a
 * dictionary from GUID string to an int, equipped GUIDs in per-slot arrays, the weapon selection
 * and weapon familiarity progress. GetDefault builds the starting state.
 */
using System;
using static Constants;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SaveSystem
{
    [Serializable]
    public struct SInventoryRepresentation
    {
        /// <summary>
        /// Subclassing Dictionary gives a named type that JsonDictionary marks for Json.NET to
        /// write as a JSON object.
        /// </summary>
        [JsonDictionary]
        [Serializable]
        public class InventoryEntryRepresentation : Dictionary<string, int>{}

        public int CurrencyGoldOriginal;
        public int CurrencyGoldClone;
        public int CurrencyGlands;
        public int ManaBlocksAvailable;
        public int ManaPenaltyCount;
        public InventoryEntryRepresentation ItemsOwningGUIDs;
        public string[] EquippedSpellsGUIDs;
        public string[] EquippedWeaponsGUIDs;
        public int WeaponSelectedSlot;
        public string WeaponClone;
        public string LastWeapon;
        public string WeaponFamiliarityTarget;
        public int FamiliarityCurrentPoints;
        public string[] EquippedAmuletsGUIDs;

        /// <summary>
        /// Starting mana comes from the settings; the item dictionary is empty; the slot arrays are
        /// sized by PlayerRelated's slot counts with every slot null. All other numbers are 0 and
        /// strings null. A plain new of the struct would leave the dictionary and arrays null.
        /// </summary>
        public static SInventoryRepresentation GetDefault()
        {
            var representation = new SInventoryRepresentation()
            {
                ManaBlocksAvailable = AssetDatabaseSO.Instance.CloningSystemSettings.ManaBlocksAvailableStart,
                ItemsOwningGUIDs = new InventoryEntryRepresentation(),
                EquippedSpellsGUIDs = new string[PlayerRelated.SpellSlotsCount],
                EquippedWeaponsGUIDs = new string[PlayerRelated.WeaponSlotsCount],
                EquippedAmuletsGUIDs = new string[PlayerRelated.AmuletSlotsCount]
            };
            return representation;
        }
    }
}
