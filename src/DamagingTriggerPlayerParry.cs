/*
 * Player parry trigger holding serialized success feedback settings (camera shake, slow-motion
 * curve and duration) and an OnParryHitWindow event; its damage-applied hook defers to the base.
 */
using System;
using UnityEngine;

public class DamagingTriggerPlayerParry : DamagingTriggerPlayer {
    [Header("Success effects")]
    [SerializeField]
    private CameraShakeProperties _successShake;

    [SerializeField]
    private AnimationCurve _successSlowmo;

    [SerializeField]
    private float _successSlowmoDuration;

    public event Action<DamageReceiver> OnParryHitWindow;

    protected override void OnDamageApplied(DamageReceiver receiver, int finalDamage, bool wasKillingBlow) {
        base.OnDamageApplied(receiver, finalDamage, wasKillingBlow);
    }
}
