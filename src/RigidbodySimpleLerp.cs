using System;
using UnityEngine;

/// <summary>
/// Moves the Rigidbody2D on its object in a straight line over a set time, step by step in
/// FixedUpdate, with velocity zeroed so gravity never builds up; the callback runs on arrival.
/// The move runs either between two fixed points or between two transforms that are followed
/// while they move. A new move replaces a running one, whose callback is then dropped.
/// </summary>
public class RigidbodySimpleLerp : MonoBehaviour
{
    /// <summary>
    /// True while a move runs; the unit's own movement stays out of the way meanwhile.
    /// </summary>
    public bool isActive;

    private Rigidbody2D _rigidbody;
    private Vector2 _startPosition;
    private Vector2 _endPosition;
    private Transform _startTransform;
    private Transform _endTransform;
    private Vector2 _endDeviation;
    private float _startTime;
    private float _duration;
    private Action _onComplete;

    public void StartMove(Vector2 startPosition, Vector2 endPosition, float duration, Action onComplete = null)
    {
        _startTransform = null;
        _endTransform = null;
        _startPosition = startPosition;
        _endPosition = endPosition;
        Begin(duration, onComplete);
    }

    /// <summary>
    /// The end point is the end transform's position plus endDeviation (none when null).
    /// </summary>
    public void StartMove(Transform startTransform, Transform endTransform, float duration, Action onComplete = null, Vector2? endDeviation = null)
    {
        _startTransform = startTransform;
        _endTransform = endTransform;
        _endDeviation = endDeviation ?? Vector2.zero;
        _startPosition = startTransform != null ? (Vector2)startTransform.position : _rigidbody.position;
        _endPosition = (Vector2)endTransform.position + _endDeviation;
        Begin(duration, onComplete);
    }

    private void Begin(float duration, Action onComplete)
    {
        _duration = duration;
        _onComplete = onComplete;
        _startTime = Time.time;
        isActive = true;

        if (duration <= 0f)
        {
            Step();
        }
    }

    private void Step()
    {
        // Followed transforms that have gone keep their last known positions.
        if (_startTransform != null)
        {
            _startPosition = _startTransform.position;
        }
        if (_endTransform != null)
        {
            _endPosition = (Vector2)_endTransform.position + _endDeviation;
        }

        float t = _duration > 0f ? Mathf.Clamp01((Time.time - _startTime) / _duration) : 1f;
        _rigidbody.MovePosition(Vector2.Lerp(_startPosition, _endPosition, t));
        _rigidbody.velocity = Vector2.zero;

        if (t >= 1f)
        {
            isActive = false;
            _startTransform = null;
            _endTransform = null;
            Action onComplete = _onComplete;
            _onComplete = null;
            onComplete?.Invoke();
        }
    }

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
    }

    private void FixedUpdate()
    {
        if (isActive)
        {
            Step();
        }
    }
}
