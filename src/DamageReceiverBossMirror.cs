/*
 * Multiplies the damage left after every base adjustment by a serialized factor and rounds again;
 * at the default 0.5, 15 becomes 8.
 */
using UnityEngine;

public class DamageReceiverBossMirror : DamageReceiver
{
    [Header("Mirror")]
    [SerializeField] private float _inputDamageMultiplier = 0.5f;

    protected override DamageTriggerProperties GetModifiedProperties(DamagingTrigger sender)
    {
        DamageTriggerProperties modifiedProperties = base.GetModifiedProperties(sender);

        modifiedProperties.Damage = Mathf.RoundToInt(modifiedProperties.Damage * _inputDamageMultiplier);

        return modifiedProperties;
    }
}
