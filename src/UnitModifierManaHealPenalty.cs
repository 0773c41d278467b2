/*
 * Multiplied into the player's mana penalty cost multiplier, which PlayerModifierController passes
 * to PlayerInventory.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier Mana Heal Penalty", menuName = "Unit Modifiers/Mana Heal Penalty")]
public class UnitModifierManaHealPenalty : UnitModifierBase
{
	public float ManaHealPenaltyMultiplier = 1.0f;
}
