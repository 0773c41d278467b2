/*
 * Asset holding only a mana hit multiplier, 1 by default.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier Mana Hit Multiplier", menuName = "Unit Modifiers/Mana Hit Multiplier")]
public class UnitModifierManaHitMultiplier : UnitModifierBase
{
	public float ManaHitMultiplier = 1f;
}
