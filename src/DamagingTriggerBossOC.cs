/*
 * On a killing blow only, calls SummonVampirismRay on the parent boss pawn with the killed unit as
 * target; other hits add nothing.
 */
using UnityEngine;

public class DamagingTriggerBossOC : DamagingTrigger {
    protected override void OnDamageApplied(DamageReceiver receiver, int finalDamage, bool wasKillingBlow) {
        if (!wasKillingBlow) {
            return;
        }
        UnitPawn target = receiver.UnitPawn;
        UnitControllerBoss2 balrog = DamagingTriggerGroup.ParentUnit as UnitControllerBoss2;
        (balrog.UnitPawn as UnitPawnBoss2).SummonVampirismRay(target);
    }
}
