/*
 * Drives a mage enemy's spike attack in three animation-timed steps. It draws a fan of aim rays
 * toward the player, may draw a second fan turned by half the spacing, then fires one projectile
 * at each ray endpoint. The ray steps store their endpoints in a list that the firing step reads.
 * Separate idle and stun sound loops are swapped by the Stunned animation phase and stopped on
 * death or destruction.
 */
using ClockStone;
using System.Collections.Generic;
using UnityEngine;

public class UnitPawnEnemy14Mage : UnitPawnAirborne
{
    [Header("Enemy14 Mage")]
    [SerializeField] private Transform _projectileSpawnPosition;
    [SerializeField] private BossOC_SpikeRay _rayPrefab;
    [SerializeField] private int _projectileCount = 3;
    [SerializeField] private float _projectileAngle = 15f;
    [SerializeField] private float _minRaycastRange = 0.64f;
    [SerializeField] private float _maxRaycastRange = 30f;
    [SerializeField] private Enemy14MageProjectile _projectilePrefab;

    [Header("Sounds")]
    [SerializeField] private string _idleSoundID;
    [SerializeField] private string _stunSoundID;
    private AudioObject _idleSoundObject;
    private AudioObject _stunSoundObject;

    /// <summary>
    /// Stops both sound loops on death, after the base death handling.
    /// </summary>
    public override void Die_Internal(int deathAnimationIndex = 0)
    {
        base.Die_Internal(deathAnimationIndex);

        if (_idleSoundObject != null)
        {
            _idleSoundObject.Stop();
            _idleSoundObject = null;
        }
        if (_stunSoundObject != null)
        {
            _stunSoundObject.Stop();
            _stunSoundObject = null;
        }
    }

    private List<Vector2> _spikeTargetPoints = new List<Vector2>();
    Vector2 _initialAimDirection;

    /// <summary>
    /// Without a behaviour or target, the endpoint list is cleared so a following shoot step fires
    /// nothing. The raw aim vector is stored for the shifted pass.
    /// </summary>
    void OnAnimationCallbackDrawRays()
    {
        if (_behaviourInstance == null || _behaviourInstance.PlayerTargetUnit == null)
        {
            _spikeTargetPoints.Clear();
            return;
        }

        Vector3 origin = _projectileSpawnPosition.position;
        Vector2 aimDirection = (_behaviourInstance.PlayerTargetUnit.transform.position - origin);
        _initialAimDirection = aimDirection;

        _spikeTargetPoints.Clear();
        // For 4 beams at 15 degrees, the offsets come out as -22.5, -7.5, 7.5 and 22.5.
        for (int i = 0; i < _projectileCount; i++)
        {
            // calculate the angle for the current projectile
            float angle = _projectileAngle * (i - (_projectileCount - 1) * 0.5f); // this centers the cone, e.g for 3 beams the angles will result in -angle, 0, +angle

            // rotate the aim direction by the calculated angle
            Vector2 rotatedAim = Quaternion.Euler(0, 0, angle) * aimDirection;

            // instantiate a projectile and pass it the direction
            var instance = Instantiate(_rayPrefab, origin, Quaternion.identity);
            Vector2 endpoint = instance.Init(rotatedAim, _maxRaycastRange, _minRaycastRange);
            // A zero endpoint is treated as no target and left out, so fewer projectiles may fire
            // than beams are drawn.
            if (endpoint != Vector2.zero)
            {
                _spikeTargetPoints.Add(endpoint);
            }
        }
    }

    /// <summary>
    /// Reuses the aim stored by the last OnAnimationCallbackDrawRays, not the player's current
    /// position, and replaces the endpoint list. With 3 beams at 15 degrees the offsets become
    /// -7.5, 7.5 and 22.5.
    /// </summary>
    void OnAnimationCallbackDrawRaysWithShift()
    {
        Vector3 origin = _projectileSpawnPosition.position;
        Vector2 aimDirection = _initialAimDirection;

        _spikeTargetPoints.Clear();
        for (int i = 0; i < _projectileCount; i++)
        {
            // calculate the angle for the current projectile
            float angle = _projectileAngle * (i - (_projectileCount - 1) * 0.5f) + _projectileAngle * 0.5f; // the centered cone, shifted by half an angle

            // rotate the aim direction by the calculated angle
            Vector2 rotatedAim = Quaternion.Euler(0, 0, angle) * aimDirection;

            // instantiate a projectile and pass it the direction
            var instance = Instantiate(_rayPrefab, origin, Quaternion.identity);
            Vector2 endpoint = instance.Init(rotatedAim, _maxRaycastRange, _minRaycastRange);
            if (endpoint != Vector2.zero)
            {
                _spikeTargetPoints.Add(endpoint);
            }
        }
    }

    /// <summary>
    /// Fires one projectile per stored endpoint. Each Init receives the same fresh list and the
    /// volley size.
    /// </summary>
    void OnAnimationCallbackShootProjectiles()
    {
        List<Enemy14MageProjectile> overlapPreventionList = new List<Enemy14MageProjectile>();
        Vector3 spawnPosition = _projectileSpawnPosition.position;
        for (int i = 0; i < _spikeTargetPoints.Count; i++)
        {
            // instantiate a projectile and pass it the direction
            var instance = Instantiate(_projectilePrefab, spawnPosition, Quaternion.identity);
            instance.Init(_spikeTargetPoints[i], overlapPreventionList, _spikeTargetPoints.Count);
        }
    }

    /// <summary>
    /// Entering Stunned swaps the idle loop for the stun loop, and leaving it swaps back; other
    /// phases are ignored.
    /// </summary>
    private void OnAnimationPhaseChanged(EAnimationPhase phase, bool newState)
    {
        if (phase == EAnimationPhase.Stunned)
        {
            if (newState)
            {
                if (_idleSoundObject != null)
                    _idleSoundObject.Stop();
                _stunSoundObject = AudioController.Play(_stunSoundID, transform);
            }
            else
            {
                if (_stunSoundObject != null)
                    _stunSoundObject.Stop();
                _idleSoundObject = AudioController.Play(_idleSoundID, transform);
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        _unitAnimatorController.OnPhaseStateChangedAction += OnAnimationPhaseChanged;
    }

    protected override void Start()
    {
        base.Start();

        // Stops any idle loop already playing, so Start does not layer two.
        if (_idleSoundObject != null && _idleSoundObject.IsPlaying())
            _idleSoundObject.Stop();
        _idleSoundObject = AudioController.Play(_idleSoundID, transform);
    }

    /// <summary>
    /// Stops both loops so they do not outlive the mage.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (_idleSoundObject != null)
        {
            _idleSoundObject.Stop();
            _idleSoundObject = null;
        }
        if (_stunSoundObject != null)
        {
            _stunSoundObject.Stop();
            _stunSoundObject = null;
        }
    }
}
