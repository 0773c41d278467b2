/*
 * Stops the unit's damage receivers from triggering hurt while active. OnStart retains the flag on
 * each receiver, and OnEnd releases it on the same receivers, so each start needs one matching
 * end.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Unit Modifiers/No Stagger", fileName = "UnitModifier NoStagger")]
public class UnitModifierNoStagger : UnitModifierBase
{
    public override void OnStart(UnitController unitThis, HealthEntity healthEntity)
    {
        base.OnStart(unitThis, healthEntity);

        // Receivers come from unitThis.HealthEntity rather than the healthEntity parameter, so
        // unitThis must not be null.
        foreach (DamageReceiver damgageReceiver in unitThis.HealthEntity.DamageReceivers)
        {
            damgageReceiver.RetainNeverTriggerHurt();
        }
    }

    public override void OnEnd(UnitController unitThis, HealthEntity healthEntity)
    {
        base.OnEnd(unitThis, healthEntity);

        foreach (DamageReceiver damgageReceiver in unitThis.HealthEntity.DamageReceivers)
        {
            damgageReceiver.ReleaseNeverTriggerHurt();
        }
    }
}
