/*
 * Reflects a share of the damage taken back to the unit that owns the sender's trigger group,
 * rounded: 40 damage at 0.25 reflects 10. Without a group or unit, nothing is reflected.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier ReflectDamage", menuName = "Unit Modifiers/Reflect Damage")]
public class UnitModifierDamageReflect : UnitModifierBase
{
	[Range(0.0f, 1.0f)]
	public float _reflectAmount;

	public void UnitReceivedDamage(int amount, DamagingTrigger sender)
	{
		var triggerGroup = sender.DamagingTriggerGroup;
		if (triggerGroup != null)
		{
			var unit = triggerGroup.ParentUnit;
			if (unit != null)
			{
				unit.HealthEntity.TakeDamage(Mathf.RoundToInt(amount * _reflectAmount), null, out _, 0, false, false, true);
			}
		}
	}
}
