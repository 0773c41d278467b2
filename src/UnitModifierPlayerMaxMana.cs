/*
 * Holds a max mana bonus, 125 by default. Its start and end overrides only forward to the base
 * versions and never read the field.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier Player MaxMana", menuName = "Unit Modifiers/Player Max Mana")]
public class UnitModifierPlayerMaxMana : UnitModifierBase
{
	public override void OnStart(UnitController unitThis, HealthEntity healthEntity)
	{
		base.OnStart(unitThis, healthEntity);
	}

	public override void OnEnd(UnitController unitThis, HealthEntity healthEntity)
	{
		base.OnEnd(unitThis, healthEntity);
	}

	public int PlayerMaxManaAdd = 125;
}
