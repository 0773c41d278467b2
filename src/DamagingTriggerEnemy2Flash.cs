/*
 * Passes damage to the base only when the pawn's IsFlipX flag equals whether it stands right of
 * the trigger; pawn-less receivers take nothing.
 */
using UnityEngine;

public class DamagingTriggerEnemy2Flash : DamagingTrigger {
    protected override void SendDamage(DamageReceiver receiver) {
        UnitPawn pawn = receiver.UnitPawn;
        if (pawn == null) {
            return;
        }

        bool differentSides = pawn.IsFlipX == pawn.transform.position.x > transform.position.x;
        if (differentSides) {
            base.SendDamage(receiver);
        }
    }
}
