using UnityEngine;

/// <summary>
/// Spear thrown at a point at a constant speed, pointing along its flight. It sticks where it
/// reaches the point or touches level geometry, harmless from then on, and is removed
/// _stuckLifeTime seconds later; a hit on a unit removes it at once.
/// </summary>
public class Enemy9Spear : ProjectileBase
{
    [SerializeField] private float _speed = 8.0f;
    [SerializeField] private float _stuckLifeTime = 1.0f;
    [SerializeField] private Rigidbody2D _rb;
    [SerializeField] private DamagingTrigger _damager;

    private Vector2 _target;
    private float _arrivalTime = float.MaxValue;
    private bool _stuck;

    public void Init(Vector2 target)
    {
        _target = target;
        Vector2 direction = target - (Vector2)transform.position;
        // The spear's right axis points along the flight.
        transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
        _rb.velocity = direction.normalized * _speed;
        _arrivalTime = Time.time + (_speed > 0f ? direction.magnitude / _speed : 0f);
    }

    private void Stick(Vector2 position)
    {
        if (_stuck)
        {
            return;
        }
        _stuck = true;
        _rb.velocity = Vector2.zero;
        _rb.simulated = false;
        transform.position = new Vector3(position.x, position.y, transform.position.z);
        _damager.gameObject.SetActive(false);
        Destroy(gameObject, _stuckLifeTime);
    }

    private void OnDamagerHit(DamagingTrigger source, DamageReceiver receiver, int finalDamage, bool wasKillingBlow)
    {
        DestroyThis();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        Stick(transform.position);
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
        if (!_stuck && Time.time >= _arrivalTime)
        {
            Stick(_target);
        }
    }
}
