using System;
using UnityEngine;

/// <summary>
/// Carries the Rigidbody2D on its object along a ballistic arc from one point to another in a set
/// time: the arc keeps a constant sideways speed and tops out _arcHeight above the higher end
/// (solved with fts.solve_ballistic_arc_lateral). The body is placed on the arc every FixedUpdate
/// with velocity zeroed, lands exactly on the end point, and then the callback runs. A jump
/// straight up or down has no sideways motion for the solver and goes in a straight line.
/// </summary>
public class RigidbodyBallisticLerp : MonoBehaviour
{
    [SerializeField] private float _arcHeight = 1f;

    private Rigidbody2D _rigidbody;
    private Vector2 _startPosition;
    private Vector2 _endPosition;
    private Vector2 _fireVelocity;
    private float _gravity;
    private bool _hasArc;
    private float _startTime;
    private float _duration;
    private bool _isRunning;
    private Action _onComplete;

    public bool IsRunning => _isRunning;

    /// <summary>
    /// Share of the move's sideways distance covered so far, 0 to 1. The sideways speed is
    /// constant, so this is also the share of the move's time.
    /// </summary>
    public float DistanceCovered01
    {
        get
        {
            if (!_isRunning || _duration <= 0f)
            {
                return 1f;
            }
            return Mathf.Clamp01((Time.time - _startTime) / _duration);
        }
    }

    /// <summary>
    /// A new move replaces a running one, whose callback is then dropped.
    /// </summary>
    public void StartMove(Vector2 startPosition, Vector2 endPosition, float duration, Action onComplete)
    {
        _startPosition = startPosition;
        _endPosition = endPosition;
        _duration = duration;
        _onComplete = onComplete;
        _startTime = Time.time;
        _isRunning = true;

        _hasArc = false;
        if (duration > 0f)
        {
            float lateralSpeed = Mathf.Abs(endPosition.x - startPosition.x) / duration;
            float maxHeight = Mathf.Max(startPosition.y, endPosition.y) + _arcHeight;
            _hasArc = fts.solve_ballistic_arc_lateral(startPosition, lateralSpeed, endPosition, maxHeight, out Vector3 fireVelocity, out _gravity);
            _fireVelocity = fireVelocity;
        }

        if (duration <= 0f)
        {
            Finish();
        }
    }

    private Vector2 GetPosition(float elapsed)
    {
        if (_hasArc)
        {
            return _startPosition + _fireVelocity * elapsed + Vector2.down * (0.5f * _gravity * elapsed * elapsed);
        }
        return Vector2.Lerp(_startPosition, _endPosition, elapsed / _duration);
    }

    private void Finish()
    {
        _isRunning = false;
        _rigidbody.MovePosition(_endPosition);
        _rigidbody.velocity = Vector2.zero;

        Action onComplete = _onComplete;
        _onComplete = null;
        onComplete?.Invoke();
    }

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
    }

    private void FixedUpdate()
    {
        if (!_isRunning)
        {
            return;
        }

        float elapsed = Time.time - _startTime;
        if (elapsed >= _duration)
        {
            Finish();
            return;
        }

        _rigidbody.MovePosition(GetPosition(elapsed));
        _rigidbody.velocity = Vector2.zero;
    }
}
