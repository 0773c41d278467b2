/*
 * Plays the hit animation and deals a flat Damage with no source; UnitModifierDamageEventRequest
 * removes the modifier right after.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier DamageOnEvent", menuName = "Unit Modifiers/Damage On Event")]
public class UnitModifierDamageOnEvent : UnitModifierBase
{
	public int Damage;

	public void DoDamage(UnitPawn unit)
	{
		unit.PlayGotHitAnimation();
		unit.HealthEntity.TakeDamage(Damage, null, out _, 0, false, false, false);
	}
}
