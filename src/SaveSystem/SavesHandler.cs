/*
 * Keeps one SaveData in memory for the current save name, reads it from the file operator on first
 * use and falls back to a new save when that read fails. Load returns null for a missing file, for
 * JSON that fails to deserialize and for any version other than k_currentVersion, and ActiveSave
 * then builds a new save under the same name. Save writes indented JSON under the data's
 * PlayerName, not under SaveName. Setting SaveName drops the cached save, so the next ActiveSave
 * read loads the newly named one.
 */
using System.Collections.Generic;
using static Constants.PlayerRelated;
using UnityEngine;

namespace SaveSystem
{
    public static class SavesHandler
    {
        /// <summary>
        /// Cache behind ActiveSave; null until the first read and again after each SaveName change.
        /// </summary>
        private static SaveData _activeSave;
        public const int k_currentVersion = 17;
        
        private static FileOperatorBase _fileOperator = null;
        private static string _saveName = "DevSave";
        
        public static string SaveName { 
            get => _saveName;
            // Only clears the cache; nothing is read from disk until ActiveSave is next used.
            set
            {
                _saveName = value;
                _activeSave = null;
            } 
        }

        public static SaveData ActiveSave
        {
            // A file that exists but cannot be used (bad JSON, other version) also ends here in a
            // new save built from defaults.
            get
            {
                
                if (_activeSave == null)
                {
                    Debug.Log("SaveSystem::ActiveSave: _activeSave is null. Loading;");
                    _activeSave = Load(SaveName);
                }

                if (_activeSave == null)
                {
                    _activeSave = CreateNewSaveData(SaveName);
                    Debug.Log("SavesHandler: Load fail. Creating new.");
                }

                return _activeSave;
            }
        }

        /// <summary>
        /// The file operator is taken once, when the class is first used, and every file call
        /// afterwards goes through it.
        /// </summary>
        static SavesHandler()
        {
            _fileOperator = FileOperatorBase.Instance;
        }

        /// <summary>
        /// Whatever name is passed in, the new save also becomes the active save and is written out
        /// before it is returned.
        /// </summary>
        public static SaveData CreateNewSaveData(string playerName)
        {
            var newSave = new SaveData();
            newSave.Version = k_currentVersion;
            newSave.PlayerName = playerName;
            newSave.PlayerData.PlayerOriginalData = new PlayerInstanceData
            {
                Position = Vector2.zero,
                ShadingType = ShadingSettingsSO.EShadingChoice.Regular
            };
            newSave.PlayerData.PlayerCloneData = null;
            newSave.PlayerData.IsControllingOriginal = true;
            newSave.PlayerData.InventoryRepresentation = SInventoryRepresentation.GetDefault();
            newSave.PlayerData.SkillTreeUnlockedSpells = true;
            newSave.PlayerData.SkillTreeUnlockedBuffs = true;
            newSave.PlayerData.SkillTreeUnlockedCombatSkills = true;
            newSave.PlayerData.MaxWeaponTierAvailable = 0;
            newSave.PlayerData.DiscoveredWeapons = new List<EPlayerWeaponType>();
            
            newSave.BraveryData.BraveryBonusesActive = new();
            // Three slots, each starting at -1.
            newSave.BraveryData.BraveryBonusesAvailableToLearn = new int[] { -1, -1, -1 };
            newSave.BraveryData.MoonblessedActiveBonuses = new();
            
            newSave.WorldData.UnlockedSavePoints = new List<string> {
                "savePoint_hub",
                "savePoint_d02b126f-2d4d-41be-8770-43d983fb2a82",
                "savePoint_02132c65-ebde-4b19-afad-be9c5caa5cbb" //boneyard
            };
            newSave.WorldData.PlayerGraves = new();
            newSave.WorldData.ReinforcementSavePointDatas = new();
            
            newSave.WorldData.MapCustomMarks = new();
            newSave.WorldData.DiscoveredMapAreas = new();
            
            // Written out before it is cached, so it is on disk even if nothing else is ever
            // saved.
            newSave.SaveToDisk(true);
            _activeSave = newSave;
            return newSave;
        }

        public static bool CheckSaveExists(string fileName)
        {
            return _fileOperator.CheckFileExists(fileName);
        }

        public static SaveData Load(string playerName)
        {
            // A missing file is an expected case and is logged as plain info, not as a warning.
            if(!_fileOperator.CheckFileExists(playerName))
            {
                Debug.Log("Load() - file does not exist");
                return null;
            }
            
            SaveData dataToReturn = null;
            string json;
            
            

            //retrieve data from the file storing it (via _fileOperator)
            json = _fileOperator.Load(playerName);
        
            //convert to SaveData object
            try
            {
                dataToReturn = Newtonsoft.Json.JsonConvert.DeserializeObject<SaveData>(json);
            }
            catch
            {
                Debug.LogWarning("Exception when deserializing JSON. Returning null;");
                dataToReturn = null;
            }

            if(dataToReturn == null)
            {
                return null;
            }

            // Older and newer versions alike are rejected; nothing here converts them.
            if(dataToReturn.Version != k_currentVersion)
            {
                Debug.LogWarning($"SaveSystem::Load() - loaded data incompatible version. Version Current/Expected: {dataToReturn.Version}/{k_currentVersion}");
                return null;
            }
            
            return dataToReturn;
        }
        
        public static void Save(SaveData data)
        {
            // Indented output; the full JSON is also logged on every save.
            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented);
            Debug.Log($"SaveSystem - json save: {jsonString}");
            
            Debug.Log($"SaveSystem - Save - data.PlayerName: {data.PlayerName}");
            // The file name comes from PlayerName, so a save whose PlayerName differs from
            // SaveName is written to a different file than the one ActiveSave reads.
            _fileOperator.Save(data.PlayerName, jsonString);
        }

        public static void Delete(string playerName)
        {
            _fileOperator.Delete(playerName);
        }
    }
}
