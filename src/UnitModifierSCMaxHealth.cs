/*
 * Scales a player's max health by SCMaxHealthMultiplier while active. The multiplier is applied on
 * start and removed on end, and a health entity that is not a player only logs an error.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier SCMaxHealth", menuName = "Unit Modifiers/SC Max Health")]
public class UnitModifierSCMaxHealth : UnitModifierBase
{
	public override void OnStart(UnitController unitThis, HealthEntity healthEntity)
	{
		base.OnStart(unitThis, healthEntity);
		// The as cast gives null for any other HealthEntity type, which leads to the error branch.
		HealthEntityPlayer healthEntityPlayer = healthEntity as HealthEntityPlayer;
		if (healthEntityPlayer != null)
		{
			healthEntityPlayer.ApplyScMaxHealthMultiplier(SCMaxHealthMultiplier);
		}
		else
		{
            Debug.LogError("UnitModifierSCMaxHealth::OnStart() - healthEntity is not HealthEntityPlayer");
		}
	}

	public override void OnEnd(UnitController unitThis, HealthEntity healthEntity)
	{
		base.OnEnd(unitThis, healthEntity);
		HealthEntityPlayer healthEntityPlayer = healthEntity as HealthEntityPlayer;
		if (healthEntityPlayer != null)
		{
			// Removal passes the current field value, so it must match the multiplier applied at
			// start.
			healthEntityPlayer.RemoveScMaxHealthMultiplier(SCMaxHealthMultiplier);
		}
		else
		{
            Debug.LogError("UnitModifierSCMaxHealth::OnEnd() - healthEntity is not HealthEntityPlayer");
		}
	}

	public float SCMaxHealthMultiplier = 1f;
}
