/*
 * Deals all its damage in one hit when the modifier ends, and first plays the hit animation if a
 * unit is given.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier ReceiveDamageDelayed", menuName = "Unit Modifiers/Receive Damage Delayed")]
public class UnitModifierReceiveDamageDelayed : UnitModifierBase
{
	public override void OnEnd(UnitController unitThis, HealthEntity healthEntity)
	{
		base.OnEnd(unitThis, healthEntity);
		if (unitThis != null)
		{
			unitThis.UnitPawn.PlayGotHitAnimation();
		}
		// With MultiplyPerSecondDuration set, DamageAtEnd counts per second: 5 over a Duration of
		// 3 deals 15.
		float damage = ((!MultiplyPerSecondDuration) ? DamageAtEnd : (DamageAtEnd * Duration));
		healthEntity.TakeDamage(damage, null, out _, 0, false, false, true);
	}

	public float DamageAtEnd;

	public bool MultiplyPerSecondDuration;
}
