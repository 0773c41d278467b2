/*
 * Asset holding only a parry output damage modifier, 1 by default.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier ParryDamageOutput", menuName = "Unit Modifiers/Parry Output Damage")]
public class UnitModifierParryDamageOutput : UnitModifierBase
{
	public float ParryOutputDamageModifier = 1f;
}
