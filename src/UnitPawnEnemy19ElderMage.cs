/*
 * An airborne caster that summons a volley of projectiles, one per dock, holds them, then fires
 * them one by one at the target chosen by its behaviour. The volley runs as a coroutine tracked in
 * _spawnCoroutine. While it runs, a behaviour flag blocks other shooting and the animator shows
 * the alternate idle. A new summon, a stun or death each stop the volley, and stun and death also
 * destroy the projectiles not yet fired. The class also spawns and detaches an area-effect
 * explosion and keeps one looping sound, switching between idle and stun.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitPawnEnemy19ElderMage : UnitPawnAirborne
{
    [Header("Enemy19 ElderMage")]
    [SerializeField]
    private Enemy19ElderMageProjectile _projectilePrefab;
    [SerializeField]
    private Transform _projectilesSpawnPosition;
    [SerializeField]
    private Transform[] _projectileDocks;
    [SerializeField]
    private Vector2 _projectileLaunchDelayRandom;
    [SerializeField] 
    private float _projectileSpawnInterval = 2;
    [SerializeField]
    private GameObject _aoeBodyFX;
    [SerializeField]
    private Transform _aoeExplosionFXprefab;
    
    [Header("SFX")]
    [SerializeField] private string _idleSoundID;
    [SerializeField] private string _stunSoundID;
    
    /// <summary>
    /// Projectiles spawned but not yet fired. Every abort path destroys whatever is still listed
    /// here.
    /// </summary>
    private List<Enemy19ElderMageProjectile> _queuedProjectiles = new List<Enemy19ElderMageProjectile>();
    private UnitAnimatorControllerEnemy19ElderMage _animatorElderMade;
    /// <summary>
    /// Set to 1 on the behaviour for the length of a volley and reset to 0 when it completes or a
    /// stun aborts it.
    /// </summary>
    private const string k_shootUnvailableFlag = "isShootingBlocked";
    private Transform _aoeExplosionFXinstance;

    private Coroutine _spawnCoroutine;
    private ClockStone.AudioObject _loopSound;

    /// <summary>
    /// Spawn phase: the first projectile appears immediately, with _projectileSpawnInterval between
    /// each one and a random delay after the last. With 3 docks and an interval of 2, they appear
    /// at 0, 2 and 4 seconds. Fire phase: projectiles go out from the last queued to the first,
    /// each followed by a throw animation, with a random delay between shots but none after the
    /// final one.
    /// </summary>
    private IEnumerator CSpawnProjectiles()
    {
        // Clears leftovers from any volley that was stopped before it finished.
        DestroyQueuedProjectiles();
        if (_behaviourInstance == null)
        {
            _spawnCoroutine = null;
            yield break;
        }

        _behaviourInstance.SetFlag(k_shootUnvailableFlag, 1);
        _animatorElderMade.SetAlternateIdle(true);

        var projCount = _projectileDocks.Length;
        for (var i = 0; i < projCount; i++)
        {
            var proj = Instantiate(_projectilePrefab, _projectilesSpawnPosition.position, Quaternion.identity);
            _queuedProjectiles.Add(proj);
            proj.Init(_projectileDocks[i]);
            yield return new WaitForSeconds(i == projCount - 1 ? Random.Range(_projectileLaunchDelayRandom.x, _projectileLaunchDelayRandom.y) : _projectileSpawnInterval);
        }

        var lastIndex = _queuedProjectiles.Count - 1;
        // Walking backwards lets RemoveAt(i) drop each fired projectile without shifting the
        // indices still to come.
        for (var i = lastIndex; i >= 0; i--)
        {
            // If the target is lost mid-volley, the remaining projectiles are destroyed and no
            // more shots are fired.
            if (_behaviourInstance == null || _behaviourInstance.PlayerTargetUnit == null)
            {
                Debug.LogWarning($"UnitPawnEnemy19ElderMage::OnAnimationCallbackSummonProjectiles() - null _behaviourInstance or PlayerTargetUnit. Are we in the middle of a dialogue or target died already?");
                DestroyQueuedProjectiles();
                _spawnCoroutine = null;
                yield break;
            }

            var targetUnit = _behaviourInstance.PlayerTargetUnit;
            _queuedProjectiles[i].ShootTo(targetUnit.BehaviourRaycastTarget);
            _queuedProjectiles.RemoveAt(i);
            _animatorElderMade.DoAttackThrow();
            if (i > 0)
            {
                yield return new WaitForSeconds(Random.Range(_projectileLaunchDelayRandom.x, _projectileLaunchDelayRandom.y));
            }
        }

        _animatorElderMade.SetAlternateIdle(false);
        _behaviourInstance.SetFlag(k_shootUnvailableFlag, 0);
        _spawnCoroutine = null;
    }
    
    /// <summary>
    /// Destroys the GameObjects of unfired projectiles and empties the list. Fired ones were
    /// already removed, so they are untouched.
    /// </summary>
    private void DestroyQueuedProjectiles()
    {
        for (var i = 0; i < _queuedProjectiles.Count; i++)
        {
            Destroy(_queuedProjectiles[i].gameObject);
        }

        _queuedProjectiles.Clear();
    }

    /// <summary>
    /// Stops a running volley and removes its unfired projectiles, then silences the current loop
    /// sound.
    /// </summary>
    public override void Die_Internal(int deathAnimationIndex = 0)
    {
        base.Die_Internal(deathAnimationIndex);
        if (_spawnCoroutine != null)
        {
            StopCoroutine(_spawnCoroutine);
            _spawnCoroutine = null;
            DestroyQueuedProjectiles();
        }
        _loopSound.Stop();
    }
    
    

    /// <summary>
    /// Stopping any running volley first keeps two volleys from ever running at once. With no
    /// behaviour or target, it logs a warning and starts nothing.
    /// </summary>
    private void OnAnimationCallbackSummonProjectiles()
    {
        if (_spawnCoroutine != null)
        {
            StopCoroutine(_spawnCoroutine);   
        }
        if (_behaviourInstance == null || _behaviourInstance.PlayerTargetUnit == null)
        {
            Debug.LogWarning($"UnitPawnEnemy19ElderMage::OnAnimationCallbackSummonProjectiles() - null _behaviourInstance or PlayerTargetUnit. Are we in the middle of a dialogue or target died already?");
            return;
        }
        _spawnCoroutine = StartCoroutine(CSpawnProjectiles());
    }


    /// <summary>
    /// Stun start aborts a running volley, restoring normal idle and the shoot flag, and switches
    /// the loop to the stun sound. Stun end stops that sound and brings back the idle loop only
    /// while alive.
    /// </summary>
    private void OnAnimationStateChanged(EAnimationPhase phase, bool newValue)
    {
        if (phase == EAnimationPhase.Stunned)
        {
            if (newValue)
            {
                if (_spawnCoroutine != null)
                {
                    StopCoroutine(_spawnCoroutine);
                    _spawnCoroutine = null;
                    _animatorElderMade.SetAlternateIdle(false);
                    DestroyQueuedProjectiles();
                    _behaviourInstance.SetFlag(k_shootUnvailableFlag, 0);
                }

                _loopSound.Stop();
                _loopSound = AudioController.Play(_stunSoundID, transform);
            }
            else
            {
                _loopSound.Stop();
                if (!_dead)
                {
                    _loopSound = AudioController.Play(_idleSoundID, transform);
                }
            }
        }
    }

    private void OnAnimationCallbackEnableAoeBodyFX()
    {
        _aoeBodyFX.SetActive(true);
    }

    /// <summary>
    /// Parented to the unit so it follows it. An x scale of -1 mirrors it when the unit is flipped.
    /// </summary>
    private void OnAnimationCallbackSpawnAoeBoomFX()
    {
        _aoeExplosionFXinstance = Instantiate(_aoeExplosionFXprefab, transform.position, Quaternion.identity, transform);
        _aoeExplosionFXinstance.localScale = new Vector3(IsFlipX ? -1 : 1, 1, 1);
    }

    /// <summary>
    /// Unparents the explosion so it stays where it is as the unit moves. It expects the spawn
    /// callback to have run first.
    /// </summary>
    private void OnAnimationCallbackDetachAoeBoomFX()
    {
        _aoeExplosionFXinstance.SetParent(null);
        _aoeExplosionFXinstance = null;
    }

    protected override void Awake()
    {
        base.Awake();
        // The volley code calls _animatorElderMade directly, so the controller is expected to be
        // of this derived type.
        _animatorElderMade = _unitAnimatorController as UnitAnimatorControllerEnemy19ElderMage;
        _unitAnimatorController.OnPhaseStateChangedAction += OnAnimationStateChanged;
        _loopSound = AudioController.Play(_idleSoundID, transform);
    }
}
