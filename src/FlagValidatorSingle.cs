/*
 * Checks save-game global flags against expected boolean values, either one flag at a time or as a
 * serialized list combined with AND or OR. FlagsValidatorList short-circuits through each
 * FlagValidatorSingle.Validate, which looks its flag up in the active save once and keeps the
 * instance for later calls.
 */
using System;
using SaveSystem;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FlagsValidatorList
{
    [Serializable]
    public enum EGroupType
    {
        AND,
        OR
    }

    [SerializeField] private List<FlagValidatorSingle> _flagValidators;

    [SerializeField] private EGroupType _groupType = EGroupType.AND;

    public bool Validate()
    {
        // An empty list passes under either group type.
        if (_flagValidators.Count == 0)
        {
            return true;
        }

        switch (_groupType)
        {
            case EGroupType.AND:
                return ValidateAnd();
            case EGroupType.OR:
            // Any group value other than AND is treated as OR.
            default:
                return ValidateOr();
        }
    }

    private bool ValidateAnd()
    {
        for (int i = 0; i < _flagValidators.Count; i++)
        {
            if (!_flagValidators[i].Validate())
            {
                return false;
            }
        }
        return true;
    }

    private bool ValidateOr()
    {
        for (int i = 0; i < _flagValidators.Count; i++)
        {
            if (_flagValidators[i].Validate())
            {
                return true;
            }
        }
        return false;
    }
}

[Serializable]
public class FlagValidatorSingle
{
    [SerializeField]
    [GlobalFlag] 
    private string _flagName;

    // New expected value field (defaults to true)
    [SerializeField] private bool _expectedValue = true;

    // Cached flag instance
    private SFlag _cachedFlag;

    public bool Validate()
    {
        // A blank flag name fails even when the expected value is false.
        if (string.IsNullOrEmpty(_flagName))
        {
            return false;
        }

        // The cache is filled only by a successful lookup, so a flag not yet present is looked up
        // again on every call.
        if (_cachedFlag == null)
        {
            _cachedFlag = SavesHandler.ActiveSave.GlobalFlags.GetFlagInstance(_flagName);
        }

        // If the flag exists, validate the final value; otherwise, check if expected value is false.
        if (_cachedFlag != null)
        {
            bool? flagValue = _cachedFlag.GetFlagValue<bool>();
            // Expecting true needs a stored true; expecting false passes on a stored false or on
            // no value, so a flag holding nothing reads as false.
            return _expectedValue ? (flagValue.HasValue && flagValue.Value) : (!flagValue.HasValue || !flagValue.Value);
        }
        else
        {
            // A flag absent from the save counts as false.
            return !_expectedValue;
        }
    }
}
