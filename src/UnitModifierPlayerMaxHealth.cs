/*
 * Raises a player's max health by PlayerMaxHealthAdd while active. OnStart applies the bonus and
 * OnEnd removes it, and a health entity that is not a player only logs an error.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier Player MaxHealth", menuName = "Unit Modifiers/Player Max Health")]
public class UnitModifierPlayerMaxHealth : UnitModifierBase
{
	public override void OnStart(UnitController unitThis, HealthEntity healthEntity)
	{
		base.OnStart(unitThis, healthEntity);
		// The as cast yields null for any other HealthEntity type, and that null sends control to
		// the error branch.
		HealthEntityPlayer healthEntityPlayer = healthEntity as HealthEntityPlayer;
		if (healthEntityPlayer != null)
		{
			healthEntityPlayer.ApplyMaxHealthBonus(PlayerMaxHealthAdd);
		}
		else
		{
            Debug.LogError("UnitModifierPlayerMaxHealth::OnStart() - healthEntity is not HealthEntityPlayer");
		}
	}

	public override void OnEnd(UnitController unitThis, HealthEntity healthEntity)
	{
		base.OnEnd(unitThis, healthEntity);
		HealthEntityPlayer healthEntityPlayer = healthEntity as HealthEntityPlayer;
		if (healthEntityPlayer != null)
		{
			// The current field value is removed, so it must equal the value applied at start or
			// the max health drifts.
			healthEntityPlayer.RemoveMaxHealthBonus(PlayerMaxHealthAdd);
		}
		else
		{
            Debug.LogError("UnitModifierPlayerMaxHealth::OnEnd() - healthEntity is not HealthEntityPlayer");
		}
	}

	public int PlayerMaxHealthAdd = 15;
}
