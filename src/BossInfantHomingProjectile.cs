/*
 * Runs a boss projectile that first trails a follow transform and, after ShootTo, homes in on a
 * target at constant speed, turning by a limited angle per physics step. Init must run first: it
 * sets the absolute death time and hides the damage receiver. ShootTo turns the receiver, collider
 * and damager on and sets the starting velocity. FixedUpdate reads _followTransform every step, so
 * both calls need a non-null transform. A collision calls DestroyThis, which stops physics,
 * removes the object half a second later and can spawn an effect and hide a sprite.
 */
using UnityEngine;

public class BossInfantHomingProjectile : ProjectileBase
{
    [SerializeField] private Rigidbody2D _rb;
    [SerializeField] private Collider2D _physicsCollider;
    [SerializeField] private GameObject _damager;
    [SerializeField] private ProjectileDamageReceiver _projectileDamageReceiver;
    [SerializeField] private GameObject _spawnOnDestroy = null;
    [SerializeField] private SpriteRenderer _rendererDisableOnDestroy = null;
    [SerializeField] private float _speed = 1f;
    [SerializeField] private float _maxTurnRate = 10f;
    [SerializeField] private bool _ableToLoseLock = true;
    [SerializeField] private float _lifeTime = 15f;
    private float _spawnTime = 0f;
    private float _dieTime = 0f;
    private Transform _followTransform = null;
    /// <summary>
    /// Switches FixedUpdate from trailing mode to homing mode.
    /// </summary>
    private bool _onPlayer = false;
    /// <summary>
    /// Once set it is never cleared, so the projectile keeps its last velocity until it dies or
    /// hits something.
    /// </summary>
    private bool _lostTrack = false;

    public void Init(Transform followTransform)
    {
        _followTransform = followTransform;
        _spawnTime = Time.time;
        // Deadline as absolute game time: Init at 4 s with the default 15 s lifetime gives removal
        // on the first physics step after 19 s.
        _dieTime = _spawnTime + _lifeTime;

        _projectileDamageReceiver.gameObject.SetActive(false);
    }

    public void ShootTo(Transform followTransform)
    {
        _projectileDamageReceiver.gameObject.SetActive(true);

        _followTransform = followTransform;
        _onPlayer = true;

        // The start velocity points straight at the target, so homing begins already aligned with
        // it.
        _rb.velocity = ((Vector2)_followTransform.position - _rb.position).normalized * _speed;
        _physicsCollider.enabled = true;
        _damager.SetActive(true);
    }

    public override void DestroyThis()
    {
        // Damage and physics go off first so the projectile cannot hit anything during the 0.5 s
        // before the object is removed.
        _damager.SetActive(false);
        _physicsCollider.enabled = false;
        _rb.velocity = Vector2.zero;
        _rb.simulated = false;

        Destroy(base.gameObject, 0.5f);
        if (_spawnOnDestroy != null)
        {
            Instantiate(_spawnOnDestroy, base.transform.position, Quaternion.identity);
        }
        if (_rendererDisableOnDestroy != null)
        {
            _rendererDisableOnDestroy.enabled = false;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        DestroyThis();
    }

    private void FixedUpdate()
    {
        Vector2 dir = (Vector2)_followTransform.position - _rb.position;
        if (!_onPlayer)
        {
            // Before ShootTo, velocity is five times the offset: a 0.2 unit gap gives 1 unit/s, so
            // it closes in on the holder and slows as it arrives.
            _rb.velocity = dir * 5f;
        }
        else
        {
            // A negative dot product means the target is more than 90° off the current heading, so
            // it is treated as passed and the lock is dropped for good.
            if (_ableToLoseLock && Vector2.Dot(_rb.velocity, dir) < 0f)
            {
                _lostTrack = true;
            }
            if (!_lostTrack)
            {
                // A magnitude delta of 0 turns the heading by at most _maxTurnRate degrees per
                // second: 10°/s with a 0.02 s step turns 0.2° per step. The result is then
                // rescaled to _speed.
                dir = Vector3.RotateTowards(_rb.velocity, dir, _maxTurnRate * Time.fixedDeltaTime * Mathf.Deg2Rad, 0f);
                _rb.velocity = dir.normalized * _speed;
            }
        }

        // Expiry destroys the object directly, skipping DestroyThis, so no spawn effect appears.
        if (Time.time > _dieTime)
        {
            Destroy(gameObject);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawRay(_rb.position, _rb.velocity);
    }
}
