using UnityEngine;

/// <summary>
/// Projectile flying straight ahead of the provocator at _speed; it is gone on its first hit, on
/// touching level geometry, or after _lifeTime seconds.
/// </summary>
public class Enemy20ProvocatorProjectile : Enemy3Fireball
{
    [SerializeField] private float _speed = 2.0f;
    [SerializeField] private float _lifeTime = 2.0f;

    /// <param name="left">Fly to the left; the projectile is mirrored to face that way.</param>
    public void Init(bool left)
    {
        Init(_speed, _lifeTime, left);
    }
}
