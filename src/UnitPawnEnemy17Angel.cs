/*
 * An airborne enemy whose animation events switch it between floating and grounded physics, fire a
 * fan of rays, then launch projectiles at the points those rays returned, and juggle three looping
 * sounds. The grounded flag is set by the jump and air-stun callbacks and cleared by the
 * stop-grounded callback. While it is clear, FixedUpdate defers to the airborne base; while it is
 * set, the unit runs its own walk-velocity logic. The ray callback must run before the projectile
 * callback, because the projectile callback only reads the points the ray callback stored. The
 * presence loop starts in Awake, gives way to the grounded loop on landing, and returns on
 * takeoff; a stun in the air swaps it for the air-stun loop.
 */
using System.Collections.Generic;
using ClockStone;
using UnityEngine;

public class UnitPawnEnemy17Angel : UnitPawnAirborne
{
    [Header("Enemy 17 Angel")]
    [SerializeField] private float _attack1PrelandImpulse = 30f;
    [SerializeField] private float _attack1TakeoffImpulse = 50f;
    [SerializeField] private float _attack1TakeoffGravity = 1f;
    [SerializeField] private float _groundedGravity = 1f;
    [SerializeField] private int _projectileCount = 6;
    [Header("Projectiles")]
    [SerializeField] private Transform _projectileSpawnPos;
    [SerializeField] private BossOC_SpikeRay _rayPrefab;
    [SerializeField] private Enemy17Projectile[] _projectilePrefabs ;
    [SerializeField] private float[] _projectileAngles;
    [Header("SFX")]
    [SerializeField] private string _airStunSoundID;
    [SerializeField] private string _presenceSoundID;
    [SerializeField] private string _groundedSoundID;
    [SerializeField] private string _shootArrowsSoundID;

    /// <summary>
    /// True while grounded gravity applies. It selects the FixedUpdate path and decides whether a
    /// stun counts as an air stun.
    /// </summary>
    private bool _grounded;
    /// <summary>
    /// Target points from the latest ray fan. It is cleared at the start of each fan and reused by
    /// the next projectile volley.
    /// </summary>
    private List<Vector2> _spikeTargetPoints = new List<Vector2>();
    private ClockStone.AudioObject _presenceSound;
    private ClockStone.AudioObject _airStunSound;
    private ClockStone.AudioObject _groundedSound;

    public override void Die_Internal(int deathAnimationIndex = 0)
    {
        base.Die_Internal(deathAnimationIndex);
        if (_presenceSound != null)
        {
            _presenceSound.Stop();
        }
        
        if (_airStunSound != null)
        {
            _airStunSound.Stop();
        }
        
        if (_groundedSound != null)
        {
            _groundedSound.Stop();
        }
    }
    
    /// <summary>
    /// Each ray turns straight down by _projectileAngles[i] degrees about Z. For example, 90 turns
    /// (0,-1) into (1,0). _projectileAngles must hold at least _projectileCount entries.
    /// </summary>
    private void OnAnimationCallbackAttack2DrawRays()
    {
        Vector3 origin = _projectileSpawnPos.position;
        Vector2 baseDirection = Vector2.down;
        _spikeTargetPoints.Clear();
        
        for (int i = 0; i < _projectileCount; i++) {
            float angle = _projectileAngles[i];
            Vector2 dir = Quaternion.Euler(0, 0, angle) * (Vector3)baseDirection;
            // A result of Vector2.zero is treated as no target and dropped, so the list can end up
            // shorter than _projectileCount.
            Vector2 result = Instantiate(_rayPrefab, origin, Quaternion.identity).Init(dir, 30f, 0f);
            if (result != Vector2.zero) {
                _spikeTargetPoints.Add(result);
            }
        }
    }
    
    /// <summary>
    /// Spawns one projectile per stored point, choosing the prefab uniformly from the whole array.
    /// If no points were stored, nothing spawns, but the shoot sound still plays.
    /// </summary>
    private void OnAnimationCallbackAttack2Projectiles()
    {
        var spawnPosition = _projectileSpawnPos.position;
        for (var i = 0; i < _spikeTargetPoints.Count; i++)
        {
            var directionHit = _spikeTargetPoints[i];
            Instantiate(
                _projectilePrefabs[Random.Range(0, _projectilePrefabs.Length)],
                spawnPosition,
                Quaternion.identity).Init(directionHit);
        }
        AudioController.Play(_shootArrowsSoundID, transform.position);
    }

    /// <summary>
    /// Applies grounded gravity and an upward impulse. It then marks the unit grounded, so
    /// FixedUpdate stops calling the airborne base.
    /// </summary>
    private void OnAnimationCallbackAttack1Jump()
    {
        _rigidBody2d.gravityScale = _groundedGravity;
        _rigidBody2d.AddForce(new Vector2(0, _attack1PrelandImpulse), ForceMode2D.Impulse);
        _grounded = true;
    }


    /// <summary>
    /// Dropping the reference lets the landing callback start a fresh grounded loop next time.
    /// </summary>
    private void OnAnimationCallbackStartTakingOffAnimation()
    {
        if (_groundedSound != null)
        {
            _groundedSound.Stop();
            
        }
        _groundedSound = null;
    }

    /// <summary>
    /// Restores takeoff gravity and pushes upward. The presence loop restarts only when no handle
    /// is held, so repeated takeoffs never stack copies.
    /// </summary>
    private void OnAnimationCallbackTakeoff()
    {
        _rigidBody2d.gravityScale = _attack1TakeoffGravity;
        _rigidBody2d.AddForce(new Vector2(0, _attack1TakeoffImpulse), ForceMode2D.Impulse);
        if (_presenceSound == null)
        {
            _presenceSound = AudioController.Play(_presenceSoundID, transform);
        }
    }
    
    /// <summary>
    /// Zero gravity plus a cleared flag hands movement back to the airborne base FixedUpdate.
    /// </summary>
    private void OnAnimationCallbackStopGrounded()
    {
        _grounded = false;
        _rigidBody2d.gravityScale = 0;
    }
    
    /// <summary>
    /// Lets the stunned unit fall under grounded gravity. Because _grounded is set, the end of this
    /// stun does not restart the presence loop.
    /// </summary>
    private void OnAnimationCallbackStunStartAir()
    {
        _rigidBody2d.gravityScale = _groundedGravity;
        _grounded = true;
    }

    /// <summary>
    /// Swaps the floating presence loop for the grounded loop once the unit touches down.
    /// </summary>
    private void OnAnimationCallbackLanded()
    {
        if (_presenceSound != null)
        {
            _presenceSound.Stop();
            _presenceSound = null;
        }
        _groundedSound = AudioController.Play(_groundedSoundID, transform);
    }

    /// <summary>
    /// A stun that starts in the air plays the air-stun sound and silences presence. Any other
    /// change of the Stunned phase, including a stun that starts while grounded, takes the else
    /// branch. That branch stops the air-stun sound and restarts presence only if the unit is
    /// airborne and alive.
    /// </summary>
    private void OnAnimationStateChanged(EAnimationPhase phase, bool newValue)
    {
        if (phase == EAnimationPhase.Stunned)
        {
            if (newValue && !_grounded)
            {
                _airStunSound = AudioController.Play(_airStunSoundID);
                if (_presenceSound != null)
                {
                    _presenceSound.Stop();
                }
            }
            else
            {
                if (_airStunSound != null)
                {
                    _airStunSound.Stop();
                    _airStunSound = null;
                }
                
                if (!_grounded && !_dead)
                {
                    _presenceSound = AudioController.Play(_presenceSoundID, transform);
                }
            }
        }
    }
    
    /// <summary>
    /// The presence loop is attached to the transform, so it follows the unit from spawn onward.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _unitAnimatorController.OnPhaseStateChangedAction += OnAnimationStateChanged;
        _presenceSound = AudioController.Play(_presenceSoundID, transform);
    }
    
    protected override void FixedUpdate()
    {
        if (!_grounded)
        {
            base.FixedUpdate();   
            return;
        }

        // Horizontal velocity is taken from _groundMovableVelocity only when touching ground and
        // past the physics penalty time; vertical velocity is kept. Otherwise physics drives the
        // body unchanged.
        if (!InAir && Time.time > _physicsPenaltyOverTimestamp)
        {
            _rigidBody2d.velocity = new Vector2(_groundMovableVelocity.x, _rigidBody2d.velocity.y);
        }
    }
}
