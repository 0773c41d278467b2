/*
 * Scales non-spell damage by _nonSpellsInputModifier after the base modifications and rounds it to
 * an integer, so 30 damage at 0.5 becomes 15; spell damage passes unchanged.
 */
using UnityEngine;

public class DamageReceiverLaiosHandBottom : DamageReceiver
{
	[Header("Laios")]
	[SerializeField] private float _nonSpellsInputModifier = 1;

	protected override DamageTriggerProperties GetModifiedProperties(DamagingTrigger sender)
	{
		DamageTriggerProperties props = base.GetModifiedProperties(sender);

		if (!sender.Properties.IsSpellDamageType)
			props.Damage = Mathf.RoundToInt(props.Damage * _nonSpellsInputModifier);

		return props;
	}
}
