using System;

/// <summary>
/// Settings that a spawner (UnitSpawner, Cocoon, a transforming NPC) hands to the unit it creates
/// through UnitController.SetSpawnerSettings. A struct, so a unit placed in a level without a
/// spawner reads the defaults: nothing overridden, no drops and no flag.
/// </summary>
[Serializable]
public struct UnitPawnSpawnerSettings
{
    /// <summary>
    /// The unit's behaviour is created but not started; something else starts it later.
    /// </summary>
    public bool OverrideDisableAutorunBehaviour;
    /// <summary>
    /// The unit's behaviour never patrols.
    /// </summary>
    public bool OverrideDisablePatrol;
    public bool StartFlippedX;
    public ShadingSettingsSO.EShadingChoice Shading;
    /// <summary>
    /// Items given to the player when the unit dies; items already owned are skipped.
    /// </summary>
    public PlayerItemBaseSO[] ItemsDropOnDeath;
    /// <summary>
    /// Global flag set to OnDeathSetFlagValue when the unit dies; empty sets nothing.
    /// </summary>
    public string OnDeathSetFlagKey;
    public string OnDeathSetFlagValue;
}
