/*
 * Player trigger whose push is computed per hit to pull the receiver toward a point beside the
 * player, then hands off to the base send, keeping the player's mana rewards. Awake snapshots the
 * serialized push and hurt settings, because SendDamage overwrites the shared _properties on each
 * hit and needs them to restore defaults for receivers that opt out of the custom push.
 */
using UnityEngine;

public class DamagingTriggerPlayerCustomPush : DamagingTriggerPlayer {
    [SerializeField]
    private float _customPushDistanceFromPlayer = 1f;

    private Vector2 _defaultPushForce;

    private float _defaultPushPhysicsDuration;

    private bool _defaultPushForceOverrideVelocity;

    private bool _defaultHurt;

    protected override void SendDamage(DamageReceiver receiver) {
        // Opt-out receivers get the snapshotted push back but never the hurt animation.
        if (receiver.ShouldIgnoreGauntletCustomPush) {
            _properties.PushForce = _defaultPushForce;
            _properties.PushPhysicsDuration = _defaultPushPhysicsDuration;
            _properties.PushForceOverrideVelocity = _defaultPushForceOverrideVelocity;
            _properties.TriggerHurtAnimation = false;
            base.SendDamage(receiver);
            return;
        }

        // Restores the hurt flag, which an earlier opt-out hit may have cleared.
        _properties.TriggerHurtAnimation = _defaultHurt;
        if (_damagingGroup == null) {
            Debug.LogError("DamagingTriggerPlayerCustomPush::SendDamage() - Damaging Group is null");
            base.SendDamage(receiver);
            return;
        }

        if (receiver.UnitPawn == null) {
            Debug.LogWarning("DamagingTriggerPlayerCustomPush::SendDamage() - receiving DamageReceiver has no Unit assigned");
            base.SendDamage(receiver);
            return;
        }

        UnitPawn receiverUnit = receiver.UnitPawn;

        Vector2 receiverPosition = receiverUnit.transform.position;

        Vector2 playerPosition = _damagingGroup.ParentUnit.transform.position;
        // The target x sits _customPushDistanceFromPlayer ahead of the player, mirrored to the
        // other side when IsFlippedX.
        playerPosition.x += _customPushDistanceFromPlayer * (IsFlippedX ? -1f : 1f);

        float receiverMass = receiverUnit.UnitRigidBody.mass;
        // Example, unflipped, distance 1: player at x=0 and receiver at x=3 with mass 2 give
        // target x=1 and force (1-3)*2*10 = -40; when flipped, the result is negated again.
        float force = (playerPosition.x - receiverPosition.x) * receiverMass * 10f * (IsFlippedX ? -1f : 1f);
        _properties.PushForce.x = force;
        // Lift depends only on mass, not distance from the target.
        _properties.PushForce.y = receiverMass * 1.25f;

        _properties.PushPhysicsDuration = 0.1f;
        _properties.PushForceOverrideVelocity = true;

        base.SendDamage(receiver);
    }

    protected override void Awake() {
        base.Awake();
        _defaultPushForce = _properties.PushForce;
        _defaultPushPhysicsDuration = _properties.PushPhysicsDuration;
        _defaultPushForceOverrideVelocity = _properties.PushForceOverrideVelocity;
        _defaultHurt = _properties.TriggerHurtAnimation;
    }
}
