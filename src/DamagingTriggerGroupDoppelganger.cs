using UnityEngine;

public class DamagingTriggerGroupDoppelganger : DamagingTriggerGroup {
    [Header("Doppelganger")]
    [SerializeField]
    private float _damageOutputMultiplier = 0.5f;

    protected override void Awake() {
        base.Awake();
        // Scales all output by a permanent factor, 0.5 by default, on top of any modifiers.
        ApplyDamageMultiplier(_damageOutputMultiplier);
    }
}
