using System;
using System.Collections.Generic;
using UnityEngine;

namespace SaveSystem
{
    /// <summary>
    /// A struct, so callers must reach it through the owning SaveData field; a copy taken into a
    /// local changes only the copy.
    /// </summary>
    [Serializable]
    public struct WorldData
    {
        [Serializable]
        public enum EMoonStatus
        {
            Default,
            BloodMoon,
            Defeated
        }
        
        public bool MoonhungerActive;
        public List<string> UnlockedSavePoints;
        public List<PlayerGraveData> PlayerGraves;
        public List<SavePointReinforcementData> ReinforcementSavePointDatas;
        public int DeathCountOriginal;
        public int DeathCountClone;
        public int SpecialGeneratedCount;
        public int CloneMachineUsedCount;
        public int DoppelgangerCreationCount;
        public EMoonStatus MoonStatus;
        public ETutorialStage TutorialStage;
        public bool TutorialInventoryFirstTimeOpened;
        public bool TutorialSavePointFirstTimeOpened;
        public bool TutorialHealHintFirstTimeShowed;
        public bool TutorialSpiteMoonThreatShowed;

        public List<MapCustomMark> MapCustomMarks;
        /// <summary>
        /// Unlocked map area indices.
        /// </summary>
        public List<int> DiscoveredMapAreas;
        
        /// <summary>
        /// Events are not fields Json.NET writes, so listeners must subscribe again after each
        /// load.
        /// </summary>
        public event Action<bool, bool> OnMoonhungerStateChanged; //oldValue, newValue
        public event Action<PlayerGraveData> OnGraveAdded;
        public event Action<PlayerGraveData> OnGraveRemoved;
        
        /// <summary>
        /// BloodMoon turns moonhunger on and Defeated turns it off; Default only records the
        /// status.
        /// </summary>
        public void SetMoonStatus(EMoonStatus newStatus)
        {
            MoonStatus = newStatus;
            if (newStatus == EMoonStatus.BloodMoon)
            {
                SetMoonhungerActive(true);
            }
            else if( newStatus == EMoonStatus.Defeated)
            {
                SetMoonhungerActive(false);
            }
        }
        
        /// <summary>
        /// The guards below leave moonhunger unchanged before the clone machine has been used or
        /// the graves tutorial has been shown.
        /// </summary>
        public void SetMoonhungerActive(bool value)
        {
            //do not care if phase is not unlocked in the first place
            {
                //can be true only when testing in editor, eg when save is loaded from pre existing file, when the tutorial is not done;
                if (CloneMachineUsedCount == 0)
                {
                    return;
                }
                else if (!SavesHandler.ActiveSave.PlayerData.TutorialGravesShowed)
                {
                    return;
                }
            }

            //forbidden scenarios
            {
                // While the blood moon is up moonhunger cannot be switched off, and once the moon
                // is Defeated it cannot be switched on.
                if(!value)
                {
                    if (MoonStatus == EMoonStatus.BloodMoon)
                    {
                        return;
                    }
                }
                
                if( value)
                {
                    if (MoonStatus == EMoonStatus.Defeated)
                    {
                        return;
                    }
                }

                if (!value)
                {
                    PlayerController player = Singleton<SceneController>.Instance.Player;
                    if (player != null)
                    {
                        // A forced moonhunger modifier keeps it on unless the moon is already
                        // Defeated.
                        if (player.PlayerPawn.PlayerModifierController.MoonhungerForced &&
                            MoonStatus != EMoonStatus.Defeated)
                        {
                            
                            Debug.Log($"Moonhunger amulet equipped: ignoring moonhunger set to FALSE");
                            return;
                        }
                    }
                }
            }
            
            // The event fires only on a real change, with old and new values.
            if (MoonhungerActive != value)
            {
                var oldValue = MoonhungerActive;
                MoonhungerActive = value;
                Debug.Log($"Moonhunger active: {MoonhungerActive}");
                OnMoonhungerStateChanged?.Invoke(oldValue, MoonhungerActive);
            }
        }
        
        /// <summary>
        /// Returns 1 plus the configured bonus when moonhunger applies, else 1; a setting of 0.25
        /// gives 1.25. Passing a value overrides the stored state.
        /// </summary>
        public float GetPlayerInputDamageMultiplier(bool? customMoonhunger = null)
        {
            bool moonhunger = customMoonhunger ?? MoonhungerActive;
            return 1f + (moonhunger ? (AssetDatabaseSO.Instance.CloningSystemSettings.MoonhungerPlayerInputDamageMultiplier) : 0);
        }

        public float GetPlayerOnHitManaBonusMultiplier(bool? customMoonhunger = null)
        {
            bool moonhunger = customMoonhunger ?? MoonhungerActive;
            return 1f + (moonhunger ? (AssetDatabaseSO.Instance.CloningSystemSettings.MoonhungerPlayerOnHitManaBonusMultiplier) : 0);
        }

        public float GetEnemyMaxHealthBonus(bool? customMoonhunger = null)
        {
            bool moonhunger = customMoonhunger ?? MoonhungerActive;
            return 1f + (moonhunger ? (AssetDatabaseSO.Instance.CloningSystemSettings.MoonhungerEnemyBonusMaxHealth) : 0);
        }

        public float GetEnemyBonePowederDropBonus(bool? customMoonhunger = null)
        {
            bool moonhunger = customMoonhunger ?? MoonhungerActive;
            return 1f + (moonhunger ? (AssetDatabaseSO.Instance.CloningSystemSettings.MoonhungerEnemyBonePowderDropBonus) : 0);
        }

        /// <summary>
        /// Adds each GUID at most once, so the list stays free of duplicates.
        /// </summary>
        public void UnlockSavePoint(string guid)
        {
            if (!UnlockedSavePoints.Contains(guid))
            {
                UnlockedSavePoints.Add(guid);
            }
        }
        
        public bool GetIsSavePointUnlocked(string guid)
        {
            return UnlockedSavePoints.Contains(guid);
        }

        /// <summary>
        /// Updates the existing entry in place, or appends one; SavePointReinforcementData is a
        /// struct, so it is copied out, edited and written back.
        /// </summary>
        public void SetSavePointReinforcement(string guid, EReinforcementType reinforcementType)
        {
            for (int i = 0; i < ReinforcementSavePointDatas.Count; i++)
            {
                if( ReinforcementSavePointDatas[i].SavePointGUID == guid)
                {
                    var saveData = ReinforcementSavePointDatas[i];
                    saveData.ReinforcementType = reinforcementType;
                    ReinforcementSavePointDatas[i] = saveData;
                    return;
                }
            }

            ReinforcementSavePointDatas.Add(new SavePointReinforcementData(){
            SavePointGUID = guid,
            ReinforcementType = reinforcementType});
        }
        
        /// <summary>
        /// A save point with no entry reports None.
        /// </summary>
        public EReinforcementType GetSavePointReinforcement(string guid)
        {
            for (int i = 0; i < ReinforcementSavePointDatas.Count; i++)
            {
                if( ReinforcementSavePointDatas[i].SavePointGUID == guid)
                {
                    return ReinforcementSavePointDatas[i].ReinforcementType;
                }
            }

            return EReinforcementType.None;
        }

        /// <summary>
        /// Appends the new grave and, past MaxPlayerGraves, removes the oldest at index 0;
        /// replacedOldGrave reports that removal. With a limit of 3, the fourth grave drops the
        /// first.
        /// </summary>
        public PlayerGraveData AddGrave(out bool replacedOldGrave, Vector2 position, int bonePowder = 0, int darkAether = 0)
        {
            replacedOldGrave = false;
            PlayerGraveData newGrave = new PlayerGraveData(){Position = position, BonePowder = bonePowder, DarkAether = darkAether};
            PlayerGraves.Add(newGrave);
            // Added fires before the removal, so listeners briefly see one grave over the limit.
            OnGraveAdded?.Invoke(newGrave);
            
            //limit amount of created graves, remove first from list which is the oldest
            if (PlayerGraves.Count > AssetDatabaseSO.Instance.CloningSystemSettings.MaxPlayerGraves)
            {
                var graveToRemove = PlayerGraves[0];
                DeleteGrave(graveToRemove);
                replacedOldGrave = true;
            }

            return newGrave;
        }
        
        /// <summary>
        /// PlayerGraveData is a class, so Remove matches by reference; the removed event fires even
        /// if the grave was not in the list.
        /// </summary>
        public void DeleteGrave(PlayerGraveData grave)
        {
            PlayerGraves.Remove(grave);
            OnGraveRemoved?.Invoke(grave);
        }

        public MapCustomMark AddMapCustomMark(Vector2 positionWorldSpace)
        {
            var newMark = new MapCustomMark(){PositionWorldSpace = positionWorldSpace};
            MapCustomMarks.Add(newMark);
            return newMark;
        }

        /// <summary>
        /// MapCustomMark is a struct, so Remove drops the first mark with an equal position.
        /// </summary>
        public void RemoveMapCustomMark(MapCustomMark markInfo)
        {
            MapCustomMarks.Remove(markInfo);
        }

        public bool GetIsMapAreaDiscovered(int index)
        {
            return DiscoveredMapAreas.Contains(index);
        }

        public void SetMapAreaDiscovered(int index)
        {
            if (DiscoveredMapAreas.Contains(index))
            {
                Debug.Log($"WorldData::SetMapAreaDiscovered({index}) - this index is already discovered");
                return;
            }
            
            Debug.Log($"WorldData::SetMapAreaDiscovered({index}) - unlocking map area");
            DiscoveredMapAreas.Add(index);
        }
        
        [Serializable]
        public enum EReinforcementType
        {
            None, 
            BonePowder,
            Ichor,
            Gland
        }

        [SerializeField]
        public enum ETutorialStage
        {
            Start,          //Starting Bloody Chasms
            // The members set equal to another one are thresholds that the stage never takes
            // itself: they name the last stage in which a tutorial object keeps its role.
            FirstSkillTreeSaveGiven = Start, //the first save point opens the tutorial skill tree
            SpellLearning,  //Acquired Power
            SpellSwap,      //2: the skill tree glow goes off once the stage moves past it
            /// <summary>
            /// Explicit 3 keeps the values stored in saves: the members after it follow on from 3,
            /// so they depend on this order.
            /// </summary>
            SpellUse = 3,
            WaitForBravery, //simulating the time during which player encounters first explorer, acquires black golden and leaves the teleport area
            Echoes = WaitForBravery, //the bravery tutorial trigger is kept up to here
            HubStart,       //just Arrived in the hub area (the room is locked)
            FirstHubSaveSpawned = HubStart, //the tutorial save point still sends the player to the hub
            HubInside,       //Explorer killed and room unlocked
            HubCloneCreated,
            CanClone = HubCloneCreated, //the first clone trigger is removed from here on
            /// <summary>
            /// 999 keeps END above every stage, so comparisons against END still hold when stages
            /// are added.
            /// </summary>
            END = 999      //absolute end
        }
        
        [Serializable]
        public class PlayerGraveData
        {
            public Vector2 Position;
            public int BonePowder;
            public int DarkAether;
        }

        [Serializable]
        public struct SavePointReinforcementData
        {
            public string SavePointGUID;
            public EReinforcementType ReinforcementType;
        }
        
        [Serializable]
        public struct MapCustomMark
        {
            public Vector2 PositionWorldSpace;
        }
    }
}
