/*
 * Changes player mana by ManaDeltaPerTick each time more than TickInterval seconds have passed.
 * Resetting the timestamp to -999 in OnStart makes the first update tick at once, and with an
 * interval of 0.25 later ticks follow about every 0.25 seconds.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier ChangeMana", menuName = "Unit Modifiers/Change Mana")]
public class UnitModifierChangeMana : UnitModifierBase
{
	public float TickInterval = 0.25f;
	public int ManaDeltaPerTick;
	public bool AffectDebt;

	private float _lastTimestamp = -999.0f;

	public override void OnStart(UnitController unitThis, HealthEntity healthEntity)
	{
		base.OnStart(unitThis, healthEntity);
		_lastTimestamp = -999.0f;
	}

	public override void OnUpdate(UnitController unitThis, HealthEntity healthEntity)
	{
		base.OnUpdate(unitThis, healthEntity);

		if (Time.time > _lastTimestamp + TickInterval)
		{
			_lastTimestamp = Time.time;

			PlayerInventory.ModifyMana(ManaDeltaPerTick, AffectDebt);
		}
	}
}
