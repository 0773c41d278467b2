/*
 * Asset holding only a spell output damage modifier, 1 by default.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier SpellsOutputDamage", menuName = "Unit Modifiers/Spell Output Damage")]
public class UnitModifierSpellDamageOutput : UnitModifierBase
{
	public float SpellOutputDamageModifier = 1f;
}
