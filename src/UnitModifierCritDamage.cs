/*
 * Data-only modifier asset holding a crit damage multiplier that defaults to 1.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier CritDamage", menuName = "Unit Modifiers/Crit Damage")]
public class UnitModifierCritDamage : UnitModifierBase
{
	public float CritDamageMultiplier = 1.0f;
}
