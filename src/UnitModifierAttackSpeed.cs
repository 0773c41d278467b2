/*
 * Data-only modifier asset holding an attack speed Multiplier that defaults to 1.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier AttackSpeed", menuName = "Unit Modifiers/Attack Speed")]
public class UnitModifierAttackSpeed : UnitModifierBase
{
	public float Multiplier = 1.0f;
}
