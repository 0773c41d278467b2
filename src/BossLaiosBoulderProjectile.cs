/*
 * Boulder projectile that flies in a straight line toward a given point at a fixed speed. On its
 * first physics collision it spawns an explosion and removes itself; if it hits nothing it is
 * destroyed after its lifetime with no explosion.
 */
using UnityEngine;

public class BossLaiosBoulderProjectile : ProjectileBase
{
    [SerializeField] private GameObject _explosionPrefab;
    [SerializeField] private float _speed = 2f;
    [SerializeField] private float _lifeTime = 2f;

    [Header("collision")]
    [SerializeField] private Rigidbody2D _rb;
    [SerializeField] private Collider2D _collisionCollider;

    private Vector2 _targetPosition;


    public void Init(Vector2 target)
    {
        _targetPosition = target;

        Vector2 direction = target - (Vector2)transform.position;
        // Only the direction comes from the target, so the speed is always _speed however far away
        // the target is.
        _rb.velocity = direction.normalized * _speed;

        Destroy(gameObject, _lifeTime);
    }

    public override void DestroyThis()
    {
        Instantiate(_explosionPrefab, transform.position, Quaternion.identity);
        Destroy(gameObject);
    }

    #region Monobehaviour
    private void OnCollisionEnter2D(Collision2D collision)
    {
        DestroyThis();
    }
    #endregion
}
