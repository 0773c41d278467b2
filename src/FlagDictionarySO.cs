using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Contains list of flags -> used as dropdowns in editor in various places where flags are used
/// You can easily add string constants of flags in code, so we don't need to write any more "my_flag_i_checked"
/// </summary>
[CreateAssetMenu(fileName = "FlagDictionary", menuName = "Global SO/Flag Dictionary")]
public class FlagDictionarySO : ScriptableObject
{
    [SerializeField]
    public List<string> Flags;

    public bool FlagExisting(string flag)
    {
        return Flags.Contains(flag);
    }

    public void AddFlag(string newFlag)
    {
#if UNITY_EDITOR
        UnityEditor.AssetDatabase.SaveAssetIfDirty(this);
#endif
    }

    public void Sort()
    {
#if UNITY_EDITOR
        UnityEditor.AssetDatabase.SaveAssetIfDirty(this);
#endif
    }
}
