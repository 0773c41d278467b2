/*
 * Drives a physics-based 2D unit. Each physics step it turns a run target, push impulses and an
 * animation-fed speed into Rigidbody2D velocity. It also routes health, damage, modifier and
 * spawner-grave events into animation, shading and lifecycle changes. Awake caches sibling
 * components and subscribes handlers that OnDestroy removes again. Contact callbacks add up
 * moving-ground velocity, which the next FixedUpdate adds to the unit's own and then clears.
 * SetTargetMove and FixedUpdateGrounded share one raycast check that drops the run target when a
 * steep wall or a drop lies ahead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using BehaviourStateMachine;
using static BehaviourStateMachine.EventInput;

public class UnitPawn : MonoBehaviour
{
    /// <summary>
    /// Chooses what CalculateCanMoveDirection tests beyond the forward wall ray. None turns off the
    /// checks in SetTargetMove and FixedUpdateGrounded, and WallOnly tests just the forward ray.
    /// The three WallAnd variants also cast downward past the forward ray to require ground, at a
    /// fixed depth, a depth based on the player's height, or a shallow constant depth.
    /// </summary>
    [Serializable]
    public enum EMovementAvailabilityCheckType
    {
        None,
        WallOnly,
        WallAndFalls,
        WallAndPlayerLeveledFalls,
        WallAndShallowFalls,
    }

    [SerializeField, HideInInspector]
    protected int _asdf;
    [SerializeField, HideInInspector]
    protected float _animHorizontalSpeed = 0;
    /// <summary>
    /// Base horizontal speed that FixedUpdateGrounded scales by the move-speed multiplier and the
    /// facing sign; within this class only OnDisable writes it, setting it to zero.
    /// </summary>
    [SerializeField, HideInInspector]
    protected float _animHorizontalForcedSpeed = 0;
    /// <summary>
    /// Only read here, through IsParryVulnerable.
    /// </summary>
    [SerializeField, HideInInspector]
    protected bool _animParryVulnerableWindow = false;
    [SerializeField]
    protected SpriteRenderer _spriteRenderer;
    [SerializeField]
    protected Transform _behaviourRaycastTarget;
    [SerializeField]
    protected Collider2D _physicsCollider;
    [SerializeField]
    protected Collider2D _groundTrigger;
    /// <summary>
    /// Length of the forward ray whenever CalculateCanMoveDirection receives a negative distance,
    /// as both internal callers pass.
    /// </summary>
    [SerializeField]
    protected float _moveCheckDistance = 0.32f;
    /// <summary>
    /// Seconds between repeated move checks in FixedUpdateGrounded, and also how long the debug
    /// rays stay drawn.
    /// </summary>
    [SerializeField]
    protected float _moveCheckInterval = 0.35f;
    [SerializeField]
    protected Transform[] _flippables;
    [SerializeField]
    protected DamageReceiver _damageReceiver;
    [SerializeField]
    protected DamagingTriggerGroup _damagingTriggerGroup;
    [SerializeField]
    protected GibsController _gibsPrefab;
    [SerializeField]
    protected GibsController _gibsPartialPrefab;
    [SerializeField]
    protected UnitModifierController _modifierController;
    [SerializeField]
    protected UnitShaderController _shaderController;
    [SerializeField]
    protected ShadowController _shadowControllerPrefab;
    [SerializeField]
    protected Transform _shadowCustomOrigin;
    [SerializeField]
    protected ParticleSystem _enragedIndicator;
    [SerializeField]
    protected GameObject _stunIndicator;
    [SerializeField, Range(0, 1000)]
    protected int _manaRewardOnDeath;
    [SerializeField]
    protected UnitSpawnerGrave _spawnerGrave;

    protected ShadowController _shadowController;

    protected UnitAnimatorController _unitAnimatorController;
    protected Rigidbody2D _rigidBody2d;
    protected UnitEffectsSpawner _effectsSpawner;
    /// <summary>
    /// Run target in world space, with Vector2.zero meaning no target; movement is cancelled by
    /// assigning zero, and the running animation follows that same test.
    /// </summary>
    protected Vector2 _targetRunPos;
    protected bool _dead = false;
    protected bool _flipX;
    /// <summary>
    /// Until Time.time passes this value, movement stops overwriting velocity and only nudges it
    /// with impulses, so a push can play out.
    /// </summary>
    protected float _physicsPenaltyOverTimestamp = 0;
    protected HealthEntity _healthEntity;
    protected bool _inAirOld;
    /// <summary>
    /// Reference count of active stun modifiers, so only the 0→1 and 1→0 transitions toggle the
    /// stunned state.
    /// </summary>
    protected int _stunsAppliedCount = 0;
    protected float _movementAvailabilityCheckTimestamp = 0;
    protected EMovementAvailabilityCheckType _movementAvailabilityCheckType;
    protected bool _movementAvailabilityCheckTriggers;
    protected MinistunSettings _ministunSettings;
    /// <summary>
    /// Accumulated ministun hits; it starts at a random value and resets to one after a quiet
    /// period.
    /// </summary>
    protected int _ministunStacks;
    protected float _resetMinistunsScheduleTime = 0;
    protected bool _resetMinistunsScheduled = false;
    protected bool _isFriendly = false;
    protected bool _isStunned = false;
    protected RigidbodySimpleLerp _rigidbodyMover;
    protected Vector2 _groundMovableVelocity = Vector2.zero;
    protected Rigidbody2D _groundMovableLastRigidbody = null;
    protected bool _touchingGroundJumpableTimed = false;
    /// <summary>
    /// Rigidbodies already added into _groundMovableVelocity since the last FixedUpdate, so a body
    /// touching the unit through several contacts is counted once; FixedUpdate clears the list.
    /// </summary>
    protected List<Rigidbody2D> _groundMovableCheckedThisFrame = new List<Rigidbody2D>();
    protected ShadingSettingsSO.EShadingChoice _spawnerInjectedShading;

    protected BehaviourSO _behaviourInstance;
    protected float _moveSpeedModifierMultiplier = 1f;
    protected float _attackSpeedModifierMultiplier = 1f;

    public event Action<UnitPawn> OnDestroying;

    public virtual bool IsEngagedWithPlayer { get; set; } = false;
    public bool IsParryVulnerable => _animParryVulnerableWindow;
    public Transform BehaviourRaycastTarget => _behaviourRaycastTarget;
    public UnitModifierController ModifierController => _modifierController;
    public DamagingTriggerGroup DamagingTriggerGroup => _damagingTriggerGroup;
    public UnitAnimatorController UnitAnimatorController => _unitAnimatorController;
    public Rigidbody2D UnitRigidBody => _rigidBody2d;
    public UnitEffectsSpawner EffectsSpawner => _effectsSpawner;
    public Vector2 VelocityRigidbody => _rigidBody2d.velocity;
    public Vector2 GroundMovableVelocity => _groundMovableVelocity;
    public bool IsTouchingMovableGround => _groundMovableCheckedThisFrame.Count > 0;
    public bool IsTouchingJumpableTimedGround => _touchingGroundJumpableTimed;
    public Vector2 MoveTargetPos => _targetRunPos;
    public HealthEntity HealthEntity => _healthEntity;
    public UnitShaderController ShaderController => _shaderController;
    public ShadingSettingsSO.EShadingChoice SpawnerInjectedShading => _spawnerInjectedShading;

    public bool PhysicsColliding
    {
        get => !_physicsCollider.isTrigger;
        set => _physicsCollider.isTrigger = !value;
    }
    public bool InAir
    {
        get
        {
            // The ground trigger is queried on every read, so the value follows the latest physics
            // state; the result is also stored in _inAirOld.
            _inAirOld = !_groundTrigger.IsTouchingLayers(Constants.Physics.UnitOnGroundCheckLayerMask);
            return _inAirOld;
        }
    }
    public bool IsFlipX => _flipX;
    public bool IsDead => _dead;
    public int ManaRewardOnDeath => _manaRewardOnDeath;
    public float MoveSpeedModifierMultiplier => _moveSpeedModifierMultiplier;
    public float AttackSpeedModifierMultiplier => _attackSpeedModifierMultiplier;
    public bool IsFriendly => _isFriendly;

    /// <summary>
    /// Keeps the pawn's flag and the health entity's flag in step, so change friendliness only
    /// through here.
    /// </summary>
    public void _SetIsFriendlyController(bool newState)
    {
        _isFriendly = newState;
        _healthEntity.SetIsFriendly(newState);
    }

    public void SetUsedBehaviourInstance(BehaviourSO instance)
    {
        _behaviourInstance = instance;
    }

    /// <summary>
    /// Checks the target once right away, then stores the check type and trigger flag so
    /// FixedUpdateGrounded can recheck every _moveCheckInterval. If the first check fails, the
    /// target becomes zero, the unit stands still and the running animation turns off.
    /// </summary>
    public virtual void SetTargetMove(Vector2 pos, EMovementAvailabilityCheckType checkType = EMovementAvailabilityCheckType.WallAndFalls, bool checkTriggers = false)
    {
        _movementAvailabilityCheckType = checkType;
        _movementAvailabilityCheckTriggers = checkTriggers;
        if (checkType != EMovementAvailabilityCheckType.None && pos != Vector2.zero)
        {
            _movementAvailabilityCheckTimestamp = Time.time;
            // Only the x difference decides direction; a target at exactly the unit's x counts as
            // leftward.
            bool rightDirection = (pos.x - transform.position.x) > 0;
            if (!CalculateCanMoveDirection(rightDirection ? 1 : -1, -1f, checkType, checkTriggers))
            {
                pos = Vector2.zero;
            }
        }
        _targetRunPos = pos;
        _unitAnimatorController.SetRunning(_targetRunPos != Vector2.zero);
    }

    public virtual bool SetFlipLeft(bool newState, bool force = false)
    {
        // Flipping is refused during jump, attack or stun phases unless force is set. The
        // return value reports whether the flip was allowed, not whether facing changed.
        if (!force && !GetIsFlipAvailable())
        {
            return false;
        }

        if (_flipX != newState)
        {
            _flipX = newState;

            _spriteRenderer.flipX = newState;

            for (int i = 0; i < _flippables.Length; i++)
            {
                // Scale is assigned to ±1 rather than negated, so it cannot double-flip, but any
                // other x scale on these transforms is overwritten.
                _flippables[i].transform.localScale = new Vector3(_flipX ? -1 : 1, 1, 1);
            }
        }

        return true;
    }

    public virtual bool GetIsFlipAvailable()
    {
        // Flipping is blocked while any of the jump, attack or stun phases is active.
        return !_unitAnimatorController.GetIsAnyPhaseEnabled(new EAnimationPhase[] { EAnimationPhase.Jump, EAnimationPhase.Attacking, EAnimationPhase.Stunned });
    }

    public virtual void Attack(Vector2 targetPos, int customAnim = -1, bool doNotFlip = false)
    {
        if (!doNotFlip)
        {
            // The flip may be refused, for example mid-attack, and the attack then plays in the
            // old facing.
            SetFlipLeft(targetPos.x < transform.position.x);
        }
        _unitAnimatorController.AttackCustomAnim(customAnim);
    }

    /// <summary>
    /// Setting _dead first makes FixedUpdate switch to FixedUpdateGroundedDead, and from then on
    /// hit animations and received pushes are ignored.
    /// </summary>
    public virtual void Die_Internal(int deathAnimationIndex = 0)
    {
        _dead = true;
        
        _unitAnimatorController.SetDead(true, deathAnimationIndex);
        if (_enragedIndicator != null)
        {
            var emission = _enragedIndicator.emission;
            emission.enabled = false;
        }

        if (_stunIndicator != null)
        {
            _stunIndicator.SetActive(false);
        }

        // Every index except 1 schedules the grave after one second; the coroutine runs on this
        // component, so it stops if the object is deactivated or destroyed first.
        if (deathAnimationIndex != 1)
        {
            StartCoroutine(CSpawnerGraveEnable());
        }

        if (deathAnimationIndex == 4)
        {
            // Index 4 also removes the body from the physics simulation.
            _rigidBody2d.simulated = false;
        }
    }

    public void ApplyPushForce(Vector2 force, float physicsDuration, bool considerSelfFlip)
    {
        // Unlike OnPushForceReceived this ignores _dead; facing left with considerSelfFlip turns a
        // force of (3, 1) into (-3, 1).
        if (considerSelfFlip && IsFlipX)
        {
            force.x *= -1;
        }
        _rigidBody2d.AddForce(force, ForceMode2D.Impulse);
        // Starts the push window during which FixedUpdate stops overwriting velocity.
        _physicsPenaltyOverTimestamp = Time.time + physicsDuration;
    }

    public void PlayGotHitAnimation()
    {
        if (!_dead)
        {
            _unitAnimatorController.GetHit();
        }
    }

    public virtual void Jump()
    {
        // Only a grounded unit can start a jump.
        if (InAir)
        {
            return;
        }
        _unitAnimatorController.Jump();
    }

    bool _gibsAlreadySpawned;
    public virtual void SpawnGibs()
    {
        // One-shot guard: later calls do nothing once full gibs exist.
        if (_gibsAlreadySpawned)
        {
            return;
        }

        _gibsAlreadySpawned = true;
        var gibs = Instantiate(_gibsPrefab, transform.position, Quaternion.identity);
        // The gibs object removes itself after 5 seconds.
        Destroy(gibs.gameObject, 5);
        // Instantiate puts new objects in the active scene; moving them keeps the gibs in the same
        // scene as this unit.
        SceneManager.MoveGameObjectToScene(gibs.gameObject, gameObject.scene);
        gibs.SetFlipX(!IsFlipX);
        // Gibs inherit twice the unit's current velocity, so a unit moving at (1, 2) throws them
        // at (2, 4).
        gibs.SetInheritedVelocity(_rigidBody2d.velocity * 2f);

        // The unit is hidden and taken out of physics but not destroyed; destroying it is left to
        // other code such as the grave handlers.
        _rigidBody2d.simulated = false;
        _spriteRenderer.enabled = false;
        if (_shadowController != null)
        {
            _shadowController.ShouldRender = false;
        }

        Singleton<SlowMoController>.Instance.ApplyGibsSlowmo();
    }

    /// <summary>
    /// Unlike SpawnGibs there is no guard and the unit stays visible, so each call spawns another
    /// set.
    /// </summary>
    public virtual void SpawnGibsPartial()
    {
        var gibs = Instantiate(_gibsPartialPrefab, transform.position, Quaternion.identity);
        Destroy(gibs.gameObject, 5);
        SceneManager.MoveGameObjectToScene(gibs.gameObject, gameObject.scene);
        gibs.SetFlipX(!IsFlipX);
        gibs.SetInheritedVelocity(_rigidBody2d.velocity * 2f);
    }

    public virtual void LerpToPosition(Vector2 position, float duration, Action onFinishCallback = null)
    {
        // Collisions are turned off during the lerp and restored by a handler appended after the
        // caller's callback; += on a null callback gives just that handler.
        PhysicsColliding = false;

        onFinishCallback += () => PhysicsColliding = true;
        _rigidbodyMover.StartMove(_rigidBody2d.position, position, duration, onFinishCallback);
    }

    public virtual void LerpBetweenTransforms(Transform startTransform, Transform endTransform, float duration, Action onFinishCallback = null, Vector2? endPositionDeviation = null)
    {
        PhysicsColliding = false;

        onFinishCallback += () => PhysicsColliding = true;
        _rigidbodyMover.StartMove(startTransform, endTransform, duration, onFinishCallback, endPositionDeviation);
    }

    public void SetPhysicsEnabled(bool value)
    {
        _rigidBody2d.simulated = value;
    }

    public void Teleport(Vector2 position)
    {
        Vector3 pos = position;
        // Every teleport puts the transform at depth -1.
        pos.z = -1f;
        transform.position = pos;
        // Setting both the transform and the body keeps physics from moving the unit back, and
        // clearing velocity stops leftover motion carrying over.
        _rigidBody2d.position = position;
        _rigidBody2d.velocity = Vector2.zero;
    }

    public virtual void ApplyShading(ShadingSettingsSO.EShadingChoice type, float duration = 0f)
    {
        // Remembered so SpawnerInjectedShading reports it and the grave spawns with the same
        // shading.
        _spawnerInjectedShading = type;
        _shaderController.FadeTo(AssetDatabaseSO.Instance.SceneShadingSettings.GetPlayerShaderSettings(type), duration, true);
        if (_shadowController != null)
        {
            // The shadow object is hidden for the two Depths shading choices and shown for all
            // others.
            _shadowController.gameObject.SetActive(type != ShadingSettingsSO.EShadingChoice.Depths && type != ShadingSettingsSO.EShadingChoice.DepthsLight);
        }
        if (_spawnerGrave != null)
        {
            _spawnerGrave.SpawnShading = type;
        }
    }

    /// <returns>
    /// True if can move.
    /// </returns>
    public virtual bool CalculateCanMoveDirection(int direction, float distance = -1, EMovementAvailabilityCheckType movementCheckType = EMovementAvailabilityCheckType.WallAndFalls,
        bool checkTriggers = false)
    {
        // The ray starts 0.08 above the pivot so it does not graze the floor the unit stands on.
        var originPos = (Vector2)transform.position + Vector2.up * 0.08f;
        var dir = direction > 0 ? Vector2.right : Vector2.left;
        if (distance < 0)
        {
            distance = _moveCheckDistance;
        }
        var contactFilter = checkTriggers ? Constants.Physics.LevelCollisionsWTriggersContactFilter : Constants.Physics.LevelCollisionsContactFilter;
        // Hits are written into a shared pool array, and only the first entry is read, right away,
        // before the fall ray reuses the pool.
        int hits = Physics2D.Raycast(originPos, dir, contactFilter, Constants.Physics.RaycastHit2DPool, distance);

        Debug.DrawRay(originPos, dir * distance, Color.cyan, _moveCheckInterval);

        if (hits > 0)
        {
            // Only steep surfaces block, with the normal's horizontal part above 0.75. A wall with
            // normal (-1, 0) gives 1 and blocks, while a 45° slope with normal (-0.71, 0.71) gives
            // about 0.71 and returns true with no fall check.
            var hit = Constants.Physics.RaycastHit2DPool[0];

            Debug.DrawRay(hit.point, hit.normal * 0.1f, Color.blue, _moveCheckInterval);
            Debug.DrawLine(originPos, hit.point, Color.red, _moveCheckInterval);

            // hit an obstacle
            if (Mathf.Abs(Vector2.Dot(hit.normal, Vector2.right)) > 0.75f)
            {
                return false;
            }

        }
        else if (movementCheckType == EMovementAvailabilityCheckType.WallAndFalls
            || movementCheckType == EMovementAvailabilityCheckType.WallAndPlayerLeveledFalls
            || movementCheckType == EMovementAvailabilityCheckType.WallAndShallowFalls)
        {
            // Nothing in reach, so the down ray starts at the far end of the forward ray.
            originPos += dir * distance;
            // fall check
            float fallDistance = 0.32f;
            if (movementCheckType == EMovementAvailabilityCheckType.WallAndPlayerLeveledFalls)
            {
                var playerPos = (Vector2)Singleton<SceneController>.Instance.Player.PlayerPawn.transform.position;
                // Reaching down to the player's height lets the unit follow the player downward.
                // At y 3 with the player at y 1 the depth becomes 3 - 1 + 0.1 = 2.1; when the
                // player is higher, the 0.32 floor applies.
                fallDistance = Mathf.Max(fallDistance, transform.position.y - playerPos.y + 0.1f);
            }
            else if (movementCheckType == EMovementAvailabilityCheckType.WallAndShallowFalls)
            {
                fallDistance = Constants.AI.MoveCheckShallowFallDepth;
            }
            hits = Physics2D.Raycast(originPos, Vector2.down, contactFilter, Constants.Physics.RaycastHit2DPool, fallDistance);

            Debug.DrawRay(originPos, Vector2.down * fallDistance, Color.blue, _moveCheckInterval);
            // Movement is allowed only if ground lies within the fall depth.
            return hits > 0;
        }

        // Reached on no hit for None and WallOnly, and on any hit that is not steep.
        return true;
    }

    /// <summary>
    /// Empty hook called by behaviour logic; subclasses override it to react to state triggers.
    /// </summary>
    public virtual void BehaviourTriggerInvoked(EStateTrigger trigger)
    {

    }

    IEnumerator CSpawnerGraveEnable()
    {
        // The grave appears one second after death, provided one is assigned.
        yield return new WaitForSeconds(1.0f);
        if (_spawnerGrave != null)
        {
            _spawnerGrave.gameObject.SetActive(true);
        }
    }

    protected virtual void SetStunned(bool state)
    {
        _unitAnimatorController.SetStunned(state);
        if (_stunIndicator != null)
        {
            _stunIndicator.SetActive(state);
        }
        else
        {
            Debug.LogWarning("UnitPawn::OnModifierApplied() - Stun Indicator is missing on unit " + gameObject.name);
        }
        // The achievement fires once per unit, on the first change from not stunned to stunned;
        // _isStunned is updated only after this test for that reason.
        if (state && !_isStunned && !_achievementAlreadyStunned)
        {
            _achievementAlreadyStunned = true;
            Singleton<AchievementsManager>.Instance.UnitStunned(this);
        }
        _isStunned = state;
    }

    bool _achievementAlreadyStunned;

    IEnumerator CVelocityInhibitor(float duration)
    {
        var timeStart = Time.time;
        _rigidBody2d.gravityScale = 0.2f;
        while (Time.time < timeStart + duration)
        {
            yield return new WaitForFixedUpdate();
            _rigidBody2d.velocity = _rigidBody2d.velocity * 0.5f;
        }
        _rigidBody2d.gravityScale = 1f;
    }

    /// <summary>
    /// Per-step movement while alive. It first keeps the run target current: it clears the target
    /// on arrival, or rechecks the path at intervals and faces the target. It then applies
    /// horizontal velocity and finally resets the ground contact data gathered by the collision
    /// callbacks.
    /// </summary>
    protected virtual void FixedUpdateGrounded()
    {
        if (_targetRunPos != Vector2.zero)
        {
            // Arrival is judged on x alone, so height differences never block reaching the target.
            if (Mathf.Abs(transform.position.x - _targetRunPos.x) < Constants.AI.MoveTargetProximityRange)
            {
                // target pos reached
                SetTargetMove(Vector2.zero);
            }
            else if (_movementAvailabilityCheckType != EMovementAvailabilityCheckType.None && _movementAvailabilityCheckTimestamp + _moveCheckInterval < Time.time)
            {
                // check for move in that direction
                _movementAvailabilityCheckTimestamp = Time.time;
                bool rightDirection = (_targetRunPos.x - transform.position.x) > 0;
                if (!CalculateCanMoveDirection(rightDirection ? 1 : -1, -1f, _movementAvailabilityCheckType, _movementAvailabilityCheckTriggers))
                {
                    SetTargetMove(Vector2.zero);
                }
                else
                {
                    // Passed the periodic check, so face the target.
                    SetFlipLeft(transform.position.x > _targetRunPos.x);
                }
            }
            else
            {
                // move to flip direction
                SetFlipLeft(transform.position.x > _targetRunPos.x);
            }
        }

        // Speed comes from the animation-fed value, not from the target distance. A forced speed
        // of 2 with a 0.5 multiplier facing left gives -1.
        var speedHorizontal = _animHorizontalForcedSpeed * _moveSpeedModifierMultiplier * (_flipX ? -1 : 1);

        if (!InAir && Time.time > _physicsPenaltyOverTimestamp)
        {
            // Grounded and outside a push: x velocity is set directly, with a moving platform's
            // velocity added, and y is kept.
            _rigidBody2d.velocity = new Vector2(speedHorizontal + _groundMovableVelocity.x, _rigidBody2d.velocity.y);
        }
        else
        {
            // Airborne or being pushed: an impulse of the x difference changes velocity by that
            // amount divided by mass, so a body of mass 1 reaches the speed in one step and
            // heavier bodies approach it more slowly.
            _rigidBody2d.AddForce(new Vector2(speedHorizontal - _rigidBody2d.velocity.x, 0), ForceMode2D.Impulse);
        }
        // Contact data is consumed once per step; the collision callbacks refill it after the next
        // physics update.
        _groundMovableVelocity = Vector2.zero;
        _touchingGroundJumpableTimed = false;
        _groundMovableCheckedThisFrame.Clear();
    }

    /// <summary>
    /// Mirrors FixedUpdateGrounded with no own speed. A dead body rides moving ground, or in the
    /// air or during a push has its x velocity cancelled by impulse.
    /// </summary>
    protected virtual void FixedUpdateGroundedDead()
    {
        if (!InAir && Time.time > _physicsPenaltyOverTimestamp)
        {
            _rigidBody2d.velocity = new Vector2(_groundMovableVelocity.x, _rigidBody2d.velocity.y);
        }
        else
        {
            _rigidBody2d.AddForce(new Vector2(-_rigidBody2d.velocity.x, 0), ForceMode2D.Impulse);
        }
        _groundMovableVelocity = Vector2.zero;
        _groundMovableCheckedThisFrame.Clear();
        _touchingGroundJumpableTimed = false;
    }

    void OnPlayGetHitAnimation()
    {
        _unitAnimatorController.GetHit();
    }

    void OnPlayGetHitSimpleAnimation()
    {
        _unitAnimatorController.GetHitSimple();
    }

    protected virtual void OnPushForceReceived(Vector2 force, float physicsDuration, bool overrideVelocity)
    {
        if (_dead)
        {
            return;
        }

        // Clearing velocity is limited to dynamic bodies, so kinematic or static ones only receive
        // the force.
        if (overrideVelocity && _rigidBody2d.bodyType == RigidbodyType2D.Dynamic)
        {
            _rigidBody2d.velocity = Vector2.zero;
        }
        _rigidBody2d.AddForce(force, ForceMode2D.Impulse);
        _physicsPenaltyOverTimestamp = Time.time + physicsDuration;
    }

    /// <summary>
    /// Each hit pushes the reset deadline back. With 2 stacks, 3 to stun and 2 received, the count
    /// reaches 4, the stun is applied and 1 stack carries over.
    /// </summary>
    void OnReceivedMinistunStacks(int stacks)
    {
        _resetMinistunsScheduled = true;
        _resetMinistunsScheduleTime = Time.time + _ministunSettings.StacksResetTime;
        _ministunStacks += stacks;
        if (_ministunStacks >= _ministunSettings.StacksToStun)
        {
            _ministunStacks -= _ministunSettings.StacksToStun;
            _modifierController.RegisterModifierSelf(_ministunSettings.MinistunModifier);
        }
    }

    protected virtual void OnModifierApplied(UnitModifierBase modifierBase)
    {
        if (modifierBase is UnitModifierStun)
        {
            // Overlapping stuns are counted so the stunned state is set only by the first.
            _stunsAppliedCount++;
            if (_stunsAppliedCount == 1)
            {
                SetStunned(true);
            }
            return;
        }

        if (modifierBase is UnitModifierMoveSpeed)
        {
            UnitModifierMoveSpeed modifierMoveSpeed = modifierBase as UnitModifierMoveSpeed;
            // Multipliers stack by product: two 0.5 slows give 0.25, and OnModifierRemoved divides
            // one back out to give 0.5.
            _moveSpeedModifierMultiplier *= modifierMoveSpeed.Multiplier;
            return;
        }

        if (modifierBase is UnitModifierAttackSpeed)
        {
            UnitModifierAttackSpeed modifierAttackSpeed = modifierBase as UnitModifierAttackSpeed;
            _attackSpeedModifierMultiplier *= modifierAttackSpeed.Multiplier;
            return;
        }
    }

    protected virtual void OnModifierRemoved(UnitModifierBase modifierBase)
    {
        if (modifierBase is UnitModifierStun)
        {
            // The stunned state is cleared only when the last stun is removed.
            _stunsAppliedCount--;
            if (_stunsAppliedCount == 0)
            {
                SetStunned(false);
            }
            return;
        }

        if (modifierBase is UnitModifierMoveSpeed)
        {
            UnitModifierMoveSpeed modifierMoveSpeed = modifierBase as UnitModifierMoveSpeed;
            // Undoes the matching multiply from OnModifierApplied.
            _moveSpeedModifierMultiplier /= modifierMoveSpeed.Multiplier;
            return;
        }

        if (modifierBase is UnitModifierAttackSpeed)
        {
            UnitModifierAttackSpeed modifierAttackSpeed = modifierBase as UnitModifierAttackSpeed;
            _attackSpeedModifierMultiplier /= modifierAttackSpeed.Multiplier;
            return;
        }
    }

    void OnHealthChanged(float current, int total, float delta, HealthEntity.EHealthChangeType changeType, bool isCrit)
    {
        if (changeType == HealthEntity.EHealthChangeType.Damage)
        {
            _shaderController.FlashHurt();
        }

        if (_enragedIndicator != null)
        {
            var emission = _enragedIndicator.emission;
            // The indicator emits while health is below the threshold fraction of total; with a
            // fraction of 0.3 and 100 total, it would emit below 30.
            emission.enabled = current < Constants.AI.EnragedThreshold * total;
        }
    }

    void OnSpawnerGraveActivated(UnitSpawnerGrave grave)
    {
        // When the grave spawns, partial gibs are left behind and this unit is destroyed.
        SpawnGibsPartial();
        Destroy(gameObject);
    }

    void OnSpawnerGraveDestroyed(UnitSpawnerGrave grave)
    {
        // If the grave is destroyed, this unit goes with it.
        Debug.Log("destroy unit");
        Destroy(gameObject);
    }

    protected virtual void Awake()
    {
        // These components must sit on the same GameObject; Awake and the movement code use them
        // without null checks.
        _unitAnimatorController = GetComponent<UnitAnimatorController>();
        _rigidBody2d = GetComponent<Rigidbody2D>();
        _healthEntity = GetComponent<HealthEntity>();
        _rigidbodyMover = GetComponent<RigidbodySimpleLerp>();
        _effectsSpawner = GetComponent<UnitEffectsSpawner>();

        _ministunSettings = AssetDatabaseSO.Instance.GenericSettings.MinistunSettings;
        // Random starting stacks; with integer bounds, Unity's Random.Range excludes the upper
        // value.
        _ministunStacks = UnityEngine.Random.Range(_ministunSettings.StartingStacksRandom.x, _ministunSettings.StartingStacksRandom.y);

        // service registration
        _healthEntity.OnHealthChanged += OnHealthChanged;
        // Every handler added here is removed in OnDestroy, so any new subscription needs a
        // matching removal there.
        _damageReceiver.OnPushForceReceived += OnPushForceReceived;
        _damageReceiver.OnTriggerHurtAnimation += OnPlayGetHitAnimation;
        _damageReceiver.OnTriggerHurtSimpleAnimation += OnPlayGetHitSimpleAnimation;
        _damageReceiver.OnReceivedMinistunStacks += OnReceivedMinistunStacks;
        _modifierController.OnModifierSelfAppliedEvent += OnModifierApplied;
        _modifierController.OnModifierSelfRemovedEvent += OnModifierRemoved;

        if (_shadowControllerPrefab != null)
        {
            // The shadow is a separate object in this unit's scene that follows the custom origin
            // if one is set; OnDestroy destroys it.
            _shadowController = Instantiate(_shadowControllerPrefab, transform.position, Quaternion.identity);
            SceneManager.MoveGameObjectToScene(_shadowController.gameObject, gameObject.scene);
            _shadowController.Init(_shadowCustomOrigin != null ? _shadowCustomOrigin : transform, this);
        }

        if (_spawnerGrave != null)
        {
            _spawnerGrave.OnGraveSpawned += OnSpawnerGraveActivated;
            _spawnerGrave.OnGraveDestroyed += OnSpawnerGraveDestroyed;
        }
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnDisable()
    {
        // A zero target skips the path check, so this just stops running; the speeds are zeroed so
        // movement does not resume on re-enable.
        SetTargetMove(Vector2.zero);
        _animHorizontalForcedSpeed = 0;
        _animHorizontalSpeed = 0;
    }

    protected virtual void OnDestroy()
    {
        if (OnDestroying != null)
        {
            // Listeners are told before the handlers are removed, while the unit's state is still
            // intact.
            OnDestroying(this);
        }

        // service deregistration
        _healthEntity.OnHealthChanged -= OnHealthChanged;
        _damageReceiver.OnPushForceReceived -= OnPushForceReceived;
        _damageReceiver.OnTriggerHurtAnimation -= OnPlayGetHitAnimation;
        _damageReceiver.OnTriggerHurtSimpleAnimation -= OnPlayGetHitSimpleAnimation;
        _damageReceiver.OnReceivedMinistunStacks -= OnReceivedMinistunStacks;
        _modifierController.OnModifierSelfAppliedEvent -= OnModifierApplied;
        _modifierController.OnModifierSelfRemovedEvent -= OnModifierRemoved;

        if (_shadowController != null)
        {
            Destroy(_shadowController.gameObject);
        }

        if (_spawnerGrave != null)
        {
            _spawnerGrave.OnGraveSpawned -= OnSpawnerGraveActivated;
            _spawnerGrave.OnGraveDestroyed -= OnSpawnerGraveDestroyed;
        }
    }

    protected virtual void OnTriggerEnter2D(Collider2D trigger)
    {
        // Entering or leaving any trigger re-evaluates the ground state for the animator.
        _unitAnimatorController.SetInAir(InAir);
    }

    protected virtual void OnTriggerExit2D(Collider2D trigger)
    {
        _unitAnimatorController.SetInAir(InAir);
    }

    protected virtual void OnCollisionStay2D(Collision2D collision)
    {
        var rigidbody = collision.rigidbody;
        // A platform whose two colliders both touch the unit adds its velocity once, not twice.
        if (rigidbody != null && !_groundMovableCheckedThisFrame.Contains(rigidbody))
        {
            if (rigidbody.gameObject.layer == Constants.Physics.GroundMovableJumpableLayer)
            {
                _groundMovableLastRigidbody = rigidbody;
                _groundMovableVelocity += rigidbody.velocity;
                _groundMovableCheckedThisFrame.Add(rigidbody);
            }
            else if (rigidbody.gameObject.layer == Constants.Physics.GroundMovableLayer)
            {
                _groundMovableLastRigidbody = rigidbody;
                // On plain movable ground, the velocity at the unit's own position is used, so a
                // rotating platform carries the unit at the right speed.
                Vector2 pointVelocity = rigidbody.GetPointVelocity((Vector2)transform.position);
                _groundMovableVelocity += pointVelocity;
                _groundMovableCheckedThisFrame.Add(rigidbody);
            }
        }

        if (collision.collider.gameObject.layer == Constants.Physics.GroundJumpableTimedLayer)
        {
            // Set during the contact callbacks and cleared by the next FixedUpdate, so it only
            // reports contact from the latest physics step.
            _touchingGroundJumpableTimed = true;
        }
    }

    protected virtual void FixedUpdate()
    {
        // While a lerp runs, all velocity handling is skipped so it cannot fight the mover.
        if (_rigidbodyMover.isActive)
        {
            return;
        }

        if (_dead)
        {
            FixedUpdateGroundedDead();
        }
        else
        {
            FixedUpdateGrounded();
        }
    }

    protected virtual void Update()
    {
        // Once the quiet period after the last ministun hit ends, the stacks are rerolled as in
        // Awake.
        if (_resetMinistunsScheduled && Time.time > _resetMinistunsScheduleTime)
        {
            _resetMinistunsScheduled = false;
            _ministunStacks = UnityEngine.Random.Range(_ministunSettings.StartingStacksRandom.x, _ministunSettings.StartingStacksRandom.y);
        }
    }
}
