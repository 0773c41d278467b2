/*
 * Runs a small boss projectile that trails a follow transform after Init, and that ShootTo fires
 * in a straight line at constant speed toward a fixed point, optionally rotated by an angle.
 * Clearing _followTransform in ShootTo is what stops the trailing in FixedUpdate. A collision
 * calls DestroyThis, which turns damage and physics off and removes the object half a second
 * later. Otherwise the object is removed once its lifetime passes.
 */
using UnityEngine;

public class BossInfantSmallProjectile : ProjectileBase
{
    [SerializeField] private Rigidbody2D _rb;
    [SerializeField] private Collider2D _physicsCollider;
    [SerializeField] private GameObject _damager;
    [SerializeField] private ProjectileDamageReceiver _projectileDamageReceiver;
    [SerializeField] private float _speed = 1f;
    [SerializeField] private float _lifeTime = 3f;
    private float _spawnTime = 0f;
    private float _dieTime = 0f;
    private Transform _followTransform = null;

    public void Init(Transform followTransform)
    {
        _followTransform = followTransform;
        _spawnTime = Time.time;
        _dieTime = _spawnTime + _lifeTime;

        _projectileDamageReceiver.gameObject.SetActive(false);
    }

    public void ShootTo(Vector3 targetPos, float offsetAngle = 0f)
    {
        _projectileDamageReceiver.gameObject.SetActive(true);
        _followTransform = null;
        // The Vector3 difference is cast to Vector2, dropping z.
        Vector2 dir = (targetPos - base.transform.position);
        if (offsetAngle != 0f)
        {
            // Rotates around z, counterclockwise for positive angles: with offset 90, a rightward
            // aim becomes straight up.
            dir = Quaternion.Euler(0, 0, offsetAngle) * dir;
        }
        _rb.velocity = dir.normalized * _speed;
        _physicsCollider.enabled = true;
        _damager.SetActive(true);
    }

    public override void DestroyThis()
    {
        _damager.SetActive(false);
        _physicsCollider.enabled = false;
        _rb.velocity = Vector2.zero;
        _rb.simulated = false;

        Destroy(base.gameObject, 0.5f);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        DestroyThis();
    }

    private void FixedUpdate()
    {
        // Unity's bool conversion is false for both null and destroyed transforms, so trailing
        // also stops if the holder is destroyed.
        if (_followTransform)
        {
            Vector2 dir = (Vector2)_followTransform.position - _rb.position;
            _rb.velocity = dir * 5f;
        }

        // Expiry destroys directly, skipping DestroyThis.
        if (Time.time > _dieTime)
        {
            Destroy(gameObject);
        }
    }

}
