/*
 * Gives a doppelganger unit two animation-triggered actions: throwing a harpoon from its raycast
 * target point, and a scimitar dash. The dash motion comes from two animation curves applied
 * through the rigidbody velocity. While the dash coroutine runs, the base fixed-step update is
 * skipped.
 */
using System.Collections;
using UnityEngine;

public class UnitPawnDoppelganger : UnitPawn
{
    [SerializeField] private PlayerHarpoon _harpoonPrefab;

    void OnAnimationCallbackThrowHarpoon()
    {
        // Spawned with no parent at the raycast target and initialised with the current facing.
        var harpoonInstance = Instantiate(_harpoonPrefab, BehaviourRaycastTarget.position, Quaternion.identity, null);
        harpoonInstance.Init(_flipX, base.BehaviourRaycastTarget);
    }

    #region Scimitars

    [Header("Scimitars")]
    [SerializeField] private AnimationCurve _scimitarsPositionXcurve;
    [SerializeField] private AnimationCurve _scimitarsPositionYcurve;
    [SerializeField] private float _scimitarsFrameDuration;
    [SerializeField] private float _scimitarsTotalDuration;
    Coroutine _scimitarsMoveCoroutine;

    /// <summary>
    /// Converts curve positions into a velocity for each physics step. Each fixed step takes the
    /// change in curve position and divides it by fixedDeltaTime. An x curve rising by 0.04 per
    /// 0.02 s step therefore gives 2 units per second. X is mirrored when the facing is flipped.
    /// </summary>
    IEnumerator CScimitarsMove()
    {
        float timeStart = Time.fixedTime;
        float timeEnd = timeStart + _scimitarsTotalDuration;
        float time = 0f;
        Vector2 priorPosition = Vector2.zero;
        Vector2 currentPosition = Vector2.zero;
        Vector2 velocity = Vector2.zero;
        while (Time.fixedTime < timeEnd)
        {
            yield return new WaitForFixedUpdate();

            time = Time.fixedTime - timeStart;

            priorPosition = currentPosition;
            currentPosition.x = _scimitarsPositionXcurve.Evaluate(time) * (_flipX ? -1f : 1f);
            currentPosition.y = _scimitarsPositionYcurve.Evaluate(time);

            velocity = currentPosition - priorPosition;
            velocity /= Time.fixedDeltaTime;
            _rigidBody2d.velocity = velocity;
        }

        _scimitarsMoveCoroutine = null;
    }

    /// <summary>
    /// Restarts the dash from its beginning if one is already running.
    /// </summary>
    void OnAnimationCallbackMoveScimitars()
    {
        if (_scimitarsMoveCoroutine != null)
            StopCoroutine(_scimitarsMoveCoroutine);

        _scimitarsMoveCoroutine = StartCoroutine(CScimitarsMove());
    }

    protected override void FixedUpdate()
    {
        // The base fixed update stays off while the curves drive the velocity.
        if (_scimitarsMoveCoroutine != null)
            return;

        base.FixedUpdate();
    }
    #endregion
}
