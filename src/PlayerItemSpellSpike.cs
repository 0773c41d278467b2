/*
 * Projectile that moves horizontally at _speed in the direction of its x scale and is destroyed
 * when it touches level geometry, or optionally when its damaging trigger hits a target flagged to
 * abort a super dash. Each destruction spawns the optional death prefab and plays the death sound
 * at its position.
 */
using System;
using UnityEngine;

public class PlayerItemSpellSpike : MonoBehaviour
{
    [SerializeField] private float _speed;
    [SerializeField] private bool _destroyOnDamage;
    [SerializeField] private float _lifeTime = 10f;

    [SerializeField] private Rigidbody2D _rigidBody;
    [SerializeField] private DamagingTrigger _damagingTrigger;
    [SerializeField] private Transform _spawnOnDeath;

    [SerializeField] private string _audioIdOnDeath;

    [SerializeField] private CameraShakeProperties _shakeOnHit;
    private Vector2 _velocity;
    private bool _firstFramePassed;

    private void SelfDestroy()
    {
        if (_spawnOnDeath != null)
        {
            Instantiate(_spawnOnDeath, transform.position, Quaternion.identity);
        }

        AudioController.Play(_audioIdOnDeath, transform.position);
        Destroy(gameObject);
    }

    private void OnDamaged(DamagingTrigger source, DamageReceiver target, int finalDamage, bool wasKillingBlow)
    {
        // Hits on other targets are ignored and the projectile keeps flying.
        if (!target.ShouldAbortSuperDashOnContact)
        {
            return;
        }
        
        Singleton<CameraController>.Instance.ApplyCameraShake(_shakeOnHit.TranslateX, _shakeOnHit.TranslateY, 
            _shakeOnHit.Zoom, _shakeOnHit.Duration, _shakeOnHit.TranslateMultiplier, UnityEngine.Random.Range(0, 2)==0);
        SelfDestroy();
    }

    private void FixedUpdate()
    {
        // Direction and subscription wait for the first physics step, so a flip applied to the
        // scale after instantiation is still read.
        if (!_firstFramePassed)
        {
            _firstFramePassed = true;
            bool flipLeft = transform.localScale.x < 0f;
            _velocity = new Vector2(_speed * (flipLeft ?-1f:1f), 0f);

            if (_destroyOnDamage)
            {
                _damagingTrigger.OnHitSomething += OnDamaged;
            }
        }

        // Simple impulse towards desired velocity.
        _rigidBody.AddForce(_velocity - _rigidBody.velocity, ForceMode2D.Impulse);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        SelfDestroy(); // the collider is only looking for level geometry element.
    }

    private void OnDestroy()
    {
        if (_destroyOnDamage)
        {
            // Mirrors the subscription; if the object dies before its first physics step, removing
            // a handler that was never added is a no-op.
            _damagingTrigger.OnHitSomething -= OnDamaged;
        }
    }
}
