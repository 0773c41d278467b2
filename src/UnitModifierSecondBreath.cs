/*
 * On start, heals the entity by 9999 and adds 9999 mana. This class defines no end step.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier SecondBreath", menuName = "Unit Modifiers/Second Breath")]
public class UnitModifierSecondBreath : UnitModifierBase
{
	public override void OnStart(UnitController unitThis, HealthEntity healthEntity)
	{
		base.OnStart(unitThis, healthEntity);
        healthEntity.TakeHeal(9999f);
        PlayerInventory.ModifyMana(9999, true);
    }
}
