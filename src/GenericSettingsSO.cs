/*
 * Serializable containers, edited in the inspector, for the slow-motion curves and durations used
 * on hits, crits, gibs and armor breaks, and for ministun stacking.
 */
using System;
using UnityEngine;

[Serializable]
public class MinistunSettings
{
    public int StacksToStun;
    /// <summary>
    /// Holds a pair of ints as x and y; nothing in this class samples it.
    /// </summary>
    public Vector2Int StartingStacksRandom;
    public float StacksResetTime;
    public UnitModifierStun MinistunModifier;
}

[CreateAssetMenu(fileName = "GenericSettings", menuName = "Global SO/Generic Settings Container")]
public class GenericSettingsSO : ScriptableObject
{
    public AnimationCurve RegularAttackSlowmotionCurve;
    public float RegularAttackSlowmotionDuration;
    public AnimationCurve CritSlowmotionCurve;
    public float CritSlowmotionDuration;
    public AnimationCurve GibsSlowmotionCurve;
    public float GibsSlowmotionDuration;
    public AnimationCurve GildedArmorBreakSlowmoCurve;
    public float GildedArmorBreakSlowmoDuration;
    public MinistunSettings MinistunSettings;
}
