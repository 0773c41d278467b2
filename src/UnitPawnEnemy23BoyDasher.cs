/*
 * An airborne enemy that, on an animation event, dashes in a straight line at the player's
 * position at that moment. During the dash it sets its own velocity instead of using the base
 * physics. The dash ends when the body collides with something, stops getting closer to the
 * target, or runs out of time. When _dieOnCollision is set, a collision or overshoot also kills
 * it. The idle loop follows enable and disable, and each optional sound is skipped when its ID is
 * empty.
 */
using UnityEngine;

public class UnitPawnEnemy23BoyDasher : UnitPawnAirborne
{
    [Header("Boy")]
    [SerializeField] private float _dashSpeed;
    [SerializeField] private ParticleSystem _particles;
    [SerializeField] private bool _dieOnCollision;
    
    [Header("SFX")]
    [SerializeField] private string _idleSoundId;
    [SerializeField] private string _prepareSoundId;
    [SerializeField] private string _throwSoundId;
    [SerializeField] private string _dieSoundId;
    
    [SerializeField] private float _maxDashDuration = 3f;
    private const string k_dashEnded = "onAttackFinished";
    
    /// <summary>
    /// The target position captured when the dash starts; it is not updated as the player moves.
    /// </summary>
    private Vector2 _dashTargetPosition = Vector2.zero;
    private float _dashEndTime;
    
    private Vector2 _dashVelocity;
    /// <summary>
    /// True only during a dash. It makes FixedUpdate drive the velocity and lets collisions end the
    /// dash.
    /// </summary>
    private bool _overridePhysics;

    private ClockStone.AudioObject _idleSound;

    /// <summary>
    /// Clears dash state, fires the animator's dash-ended trigger and straightens the sprite again.
    /// </summary>
    private void AbortDash()
    {
        _dashTargetPosition = Vector2.zero;
        _overridePhysics = false;
        _unitAnimatorController.SetTrigger(k_dashEnded, true);
        _spriteRenderer.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// The smallest distance to the target seen so far. It starts at 9999 so the first dash step
    /// always records a real distance.
    /// </summary>
    private float _lastDashDistance;

    /// <summary>
    /// Stops the particle emission, plays the optional death sound and silences the idle loop.
    /// </summary>
    public override void Die_Internal(int deathAnimationIndex = 0)
    {
        base.Die_Internal(deathAnimationIndex);
        var emission = _particles.emission;
        emission.enabled = false;
        if (!string.IsNullOrEmpty(_dieSoundId))
        {
            AudioController.Play(_dieSoundId, transform.position);
        }

        if (_idleSound != null)
        {
            _idleSound.Stop();
            _idleSound = null;
        }
    }

    private void OnAnimationEventPlayPrepareSound()
    {
        if (!string.IsNullOrEmpty(_prepareSoundId))
        {
            AudioController.Play(_prepareSoundId, transform.position);
        }
    }

    /// <summary>
    /// Without a behaviour or target the unit simply dies. The velocity is the unit direction times
    /// _dashSpeed: a target 3 right and 4 up at speed 10 gives (6,8). The sprite is turned so its
    /// up axis points along that velocity.
    /// </summary>
    private void OnAnimationCallbackDashToPlayer()
    {
        if (_behaviourInstance == null || _behaviourInstance.PlayerTargetUnit == null)
        {
            HealthEntity.Die();
            return;
        }
        _dashTargetPosition = _behaviourInstance.PlayerTargetUnit.transform.position;
        _dashVelocity = (_dashTargetPosition - (Vector2)transform.position).normalized * _dashSpeed;
        _lastDashDistance = 9999f;
        _overridePhysics = true;
        _dashEndTime = Time.fixedTime + _maxDashDuration;
        _spriteRenderer.transform.localRotation = Quaternion.FromToRotation(Vector3.up, _dashVelocity);
        
        if (!string.IsNullOrEmpty(_throwSoundId))
        {
            AudioController.Play(_throwSoundId, transform.position);
        }
    }

    /// <summary>
    /// Collisions outside a dash are ignored.
    /// </summary>
    protected virtual void OnCollisionEnter2D(Collision2D collision)
    {
        if (_overridePhysics)
        {
            AbortDash();
            if (_dieOnCollision)
            {
                _healthEntity.Die();
            }
        }
    }

    protected override void FixedUpdate()
    {
        if (!_dead)
        {
            if (!_overridePhysics)
            {
                base.FixedUpdate();
                return;
            }

            _rigidBody2d.velocity = _dashVelocity;
    
            var distance = Vector2.Distance(_dashTargetPosition, (Vector2) transform.position);
            // The distance must shrink on every physics step. Once it holds steady or grows,
            // meaning the unit stalled or passed the target, the dash is aborted.
            if (distance < _lastDashDistance)
            {
                _lastDashDistance = distance;
            }
            else
            {
                AbortDash();
                if (_dieOnCollision)
                {
                    _healthEntity.Die();
                }
            }

            // A separate limit of _maxDashDuration seconds from the start of the dash, measured in
            // fixed time.
            if (Time.fixedTime > _dashEndTime)
            {
                AbortDash();
            }   
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (!string.IsNullOrEmpty(_idleSoundId))
        {
            _idleSound = AudioController.Play(_idleSoundId, transform);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (_idleSound != null)
        {
            _idleSound.Stop();
            _idleSound = null;
        }
    }
}
