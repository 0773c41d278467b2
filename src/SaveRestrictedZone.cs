/*******************************************************************
* DATE:         2025-04-04
* FILENAME:     SaveRestrictedZone.cs
* PURPOSE:      Forbidding player from saving in given zone. Presence determined by trigger.
* DESCRIPTION:  Necro starting room in Tower
*********************************************************************/

using UnityEngine;
using SaveSystem;

/// <summary>
/// Holds a save restriction on SceneController while the player is inside the trigger. When
/// _flagCheck is set, the restriction holds only while that global flag is true. Entering applies
/// it if the flag check passes and subscribes to flag updates; exiting lifts it and unsubscribes.
/// </summary>
public class SaveRestrictedZone : MonoBehaviour
{
    [SerializeField] private PlayerTrigger _trigger;
    [SerializeField] private string _flagCheck;

    private bool _activated = false;

    /// <summary>
    /// An empty _flagCheck always passes. Otherwise only a stored true passes, so a missing flag or
    /// a false one gives false.
    /// </summary>
    private bool GetFlagValidated()
    {
        if(string.IsNullOrEmpty(_flagCheck))
            return true;

        bool flagValidated = false;
        bool? flagCheck = SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(_flagCheck);
        if(flagCheck.HasValue && flagCheck.Value == true)
            flagValidated = true;

        return flagValidated;
    }

    private void Activate()
    {
        Debug.Log("Save Restricted area activating: " + gameObject.name);
        // _activated records that a Retain is outstanding, so exit and flag changes release it
        // only once.
        _activated = true;
        Singleton<SceneController>.Instance.SaveRestrictionRetain();
    }

    private void Deactivate()
    {
        Debug.Log("Save Restricted area deactivating: " + gameObject.name);
        _activated = false;
        Singleton<SceneController>.Instance.SaveRestrictionRelease();
    }

    private void OnFlagChanged(SFlag flag)
    {
        if(flag.Key == _flagCheck)
        {
            bool? value = flag.GetFlagValue<bool>();

            // Prevent funny
            if(!_activated)
            {
                if(value.HasValue && value.Value == true)
                    Activate();
            } else
            {
                if (!value.HasValue || value.Value == false)
                    Deactivate();
            }   
        }
    }

    private void OnPlayerEnter(PlayerTrigger trigger, PlayerController player)
    {
        bool flagValidated = GetFlagValidated();
        if(flagValidated) {
            Activate();
        }

        if(!string.IsNullOrEmpty(_flagCheck)) {
            // Subscribes only while the player is inside, so flag changes made elsewhere do not
            // toggle this zone.
            SavesHandler.ActiveSave.GlobalFlags.OnFlagUpdate += OnFlagChanged;
        }
    }

    private void OnPlayerExit(PlayerTrigger trigger, PlayerController player)
    {
        if(_activated) {
            Deactivate();
        }

        if(!string.IsNullOrEmpty(_flagCheck)) {
            SavesHandler.ActiveSave.GlobalFlags.OnFlagUpdate -= OnFlagChanged;
        }
    }

    private void Awake()
    {
        _trigger.OnPlayerEnter += OnPlayerEnter;
        _trigger.OnPlayerExit += OnPlayerExit;
    }

    private void OnDestroy()
    {
        _trigger.OnPlayerEnter -= OnPlayerEnter;
        _trigger.OnPlayerExit -= OnPlayerExit;
    }
}
