/*
 * Singleton registry of labelled developer-menu actions. Each entry pairs a label with a callback
 * that returns a string. AddButton appends an entry and returns it, so the caller can later pass
 * it to RemoveFunction. On Start, two built-in entries are added that deal 50 damage to every
 * active enemy or friendly unit.
 */
using System;
using System.Collections.Generic;
using MoonscarsUI;
using UnityEngine;

public class DeveloperMenuData : Singleton<DeveloperMenuData>
{
    public List<DevButtonFunction> Actions = new List<DevButtonFunction>();

    public class DevButtonFunction
    {
        public string Label;
        public Func<string> Call;
        /// <summary>
        /// Not assigned anywhere in this class.
        /// </summary>
        public DeveloperMenuButton Button;
    }

    public DevButtonFunction AddButton(string label, Func<string> call)
    {
        DevButtonFunction func = new DevButtonFunction();
        func.Label = label;
        func.Call = call;
        Actions.Add(func);
        return func;
    }

    /// <summary>
    /// Null is ignored, and removing an entry that is not in the list changes nothing.
    /// </summary>
    public void RemoveFunction(DevButtonFunction func)
    {
        if (func != null)
        {
            Actions.Remove(func);
        }
    }

    private void DamageAllUnits(bool friendlies)
    {
        // Non-friendly damage uses ActiveUnits.
        var units = friendlies ? Singleton<UnitsHandler>.Instance.ActiveFriendlyUnits : Singleton<UnitsHandler>.Instance.ActiveUnits;
        bool killed;
        foreach (var unit in units)
        {
            unit.HealthEntity.TakeDamage(50f, null, out killed);
        }
    }

    private void Awake()
    {
        RegisterSingleton(this);
    }

    private void Start()
    {
        // The damage callbacks return null as their string result.
        AddButton("Damage enemies", () => { DamageAllUnits(false); return null; });
        AddButton("Damage friendlies", () => { DamageAllUnits(true); return null; });
    }
}
