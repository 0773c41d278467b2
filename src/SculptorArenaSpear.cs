/*
 * A projectile spear that plays an anticipation effect, then flies along its local up axis and
 * speeds up every physics step. On each hit it either turns around and flies back, up to
 * _boomerangingCount times, or plays its despawn effects. _launched decides whether FixedUpdate
 * pushes the spear and whether OnCollisionEnter2D reacts. Launch must be called to start it, and
 * the coroutines clear _launched and _rb.simulated while the spear is not flying.
 */
using System.Collections;
using UnityEngine;

public class SculptorArenaSpear : ProjectileBase
{
    [SerializeField]
    private GameObject _anticipationFX;

    [SerializeField]
    private float _anticipationTime = 0.5f;
    [SerializeField]
    private float _speed = 5f;
    [SerializeField]
    private float _acceleration = 2f;
    [SerializeField]
    private float _fadeTime = 0.5f;

    [SerializeField]
    private Rigidbody2D _rb;
    [SerializeField]
    private Collider2D _collisionCollider;
    [SerializeField]
    private DamagingTrigger _damagingTrigger;
    [SerializeField]
    private SpriteRenderer _spriteRenderer;
    [SerializeField]
    private GameObject _spawnOnDeathPrefab;
    [SerializeField]
    private ProjectileDamageReceiver _projectileDamageReceiver;

    [Header("Boomerang")]
    [SerializeField]
    private int _boomerangingCount;
    /// <summary>
    /// Turn-arounds left, reset from _boomerangingCount in Awake; with a count of 2 the first two
    /// hits turn the spear around and the third starts CDie.
    /// </summary>
    private int _turnAroundRemaining;
    [SerializeField]
    private float _turnAroundTranslateDuration = 0.25f;
    [SerializeField]
    private float _turnAroundRotateDuration = 0.5f;
    [SerializeField]
    private float _turnAroundDelay = 0.25f;

    [Header("FX")]
    [SerializeField]
    private SpritesheetController _despawnAnimation;
    [SerializeField]
    private string _spawnSoundID;
    [SerializeField]
    private string _anticipationSoundID;
    [SerializeField]
    private string _despawnSoundID;
    [SerializeField]
    private string _hitSoundID;

    /// <summary>
    /// True only while flying; gates the acceleration in FixedUpdate and collision handling.
    /// </summary>
    private bool _launched;


    public void Launch()
    {
        StartCoroutine(CLaunch());
    }

    /// <summary>
    /// The spear stays still and cannot deal damage for _anticipationTime, then gets its initial
    /// velocity along its current facing.
    /// </summary>
    private IEnumerator CLaunch()
    {
        _anticipationFX.SetActive(true);
        AudioController.Play(_anticipationSoundID, transform);
        yield return new WaitForSeconds(_anticipationTime);

        _damagingTrigger.gameObject.SetActive(true);
        _launched = true;
        _rb.velocity = transform.up * _speed;
        _projectileDamageReceiver.gameObject.SetActive(true);
    }

    private IEnumerator CDie(Vector2 impactPoint)
    {
        // Stops acceleration and damage at once so the hit cannot damage twice while the despawn
        // runs.
        _launched = false;
        _damagingTrigger.gameObject.SetActive(false);

        if (_spawnOnDeathPrefab != null)
        {
            Vector3 posTemp = impactPoint;
            posTemp.z = -1.3f;
            Instantiate(_spawnOnDeathPrefab, posTemp, Quaternion.identity);
        }

        // Waits one frame before the despawn sound and animation.
        yield return null;

        AudioController.Play(_despawnSoundID, transform.position);

        _despawnAnimation.enabled = true;
        yield break;
    }


    private IEnumerator CTurnAroundAndLaunch()
    {
        _launched = false;
        _damagingTrigger.gameObject.SetActive(false);

        float timeStart = Time.time;
        float timeEnd = timeStart + _turnAroundTranslateDuration;

        // +1 when the spear faces right (or straight up or down, since Mathf.Sign(0) is 1), -1
        // when it faces left; it sets both the back-off direction and the way the spear spins.
        float sign = Mathf.Sign(Vector3.Dot(Vector3.right, transform.up));

        // Move back
        while (Time.time < timeEnd)
        {
            // Backs off along world x, opposite to the facing, at 0.5 units per second.
            transform.Translate(Vector3.right * -sign * Time.deltaTime * 0.5f, Space.World);
            yield return null;
        }

        timeStart = Time.time;
        timeEnd = timeStart + _turnAroundRotateDuration;
        float startZ = transform.localRotation.eulerAngles.z;
        // A half turn, so the spear faces back the way it came.
        float endZ = startZ + 180 * sign;

        while (Time.time < timeEnd)
        {
            float percentage = Mathf.InverseLerp(timeStart, timeEnd, Time.time);
            // Squaring the progress makes the spin start slowly and speed up; at half the duration
            // it has turned 45 of the 180 degrees.
            float zAngle = Mathf.Lerp(startZ, endZ, Mathf.Pow(percentage, 2));
            transform.localRotation = Quaternion.Euler(0, 0, zAngle);

            yield return null;
        }

        // ensure its orientation is logical
        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, endZ));
        _anticipationFX.SetActive(true);
        yield return new WaitForSeconds(_turnAroundDelay);
        _launched = true;
        _damagingTrigger.gameObject.SetActive(true);
        // Physics was turned off on collision, and resumes only after the delay so the spear does
        // not move during the spin.
        _rb.simulated = true;
    }

    private void Awake()
    {
        _turnAroundRemaining = _boomerangingCount;
        // Sets the anticipation effect to world rotation zero once, regardless of the spear's
        // spawn rotation.
        _anticipationFX.transform.rotation = Quaternion.identity;
        // The damage receiver stays off until CLaunch turns it on.
        _projectileDamageReceiver.gameObject.SetActive(false);

        AudioController.Play(_spawnSoundID, transform.position);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Hits during anticipation or a turn-around are ignored.
        if (!_launched)
        {
            return;
        }

        if (!string.IsNullOrEmpty(_hitSoundID))
        {
            AudioController.Play(_hitSoundID, transform.position);
        }

        // Freezes physics so the spear stays at the hit point while dying or turning.
        _rb.simulated = false;
        if (_turnAroundRemaining <= 0)
        {
            StartCoroutine(CDie(collision.contacts[0].point));
        }
        else
        {
            _turnAroundRemaining--;
            StartCoroutine(CTurnAroundAndLaunch());
        }
    }

    private void FixedUpdate()
    {
        if (_launched)
        {
            // Adds an impulse of _acceleration along local up every physics step, so the speed
            // keeps growing until the next hit.
            _rb.AddRelativeForce(Vector2.up * _acceleration, ForceMode2D.Impulse);
        }
    }
}
