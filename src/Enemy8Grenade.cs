using UnityEngine;

/// <summary>
/// Grenade thrown in an arc that lands on the target point; it explodes on its first collision or
/// once its fuse runs out, whichever comes first. The explosion prefab does the damage.
/// </summary>
public class Enemy8Grenade : MonoBehaviour
{
    [SerializeField] private BallisticProjectile _ballistic;
    /// <summary>
    /// Height of the arc's top above the higher of the throw and landing points.
    /// </summary>
    [SerializeField] private float _arcHeight = 0.5f;
    [SerializeField] private float _fuse = 3.0f;
    [SerializeField] private Transform _explosionPrefab;

    private float _explodeTime = float.MaxValue;
    private bool _exploded;

    /// <summary>
    /// Without an arc to the target the grenade just drops, and still explodes.
    /// </summary>
    public void Init(Vector3 target)
    {
        _ballistic.SetTargetLandPos(target, _arcHeight);
        _explodeTime = Time.time + _fuse;
    }

    private void Explode()
    {
        if (_exploded)
        {
            return;
        }
        _exploded = true;
        Instantiate(_explosionPrefab, transform.position, Quaternion.identity);
        Destroy(gameObject);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        Explode();
    }

    private void Update()
    {
        if (Time.time > _explodeTime)
        {
            Explode();
        }
    }
}
