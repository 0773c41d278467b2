/*
 * Multiplies the base receiver's final damage by a factor that can also be changed at runtime
 * through the public property; at 0.5, 9 rounds to 4.
 */
using UnityEngine;

public class DamageReceiverDoppelganger : DamageReceiver
{
    [Header("Doppelganger")]
    [SerializeField] private float _damageInputMultiplier = 0.5f;

    public float DamageInputMultiplier
    {
        get { return _damageInputMultiplier; }
        set { _damageInputMultiplier = value; }
    }

    protected override DamageTriggerProperties GetModifiedProperties(DamagingTrigger sender)
    {
        DamageTriggerProperties modifiedProperties = base.GetModifiedProperties(sender);

        modifiedProperties.Damage = Mathf.RoundToInt(modifiedProperties.Damage * _damageInputMultiplier);

        return modifiedProperties;
    }
}
