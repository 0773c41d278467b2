/*
 * Per-scene save record of unit deaths and used pickups, keyed by GUID strings, plus flags local
 * to the scene. Deaths are kept in two lists so that ResetUnitsDead can bring back ordinary kills
 * while permanent ones stay.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SaveSystem
{
    [Serializable]
    public class LevelData
    {
        public string SceneName;
        public FlagsContainer LevelFlags = new FlagsContainer();
        public List<string> DeadUnitsGUIDs = new List<string>();
        public List<string> DeadUnitsForeverGUIDs = new List<string>();
        public List<string> PickupGUIDs = new List<string>();

        public LevelData(string sceneName)
        {
            SceneName = sceneName;
        }

        /// <summary>
        /// Adds without checking for duplicates, so repeating a GUID stores it again; lookups use
        /// Contains, so the results do not change.
        /// </summary>
        public void SetUnitDead(string unitGUID, bool forever = false)
        {
            if (forever)
            {
                DeadUnitsForeverGUIDs.Add(unitGUID);
            }
            else
            {
                DeadUnitsGUIDs.Add(unitGUID);
            }
        }

        public bool GetIsUnitDead(string unitGUID, out bool permanently)
        {
            // The permanent list is checked first, so a GUID found in both lists reports
            // permanently as true.
            if (DeadUnitsForeverGUIDs.Contains(unitGUID))
            {
                permanently = true;
                return true;
            }

            if (DeadUnitsGUIDs.Contains(unitGUID))
            {
                permanently = false;
                return true;
            }

            permanently = false;
            return false;
        }

        public void ResetUnitsDead()
        {
            DeadUnitsGUIDs.Clear();
        }

        public void SetPickupUsed(string pickupGUID)
        {
            PickupGUIDs.Add(pickupGUID);
        }

        public bool GetIsPickupUsed(string pickupGUID)
        {
            return PickupGUIDs.Contains(pickupGUID);
        }
    }
}
