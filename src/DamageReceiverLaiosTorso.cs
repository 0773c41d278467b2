/*
 * After the base modifications, sets damage to zero when its type matches an enabled resistance:
 * spell damage with _resistantToSpells, other damage with _resistantToPhys. Both flags make the
 * torso immune.
 */
using UnityEngine;

public class DamageReceiverLaiosTorso : DamageReceiver
{
	[Header("Laios")]
	[SerializeField] private bool _resistantToSpells;
	[SerializeField] private bool _resistantToPhys;

	protected override DamageTriggerProperties GetModifiedProperties(DamagingTrigger sender)
	{
		var props = base.GetModifiedProperties(sender);

		if ((sender.Properties.IsSpellDamageType && _resistantToSpells)
			|| (!sender.Properties.IsSpellDamageType && _resistantToPhys))
			props.Damage = 0;

		return props;
	}
}
