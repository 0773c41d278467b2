using System;
using UnityEngine;

/// <summary>
/// What a DamagingTrigger deals. A value type: DamageReceiver.GetModifiedProperties and its
/// overrides get a copy, scale it for the receiver and return it without touching the trigger.
/// </summary>
[Serializable]
public struct DamageTriggerProperties
{
    [Header("Damage")]
    public int Damage;
    public bool IsSpellDamageType;
    public bool ShouldApplyPlayerSpellDamageModifier;
    public bool IsProjectile;
    /// <summary>
    /// Probability from 0 to 1 that the hit is a crit; a crit deals Damage * CritMultiplier.
    /// </summary>
    public float CritChance;
    public float CritMultiplier;
    public int IchorDebtApplyCount;
    public int DeathAnimationIndex;

    /// <summary>
    /// Authored for an attacker facing right; the receiver mirrors x for a flipped attacker.
    /// </summary>
    [Header("Push")]
    public Vector2 PushForce;
    public float PushPhysicsDuration;
    public bool PushForceOverrideVelocity;

    [Header("Reactions")]
    public bool TriggerHurtAnimation;
    public bool TriggerHurtSimpleAnimation;
    public int MiniStunStacks;
    public bool Unparriable;
    public bool ShouldTriggerBuildup;

    [Header("Effects")]
    public bool SpawnBlood;
    public bool DontTriggerHurtSound;
    public string HurtSoundOverride;
}
