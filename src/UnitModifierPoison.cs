/*
 * Deals damage over time. Each update deals DPS × damage factor × frame delta, so DPS 10 at a
 * factor of 1.5 removes 15 health per second.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier Poison", menuName = "Unit Modifiers/Poison")]
public class UnitModifierPoison : UnitModifierBase
{
	public override void OnStart(UnitController unitThis, HealthEntity healthEntity)
	{
		base.OnStart(unitThis, healthEntity);
		// The factor is read once at start from the player's spell output modifier, so later
		// changes to it do not reach a running poison.
		if (ShouldApplyPlayerSpellDamageModifier)
		{
			DamagingTriggerGroup damagingTriggerGroup = SceneController.Instance.Player.PlayerPawn.DamagingTriggerGroup;
			_damageModifier = damagingTriggerGroup.OutputDamageSpellModifier;
		}
		else
		{
			_damageModifier = 1f;
		}
	}

	public override void OnUpdate(UnitController unitThis, HealthEntity healthEntity)
	{
		base.OnUpdate(unitThis, healthEntity);
		healthEntity.TakeDamage(DPS * _damageModifier * Time.deltaTime, null, out _, 0, false, false, true);
	}

	public override void OnEnd(UnitController unitThis, HealthEntity healthEntity)
	{
		base.OnEnd(unitThis, healthEntity);
		// Reset to 1 so the player factor is not carried past the end.
		_damageModifier = 1f;
	}

	public float DPS;

	public bool ShouldApplyPlayerSpellDamageModifier;

	private float _damageModifier = 1f;
}
