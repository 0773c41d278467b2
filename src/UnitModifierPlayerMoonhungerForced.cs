/*
 * Marker asset whose only override, OnStart, just calls the base version.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier MoonhungerForced", menuName = "Unit Modifiers/Moonhunger Forced")]
public class UnitModifierPlayerMoonhungerForced : UnitModifierBase
{
	public override void OnStart(UnitController unitThis, HealthEntity healthEntity)
	{
		base.OnStart(unitThis, healthEntity);
	}
}
