/*
 * One save slot as a whole: player, world and bravery data, global flags, shop data and a list of
 * per-scene LevelData. Scene-based calls find a LevelData by scene name and create and store an
 * empty one on first use, so even reads such as GetIsUnitDead add an entry for a scene not seen
 * before. SaveToDisk refreshes the inventory snapshot and then passes this object to SavesHandler.
 */
using static Constants;
using System.Collections.Generic;
using SaveSystem;
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

namespace SaveSystem
{
    [System.Serializable]
    public class SaveData
    {
        public int Version;

        public string PlayerName;
        public PlayerData PlayerData;
        public WorldData WorldData;
        public BraveryData BraveryData;

        [SerializeField, JsonProperty] private List<LevelData> _levelDatas = new List<LevelData>();

        #region Shops

        public FlagsContainer GlobalFlags = new FlagsContainer();
        public ShopDatas ShopsData = new ShopDatas();

        #endregion

        public long SteamTimestamp;

        #region Save/Load

        /// <summary>
        /// A new save skips the inventory refresh, keeping the representation it was created with,
        /// and skips the stats upload; the upload also runs only in play mode.
        /// </summary>
        public void SaveToDisk(bool isNewSave = false)
        {
            if (!isNewSave)
            {
                PlayerData.UpdateInventoryRepresentation();
            }
            SavesHandler.Save(this);
            if (!isNewSave && Application.isPlaying)
            {
                Singleton<AchievementsManager>.Instance.UploadStats();
            }
        }

        #endregion

        public void Log()
        {
        }

        #region Level Sessions

        /// <summary>
        /// Linear search by scene name, where the first match wins. With createNewIfNotFound false,
        /// a missing scene gives null; otherwise a new empty LevelData is appended and returned, so
        /// the result is never null.
        /// </summary>
        public LevelData GetLevelDataInstance(string levelName, bool createNewIfNotFound = true)
        {
            int i;
            for (i = 0; i < _levelDatas.Count; i++)
            {
                if (_levelDatas[i].SceneName == levelName)
                {
                    return _levelDatas[i];
                }
            }

            if(!createNewIfNotFound)
            {
                return null;
            }
            // Null returned => doesn't exist. Need to create
            LevelData newLevelSessionData = new LevelData(levelName);
            _levelDatas.Add(newLevelSessionData);

            return newLevelSessionData;
        }

        public void DeleteLevelData(string levelName)
        {
            // Passes false so that deleting an unknown scene does not create it first.
            var levelData = GetLevelDataInstance(levelName, false);
            if (levelData != null)
            {
                _levelDatas.Remove(levelData);
            }
        }

        public void SetUnitDead(UnitController unit, bool forever = false)
        {
            // The scene name is taken from the unit's GameObject, so the death is recorded under
            // the scene the unit belongs to at that moment.
            var sessionData = GetLevelDataInstance(unit.gameObject.scene.name);
            sessionData.SetUnitDead(unit.UnitID, forever);
        }

        public void SetUnitDead(string unitID, string sceneName, bool forever = false)
        {
            var sessionData = GetLevelDataInstance(sceneName);
            sessionData.SetUnitDead(unitID, forever);
        }

        public bool GetIsUnitDead(Scene scene, string unitID, out bool forever)
        {
            var sessionData = GetLevelDataInstance(scene.name);
            return sessionData.GetIsUnitDead(unitID, out forever);
        }

        /// <summary>
        /// Clears only the non-permanent deaths in every scene; the permanent lists are kept.
        /// </summary>
        public void ResetUnitsDead()
        {
            for (int i = 0; i < _levelDatas.Count; i++)
            {
                _levelDatas[i].ResetUnitsDead();
            }
        }

        /// <summary>
        /// Gold, gland, bonus and item pickups all share the scene's PickupGUIDs list, so a GUID
        /// marks a pickup as used no matter which kind recorded it.
        /// </summary>
        public void SetGoldPickupUsed(GoldPickup goldPickup)
        {
            var sessionData = GetLevelDataInstance(goldPickup.gameObject.scene.name);
            sessionData.SetPickupUsed(goldPickup.GUID);
        }

        public bool GetIsGoldPickupUsed(GoldPickup goldPickup)
        {
            var sessionData = GetLevelDataInstance(goldPickup.gameObject.scene.name);
            return sessionData.GetIsPickupUsed(goldPickup.GUID);
        }

        public void SetGlandPickupUsed(GlandPickup glandPickup)
        {
            var sessionData = GetLevelDataInstance(glandPickup.gameObject.scene.name);
            sessionData.SetPickupUsed(glandPickup.GUID);
        }

        public bool GetIsGlandPickupUsed(GlandPickup glandPickup)
        {
            var sessionData = GetLevelDataInstance(glandPickup.gameObject.scene.name);
            return sessionData.GetIsPickupUsed(glandPickup.GUID);
        }

        public void SetBonusPickupUsed(BonusPickup bonusPickup)
        {
            var sessionData = GetLevelDataInstance(bonusPickup.gameObject.scene.name);
            sessionData.SetPickupUsed(bonusPickup.GUID);
        }

        public bool GetIsBonusPickupUsed(BonusPickup bonusPickup)
        {
            var sessionData = GetLevelDataInstance(bonusPickup.gameObject.scene.name);
            return sessionData.GetIsPickupUsed(bonusPickup.GUID);
        }

        /// <summary>
        /// Checks every scene's pickups for the GUID without knowing the scene and without creating
        /// entries; the cost grows with the number of scenes and pickups.
        /// </summary>
        public bool GetIsPickupUsed_SlowSearch(string bonusPickupGuid)
        {
            for (int i = 0; i < _levelDatas.Count; i++)
            {
                if (_levelDatas[i].GetIsPickupUsed(bonusPickupGuid))
                {
                    return true;
                }
            }

            return false;
        }

        public void SetItemPikcupUsed(ItemPickup itemPickup)
        {
            var sessionData = GetLevelDataInstance(itemPickup.gameObject.scene.name);
            sessionData.SetPickupUsed(itemPickup.GUID);
        }

        public bool GetIsItemPickupUsed(ItemPickup itemPickup)
        {
            var sessionData = GetLevelDataInstance(itemPickup.gameObject.scene.name);
            return sessionData.GetIsPickupUsed(itemPickup.GUID);
        }
        #endregion
    }
}
