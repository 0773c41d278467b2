using ClockStone;
using UnityEngine;

public class UnitPawnEnemy16Assassin : UnitPawn
{
    [Header("Assassin")]
    [SerializeField] private Vector2 _raycastVectorNearTarget;
    [SerializeField] private float _raycastElevationNearTarget;

    [SerializeField] private Vector2 _raycastVectorAway;
    [SerializeField] private Vector2 _raycastVectorDownAway;

    private GameObject _totemInstance;

    /// <summary>
    /// Casts up to the ray's length and reports whether the hit surface faces mostly sideways (a
    /// wall).
    /// </summary>
    private bool GetRaycast(Vector2 origin, Vector2 ray, out Vector2 result, out bool isWall)
    {
        isWall = false;
        if (Physics2D.Raycast(origin, ray, Constants.Physics.LevelCollisionsContactFilter, Constants.Physics.RaycastHit2DPool, ray.magnitude) > 0)
        {
            var hitResult = Constants.Physics.RaycastHit2DPool[0];
            result = hitResult.point;
            // The normal's horizontal part over 0.8 counts as a wall, i.e. a slope steeper than
            // about 53 degrees.
            isWall = Mathf.Abs(Vector2.Dot(hitResult.normal, Vector2.right)) > 0.8f;
            return true;
        }
        else
        {
            result = Vector2.zero;
            return false;
        }
    }

    [ContextMenu("Teleport Away")]
    void OnAnimationCallbackTeleportAway()
    {
        if (_behaviourInstance == null)
        {
            Debug.LogWarning("UnitPawnEnemy16Assassin::OnAnimationCallbackTeleportAway() - _behaviourInstance is null; Am I in the middle of a scripted event?");
            return;
        }
        var target = _behaviourInstance.PlayerTargetUnit;

        if (target == null)
        {
            Debug.LogWarning("UnitPawnEnemy16Assassin::OnAnimationCallbackTeleportAway() - target is null");
            return;
        }

        Vector2 targetPos = target.transform.position;
        Vector2 selfPos = transform.position;

        // Minus one when the player is to the right, so the first cast goes away from them.
        float dirHor = targetPos.x > selfPos.x ? -1f : 1f;
        Vector2 moveCheckRaycastVector = _raycastVectorAway;
        Vector2 result;
        bool isWall;

        // Try to do a raycast in the direction of the away from the player.
        moveCheckRaycastVector = _raycastVectorAway;
        moveCheckRaycastVector.x *= dirHor;
        if (GetRaycast(_behaviourRaycastTarget.position, moveCheckRaycastVector, out result, out isWall))
        {
            // If the raycast hit something that is not a wall, we can probably teleport there.
            if (!isWall)
            {
                Teleport(result);
                return;
            }
        }

        // Try to do a raycast in the direction towards the player.
        moveCheckRaycastVector = _raycastVectorAway;
        moveCheckRaycastVector.x *= -dirHor;
        if (GetRaycast(_behaviourRaycastTarget.position, moveCheckRaycastVector, out result, out isWall))
        {
            // Something has been hit; it is probably a wall. Since we want to avoid intersectiong with a wall
            // when teleporting, we trim the vector so that there's a small horizontal offset and
            // then we do a downwards raycast to determine a reasonable point.
            targetPos = result;
            // Steps 0.06 back from the hit point, away from the player, so the drop ray starts
            // clear of the wall.
            targetPos.x += dirHor * 0.06f;
            if (GetRaycast(targetPos, _raycastVectorDownAway, out result, out isWall))
            {
                // Something has been hit below that point - just teleport to it and hope for
                // the best.
                Teleport(result);
                return;
            }
            else
            {
                // (we missed the ground) fallback, teleport to the point before the floor raycast but after applying the hori. offset
                Teleport(targetPos);
            }
        }
        else
        {
            // Nothing has been hit; just teleport to the direction we determined as a reference.
            Teleport((Vector2)_behaviourRaycastTarget.position + moveCheckRaycastVector);
        }
    }

    [ContextMenu("Teleport To Player")]
    void OnAnimationCallbackTeleportToTarget()
    {
        if (_behaviourInstance == null)
        {
            Debug.LogWarning("UnitPawnEnemy16Assassin::OnAnimationCallbackTeleportToTarget() - _behaviourInstance is null; Am I in the middle of a scripted event?");
            return;
        }

        var target = _behaviourInstance.PlayerTargetUnit;

        if (target == null)
        {
            Debug.LogWarning("UnitPawnEnemy16Assassin::OnAnimationCallbackTeleportToTarget() - target is null");
            return;
        }

        Vector2 targetPos = target.transform.position;
        // Rays start raised above the player so they run above the floor.
        targetPos.y += _raycastElevationNearTarget;
        Vector2 moveCheckRaycastVector = _raycastVectorNearTarget;
        Vector2 result;
        bool isWall;

        float dirHor = Random.value > 0.5f ? 1f : -1f;
        moveCheckRaycastVector.x *= dirHor;
        if (GetRaycast(targetPos, moveCheckRaycastVector, out result, out isWall))
        {
            Teleport(result);
            return;
        }
        // Flips to the other side for the second attempt.
        moveCheckRaycastVector.x *= -1f;
        if (GetRaycast(targetPos, moveCheckRaycastVector, out result, out isWall))
        {
            Teleport(result);
            return;
        }
        // After both flips this is the first side tried, and the ray was clear there.
        Teleport(targetPos + moveCheckRaycastVector);
    }

    #region SFX

    [SerializeField] private string _stunLoopSoundID;
    private AudioObject _stunSoundLoop;

    void OnAnimationPhaseChanged(EAnimationPhase phase, bool newState)
    {
    }

    #endregion

    protected override void Awake()
    {
        base.Awake();

        _unitAnimatorController.OnPhaseStateChangedAction += OnAnimationPhaseChanged;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawRay(_behaviourRaycastTarget.position, _raycastVectorAway);
        Gizmos.DrawRay(_behaviourRaycastTarget.position + (Vector3)_raycastVectorAway, _raycastVectorDownAway);
        Gizmos.color = Color.green;
        Gizmos.DrawRay(transform.position + new Vector3(0f, _raycastElevationNearTarget, 0f), _raycastVectorNearTarget);

    }
}
