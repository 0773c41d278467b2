using UnityEngine;

/// <summary>
/// Projectile flying straight ahead of the provocator at _speed; it is gone on its first hit, on
/// touching level geometry, or after _lifeTime seconds.
/// </summary>
public class Enemy20ProvocatorProjectile : ProjectileBase
{
    [SerializeField] private float _speed = 2.0f;
    [SerializeField] private float _lifeTime = 2.0f;
    [SerializeField] private Rigidbody2D _rb;
    [SerializeField] private DamagingTrigger _damager;

    private float _dieTime;

    /// <param name="left">Fly to the left; the projectile is mirrored to face that way.</param>
    public void Init(bool left)
    {
        _rb.velocity = new Vector2(left ? -_speed : _speed, 0f);
        if (left)
        {
            Vector3 scale = transform.localScale;
            scale.x = -Mathf.Abs(scale.x);
            transform.localScale = scale;
        }
        _dieTime = Time.time + _lifeTime;
    }

    private void OnDamagerHit(DamagingTrigger source, DamageReceiver receiver, int finalDamage, bool wasKillingBlow)
    {
        DestroyThis();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        DestroyThis();
    }

    private void OnEnable()
    {
        _damager.OnHitSomething += OnDamagerHit;
    }

    private void OnDisable()
    {
        _damager.OnHitSomething -= OnDamagerHit;
    }

    private void FixedUpdate()
    {
        if (Time.time > _dieTime)
        {
            DestroyThis();
        }
    }
}
