/*
 * Spit projectile with two phases. After Init it trails a transform through velocity steering,
 * with its damage receiver hidden. ShootTo releases it toward a point and enables its receiver,
 * collider and damager. The first collision stops it and disables simulation, then removes it half
 * a second later. Init must come first, because it sets the death time that FixedUpdate checks.
 */
using UnityEngine;

public class BossLaiosSpitProjectile : ProjectileBase
{
    [SerializeField] private float _speed = 5;
    [SerializeField] private float _lifeTime = 10;

    [SerializeField] private Rigidbody2D _rb;
    [SerializeField] private Collider2D _physicsCollider;
    [SerializeField] private GameObject _damager;
    [SerializeField] private ProjectileDamageReceiver _projectileDamageReceiver;

    private float _spawnTime;
    private float _dieTime;

    private Transform _followTransform;


    public void Init(Transform followTransform)
    {
        _followTransform = followTransform;
        _spawnTime = Time.time;
        _dieTime = _spawnTime + _lifeTime;
        _projectileDamageReceiver.gameObject.SetActive(false);
    }

    public void ShootTo(Vector3 targetPos, float offsetAngle=0)
    {
        _projectileDamageReceiver.gameObject.SetActive(true);
        _followTransform = null;
        Vector2 direction = targetPos - transform.position;
        if (offsetAngle != 0)
        {
            // Rotates the aim by offsetAngle degrees about the z axis, which lets several shots
            // fan out from one target point.
            direction = Quaternion.Euler(0, 0, offsetAngle) * direction;
        }
        _rb.velocity = direction.normalized * _speed;
        _physicsCollider.enabled = true;
        _damager.SetActive(true);
    }

    public override void DestroyThis()
    {
        _damager.SetActive(false);
        _physicsCollider.enabled = false;
        _rb.velocity = Vector2.zero;
        // With simulation off, the body makes no further contacts during the half second before
        // removal.
        _rb.simulated = false;

        Destroy(gameObject, 0.5f);
    }

    #region Monobehaviour
    private void OnCollisionEnter2D(Collision2D collision)
    {
        DestroyThis();
    }
    private void FixedUpdate()
    {
        if (_followTransform)
        {
            Vector2 disp = (Vector2)_followTransform.position - _rb.position;
            // Velocity is proportional to the remaining offset, so it closes the gap quickly and
            // eases in. For example, 2 units away gives 10 units/s.
            _rb.velocity = disp * 5;
        }

        if(Time.time > _dieTime)
            Destroy(gameObject);
    }
    #endregion
}
