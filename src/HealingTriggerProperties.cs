using System;

/// <summary>
/// What a HealingTrigger gives. A value type: DamageReceiver.GetModifiedProperties gets a copy it
/// may change without touching the trigger.
/// </summary>
[Serializable]
public struct HealingTriggerProperties
{
    public int HealAmount;
}
