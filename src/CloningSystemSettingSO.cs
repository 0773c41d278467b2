/*
 * Holds tuning values for cloning, mana, reinforcement, Moonhunger, Bravery and Ravenous mobs in
 * one asset. It stores data only and computes nothing.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "CloningSystemSettings", menuName = "Global SO/CloningSystem Settings Container")]
public class CloningSystemSettingSO : ScriptableObject
{
    /// <summary>
    /// Ties a global flag name to two chance values; the flag is picked through the custom
    /// attribute in the inspector.
    /// </summary>
    [Serializable]
    public struct SpecialGenerationRule
    {
        [GlobalFlagAttribute]
        public string FlagRequired;
        public float ChanceTier1;
        public float ChanceTier2;
    }

    /// <summary>
    /// Pairs a unit modifier with the most stacks it may reach.
    /// </summary>
    [Serializable]
    public struct BraveryBonusPair
    {
        public UnitModifierBase Effect;
        public int MaxStacks;
    }

    [Header("General")]
    public int MaxPlayerGraves = 2;
    public PlayerItemWeapon FirstSecondaryCloneWeapon;
    public int CollectibleBonusMaxHP = 15;
    public float CollectibleBonusDamage = 0.5f;
    public float CollectibleBonusIchor = 0.3f;
    public int ManaBlocksAvailableStart = 2;
    public int ManaBlocksAvailableMax = 8;
    public float ManaPenaltyPerTick = 15f;
    public float ReinforcementBonusBP = 1.25f;
    public float ReinforcementBonusIchor = 1.25f;
    public float ReinforcementBonusGland = 0.1f;
    public int SecondaryCloneGenerationGlandCost = 1;
    /// <summary>
    /// The inspector slider limits this to a fraction between 0 and 1.
    /// </summary>
    [Range(0f, 1f)]
    public float SecondaryCloneMaxHPAvailable = 0.5f;
    public float PRCOnDeathBPLoss = 0.5f;
    public SpecialGenerationRule[] SpecialGenerationRules;

    [Header("Moonhunger")]
    public float MoonhungerPlayerInputDamageMultiplier = 0.2f;
    public float MoonhungerPlayerOnHitManaBonusMultiplier = 0.2f;
    public float MoonhungerEnemyBonusMaxHealth = 0.2f;
    public float MoonhungerEnemyBonePowderDropBonus = 0.5f;
    public int MoonhungerBraveryLevelRequired = 2;

    [Header("Bravery")]
    public int BraveryMaxLevel = 7;
    /// <summary>
    /// Indexed by bravery level 0..BraveryMaxLevel, so the default holds eight entries for the
    /// default max of 7, ending in 0.
    /// </summary>
    public int[] BraveryPointsPerLevel = new int[] { 8, 7, 6, 5, 4, 3, 2, 0 };
    [Tooltip("Last one always should be 0. List size should be BraveryMaxLevel+1")]
    public float[] BraveryMoonblessingChancePerLevel = new float[] { .1f,   .08f,   .06f,    .04f,   .02f,   .01f,   0};
    public BraveryBonusPair[] BraveryBonusEffects;

    [Header("Ravenous Mobs")]
    public float[] RavenousSpawnChancePerBravery = new float[] { 0.1f, 0.15f, 0.2f, 0.25f, 0.30f, 0.35f, 0.45f, 0.55f };
    public float RavenousHealthMultiplier = 2f;
    public float RavenousDamageMultiplier = 1.5f;
    public float RavenousBonePowderDropMultiplier = 3f;
    public float RavenousDarkAetherDropMultiplier = 2f;
}
