/*
 * Scales the base receiver's final damage by an extra coefficient, only for spike hits, rounding
 * again; for example, 20 spike damage at 0.5 becomes 10.
 */
using UnityEngine;

public class DamageReceiverBossInfant : DamageReceiver
{
    [Header("Boss Infant")]
    [SerializeField] private float _spikeDamageCoeficient = 1;

    protected override DamageTriggerProperties GetModifiedProperties(DamagingTrigger sender)
    {
        DamageTriggerProperties modifiedProperties = base.GetModifiedProperties(sender);

        bool isSpikeDamaging = sender != null ? (sender.MaskDamageType & EDamageReceiverLayer.Spike) != 0 : false;
        if(isSpikeDamaging)
        {
            modifiedProperties.Damage = Mathf.RoundToInt(modifiedProperties.Damage * _spikeDamageCoeficient);
        }

        return modifiedProperties;
    }
}
