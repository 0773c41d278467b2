using UnityEngine;

/// <summary>
/// Fireball flying straight ahead of the thrower at a constant speed; it is gone on its first hit,
/// on touching level geometry, or when its lifetime is over.
/// </summary>
public class Enemy3Fireball : ProjectileBase
{
    [SerializeField] private Rigidbody2D _rb;
    [SerializeField] private DamagingTrigger _damager;

    private float _dieTime;

    /// <param name="left">Fly to the left; the fireball is mirrored to face that way.</param>
    public void Init(float speed, float lifetime, bool left)
    {
        _rb.velocity = new Vector2(left ? -speed : speed, 0f);
        if (left)
        {
            Vector3 scale = transform.localScale;
            scale.x = -Mathf.Abs(scale.x);
            transform.localScale = scale;
        }
        _dieTime = Time.time + lifetime;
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
