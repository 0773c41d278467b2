/*
 * Stores save points keyed by GUID with name, shading, position and reinforcement costs, plus
 * named GUID groups and the GUIDs of a hub and a post-hub-tutorial point. AddNew removes any entry
 * with the same GUID before appending, so points added through it keep unique GUIDs; Remove drops
 * every match. Lookups are linear scans returning the first match, and the two special-point
 * properties look up the GUIDs held in their fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

[CreateAssetMenu(fileName = "SavePointsDatabase", menuName = "Global SO/SavePoints Database")]
public class SavePointsDatabaseSO : ScriptableObject
{
    [Serializable]
    public struct SavePointInfo
    {
        public string Name;
        public string GUID;
        public ShadingSettingsSO.EShadingChoice Shading;
        public Vector2 Position;
        /// <summary>
        /// The teleport target is the stored position shifted by a fixed offset from Constants.
        /// </summary>
        public Vector2 PositionTeleport
        {
            get
            {
                return Position + Constants.PlayerRelated.SavePointTeleportOffset;
            }
        }

        public string NameLocalized
        {
            get
            {
                // Falls back to the raw term name when the localization manager returns null.
                string nameTranslated = LocalizationManager.GetTermTranslation(Name);
                if (nameTranslated != null)
                {
                    return nameTranslated;
                }
                return Name;
            }
        }

        /// <summary>
        /// AddNew does not set these, so a new or replacing entry starts with all three costs at 0.
        /// </summary>
        public int ReinforcementCostBP;
        public int ReinforcementCostIchor;
        public int ReinforcementCostGland;
    }

    [Serializable]
    public class SavePointGroupInfo
    {
        public string GroupName;
        /// <summary>
        /// Groups refer to points by GUID, so reordering _savePointInfos leaves them valid.
        /// </summary>
        public string[] SavePointGUIDs;
    }

    [SerializeField] List<SavePointInfo> _savePointInfos;
    [SerializeField] List<SavePointGroupInfo> _savePointGroupInfos;
    [SerializeField] string _hubID;
    [SerializeField] string _postHubTutorialID;

    /// <summary>
    /// ToArray copies the list; SavePointInfo is a struct, so edits to the returned array do not
    /// change stored points, while group entries are classes and remain shared.
    /// </summary>
    public SavePointInfo[] AllSavePoints { get { return _savePointInfos.ToArray(); } }
    public SavePointGroupInfo[] AllSavePointGroups { get { return _savePointGroupInfos.ToArray(); } }

    /// <summary>
    /// Value throws InvalidOperationException if no point has the stored GUID.
    /// </summary>
    public SavePointInfo HubSavePointInfo { get { return GetSavePointInfo(_hubID).Value; } }
    public SavePointInfo PostHubTutorialInfo { get { return GetSavePointInfo(_postHubTutorialID).Value; } }

    public void AddNew(string guid, string name, ShadingSettingsSO.EShadingChoice shading, Vector2 position)
    {
        // First, ensure there's no duplicated GUID.
        for (int i = _savePointInfos.Count - 1; i >= 0; i--)
        {
            if (_savePointInfos[i].GUID == guid)
            {
                SavePointInfo removedSavePointInfo = _savePointInfos[i];
                _savePointInfos.RemoveAt(i);
                Debug.Log(string.Format("Save Point replaced: {0}-{1}-{2}", removedSavePointInfo.GUID, removedSavePointInfo.Name, removedSavePointInfo.Position));
            }
        }

        // Replacing an existing GUID discards its old reinforcement costs.
        SavePointInfo newSavePointInfo = new SavePointInfo()
        {
            GUID = guid,
            Name = name,
            Shading = shading,
            Position = position
        };
        _savePointInfos.Add(newSavePointInfo);

        SetDirty();
    }

    /// <summary>
    /// Returns true if at least one entry with this GUID was removed.
    /// </summary>
    public bool Remove(string guid)
    {
        bool hasFoundMatch = false;
        for (int i = _savePointInfos.Count - 1; i >= 0; i--)
        {
            if (_savePointInfos[i].GUID == guid)
            {
                _savePointInfos.RemoveAt(i);
                hasFoundMatch = true;
            }
        }
        if (hasFoundMatch)
        {
            SetDirty();
        }
        return hasFoundMatch;
    }

    /// <summary>
    /// Nullable so that a missing GUID is told apart from a default struct.
    /// </summary>
    public SavePointInfo? GetSavePointInfo(string guid)
    {
        for (int i = 0; i < _savePointInfos.Count; i++)
        {
            if (_savePointInfos[i].GUID == guid)
            {
                return _savePointInfos[i];
            }
        }
        return null;
    }

    public void SetDirty()
    {
    }
}
