/*
 * Runs a moon boss's three animation-driven attacks: orbiting homing projectiles fired in pairs, a
 * timed rain of needles aimed at the player, and damaging rays switched on and off. Animation
 * event callbacks spawn objects and start coroutines. Their Coroutine handles and the looping
 * AudioObjects are kept in fields so AbortAttacks can stop everything partway through an attack.
 * The player controller cached in Awake is the target for both projectile attacks.
 */
using ClockStone;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitPawnBossMoon2 : UnitPawnAirborne
{
    [Header("Moon 2")]
    [SerializeField] private SpriteRenderer _irmaInside;
    [SerializeField] private SpriteRenderer _glowPulse;
    [SerializeField] private Transform[] _orbits;
    [SerializeField] private Transform[] _orbitsExtruded;
    [SerializeField] private BossIrmaMoonHomingProjectile _homingProjectilePrefab;
    [SerializeField] private float _homingProjectileShootInterval;
    [SerializeField] private Vector2Int _needleRainCount;
    [SerializeField] private BossIrmaMoonNeedle _needlePrefab;
    [SerializeField] private BossIrmaMoonRay[] _rays;
    /// <summary>
    /// Turns damage on or off for every ray in the serialized array at once; the ray animation
    /// callbacks and AbortAttacks both call it.
    /// </summary>
    public void SetRaysDamaging(bool value)
    {
        for (int i = 0; i < _rays.Length; i++)
            _rays[i].SetDamaging(value);
    }

    #region Ability

    [Space]
    [SerializeField] private float _needleRainInterval = 0.25f;
    /// <summary>
    /// Projectiles that have been spawned but not yet fired, in spawn order. The shooting coroutine
    /// takes them from the end and removes each pair it fires.
    /// </summary>
    List<BossIrmaMoonHomingProjectile> _homingProjectiles = new List<BossIrmaMoonHomingProjectile>();
    PlayerController _playerController;

    Coroutine _homingProjectilesCoroutine;
    Coroutine _needleRainCoroutine;

    /// <summary>
    /// Fires the queued projectiles two at a time from the end of the list. Both burst sounds play,
    /// then after 0.5 s the pair is sent at the player's raycast target, or destroyed if no player
    /// is cached. The remaining wait makes each pair take _homingProjectileShootInterval seconds in
    /// total; with 1.5 that is 0.5 s, then 1 s.
    /// </summary>
    IEnumerator CShootHomingProjectiles()
    {
        for (int i = _homingProjectiles.Count - 1; i >= 0; i -= 2)
        {
            AudioController.Play(_homingBurstSoundID1, transform);
            AudioController.Play(_homingBurstSoundID2, transform);

            yield return new WaitForSeconds(0.5f);

            if (_playerController != null)
            {
                _homingProjectiles[i].ShootTo(_playerController.BehaviourRaycastTarget);
                _homingProjectiles[i - 1].ShootTo(_playerController.BehaviourRaycastTarget);
            }
            else
            {
                Destroy(_homingProjectiles[i].gameObject);
                Destroy(_homingProjectiles[i - 1].gameObject);
            }
            // Removing index i before i - 1 keeps i - 1 pointing at the same projectile.
            _homingProjectiles.RemoveAt(i);
            _homingProjectiles.RemoveAt(i - 1);
            yield return new WaitForSeconds(_homingProjectileShootInterval - 0.5f);
        }

        // Once every pair has gone, the orbit loop sound ends and its handle is dropped.
        if (_homingBackgroundSound != null)
        {
            _homingBackgroundSound.Stop();
            _homingBackgroundSound = null;
        }

        // Clearing the handle tells AbortAttacks that this coroutine has nothing left to stop.
        _homingProjectilesCoroutine = null;
    }

    IEnumerator CNeedleRain()
    {
        // The int overload of Random.Range excludes the upper bound, so a count of (3, 6) yields
        // 3, 4 or 5 needles.
        int count = UnityEngine.Random.Range(_needleRainCount.x, _needleRainCount.y);
        for (int i = 0; i < count; i++)
        {
            // Each needle takes _needleRainInterval seconds: the burst sound plays, then after 0.5
            // s the needle spawns at the boss under the same parent and is aimed at the player.
            AudioController.Play(_needleBurstSoundID);

            yield return new WaitForSeconds(0.5f);

            Instantiate(_needlePrefab, this.transform.position, Quaternion.identity, this.transform.parent).Init(_playerController.BehaviourRaycastTarget);

            yield return new WaitForSeconds(_needleRainInterval - 0.5f);
        }

        _needleBackgroundSound?.Stop();

        _needleRainCoroutine = null;
    }

    /// <summary>
    /// Set by AbortAttacks. Nothing in this class clears it, so afterwards the shoot and rain
    /// callbacks no longer start their coroutines.
    /// </summary>
    bool _attacksAborted;

    /// <summary>
    /// Spawns one projectile per orbit at the matching extruded point, so _orbitsExtruded needs at
    /// least as many entries as _orbits. Even indexes get -1 and odd ones 1 as the second Init
    /// argument. The loop sound starts even when no player is cached and nothing spawns.
    /// </summary>
    void OnAnimationCallbackSpawnHomingProjectiles()
    {
        if (_playerController != null)
        {
            for (int i = 0; i < _orbits.Length; i++)
            {
                Transform orbit = _orbits[i];
                var projectile = Instantiate(_homingProjectilePrefab, _orbitsExtruded[i].position, Quaternion.identity, transform.parent);
                _homingProjectiles.Add(projectile);
                projectile.Init(orbit, i % 2 == 0 ? -1 : 1);
            }
        }

        _homingBackgroundSound = AudioController.Play(_homingBackgroundSoundID, transform);
    }

    void OnAnimationCallbackShootHomingProjectiles()
    {
        if (!_attacksAborted)
            _homingProjectilesCoroutine = StartCoroutine(CShootHomingProjectiles());
    }

    void OnAnimationCallbackNeedleStart()
    {
        _needleBackgroundSound = AudioController.Play(_needleBackgroundSoundID);
    }

    void OnAnimationCallbackNeedleRain()
    {
        if (!_attacksAborted)
            _needleRainCoroutine = StartCoroutine(CNeedleRain());
    }
    void OnAnimationCallbackRaysOn()
    {
        SetRaysDamaging(true);
    }
    void OnAnimationCallbackRaysOff()
    {
        SetRaysDamaging(false);
    }

    /// <summary>
    /// Stops both attacks partway through. It halts the coroutines and destroys projectiles still
    /// waiting in the list; fired ones were already removed from it. It then stops the loop sounds
    /// and switches the rays off.
    /// </summary>
    public void AbortAttacks()
    {
        _attacksAborted = true;

        if (_homingProjectilesCoroutine != null)
        {
            StopCoroutine(_homingProjectilesCoroutine);
            _homingProjectilesCoroutine = null;
        }
        for (int i = 0; i < _homingProjectiles.Count; i++) 
            Destroy(_homingProjectiles[i].gameObject);
        _homingProjectiles.Clear();
        if (_homingBackgroundSound != null)
        {
            _homingBackgroundSound.Stop();
            _homingBackgroundSound = null;
        }

        if (_needleRainCoroutine != null)
        {
            StopCoroutine(_needleRainCoroutine);
            _needleRainCoroutine = null;
        }
        // The needle background sound is stopped here as well.
        if (_needleBackgroundSound != null)
        {
            _needleBackgroundSound.Stop();
            _needleBackgroundSound = null;
        }

        SetRaysDamaging(false);
    }

    /// <summary>
    /// Hides the inner sprite and the glow pulse; nothing else about the boss changes.
    /// </summary>
    public void DetachIrma()
    {
        _irmaInside.enabled = false;
        _glowPulse.enabled = false;
    }

    #endregion

    #region Sounds

    [Header("SFX")]
    [SerializeField] private string _homingBackgroundSoundID;
    [SerializeField] private string _homingBurstSoundID1;
    [SerializeField] private string _homingBurstSoundID2;
    [SerializeField] private string _needleBackgroundSoundID;
    [SerializeField] private string _needleBurstSoundID;
    private AudioObject _homingBackgroundSound;
    private AudioObject _needleBackgroundSound;

    #endregion


    protected override void Awake()
    {
        base.Awake();

        // Cached once here; when it is null, OnAnimationCallbackSpawnHomingProjectiles spawns
        // nothing.
        _playerController = SceneController.Instance.Player;
    }
}
