/*
 * Turns the player pawn's healing protector flag on when activated and off when removed; on units
 * whose pawn is not a PlayerPawn it does nothing.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier HealingProtector", menuName = "Unit Modifiers/Healing Protector")]
public class UnitModifierHealingProtector : UnitModifierBase
{
	public override void OnStart(UnitController unitThis, HealthEntity healthEntity)
	{
		base.OnStart(unitThis, healthEntity);

		var player = unitThis.UnitPawn as PlayerPawn;
		if (player != null)
		{
			player.IsHealingProtectorEnabled = true;
		}
	}

	public override void OnEnd(UnitController unitThis, HealthEntity healthEntity)
	{
		base.OnEnd(unitThis, healthEntity);

		var player = unitThis.UnitPawn as PlayerPawn;
		if (player != null)
		{
			player.IsHealingProtectorEnabled = false;
		}
	}
}
