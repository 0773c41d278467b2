/*
 * Data-only modifier asset with incoming damage multipliers, each defaulting to 1, for non-spell
 * damage, spell damage, projectiles and spikes.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier Input Damage", menuName = "Unit Modifiers/Input Damage")]
public class UnitModifierDamageInput : UnitModifierBase
{
	public float InputDamageModifierNonSpell = 1.0f;
	public float InputDamageModifierSpell = 1.0f;

	public float InputDamageModifierProjectiles = 1.0f;
	public float InputDamageModifierSpikes = 1.0f;
}
