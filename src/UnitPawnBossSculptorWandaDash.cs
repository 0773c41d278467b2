/*
 * Pawn that jumps at the player. The shed-skin jump callback works out a landing point, faces the
 * pawn toward it and starts a ballistic move of 0.75 seconds. A watcher coroutine checks each
 * frame how far the jump has gone, so that the almost-landed animation and a turn happen before
 * the end. The end of the jump fires the jump-end trigger, and finishing the attack kills the
 * health entity.
 */
using System;
using System.Collections;
using UnityEngine;

public class UnitPawnBossSculptorWandaDash : UnitPawn
{
    [Header("Skin Shed")]
    [SerializeField] private GameObject             _jumpParticles;
    [SerializeField] private RigidbodyBallisticLerp _jumper;
    [SerializeField] private float _jumpOffset;
    [SerializeField, Range(0.0f, 1.0f)] private float 
        _prepareLandJumpDistance01;
    [SerializeField] private float _jumpDurationDistanceMultiplier = 1.0f;
    [SerializeField] private float _jumpMinimumDistance = 2.0f;

    private Vector2                 _jumpHorizontalLimits;
    private Coroutine               _waitAlmostLandCoroutine;
    private const string            k_animatorJumpEndTrigger = "onJumpEnded";

    public void SetJumpHorizontalLimits(Vector2 horizontalLimits)
    {
        _jumpHorizontalLimits = horizontalLimits;
    }

    private IEnumerator CWaitForAlmostLand()
    {
        while (true)
        {
            if (!_jumper.IsRunning)
            {
                _waitAlmostLandCoroutine = null;
                yield break;
            }
            // For example, with a threshold of 0.8, the pawn turns and triggers the almost-landed
            // animation once 80% of the distance is covered. If the jump stops first, nothing is
            // triggered.
            if (_jumper.DistanceCovered01 >= _prepareLandJumpDistance01)
            {
                _unitAnimatorController.TriggerOnce("onAlmostLanded");
                SetFlipLeft(!IsFlipX, true);
                _waitAlmostLandCoroutine = null;
                yield break;
            }
            yield return null;
        }
    }

    private void OnAnimationCallbackShedSkinJump()
    {
        _jumpParticles.SetActive(true);

        Vector2 origin = _rigidBody2d.position;
        Vector2 targetPosition = Singleton<SceneController>.Instance.Player.PlayerPawn.UnitRigidBody.position;
        // Aims past the player on the far side. With origin x 0, player x 3 and offset 1.5, the
        // target is 4.5.
        targetPosition.x += _jumpOffset * (origin.x < targetPosition.x ? 1.0f : -1.0f);
        // Enforces a minimum jump length. With origin x 0, a target of 1.7 and a minimum of 2, the
        // target becomes 2.
        if (Mathf.Abs(origin.x - targetPosition.x) < _jumpMinimumDistance)
        {
            float sign = Mathf.Sign(targetPosition.x - origin.x);
            targetPosition.x = origin.x + _jumpMinimumDistance * sign;
        }
        // The clamp runs last, so the horizontal limits (x is the minimum, y the maximum) take
        // priority over the minimum distance.
        targetPosition.x = Mathf.Clamp(targetPosition.x, _jumpHorizontalLimits.x, _jumpHorizontalLimits.y);
        targetPosition.y = origin.y;
        float jumpDuration = 0.75f;

        SetFlipLeft(targetPosition.x < origin.x, true);
        _jumper.StartMove(_rigidBody2d.position, targetPosition, jumpDuration, OnJumpEnded);
        // Any earlier watcher is stopped so that only one coroutine follows the current jump.
        if (_waitAlmostLandCoroutine != null)
            StopCoroutine(_waitAlmostLandCoroutine);
        _waitAlmostLandCoroutine = StartCoroutine(CWaitForAlmostLand());
    }

    private void OnJumpEnded()
    {
        _unitAnimatorController.TriggerOnce(k_animatorJumpEndTrigger);
    }

    private void OnAttackCompleted()
    {
        _healthEntity.Die();
    }
}
