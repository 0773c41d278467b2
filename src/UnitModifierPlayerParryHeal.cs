/*
 * Asset holding a parry heal amount, 20 by default.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier Player Parry Heal", menuName = "Unit Modifiers/Player Parry Heal")]
public class UnitModifierPlayerParryHeal : UnitModifierBase
{
	public int HealAmount = 20;
}
