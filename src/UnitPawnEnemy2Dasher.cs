/*
 * A ground dasher that, while the Attacking phase is active, rechecks every _moveCheckIntervalDash
 * seconds whether to cancel. If the target is behind it, it fires the simple abort trigger.
 * Otherwise, if the way ahead is blocked by a wall or a drop within the check distance, it fires
 * the full abort trigger.
 */
using UnityEngine;

public class UnitPawnEnemy2Dasher : UnitPawn
{
    [Header("Dasher specifics")]
    [SerializeField] protected float _moveCheckDistanceDash = 0.64f;
    [SerializeField] protected float _moveCheckIntervalDash = 0.1f;

    private const string kAbortDashTrigger = "abortDash";
    private const string kAbortDashSimpleTrigger = "abortDashSimple"; 

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (_unitAnimatorController.GetPhaseState(EAnimationPhase.Attacking) && _movementAvailabilityCheckTimestamp + _moveCheckIntervalDash < Time.time)
        {
            _movementAvailabilityCheckTimestamp = Time.time;
            if (_behaviourInstance != null)
            {
                UnitController target = _behaviourInstance.PlayerTargetUnit;
                // The target is behind when its being to the right matches IsFlipX, since a
                // flipped unit moves in the -1 direction.
                if (target != null && (target.transform.position.x > transform.position.x) == IsFlipX)
                {
                    _unitAnimatorController.TriggerOnce(kAbortDashSimpleTrigger);
                    return;
                }
            }
            
            // Probes _moveCheckDistanceDash ahead in the facing direction for walls or falls.
            if (!CalculateCanMoveDirection(IsFlipX ? -1 : 1, _moveCheckDistanceDash,
                    UnitPawn.EMovementAvailabilityCheckType.WallAndFalls, false))
            {
                _unitAnimatorController.TriggerOnce(kAbortDashTrigger);
            }
        }
    }
}
