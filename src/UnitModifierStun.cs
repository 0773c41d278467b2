/*
 * Overrides start and end with empty bodies that skip the base calls.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier Stun", menuName = "Unit Modifiers/Stun")]
public class UnitModifierStun : UnitModifierBase
{
	public override void OnStart(UnitController unitThis, HealthEntity healthEntity)
	{
	}

	public override void OnEnd(UnitController unitThis, HealthEntity healthEntity)
	{
	}
}
