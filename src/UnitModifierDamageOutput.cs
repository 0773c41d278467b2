/*
 * Data-only modifier asset with a flat damage addition and an output multiplier defaulting to 1.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier Output Damage", menuName = "Unit Modifiers/Output Damage")]
public class UnitModifierDamageOutput : UnitModifierBase
{
	public int RawDamageAdd;
	public float OutputDamageModifier = 1.0f;
}
