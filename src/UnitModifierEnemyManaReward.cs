/*
 * Multiplied into the base controller's on-hit and on-death mana multipliers while active.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier EnemyManaReward", menuName = "Unit Modifiers/Enemy Mana Reward")]
public class UnitModifierEnemyManaReward : UnitModifierBase
{
	public float MultiplierOnHit = 1.0f;
	public float MultiplierOnDeath = 1.0f;
}
