/*
 * Makes a hopping enemy jump at the player along a ballistic path. JumpToPlayer picks and corrects
 * a landing point, hands it to the jumper component, and starts a coroutine that fires an
 * animation trigger shortly before touchdown. A second trigger fires from the jumper's end
 * callback. A looping chase sound follows the Running animation phase.
 */
using ClockStone;
using System.Collections;
using UnityEngine;

public class UnitPawnEnemy11Hopper : UnitPawn
{
    [Header("Enemy Hopper")]
    [SerializeField] private RigidbodyBallisticLerp _jumper;
    [SerializeField] private float _jumpDurationMultiplier = 0.2f;
    [SerializeField, Range(0f, 1f)] private float _prepareLandJumpDistance01;
    [SerializeField] private Vector2 _jumpDistanceClamp; // target max distance to jump to, shorten and correcte to wall collisions (fit inside wall)
    Coroutine _waitAlmostLandCoroutine;

    /// <summary>
    /// Returns without jumping when there is no behaviour or player target. Both ends are raised
    /// 0.16 for the ray tests, and only a distance outside the clamp range is corrected. With a
    /// clamp of (1, 4) and a player 6 units away, the target moves to 4 units along the line, or to
    /// the first level hit on that line.
    /// </summary>
    public void JumpToPlayer()
    {
        if (_behaviourInstance == null)
            return;

        Vector2 priorPosition = _rigidBody2d.position;
        UnitController playerTargetUnit = _behaviourInstance.PlayerTargetUnit;
        if (playerTargetUnit == null)
            return;
        Vector2 target = playerTargetUnit != null ? playerTargetUnit.transform.position : base.transform.position;

        priorPosition.y += 0.16f;
        target.y += 0.16f;

        float priorTargetDistance = Vector2.Distance(priorPosition, target);
        float jumpTime;
        if (priorTargetDistance < _jumpDistanceClamp.x || _jumpDistanceClamp.y < priorTargetDistance)
        {
            float clampedDistance = Mathf.Clamp(priorTargetDistance, _jumpDistanceClamp.x, _jumpDistanceClamp.y);
            Debug.DrawRay(priorPosition, (target - priorPosition).normalized * clampedDistance, Color.cyan, 3f);
            if (Physics2D.Raycast(priorPosition, target - priorPosition, Constants.Physics.LevelCollisionsContactFilter, Constants.Physics.RaycastHit2DPool, clampedDistance) > 0)
            {
                target = Constants.Physics.RaycastHit2DPool[0].point;
            }
            else
            {
                target = priorPosition + (target - priorPosition).normalized * clampedDistance;
            }
        }

        // fit into possible floor bounds
        Debug.DrawRay(target, Vector2.down * 1f, Color.green, 3f);
        // Snaps the target to any floor within 1 unit below it; with no floor found, the target is
        // simply lowered by 1.
        if (Physics2D.Raycast(target, Vector2.down, Constants.Physics.LevelCollisionsContactFilter, Constants.Physics.RaycastHit2DPool, 1f) > 0)
        {
            target = Constants.Physics.RaycastHit2DPool[0].point;
        }
        else
        {
            target.y -= 1f;
        }

        // Duration grows with distance: 5 units at a multiplier of 0.2 take 1 second.
        jumpTime = Vector2.Distance(priorPosition, target) * _jumpDurationMultiplier;

        SetFlipLeft(target.x < priorPosition.x);

        // The jump starts from the actual rigidbody position, not the raised one used for the
        // checks.
        _jumper.StartMove(_rigidBody2d.position, target, jumpTime, OnJumpEnded);
        if (_waitAlmostLandCoroutine != null)
            StopCoroutine(_waitAlmostLandCoroutine);
        _waitAlmostLandCoroutine = StartCoroutine(CWaitForAlmostLand());
    }

    /// <summary>
    /// Polls once per frame. It ends without triggering if the jump stops first; otherwise it fires
    /// onAlmostLanded once the covered fraction reaches _prepareLandJumpDistance01.
    /// </summary>
    private IEnumerator CWaitForAlmostLand()
    {
        while (true)
        {
            if (!_jumper.IsRunning)
            {
                _waitAlmostLandCoroutine = null;
                break;
            }

            if (_jumper.DistanceCovered01 >= _prepareLandJumpDistance01)
            {
                _unitAnimatorController.TriggerCustomFrameCount("onAlmostLanded", 10);
                _waitAlmostLandCoroutine = null;
                break;
            }

            yield return null;
        }
    }

    private void OnJumpEnded()
    {
        _unitAnimatorController.TriggerCustomFrameCount("onJumpEnded", 10);
    }

    #region SFX

    [Space]
    [SerializeField] private string _chaseSoundID;
    private AudioObject _chaseSound;

    /// <summary>
    /// Starts the chase loop when Running begins, if none is playing, and stops it when Running
    /// ends.
    /// </summary>
    void OnAnimStateChanged(EAnimationPhase animPhase, bool newState)
    {
        if (animPhase != EAnimationPhase.Running)
            return;

        if (newState)
        {
            if (_chaseSound == null)
                _chaseSound = AudioController.Play(_chaseSoundID, transform);
        }
        else
        {
            if (_chaseSound != null)
            {
                _chaseSound.Stop();
                _chaseSound = null;
            }
        }
    }

    #endregion

    protected override void Awake()
    {
        base.Awake();

        _unitAnimatorController.OnPhaseStateChangedAction += OnAnimStateChanged;
    }
}
