/*
 * Drives the player character on top of the shared unit pawn. Input setters and action methods
 * mostly ask the player animator controller to enter a state, and the animator answers through
 * animation-event callbacks and phase-change notifications that apply the physics. Many callbacks
 * only raise queue flags (jump, air drop, dash abort, scimitar abort), which FixedUpdate consumes
 * so velocity changes happen inside a physics step. FixedUpdate runs in a fixed order: pending
 * aborts, early exit for death or coroutine movement, facing, ground or air control with gauntlet
 * sliding, platform grabs, wall slide, queued jumps, queued air drop, then clearing per-step
 * ground data. Awake must cast the base components to their player types before Start subscribes
 * to their events, and OnDestroy removes the same subscriptions.
 */
using System.Collections;
using ClockStone;
using UnityEngine;

public class PlayerPawn : UnitPawn {
    [Header("Player Generic")]
    [SerializeField] private float _staminaMaximum;
    [SerializeField] private float _staminaRegenPerSecond;
    /// <summary>
    /// Window after landing in which a jump pressed mid-air is still honoured; for example 0.1
    /// means a press at t=4.95 fires on a landing at t=5.02.
    /// </summary>
    [SerializeField] private float _postLandJumpDelay = 0.1f;
    [SerializeField] private float _jumpImpulse;
    /// <summary>
    /// Seconds after leaving the ground during which a press in the JumpFalling phase still counts
    /// as a ground jump.
    /// </summary>
    [SerializeField] private float _coyoteDurationTime = 0.2f;
    [SerializeField] private Vector2 _airSlash1Impulse = Vector2.zero;
    [SerializeField] private Vector2 _airSlash2Impulse = Vector2.zero;
    [SerializeField] private float _airHeavyImpulse = 8f;
    [SerializeField] private PlayerHarpoon[] _harpoonPrefabs = null;
    /// <summary>
    /// Seconds after the last light chain step before Update resets the light chain index to zero.
    /// </summary>
    [SerializeField] private float _chainAttackLightIndexResetInterval = 0.7f;
    [SerializeField] private float _chainAttackHeavyIndexResetInterval = 1f;
    [SerializeField] private PlayerActionTracker _playerActionTracker = null;
    /// <summary>
    /// Per-physics-step velocity factor used by CVelocityInhibitor; 0.9 keeps 90% of the velocity
    /// each step.
    /// </summary>
    [SerializeField] private float _physicsInhibitionPower = 0.9f;
    /// <summary>
    /// Replaces any push force received while airborne; x supplies only the magnitude and the
    /// incoming force keeps its horizontal sign.
    /// </summary>
    [SerializeField] private Vector2 _airPushbackOverrideForce = Vector2.zero;
    [SerializeField] private float _airPushbackOverrideDuration = 0.2f;
    [SerializeField] private string _ladderAttachSoundID = null;
    [SerializeField] private string _ladderLoopSoundID = null;
    [SerializeField] private SpikeProximityDetector _spikeProximityDetector = null;
    [Header("AirDrop")]
    [SerializeField] private Vector2 _airDropImpulse1 = Vector2.zero;
    [SerializeField] private Vector2 _airDropImpulse2 = Vector2.zero;
    [SerializeField] private float _airDropTemporaryGravity = 1f;
    [SerializeField] private DamagingTrigger _airDropSimpleDamager = null;
    [SerializeField] private DamagingTrigger _airDropBigDamager = null;
    [SerializeField] private SpriteRenderer _airDropAirFXPrefab = null;
    [SerializeField] private SpriteRenderer _airDropLandFXPrefab = null;
    /// <summary>
    /// An air drop that ends more than this distance below its start altitude counts as a hard
    /// landing with the big damager and landing FX.
    /// </summary>
    [SerializeField] private float _airDropDamageMinimumAltitudeDelta = 0.64f;
    [SerializeField] private string[] _sfxLandLightID = null;
    [SerializeField] private string[] _sfxLandHardID = null;
    [Header("Wallslide")]
    [SerializeField] private float _wallSlideTargetSpeed = 1f;
    [SerializeField] private float _wallSlideSpeedEaseFactor = 15f;
    [SerializeField] private Vector2 _wallSlideJumpForce;
    [SerializeField] private Vector2 _wallSlideJumpUpForce;
    /// <summary>
    /// Wall jumps allowed before the pawn touches ground again; the count is reset on landing in
    /// OnTriggerEnter2D.
    /// </summary>
    [SerializeField] private int _maxWallJumps = 3;
    [SerializeField] private string _wallSlideSound = null;
    /// <summary>
    /// Raycast reach used to detect a wall in front when jump is pressed mid-air without an active
    /// wall slide.
    /// </summary>
    [SerializeField] private float _wallslideFakeJumpDistance = 0.42f;
    /// <summary>
    /// Seconds wall jumps stay blocked after hit invulnerability starts.
    /// </summary>
    [SerializeField] private float _wallSlideDamageCooldown = 1f;
    [Header("Healing Spell")]
    [SerializeField] private Transform _healTickEffectPrefab = null;
    [SerializeField] private Transform _healTickFirstEffectPrefab = null;
    [SerializeField] private SimpleSpriteColorizer[] _healingFX = null;
    [SerializeField] private int _healTickValue = 10;
    /// <summary>
    /// Mana requested for each regular heal tick; the tick's heal is scaled down when current mana
    /// is below this.
    /// </summary>
    [SerializeField] private int _healTickManacost = 100;
    [SerializeField] private int _healTickFirstValue = 50;
    [SerializeField] private int _healTickFirstManacost = 500;
    [SerializeField] private string _sfxHealIntroID = null;
    [SerializeField] private string _sfxHealLoopID = null;
    [SerializeField] private string _sfxHealOutroID = null;
    [Header("Dash")]
    [SerializeField] private AnimationCurve _dashRegularVelocityXCurve = null;
    /// <summary>
    /// Base cooldown per dash slot; doubled while the dash chain modifier is active.
    /// </summary>
    [SerializeField] private float _dashCooldown = 3f;
    [SerializeField][Range(0, 1000)] private int _dashManacost = 100;
    [SerializeField] private GameObject _dashDamagerAmulet = null;
    [SerializeField] private float _dashInvulnerabilityDuration = 0.3f;
    [Header("Scimitars")]
    [SerializeField] private AnimationCurve _scimitarsPositionXcurve = null;
    [SerializeField] private AnimationCurve _scimitarsPositionYcurve = null;
    /// <summary>
    /// Key spacing used only by resetScimitarCurves when rebuilding the scimitar curves.
    /// </summary>
    [SerializeField] private float _scimitarsFrameDuration;
    [SerializeField] private float _scimitarsTotalDuration;
    [Header("Gauntlet Slide")]
    [SerializeField] private Vector2 _gauntletSlideTargetVelocity = Vector2.zero;
    [SerializeField] private float _gauntletManualHookMaximumVSpeed = 0f;
    [SerializeField] private float _gauntletSlideMinimumSpeed;
    /// <summary>
    /// Passed to Vector3.RotateTowards: x is the maximum turn in radians per physics step and y the
    /// maximum change in speed per step.
    /// </summary>
    [SerializeField] private Vector2 _gauntletSlideLerpCoeficients;
    [SerializeField] private float _gauntletMinTimeAfterJump = 0.2f;
    /// <summary>
    /// Gravity scale applied while attached to a gauntlet slide area; detaching restores 1.
    /// </summary>
    [SerializeField][Range(0, 1)] private float _gauntletSlideGravity = 0.3f;
    [SerializeField] private Vector2 _gauntletSlideJumpForce = Vector2.zero;
    [SerializeField] private ParticleSystem _gauntletParticles = null;
    [Header("Long Dash")]
    [SerializeField] private ParticleSystem[] _longDashParticles = null;
    [SerializeField] [Range(0, 1)] private float _longDashGravityMultiplier = 0.3f;
    [SerializeField] private string _longDashSoundLoopID = null;
    /// <summary>
    /// Vertical velocity added when a queued jump is consumed while long-dashing on the ground.
    /// </summary>
    [SerializeField] private float _longDashJumpAddVelocity = 0.1f;
    [SerializeField] private float _longDashJumpTargetVerticalVelocity = 1f;
    [SerializeField] private float _longDashJumpDuration = 1f;
    [Header("Parry")]
    [SerializeField] private CameraShakeProperties _parrySuccessShake = default;
    [SerializeField] private AnimationCurve _parrySuccessSlowmo = default;
    [SerializeField] private float _parrySuccessSlowmoDuration;
    [SerializeField] private Transform _parrySuccessFX = null;
    [SerializeField] private SoundHelper.ESoundType _parrySuccessSound;

    /// <summary>
    /// When true GetIsFlipAvailable returns true before any ladder or phase check.
    /// </summary>
    [SerializeField, HideInInspector] private bool _flipAvailableForce = false;

    /// <summary>
    /// Reusable contact buffer; GetContacts fills at most these five entries, so further contacts
    /// are not examined.
    /// </summary>
    private ContactPoint2D[] _mainColliderContacts = new ContactPoint2D[5];
    /// <summary>
    /// Only affects healing: when false each successful heal tick also increments the inventory's
    /// mana penalty count.
    /// </summary>
    private bool _isOriginal = false;
    private PlayerAnimatorController _playerAnimatorController = null;
    private PlayerModifierController _playerModifierController = null;
    private DamagingTriggerGroupPlayer _damagingTriggerGroupPlayer = null;
    private HealthEntityPlayer _healthEntityPlayer = null;
    private DamageReceiverPlayer _damageReceiverPlayer = null;
    private float _healPowerMultiplier = 1f;
    private float _healPenatlyMultiplier = 1f;
    private float _stamina = 0f;

    private float _startRunTime = 0f;

    private float _horizontalInput = 0f;
    private float _verticalInput = 0f;
    private bool _isJumpKeyDown = false;

    /// <summary>
    /// Time the pawn last left the ground; -999 means no coyote window, and every granted jump
    /// writes it back to -999 so one takeoff gives at most one coyote jump.
    /// </summary>
    private float _lastInAirTimestamp = -999f;
    /// <summary>
    /// Time of the last mid-air jump press that found no wall; read on landing to fire a buffered
    /// jump.
    /// </summary>
    private float _jumpInputTimestamp = -999f;
    /// <summary>
    /// Time of the last normal jump impulse; gauntlet attachment is refused until
    /// _gauntletMinTimeAfterJump has passed since it.
    /// </summary>
    private float _jumpActionTimestamp = -999f;


    /// <summary>
    /// Cooldown start of the first dash slot; the second slot has its own timestamp so the dash
    /// chain modifier allows two dashes per cooldown.
    /// </summary>
    private float _lastDashTimestamp = -999f;
    private float _lastDash2Timestamp = -999f;
    /// <summary>
    /// Selects which dash timestamp OnAnimationCallbackDash writes: 0 for the first slot, 1 for the
    /// second.
    /// </summary>
    private int _dashIndexUse = 0;

    private int _chainAttackLightIndex = 0;
    private int _chainAttackHeavyIndex = 0;
    private float _chainAttackLightIndexResetTime = 0f;
    private float _chainAttackHeavyIndexResetTime = 0f;

    private int _wallJumpCount = 0;
    private float _wallSlideCooldownEndTime = 0f;

    /// <summary>
    /// Set by input or animation events and consumed once in FixedUpdate, where the branch taken
    /// depends on wall sliding, gauntlet sliding or long dash at that moment.
    /// </summary>
    private bool _queueJump = false;
    private bool _queueAirdrop = false;
    /// <summary>
    /// Raised when the Roll phase ends during a dash; FixedUpdate stops the dash only if Roll is
    /// still off then.
    /// </summary>
    private bool _queueAbortDash = false;
    private bool _queueAbortScimitarMove = false;
    private bool _wallSliding = false;

    private bool _longDashing = false;
    private AudioObject _longDashSoundLoop;

    private Ladder _activeLadder = null;
    private AudioObject _ladderLoopSound = null;

    private float _lastGauntletGrabReleaseTimestamp = -999f;
    private GauntletSlideArea _availableGauntletSlidingArea = null;
    private GauntletSlideArea _activeGauntletSlidingArea = null;
    /// <summary>
    /// Set on every gauntlet detach so the pawn cannot reattach mid-air; cleared on landing or when
    /// a wall slide starts.
    /// </summary>
    private bool _gauntletRestrictedUntilGroundContact = false;

    /// <summary>
    /// Coroutine handles double as state: a non-null dash or scimitar handle makes FixedUpdate skip
    /// normal movement and blocks some actions.
    /// </summary>
    private Coroutine _physicsInhibitorCoroutine = null;
    private Coroutine _dashCoroutine = null;
    private Coroutine _scimitarsMoveCoroutine = null;
    private Coroutine _longDashJumpCoroutine = null;
    private PlayerItemSpell _lastUsedSpell = null;
    private AudioObject _wallSlideAudioObject = null;

    /// <summary>
    /// Y position recorded when the second air drop impulse starts; compared with the landing
    /// height to pick a light or hard landing.
    /// </summary>
    private float _airDropStartAltitude = 0f;

    private AudioObject _healLoopAudioObject = null;

    private SoundHelper _soundHelper;

    private bool _test = false;



    /// <summary>
    /// Raised with current and maximum stamina, only when the clamped value actually changes.
    /// </summary>
    public event System.Action<float, float> OnStaminaChanged = null;

    public bool IsAttachedToLadder => _activeLadder != null;

    public float Stamina  => _stamina;

    public float StaminaMax => _staminaMaximum;

    public float StaminaPercent => _stamina / _staminaMaximum;

    public float VerticalInput => _verticalInput;

    public bool IsJumpKeyDown => _isJumpKeyDown;

    public bool IsOriginal
    {
        set { _isOriginal = value; }
    }

    public PlayerModifierController PlayerModifierController => _playerModifierController;

    public bool IsHealingProtectorEnabled { get; set; } = false;

    public HealthEntityPlayer HealthEntityPlayer => _healthEntityPlayer;

    public PlayerActionTracker PlayerActionTracker => _playerActionTracker;

    public DamagingTriggerGroupPlayer DamagingTriggerGroupdPlayer => _damagingTriggerGroupPlayer;

    public bool Test
    {
        get { return _test; }
        set { _test = value; }
    }

    /// <summary>
    /// True only when none of the listed animation phases is active.
    /// </summary>
    public bool IsAvailableForLadder => !_playerAnimatorController.GetIsAnyPhaseEnabled(EAnimationPhase.Attacking, EAnimationPhase.AttackAir, EAnimationPhase.Roll, EAnimationPhase.PhysicsOverride, EAnimationPhase.DoingSpell, EAnimationPhase.Healing, EAnimationPhase.Stunned, EAnimationPhase.WallSliding, EAnimationPhase.ScimitarMove);

    /// <summary>
    /// Routed through SetStamina, so the result is clamped to zero and any change is announced.
    /// </summary>
    public void DecreaseStamina(float cost)
    {
        SetStamina(_stamina - cost);
    }

    /// <summary>
    /// Tracks the time of the last nonzero input; on release the stop-run flag is set when more
    /// than 0.25 seconds passed since that time, e.g. last nonzero at t=2.0 and release at t=2.4
    /// gives true.
    /// </summary>
    public void SetHorizontalMovement(float horizontal)
    {
        _horizontalInput = horizontal;

        if (_horizontalInput != 0f)
        {
            _startRunTime = Time.time;
        }
        else
        {
            _playerAnimatorController.SetShouldStopRun((Time.time - _startRunTime) > 0.25f);
        }

        _playerAnimatorController.SetRunning(_horizontalInput != 0f);
    }

    public void SetVerticalMovement(float vertical)
    {
        _verticalInput = vertical;

        // Pushing up past half the axis while long-dashing on the ground starts a long-dash jump
        // immediately, without waiting for the jump key.
        if (vertical > 0.5f && _longDashing && _inAirOld == false)
        {
            JumpDuringLongDash();
        }
    }

    /// <summary>
    /// Remembers the spell so the spell animation callbacks can later call AnimationStarted and
    /// DoAction on it.
    /// </summary>
    public void CastSpellAnimation(PlayerItemSpell spell)
    {
        _lastUsedSpell = spell;
        _unitAnimatorController.DoSpell(spell.SpellAnimationID);

        if (!string.IsNullOrEmpty(spell.SpellAnimationSoundID))
        {
            AudioController.Play(spell.SpellAnimationSoundID, transform);
        }
    }

    /// <summary>
    /// The stored key state is read later for the gauntlet manual hook and platform grabs; only a
    /// press triggers Jump.
    /// </summary>
    public void JumpAsPlayer(bool isKeyDown)
    {
        _isJumpKeyDown = isKeyDown;
        if (isKeyDown)
        {
            Jump();
        }
    }

    public override void Jump()
    {
        // While wall or gauntlet sliding the jump is only queued; FixedUpdate applies the matching
        // wall or gauntlet jump velocity.
        if (_wallSliding || _activeGauntletSlidingArea != null)
        {
            _queueJump = true;
            return;
        }

        if (_longDashing && _inAirOld == false)
        {
            JumpDuringLongDash();
            return;
        }

        // Grounded branch: the animator Jump leads to the jump animation event, which queues the
        // impulse FixedUpdate applies.
        if (_inAirOld == false)
        {
            bool touchingGroundJumpable = _physicsCollider.IsTouchingLayers(Constants.Physics.GroundJumpableLayerMask);
            bool touchingGroundMovableJumpable = _physicsCollider.IsTouchingLayers(Constants.Physics.GroundMovableJumpableLayerMask);

            // Every case jumps except one: no horizontal input, touching a jumpable or movable
            // jumpable ground layer, and pressing down, which is the drop-through request handled
            // below.
            if (_horizontalInput != 0f || ((!touchingGroundMovableJumpable && !touchingGroundJumpable) || ((touchingGroundJumpable || touchingGroundMovableJumpable) && _verticalInput >= 0)))
            {
                _playerAnimatorController.Jump();
                // Consumes the coyote window so the takeoff this jump causes cannot grant a second
                // bonus jump.
                _lastInAirTimestamp = -999f;
            }
            else if (_horizontalInput == 0f && !_playerAnimatorController.GetIsAnyPhaseEnabled(EAnimationPhase.PhysicsOverride, EAnimationPhase.Roll, EAnimationPhase.WallSliding, EAnimationPhase.DoingSpell, EAnimationPhase.ScimitarMove))
            {
                // On static pass-through ground the pawn is moved 0.59 down, stopped, and lerped
                // to that spot over 0.25 seconds.
                if (!touchingGroundMovableJumpable)
                {
                    _playerAnimatorController.JumpDownPlatform();

                    Vector3 newPos = transform.position;
                    newPos.y -= 0.59f;
                    transform.position = newPos;

                    _rigidBody2d.velocity = Vector2.zero;

                    LerpToPosition(newPos, 0.25f, null);
                }
                else if (_groundMovableLastRigidbody != null) //touching ground movable
                {
                    // Looks below the pawn's feet for solid level ground; a descending platform
                    // gets the longer 0.6 reach. Dropping happens only when nothing solid lies
                    // under the platform.
                    float raycastDistance = _groundMovableLastRigidbody.velocity.y < 0 ? 0.6f : 0.16f;
                    int raycast = Physics2D.Raycast(transform.position + Vector3.down * 0.16f, Vector2.down, Constants.Physics.LevelCollisionsOnlyGroundContactFilter, Constants.Physics.RaycastHit2DPool, raycastDistance);
                    if (raycast == 0)
                    {
                        _playerAnimatorController.JumpDownPlatform();

                        Vector3 newPos = transform.position;
                        newPos.y -= 0.59f;
                        transform.position = newPos;

                        Vector2 relativePos = newPos - _groundMovableLastRigidbody.transform.position;
                        // The lerp is done relative to the platform transform so the pawn follows
                        // the moving platform, and its velocity is set to the platform velocity
                        // when the lerp completes.
                        LerpBetweenTransforms(null, _groundMovableLastRigidbody.transform, 0.25f, () => { _rigidBody2d.velocity = _groundMovableVelocity; }, relativePos);
                    }
                }
            }
        }
        else
        {
            // Airborne branch: pressing down turns the jump key into an air down attack.
            if (_verticalInput < 0)
            {
                _playerAnimatorController.AirDownAttack();
            }
            else
            {
                //coyote jump
                if (_playerAnimatorController.GetIsAnyPhaseEnabled(EAnimationPhase.JumpFalling))
                {
                    // Coyote check, e.g. left ground at t=5.00 with 0.2 duration: a press at
                    // t=5.15 jumps since 5.20 >= 5.15, one at t=5.25 does not.
                    if (_lastInAirTimestamp + _coyoteDurationTime >= Time.time) //bonus jump
                    {
                        _playerAnimatorController.Jump();
                        _lastInAirTimestamp = -999f; //force consume coyote time
                    }
                }
                else if (_playerAnimatorController.GetIsAnyPhaseEnabled(EAnimationPhase.AttackAir))
                {
                    Debug.DrawRay(transform.position, Vector2.down * 0.16f, Color.white, 1f);
                    // During an air attack a jump is granted when level collision lies within 0.16
                    // below.
                    if (Physics2D.Raycast(transform.position, Vector2.down, Constants.Physics.LevelCollisionsContactFilter, Constants.Physics.RaycastHit2DPool, 0.16f) > 0) //about to touch ground
                    {
                        _playerAnimatorController.Jump();
                        _lastInAirTimestamp = -999f; //force consume coyote time
                    }
                }
                else //wallSlide fake
                {
                    // Wall probe direction follows horizontal velocity, or the facing direction
                    // when horizontal velocity is exactly zero.
                    Vector2 dir = _rigidBody2d.velocity.x == 0f ? (_flipX ? Vector2.left : Vector2.right) : _rigidBody2d.velocity.x < 0f ? Vector2.left : Vector2.right;
                    Debug.DrawRay(transform.position, dir * _wallslideFakeJumpDistance, Color.white, 2f);
                    if (Physics2D.Raycast(transform.position, dir, Constants.Physics.LevelCollisionsContactFilter, Constants.Physics.RaycastHit2DPool, _wallslideFakeJumpDistance) > 0) //has wall in front
                    {
                        if (_wallJumpCount < _maxWallJumps && Time.time > _wallSlideCooldownEndTime)
                        {
                            if (!_spikeProximityDetector.IsOverlappingSpikes)
                            {
                                // The pawn first faces the detected wall so the flip logic below
                                // works from the same state as a real wall slide.
                                SetFlipLeft(dir.x < 0f, true);
                                _wallJumpCount++;
                                _playerAnimatorController.WallslideJump();
                                // If input does not point toward the facing (wall) side, including
                                // zero input, the pawn turns away and uses the wall jump force;
                                // input toward the wall keeps facing and uses the up force.
                                bool flipQuery = _horizontalInput < 0f != IsFlipX;
                                bool flipNew = IsFlipX ^ flipQuery;
                                SetFlipLeft(flipNew, true);
                                Vector2 force = flipQuery ? _wallSlideJumpForce : _wallSlideJumpUpForce;
                                _rigidBody2d.velocity = (IsFlipX ? Vector2.left : Vector2.right) * force.x + Vector2.up * force.y;
                            }
                        }
                        Debug.Log("in air jump wallslide fake");
                    }
                    else //save jump input
                    {
                        // No wall: the press is buffered and replayed on landing if it happens
                        // within _postLandJumpDelay.
                        _jumpInputTimestamp = Time.time;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reduces gravity to 0.7 and multiplies velocity by _physicsInhibitionPower after each physics
    /// step until duration passes; with 0.9, ten steps leave about 35% of the starting velocity.
    /// Gravity returns to 1 at the end.
    /// </summary>
    private IEnumerator CVelocityInhibitor(float duration)
    {
        float timeStart = Time.time;
        _rigidBody2d.gravityScale = 0.7f;

        while (Time.time < (timeStart + duration))
        {
            yield return new WaitForFixedUpdate();
            _rigidBody2d.velocity *= _physicsInhibitionPower;
        }

        _rigidBody2d.gravityScale = 1f;
        _physicsInhibitorCoroutine = null;
    }

    public void JumpFromLadder()
    {
        _playerAnimatorController.Jump();
        // Leaves the ladder with 2.5 times the horizontal input as x velocity and zero y; the
        // queued jump supplies the vertical impulse in FixedUpdate.
        _rigidBody2d.velocity = new Vector2(_horizontalInput * 2.5f, 0);
        if (_horizontalInput != 0f)
        {
            SetFlipLeft(_horizontalInput < 0f, true);
        }
        _queueJump = true;
    }

    public void AttackAsPlayerShort1()
    {
        // Outside an attack this starts the first light attack, turning to the input direction
        // first if rolling; during an attack it requests the combo follow-up instead.
        if (_playerAnimatorController.GetPhaseState(EAnimationPhase.Attacking) == false)
        {
            if (_playerAnimatorController.GetPhaseState(EAnimationPhase.Roll) && _horizontalInput != 0f)
            {
                SetFlipLeft(_horizontalInput < 0f, true);
            }

            _playerAnimatorController.Attack1();
        }
        else
        {
            _playerAnimatorController.DoCombo1();
        }
    }

    public void AttackAsPlayerCharged1()
    {
        _playerAnimatorController.Attack1Charged();
    }

    public void AttackAsPlayerCharged1Undo()
    {
        _playerAnimatorController.UndoAttack1Charged();
    }

    public void AttackAsPlayerSpecial()
    {
        // Uses the clone weapon slot; nothing happens without one, or when available mana debt is
        // below its cost. The cost is added to mana debt later, mid-animation.
        PlayerItemWeapon cloneWeapon = PlayerInventory.CloneWeapon;

        if (cloneWeapon == null)
        {
            return;
        }

        if (PlayerInventory.ManaDebtAvailable >= cloneWeapon.Cost)
        {
            switch (cloneWeapon.WeaponType)
            {
                case Constants.PlayerRelated.EPlayerWeaponType.Whirlwind:
                    _playerAnimatorController.AttackSpecialWhirlwind(cloneWeapon.Tier);
                    break;

                case Constants.PlayerRelated.EPlayerWeaponType.Spear:
                    _playerAnimatorController.AttackSpecialSpear(cloneWeapon.Tier);
                    break;

                case Constants.PlayerRelated.EPlayerWeaponType.Hammer:
                    _playerAnimatorController.AttackSpecialHammer(cloneWeapon.Tier);
                    break;

                case Constants.PlayerRelated.EPlayerWeaponType.Painwheel:
                    _playerAnimatorController.AttackSpecialClaws(cloneWeapon.Tier);
                    break;

                case Constants.PlayerRelated.EPlayerWeaponType.Harpoon:
                    _playerAnimatorController.AttackSpecialHarpoon(cloneWeapon.Tier);
                    break;

                case Constants.PlayerRelated.EPlayerWeaponType.Gauntlet:
                    _playerAnimatorController.AttackSpecialGauntlet(cloneWeapon.Tier);
                    break;

                case Constants.PlayerRelated.EPlayerWeaponType.Scimitars:
                    _playerAnimatorController.AttackSpecialScimitars(cloneWeapon.Tier);
                    break;
            }
        }
    }

    public void Dash()
    {
        // No dash while a scimitar move coroutine runs.
        if (_scimitarsMoveCoroutine != null)
        {
            return;
        }

        // On a ladder the dash input detaches the pawn instead of dashing.
        if (_activeLadder != null)
        {
            _activeLadder.DetachPlayer(0, false);
        }
        else
        {
            bool isDashChainActive = _playerModifierController.IsDashChainActive;
            // Example with 3 s base cooldown and chain active: cooldown 6; dash at t=10 uses slot
            // 0; at t=11 slot 0 is busy (16 > 11) so slot 1 is used if its last use was before
            // t=5.
            float cooldown = isDashChainActive ? _dashCooldown * 2f : _dashCooldown;
            if (_lastDashTimestamp + cooldown < Time.time)
            {
                // The slot choice is stored here and the timestamp is written only when the dash
                // animation event fires.
                _dashIndexUse = 0;
                _playerAnimatorController.Dash();
            }
            else if (isDashChainActive && _lastDash2Timestamp + cooldown < Time.time)
            {
                _dashIndexUse = 1;
                _playerAnimatorController.Dash();
            }
        }
    }

    public void DoLongDash(bool newValue)
    {
        // Long dash requires the upgrade flag in the active save, which UnlockLongDash sets.
        if (SaveSystem.SavesHandler.ActiveSave.PlayerData.Upgrade_LongDash == false)
        {
            return;
        }

        _playerAnimatorController.DoLongDash(newValue);
    }

    public void SetOnLadder(bool newValue, int direction, Ladder ladder)
    {
        // Ladder reference is replaced on both attach and detach; the loop sound is stopped either
        // way and Update restarts it while vertical input is held.
        _activeLadder = ladder;
        _playerAnimatorController.SetOnLadder(newValue, direction);
        if (newValue && !_dead)
        {
            AudioController.Play(_ladderAttachSoundID, transform);
        }

        if (_ladderLoopSound != null)
        {
            _ladderLoopSound.Stop();
            _ladderLoopSound = null;
        }
    }

    public void DetachFromActiveLadder_Urgent()
    {
        if (_activeLadder != null)
        {
            _activeLadder.DetachPlayer(0, false);
        }
    }

    /// <summary>
    /// Losing the available area while attached detaches immediately, which also blocks
    /// reattachment until ground contact.
    /// </summary>
    public void SetGauntletSlidingAreaAvailable(GauntletSlideArea gauntletSlideArea)
    {
        _availableGauntletSlidingArea = gauntletSlideArea;

        if (_availableGauntletSlidingArea == null && _activeGauntletSlidingArea != null)
        {
            DetachFromGauntletSlidingArea();
        }
    }

    /// <summary>
    /// Box-casts a 0.3 by 0.05 box from about 0.825 above the pawn, 0.16 downward against the
    /// platform-grab filter. A hit counts only with an upward normal (y &gt; 0.8) and a point below
    /// the box's starting bottom, so grab points lie roughly 0.64 to 0.8 above the pawn. Returns
    /// the first such point and any MovingPlatform on the hit rigidbody's parents.
    /// </summary>
    private bool RaycastPlatformGrabbable(out Vector2 contactPosition, out MovingPlatform movingPlatform)
    {
        movingPlatform = null;
        contactPosition = Vector2.zero;

        float maxDist = 0.16f;
        Vector2 boxCastOrigin = transform.position + Vector3.up * 0.16f * 5f;
        Vector2 boxSize = new Vector2(0.3f, 0.05f);

        boxCastOrigin.y += boxSize.y * 0.5f;
        int count = Physics2D.BoxCast(boxCastOrigin, boxSize, 0f, Vector2.down, Constants.Physics.PlatformGrabContactFilter, Constants.Physics.RaycastHit2DPool, maxDist);
        if (count == 0)
        {
            return false;
        }

        for (int i = 0; i < count; i++)
        {
            RaycastHit2D raycast = Constants.Physics.RaycastHit2DPool[i];

            if (raycast.normal.y > 0.8f)
            {
                contactPosition = raycast.point;

                if (boxCastOrigin.y > contactPosition.y + boxSize.y * 0.5f)
                {
                    Rigidbody2D rb = raycast.rigidbody;
                    if (rb != null)
                    {
                        movingPlatform = rb.GetComponentInParent<MovingPlatform>();
                    }
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// All conditions must hold: no post-detach restriction, an area available and none active,
    /// enough time since the last jump, the gauntlet upgrade owned, horizontal input held in the
    /// facing direction, and none of the listed phases active.
    /// </summary>
    private bool GetCanAttachToGauntletSlidingArea()
    {
        if (_gauntletRestrictedUntilGroundContact)
        {
            return false;
        }

        if (_availableGauntletSlidingArea == null)
        {
            return false;
        }

        if (_activeGauntletSlidingArea != null)
        {
            return false;
        }

        if (Time.time < _jumpActionTimestamp + _gauntletMinTimeAfterJump)
        {
            return false;
        }

        if (!SaveSystem.SavesHandler.ActiveSave.PlayerData.Upgrade_Gauntlet)
        {
            return false;
        }

        if (_horizontalInput == 0f || IsFlipX != _horizontalInput < 0f)
        {
            return false;
        }

        if (_playerAnimatorController.GetIsAnyPhaseEnabled(EAnimationPhase.Running, EAnimationPhase.Roll, EAnimationPhase.PhysicsOverride, EAnimationPhase.Stunned, EAnimationPhase.ScimitarMove, EAnimationPhase.LongDash, EAnimationPhase.Attacking, EAnimationPhase.DoingSpell, EAnimationPhase.Healing, EAnimationPhase.AttackAir))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Gravity scale and particle emission set here are undone in DetachFromGauntletSlidingArea, so
    /// both must go through these two methods.
    /// </summary>
    private void AttachToGauntletSlidingArea(GauntletSlideArea area)
    {
        _activeGauntletSlidingArea = area;
        _playerAnimatorController.SetIsGauntletSliding(true);
        _rigidBody2d.gravityScale = _gauntletSlideGravity;
        ParticleSystem.EmissionModule gauntletParticlesEmission = _gauntletParticles.emission;
        gauntletParticlesEmission.enabled = true;
    }

    private void DetachFromGauntletSlidingArea()
    {
        // Prevents reattaching until the pawn lands or starts a wall slide.
        _gauntletRestrictedUntilGroundContact = true;
        _activeGauntletSlidingArea = null;
        _playerAnimatorController.SetIsGauntletSliding(false);
        _rigidBody2d.gravityScale = 1f;
        _lastGauntletGrabReleaseTimestamp = Time.time;
        ParticleSystem.EmissionModule gauntletParticlesEmission = _gauntletParticles.emission;
        gauntletParticlesEmission.enabled = false;
    }

    public void UseHeal(bool isKeyDown)
    {
        // When the healing protector is on, healing can only start with HP below maximum.
        if (IsHealingProtectorEnabled == false || _healthEntityPlayer.CurrentHP < _healthEntity.MaxHP)
        {
            _playerAnimatorController.DoHeal(isKeyDown);
        }
    }

    public void UseSpell1()
    {
        if (_playerAnimatorController.GetPhaseState(EAnimationPhase.DoingSpell) == false)
        {
            PlayerInventory.UseSpell(this, 0);
        }
    }

    public void UseSpell2()
    {
        if (_playerAnimatorController.GetPhaseState(EAnimationPhase.DoingSpell) == false)
        {
            PlayerInventory.UseSpell(this, 1);
        }
    }

    public void UseParry()
    {
        _playerAnimatorController.DoParryRegular();
    }

    protected override void OnPushForceReceived(Vector2 force, float physicsDuration, bool overrideVelocity)
    {
        // In the air the incoming force is replaced: e.g. force (-5, 2) with override (3, 4)
        // becomes (-3, 4) and the physics duration becomes the override duration. Mathf.Sign
        // returns 1 for zero, so a zero x pushes right.
        if (InAir)
        {
            force.x = Mathf.Abs(_airPushbackOverrideForce.x) * Mathf.Sign(force.x);
            force.y = _airPushbackOverrideForce.y;

            physicsDuration = _airPushbackOverrideDuration;
        }

        base.OnPushForceReceived(force, physicsDuration, overrideVelocity);
    }

    public override bool GetIsFlipAvailable()
    {
        if (_flipAvailableForce)
        {
            return true;
        }

        if (_activeLadder != null)
        {
            return false;
        }

        // Flip is blocked on a ladder and during any listed phase; this also gates input-driven
        // turning in FixedUpdate.
        return !_unitAnimatorController.GetIsAnyPhaseEnabled(EAnimationPhase.Roll, EAnimationPhase.Attacking, EAnimationPhase.WallSliding, EAnimationPhase.PhysicsOverride, EAnimationPhase.Stunned, EAnimationPhase.Healing, EAnimationPhase.DoingSpell, EAnimationPhase.GauntletSlide, EAnimationPhase.LongDash, EAnimationPhase.AttackAir, EAnimationPhase.ScimitarMove);
    }

    public override void BehaviourTriggerInvoked(BehaviourStateMachine.EventInput.EStateTrigger trigger)
    {
        base.BehaviourTriggerInvoked(trigger);

        // A finished attack clears both combo requests so a stale combo input does not carry into
        // the next attack.
        if (trigger == BehaviourStateMachine.EventInput.EStateTrigger.OnAttackComplete)
        {
            _playerAnimatorController.UndoCombo1();
            _playerAnimatorController.UndoCombo2();
        }
    }

    public void SetIsDoingHealingAnimation(bool value)
    {
        if (value)
        {
            // Healing FX and the loop sound start only with HP below maximum and some mana; the
            // loop is created once and reused until stopped.
            if (HealthEntity.CurrentHP < HealthEntity.MaxHP && PlayerInventory.Mana > 0)
            {
                for (int i = 0; i < _healingFX.Length; i++)
                {
                    _healingFX[i].gameObject.SetActive(true);
                }

                if (_healLoopAudioObject == null)
                {
                    _healLoopAudioObject = AudioController.Play(_sfxHealLoopID, transform);
                }
            }
        }
        else
        {
            // Enables the colorizer component on each healing FX object still active, then ends
            // the loop with the outro sound.
            for (int i = 0; i < _healingFX.Length; i++)
            {
                if (_healingFX[i].gameObject.activeSelf)
                {
                    _healingFX[i].enabled = true;
                }
            }

            if (_healLoopAudioObject != null)
            {
                _healLoopAudioObject.Stop();
                _healLoopAudioObject = null;
                AudioController.Play(_sfxHealOutroID, transform);
            }
        }
    }

    public void DoSavePointExitAnimation()
    {
        _playerAnimatorController.DoSavePointExit();
    }

    public void DoKneelAnimation()
    {
        _playerAnimatorController.DoKneelAnimation();
    }

    private void JumpDuringLongDash()
    {
        // Restarts rather than stacks: an existing long-dash jump coroutine is stopped before a
        // new one starts.
        if (_longDashJumpCoroutine != null)
        {
            StopCoroutine(_longDashJumpCoroutine);
        }

        _longDashJumpCoroutine = StartCoroutine(CLongDashJump());
    }

    /// <summary>
    /// Blends vertical velocity from its value at start toward the target over
    /// _longDashJumpDuration after each physics step, leaving horizontal velocity untouched.
    /// </summary>
    private IEnumerator CLongDashJump()
    {
        float timeStart = Time.fixedTime;
        float timeEnd = timeStart + _longDashJumpDuration;
        float startVelocity = _rigidBody2d.velocity.y;
        while (Time.time < timeEnd)
        {
            yield return new WaitForFixedUpdate();

            float lerp = Mathf.InverseLerp(timeStart, timeEnd, Time.time);
            Vector2 velocity = _rigidBody2d.velocity;
            velocity.y = Mathf.Lerp(startVelocity, _longDashJumpTargetVerticalVelocity, lerp);
            _rigidBody2d.velocity = velocity;
        }

        _longDashJumpCoroutine = null;
    }

    private void OnAnimationCallbackThrowHarpoon(int tier)
    {
        Transform raycastTarget = BehaviourRaycastTarget;
        // The tier picks the prefab index, so harpoon prefabs must cover every tier passed by the
        // animation.
        PlayerHarpoon harpoon = Instantiate(_harpoonPrefabs[tier], raycastTarget.position, Quaternion.identity);
        harpoon.Init(_flipX, raycastTarget);
    }

    /// <summary>
    /// Called from two sources, the parry hit window and the parry listener on the damage receiver;
    /// both run the same counter, 0.5 s invulnerability, shake, slow motion, optional heal,
    /// achievement, FX and sound.
    /// </summary>
    private void OnParrySuccessful()
    {
        _playerAnimatorController.DoParryCounter();
        StartCoroutine(CTemporaryInvulnerability(0.5f));

        _parrySuccessShake.Apply(IsFlipX);
        Singleton<SlowMoController>.Instance.ApplySlowmo(_parrySuccessSlowmo, _parrySuccessSlowmoDuration);

        int healValue = _playerModifierController.ParrySuccessHeal;
        if (healValue > 0)
        {
            _healthEntityPlayer.TakeHeal(healValue);
        }

        Singleton<AchievementsManager>.Instance.PlayerParried();

        EffectsSpawner.SpawnEffect(_parrySuccessFX);
        _soundHelper.PlaySoundLayerThisPosition(_parrySuccessSound);
    }

    private void OnAnimationCallbackJumpForce()
    {
        // Raised by the animator's jump-force event; FixedUpdate turns the flag into the actual
        // jump velocity.
        _queueJump = true;
    }

    /// <summary>
    /// Light and heavy chains exclude each other: setting one index zeroes the other, and Update
    /// zeroes this one once its reset time passes, e.g. set at t=3 with 0.7 interval clears at
    /// t&gt;=3.7.
    /// </summary>
    private void OnAnimationCallbackSetChainLightIndex(int chainIndex)
    {
        _chainAttackLightIndex = chainIndex;
        _chainAttackLightIndexResetTime = Time.time + _chainAttackLightIndexResetInterval;
        _playerAnimatorController.SetChainAttackLightIndex(chainIndex);

        _chainAttackHeavyIndex = 0;
        _playerAnimatorController.SetChainAttackHeavyIndex(0);
    }

    private void OnAnimationCallbackSetChainHeavyIndex(int chainIndex)
    {
        _chainAttackHeavyIndex = chainIndex;
        _chainAttackHeavyIndexResetTime = Time.time + _chainAttackHeavyIndexResetInterval;
        _playerAnimatorController.SetChainAttackHeavyIndex(chainIndex);

        _chainAttackLightIndex = 0;
        _playerAnimatorController.SetChainAttackLightIndex(0);
    }

    private void OnAnimationCallbackSpecialAttackMiddle(Constants.PlayerRelated.EPlayerWeaponType weaponType)
    {
        // Charges the current clone weapon's cost as mana debt at the middle of the special
        // attack.
        PlayerInventory.AddManaDebt(PlayerInventory.CloneWeapon.Cost);
    }

    private void OnAnimationCallbackAirdrop(float duration)
    {
        _queueAirdrop = true;
    }

    private void OnAnimationCallbackInhibitPhysics(float duration)
    {
        // The handle is kept so a queued air drop can stop the inhibitor early and restore normal
        // gravity.
        _physicsInhibitorCoroutine = StartCoroutine(CVelocityInhibitor(duration));
    }

    private void OnAnimationCallbackAirSlash1Impulse()
    {
        Vector2 impulse = _airSlash1Impulse;
        // Impulses are authored facing right; x is mirrored when facing left and the velocity is
        // overwritten, not added.
        impulse.x *= IsFlipX ? -1f : 1f;
        _rigidBody2d.velocity = impulse;
    }

    private void OnAnimationCallbackAirSlash2Impulse()
    {
        Vector2 impulse = _airSlash2Impulse;
        impulse.x *= IsFlipX ? -1f : 1f;
        _rigidBody2d.velocity = impulse;
    }


    private void OnAnimationCallbackAirDropImpulse1()
    {
        // First air drop stage: temporary gravity plus the first impulse. The second stage records
        // the start altitude and queues the impulse FixedUpdate applies.
        _rigidBody2d.gravityScale = _airDropTemporaryGravity;

        Vector2 velocity = _airDropImpulse1;
        velocity.x *= IsFlipX ? -1f : 1f;
        _rigidBody2d.velocity = velocity;
    }

    private void OnAnimationCallbackAirDropImpulse2()
    {
        _queueAirdrop = true;
        _airDropStartAltitude = transform.position.y;
    }

    private void OnAnimationCallbackAirDropFX()
    {
        Vector3 fxPos = transform.position;
        fxPos.z = -1.1f;
        Instantiate(_airDropAirFXPrefab, fxPos, Quaternion.identity).flipX = _flipX;
    }

    private void OnAnimationCallbackAirDropLanded()
    {
        Vector3 fxPos = transform.position;
        DamagingTrigger damager;
        string[] sfxs;

        // Example with 0.64 threshold: start at y=10, landing at 9.2 is hard since 9.36 > 9.2;
        // landing at 9.5 is light.
        if (_airDropStartAltitude - _airDropDamageMinimumAltitudeDelta > fxPos.y)
        {
            // Hard landing FX snap to the ground point when level collision lies within 0.32
            // below.
            if (Physics2D.Raycast(fxPos, Vector2.down, Constants.Physics.LevelCollisionsContactFilter, Constants.Physics.RaycastHit2DPool, 0.32f) > 0)
            {
                fxPos = Constants.Physics.RaycastHit2DPool[0].point;
            }
            fxPos.z = -1.2f;

            Instantiate(_airDropLandFXPrefab, fxPos, Quaternion.identity).flipX = _flipX;
            damager = _airDropBigDamager;
            sfxs = _sfxLandHardID;
        }
        else
        {
            damager = _airDropSimpleDamager;
            sfxs = _sfxLandLightID;
        }
        // The chosen damager is only activated here.
        damager.gameObject.SetActive(true);

        for (int i = 0; i < sfxs.Length; i++)
        {
            AudioController.Play(sfxs[i], transform);
        }
    }

    private void OnAnimationCallbackHealTick(int first)
    {
        if (HealthEntity.CurrentHP < HealthEntity.MaxHP)
        {
            // A nonzero argument selects the first-tick values. Heal is scaled by mana: with 50
            // mana and cost 100 the factor is 0.5, so 10 heal at power 1 gives 5, while the full
            // cost is still requested from ModifyMana.
            int val = first == 0 ? _healTickValue : _healTickFirstValue;
            int manacost = first == 0 ? _healTickManacost : _healTickFirstManacost;
            float multiplierManapower = Mathf.Min(1f, (float)PlayerInventory.Mana / manacost);
            // With zero mana the factor is 0, so no heal happens and the FX and loop sound are
            // shut down while the animation continues.
            if (multiplierManapower > 0f)
            {
                PlayerInventory.ModifyMana(-manacost, true);
                HealthEntity.TakeHeal(Mathf.RoundToInt(val * _healPowerMultiplier * multiplierManapower));
                if (_isOriginal == false)
                {
                    PlayerInventory.IncreaseManaPenaltyCount();
                }
            }
            else
            {
                for (int i = 0; i < _healingFX.Length; i++)
                {
                    if (_healingFX[i].gameObject.activeSelf)
                    {
                        _healingFX[i].enabled = true;
                    }
                }

                if (_healLoopAudioObject != null)
                {
                    _healLoopAudioObject.Stop();
                    _healLoopAudioObject = null;
                    AudioController.Play(_sfxHealOutroID, transform);
                }
            }
        }
        else
        {
            // At full HP with the protector on, the heal input is released to end the animation.
            if (IsHealingProtectorEnabled)
            {
                _playerAnimatorController.DoHeal(false);
            }

            for (int i = 0; i < _healingFX.Length; i++)
            {
                if (_healingFX[i].gameObject.activeSelf)
                {
                    _healingFX[i].enabled = true;
                }
            }

            if (_healLoopAudioObject != null)
            {
                _healLoopAudioObject.Stop();
                _healLoopAudioObject = null;
                AudioController.Play(_sfxHealOutroID, transform);
            }
        }
    }

    private void OnAnimationCallbackSpellStartAnimation()
    {
        if (_lastUsedSpell != null)
        {
            _lastUsedSpell.AnimationStarted(this);
        }
    }

    private void OnAnimationCallbackSpellDoAction()
    {
        if (_lastUsedSpell != null)
        {
            _lastUsedSpell.DoAction(this);
        }
    }

    private void OnAnimationCallbackDash()
    {
        // Starts the cooldown of the slot chosen in Dash, charges the dash mana cost, ends
        // gauntlet sliding and restarts the dash coroutine.
        if (_dashIndexUse == 0)
        {
            _lastDashTimestamp = Time.time;
        }
        else
        {
            _lastDash2Timestamp = Time.time;
        }

        PlayerInventory.ModifyMana(-_dashManacost, true);


        if (_activeGauntletSlidingArea != null)
        {
            DetachFromGauntletSlidingArea();
        }

        if (_dashCoroutine != null)
        {
            StopCoroutine(_dashCoroutine);
        }
        _dashCoroutine = StartCoroutine(CDash());
    }

    private void OnAnimationCallbackScimitarsMove()
    {
        if (_scimitarsMoveCoroutine != null)
        {
            StopCoroutine(_scimitarsMoveCoroutine);
        }
        _scimitarsMoveCoroutine = StartCoroutine(CScimitarsPhysics());
    }

    /// <summary>
    /// Runs until t reaches the time of the curve's last key. Each physics step sets x velocity
    /// from the curve, mirrored for facing, and when ground lies within 0.04 below it rotates that
    /// velocity from up to the ground normal so the dash follows slopes.
    /// </summary>
    private IEnumerator CDash()
    {
        float timeStart = Time.fixedTime;
        float t = 0f;
        Vector2 dashVelocity = Vector2.zero;
        float totalDuration = _dashRegularVelocityXCurve.keys[_dashRegularVelocityXCurve.length - 1].time;

        // The damaging amulet is enabled only with the dash-damage modifier; the end of the
        // coroutine and the abort in FixedUpdate both disable it.
        if (_playerModifierController.DashShouldDamage)
        {
            _dashDamagerAmulet.SetActive(true);
        }

        while (t < totalDuration)
        {
            t = Time.fixedTime - timeStart;

            dashVelocity.x = _dashRegularVelocityXCurve.Evaluate(t) * (IsFlipX ? -1f : 1f);
            dashVelocity.y = 0f;

            if (Physics2D.Raycast(transform.position, Vector2.down, Constants.Physics.LevelCollisionsContactFilter, Constants.Physics.RaycastHit2DPool, 0.04f) > 0)
            {
                dashVelocity = Quaternion.FromToRotation(Vector3.up, Constants.Physics.RaycastHit2DPool[0].normal) * dashVelocity;
            }

            _rigidBody2d.velocity = dashVelocity;

            yield return new WaitForFixedUpdate();
        }

        _dashDamagerAmulet.SetActive(false);

        _dashCoroutine = null;
    }

    /// <summary>
    /// The curves give displacement from the start position; velocity is the change in offset per
    /// physics step divided by fixedDeltaTime, e.g. x moving from 0.02 to 0.04 with a 0.02 step
    /// gives 1 unit per second.
    /// </summary>
    private IEnumerator CScimitarsPhysics()
    {
        float timeStart = Time.fixedTime;
        float timeEnd = timeStart + _scimitarsTotalDuration;
        float t = 0f;
        Vector2 prevOffset = Vector2.zero, offset = Vector2.zero, vel = Vector2.zero;

        while (Time.fixedTime < timeEnd)
        {
            yield return new WaitForFixedUpdate();

            t = Time.fixedTime - timeStart;

            prevOffset = offset;
            offset.x = _scimitarsPositionXcurve.Evaluate(t) * (_flipX ? -1f : 1f);
            offset.y = _scimitarsPositionYcurve.Evaluate(t);

            vel = offset - prevOffset;
            vel /= Time.fixedDeltaTime;
            _rigidBody2d.velocity = vel;
        }

        _scimitarsMoveCoroutine = null;
    }

    /// <summary>
    /// Every retain is paired with a release after the given seconds.
    /// </summary>
    private IEnumerator CTemporaryInvulnerability(float duration)
    {
        _healthEntity.IgnoreDamageRetain();
        yield return new WaitForSeconds(duration);

        _healthEntity.IgnoreDamageRelease();
    }

    private void SetStamina(float newVal)
    {
        // Clamps to 0..maximum and returns early when the clamped value equals the stored one,
        // e.g. max 100 at 100 plus regen stays 100 and raises nothing.
        float clamp = Mathf.Clamp(newVal, 0f, _staminaMaximum);
        if (clamp == _stamina) { return; }

        _stamina = clamp;

        _playerAnimatorController.SetStamina(_stamina);

        if (OnStaminaChanged != null)
        {
            OnStaminaChanged(_stamina, _staminaMaximum);
        }
    }

    private void OnAnimationPhaseChanged(EAnimationPhase phase, bool value)
    {
        // The end of Roll or ScimitarMove only raises an abort flag; FixedUpdate rechecks the
        // phase before stopping the coroutine.
        if (phase == EAnimationPhase.Roll && value == false)
        {
            if (_dashCoroutine != null)
            {
                _queueAbortDash = true;
            }
        }

        if (phase == EAnimationPhase.ScimitarMove && value == false)
        {
            if (_scimitarsMoveCoroutine != null)
            {
                _queueAbortScimitarMove = true;
            }
        }

        // The long dash phase is the source of _longDashing and its reduced gravity; any previous
        // loop sound is stopped before a new one plays.
        if (phase == EAnimationPhase.LongDash)
        {
            _longDashing = value;
            _rigidBody2d.gravityScale = value ? _longDashGravityMultiplier : 1f;

            if (value)
            {
                if (_longDashSoundLoop != null)
                {
                    _longDashSoundLoop.Stop();
                }
                _longDashSoundLoop = AudioController.Play(_longDashSoundLoopID, transform);
            }
            else if (_longDashSoundLoop != null)
            {
                _longDashSoundLoop.Stop();
                _longDashSoundLoop = null;
            }
        }

        // Starting any attack ends gauntlet sliding.
        if ((phase == EAnimationPhase.Attacking || phase == EAnimationPhase.AttackAir) && value == true && _activeGauntletSlidingArea != null)
        {
            Debug.Log("Aborting Gauntlet Run because Animator is Attacking");
            DetachFromGauntletSlidingArea();
        }

        // With the protector on, damage is ignored for the whole Healing phase through a retain on
        // entry and a release on exit.
        if (phase == EAnimationPhase.Healing && IsHealingProtectorEnabled)
        {
            if (value)
            {
                _healthEntityPlayer.IgnoreDamageRetain();
            }
            else
            {
                _healthEntityPlayer.IgnoreDamageRelease();
            }
        }
    }

    protected override void OnModifierApplied(UnitModifierBase modifierBase)
    {
        base.OnModifierApplied(modifierBase);

        // Heal power multipliers stack by product and are removed by division, e.g. 1.5 then 2
        // gives 3, removing the 1.5 leaves 2.
        if (modifierBase is UnitModifierManaHealPower)
        {
            UnitModifierManaHealPower healPower = modifierBase as UnitModifierManaHealPower;
            _healPowerMultiplier *= healPower.ManaHealPowerMultiplier;
        }
        else if (modifierBase is UnitModifierPlayerAirSlash3Available)
        {
            _playerAnimatorController.SetAirSlash3Available(true);
        }
    }

    protected override void OnModifierRemoved(UnitModifierBase modifierBase)
    {
        base.OnModifierRemoved(modifierBase);

        if (modifierBase is UnitModifierManaHealPower)
        {
            UnitModifierManaHealPower healPower = modifierBase as UnitModifierManaHealPower;
            _healPowerMultiplier /= healPower.ManaHealPowerMultiplier;
        }
        else if (modifierBase is UnitModifierPlayerAirSlash3Available)
        {
            _playerAnimatorController.SetAirSlash3Available(false);
        }
    }

    private void OnHitIframesChanged(bool newStatus)
    {
        _shaderController.SetFlashingInvulnerable(newStatus);

        if (newStatus)
        {
            // Starting hit invulnerability blocks wall jumps until the damage cooldown ends.
            _wallSlideCooldownEndTime = Time.time + _wallSlideDamageCooldown;
        }
    }

    private void OnAnimationCallbackDashInvulnerability()
    {
        StartCoroutine(CTemporaryInvulnerability(_dashInvulnerabilityDuration));
    }


    #region monobehaviour

    protected override void Awake()
    {
        base.Awake();

        // Base components are cast to their player subtypes here; Start and later code depend on
        // these casts.
        _playerAnimatorController = _unitAnimatorController as PlayerAnimatorController;
        _playerModifierController = _modifierController as PlayerModifierController;
        _healthEntityPlayer = _healthEntity as HealthEntityPlayer;
        _damagingTriggerGroupPlayer = _damagingTriggerGroup as DamagingTriggerGroupPlayer;
        _damageReceiverPlayer = _damageReceiver as DamageReceiverPlayer;
        _soundHelper = GetComponent<SoundHelper>();
    }

    protected override void Start()
    {
        base.Start();

        // Starts at full stamina, which also pushes the value to the animator and raises
        // OnStaminaChanged.
        SetStamina(_staminaMaximum);

        _playerAnimatorController.OnAnimEventJumpApplyForceAction += OnAnimationCallbackJumpForce;
        _playerAnimatorController.OnPhaseStateChangedAction += OnAnimationPhaseChanged;

        _damagingTriggerGroupPlayer.OnParryHitWindow += OnParrySuccessful;
        _damageReceiverPlayer.OnHitIframesChanged += OnHitIframesChanged;
        _damageReceiverPlayer.OnParryListenerTriggered += OnParrySuccessful;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (_activeLadder != null)
        {
            _activeLadder.DetachPlayer(0, false);
        }

        _playerAnimatorController.OnAnimEventJumpApplyForceAction -= OnAnimationCallbackJumpForce;
        _playerAnimatorController.OnPhaseStateChangedAction -= OnAnimationPhaseChanged;

        _damagingTriggerGroupPlayer.OnParryHitWindow -= OnParrySuccessful;
        _damageReceiverPlayer.OnHitIframesChanged -= OnHitIframesChanged;
        _damageReceiverPlayer.OnParryListenerTriggered -= OnParrySuccessful;
    }

    protected override void OnTriggerEnter2D(Collider2D trigger)
    {
        // Landing is detected by comparing the air flag before and after the base trigger
        // handling, which updates it.
        bool wasInAir = _inAirOld;
        base.OnTriggerEnter2D(trigger);
        if (wasInAir && _inAirOld == false)
        {
            // Landing resets wall jumps and the gauntlet restriction, ends gauntlet sliding, and
            // fires a buffered jump pressed within _postLandJumpDelay unless down is held.
            _wallJumpCount = 0;
            _gauntletRestrictedUntilGroundContact = false;

            if (_activeGauntletSlidingArea != null)
            {
                DetachFromGauntletSlidingArea();
            }

            if (_verticalInput >= 0f && _jumpInputTimestamp + _postLandJumpDelay > Time.time)
            {
                _playerAnimatorController.Jump();
                _lastInAirTimestamp = -999f;
            }
        }

        // While long-dashing, touching a health-system object whose damage receiver asks for it
        // cancels any long-dash jump and ends the long dash.
        if (_longDashing && trigger.gameObject.layer == Constants.Physics.HealthSystemLayer)
        {
            DamageReceiver dr = trigger.gameObject.GetComponent<DamageReceiver>();
            if (dr != null && dr.ShouldAbortSuperDashOnContact)
            {
                Debug.Log("LongDash collision with enemy");

                if (_longDashJumpCoroutine != null)
                {
                    StopCoroutine(_longDashJumpCoroutine);
                    _longDashJumpCoroutine = null;
                }

                DoLongDash(false);
            }
        }
    }

    protected void OnTriggerStay2D(Collider2D trigger)
    {
        // Tile interactions are ignored during physics overrides, scimitar moves and while the
        // rigidbody mover is active.
        if (_playerAnimatorController.GetPhaseState(EAnimationPhase.PhysicsOverride))
        {
            return;
        }

        if (_scimitarsMoveCoroutine != null)
        {
            return;
        }

        //this is fine (usually ONLY one)
        TilePlayerInteraction tilePlayerInteraction = trigger.GetComponent<TilePlayerInteraction>();
        if (tilePlayerInteraction != null)
        {
            if (_rigidbodyMover.isActive == false)
            {
                Vector2 diff = tilePlayerInteraction.transform.position - transform.position;
                if (tilePlayerInteraction.InteractionType == TilePlayerInteraction.ETilePlayerInteractionType.StepUpTile)
                {
                    // Step-up needs the tile within 0.05 vertically, on the side the input points
                    // to, with the pawn grounded and in the Running phase.
                    if (Mathf.Abs(diff.y) < 0.05f && tilePlayerInteraction.ToLeft == _horizontalInput < 0 && _horizontalInput != 0 && !InAir && _playerAnimatorController.GetPhaseState(EAnimationPhase.Running) && Mathf.Sign(_horizontalInput) == Mathf.Sign(diff.x))
                    {
                        LerpToPosition(tilePlayerInteraction.TargetPosition, 0.4f, null);
                        _playerAnimatorController.StepUpTile();
                    }
                }
                else if (tilePlayerInteraction.InteractionType == TilePlayerInteraction.ETilePlayerInteractionType.LedgeGrab)
                {
                    Debug.DrawRay(tilePlayerInteraction.transform.position, -diff, 0f < diff.y && diff.y < 0.32f ? Color.yellow : Color.red, 0.2f);
                    // Ledge grab needs the tile side to match the facing, the pawn airborne and
                    // one of the listed phases active.
                    if (tilePlayerInteraction.ToLeft == IsFlipX && InAir && _playerAnimatorController.GetIsAnyPhaseEnabled(EAnimationPhase.JumpFalling, EAnimationPhase.Jump, EAnimationPhase.GauntletSlide, EAnimationPhase.Roll, EAnimationPhase.AttackAir, EAnimationPhase.ScimitarMove))
                    {
                        // A dash grabs only when the ledge target is more than 0.16 above the
                        // pawn; a lower ledge during a dash just moves the pawn to its height so
                        // the dash continues.
                        if (_dashCoroutine == null || diff.y > 0.16f)
                        {
                            if (_activeGauntletSlidingArea != null)
                            {
                                DetachFromGauntletSlidingArea();
                            }

                            SetFlipLeft(tilePlayerInteraction.ToLeft, true);
                            _playerAnimatorController.GrabLedge();
                            // A pending jump is dropped so the grab is not overridden by a jump
                            // impulse in FixedUpdate.
                            _queueJump = false;

                            Vector3 newPos = tilePlayerInteraction.TargetPosition;
                            newPos.z = transform.position.z;
                            transform.position = newPos;
                            _rigidBody2d.velocity = Vector2.zero;
                        }
                        else
                        {
                            Vector2 dashHeightFixPos = _rigidBody2d.position;
                            dashHeightFixPos.y = tilePlayerInteraction.TargetTransform.position.y;
                            _rigidBody2d.MovePosition(dashHeightFixPos);
                        }

                    }
                }
            }
        }

    }

    protected override void OnTriggerExit2D(Collider2D trigger)
    {
        bool wasInAir = _inAirOld;
        base.OnTriggerExit2D(trigger);
        // Takeoff starts the coyote window.
        if (wasInAir == false && _inAirOld == true)
        {
            _lastInAirTimestamp = Time.time;
        }
    }

    protected override void Update()
    {
        base.Update();

        if (_chainAttackLightIndex != 0)
        {
            if (Time.time >= _chainAttackLightIndexResetTime)
            {
                _chainAttackLightIndex = 0;
                _playerAnimatorController.SetChainAttackLightIndex(0);
            }
        }

        if (_chainAttackHeavyIndex != 0)
        {
            if (Time.time >= _chainAttackHeavyIndexResetTime)
            {
                _chainAttackHeavyIndex = 0;
                _playerAnimatorController.SetChainAttackHeavyIndex(0);
            }
        }

        // Stamina regenerates per frame only while Running or when the no-argument phase query
        // reports no active phase.
        if (_playerAnimatorController.GetPhaseState(EAnimationPhase.Running) || !_playerAnimatorController.GetIsAnyPhaseEnabled())
        {
            SetStamina(_stamina + _staminaRegenPerSecond * Time.deltaTime);
        }

        if (_activeLadder != null)
        {
            // Ladder movement is zeroed toward an end that the ladder reports as unavailable; the
            // loop sound still follows the raw input.
            float ladderVerticalInput = _verticalInput;
            if (ladderVerticalInput < 0f && !_activeLadder.MoveDownAvailable)
            {
                ladderVerticalInput = 0f;
            }
            if (ladderVerticalInput > 0f && !_activeLadder.MoveUpAvailable)
            {
                ladderVerticalInput = 0f;
            }

            _playerAnimatorController.SetVerticalAxis(ladderVerticalInput);

            if (_verticalInput != 0f)
            {
                if (_ladderLoopSound == null)
                {
                    _ladderLoopSound = AudioController.Play(_ladderLoopSoundID, transform);
                }
            }
            else
            {
                if (_ladderLoopSound != null)
                {
                    _ladderLoopSound.Stop();
                    _ladderLoopSound = null;
                }
            }
        }
        else
        {
            _playerAnimatorController.SetVerticalAxis(_verticalInput);
        }
    }

    protected override void FixedUpdate()
    {
        if (_queueAbortDash)
        {
            _queueAbortDash = false;
            
            if (!_playerAnimatorController.GetPhaseState(EAnimationPhase.Roll))
            {
                // Aborting a dash with a jump pending suspends the ground velocity override for
                // 0.2 seconds so the pawn uses the air branch.
                if (_queueJump)
                {
                    _physicsPenaltyOverTimestamp = Time.time + 0.2f;
                }
                
                if (_dashCoroutine != null)
                {
                    StopCoroutine(_dashCoroutine);
                    // Stopping the coroutine skips its own cleanup, so the amulet and handle are
                    // reset here.
                    _dashDamagerAmulet.SetActive(false);
                    _dashCoroutine = null;
                }
            }
        }

        if (_queueAbortScimitarMove)
        {
            _queueAbortScimitarMove = false;

            if (!_playerAnimatorController.GetPhaseState(EAnimationPhase.ScimitarMove) && _scimitarsMoveCoroutine != null)
            {
                StopCoroutine(_scimitarsMoveCoroutine);
                // An aborted scimitar move keeps its direction but its speed is capped at 2.
                _rigidBody2d.velocity = Vector2.ClampMagnitude( _rigidBody2d.velocity, 2f);
                _scimitarsMoveCoroutine = null;
            }
        }

        // Dead, scripted mover, dash or scimitar movement own the velocity, so the rest of the
        // step is skipped; this also skips the per-step resets at the end.
        if (_dead || _rigidbodyMover.isActive || _dashCoroutine != null || _scimitarsMoveCoroutine != null)//move along dash
        {
            if (_dead)
            {
                FixedUpdateGroundedDead();
            }

            return;
        }

        // A scripted target position faces the pawn toward it and clears itself within 0.1 units
        // in x.
        if (_targetRunPos != Vector2.zero)
        {
            if (Mathf.Abs(transform.position.x - _targetRunPos.x) < 0.1f)
            {
                SetTargetMove(Vector2.zero, EMovementAvailabilityCheckType.WallAndFalls, false);
            }
            else
            {
                SetFlipLeft(transform.position.x > _targetRunPos.x, false);
            }
        }

        if (_horizontalInput != 0 && _targetRunPos == Vector2.zero && GetIsFlipAvailable() && _horizontalInput < 0f != _flipX)
        {
            SetFlipLeft(_horizontalInput < 0, false);
        }

        //abort long dash
        if (_longDashing && Mathf.Abs(_rigidBody2d.velocity.x) < 3f)
        {
            DoLongDash(false); //abort
            Debug.Log("abort long dash by lack of velocity");
        }

        // Example: anim speed 4, input -1, no forced speed, multiplier 1 gives -4; the forced
        // speed follows the facing sign.
        float movementX = (_animHorizontalSpeed * _horizontalInput + _animHorizontalForcedSpeed * (_flipX ? -1f : 1f)) * _moveSpeedModifierMultiplier;

        if (InAir == false && Time.time > _physicsPenaltyOverTimestamp)
        {
            // On the ground x velocity is set directly, adding the horizontal velocity of any
            // movable ground below.
            _rigidBody2d.velocity = new Vector2(movementX + _groundMovableVelocity.x, _rigidBody2d.velocity.y);
        }
        else
        {
            if (_activeGauntletSlidingArea)
            {
                if (_horizontalInput == 0 || IsFlipX != _horizontalInput < 0)
                {
                    DetachFromGauntletSlidingArea();
                }
                else if (_rigidBody2d.velocity.magnitude < _gauntletSlideMinimumSpeed)
                {
                    DetachFromGauntletSlidingArea();
                    Debug.Log("GauntletRun: detached due to low speed: " + _rigidBody2d.velocity.magnitude + " < " + _gauntletSlideMinimumSpeed);
                }
                else
                {
                    Vector2 velocity = _rigidBody2d.velocity;

                    if (velocity.y < _gauntletSlideTargetVelocity.y)
                    {
                        Vector2 targetVelocity = _gauntletSlideTargetVelocity;
                        targetVelocity.x *= _flipX ? -1f : 1f;
                        // Only while falling faster than the target y is the velocity turned
                        // toward the mirrored target, limited per step by the lerp coefficients.
                        velocity = Vector3.RotateTowards(velocity, targetVelocity, _gauntletSlideLerpCoeficients.x, _gauntletSlideLerpCoeficients.y);
                        _rigidBody2d.velocity += velocity - _rigidBody2d.velocity;
                    }
                }
            }
            else if (GetCanAttachToGauntletSlidingArea())
            {
                // Attaching to a gauntlet area needs jump held, true airborne state and vertical
                // speed below the manual hook maximum.
                if (_rigidBody2d.velocity.y < _gauntletManualHookMaximumVSpeed && _isJumpKeyDown && _inAirOld == true)
                {
                    Debug.Log("Gauntlet attach: jump key held mid-air - " + _rigidBody2d.velocity.y);
                    AttachToGauntletSlidingArea(_availableGauntletSlidingArea);
                }
            }
            else
            {
                // Impulse equal to the x gap; with mass 1 it sets x velocity to movementX, with
                // mass 2 it closes half the gap per step.
                _rigidBody2d.AddForce(new Vector2(movementX - _rigidBody2d.velocity.x, 0f), ForceMode2D.Impulse);
            }
        }

        // While rising with jump held in Jump or JumpFalling, a grabbable platform edge above
        // snaps the pawn onto it and ends this step.
        if (_isJumpKeyDown && _rigidBody2d.velocity.y > 0f && _playerAnimatorController.GetIsAnyPhaseEnabled(EAnimationPhase.Jump, EAnimationPhase.JumpFalling) && RaycastPlatformGrabbable(out Vector2 contacPoint, out MovingPlatform movingPlatform))
        {
            _queueJump = false;
            _playerAnimatorController.GrabPlatform();

            Vector3 newPos = contacPoint;
            newPos.z = transform.position.z;
            transform.position = newPos;
            _rigidBody2d.velocity = Vector2.zero;
            return;
        }

        if (_wallSliding == false)
        {
            if (InAir)
            {
                // A wall slide starts when airborne, not attacking, and vertical speed is below 1.
                if (_playerAnimatorController.GetIsAnyPhaseEnabled(EAnimationPhase.Attacking, EAnimationPhase.AttackAir) == false && _rigidBody2d.velocity.y < 1f)
                {
                    int contactsCount = _physicsCollider.GetContacts(Constants.Physics.LevelCollisionsContactFilter, _mainColliderContacts);
                    if (contactsCount > 0)
                    {
                        Vector2 normal = Vector2.zero;

                        for (int i = 0; i < contactsCount; i++)
                        {
                            normal = _mainColliderContacts[i].normal;

                            // The contact normal must point within about 45 degrees against the
                            // input; with zero or negative input it is tested against right, so a
                            // wall on the left starts a slide.
                            if (Vector2.Dot(normal, _horizontalInput > 0 ? Vector2.left : Vector2.right) > 0.7f)
                            {
                                _wallSliding = true;
                                _gauntletRestrictedUntilGroundContact = false;
                                // The pawn faces the wall: a normal pointing right means the wall
                                // is on the left.
                                SetFlipLeft(normal.x > 0, true);
                                _playerAnimatorController.SetIsSliding(_wallSliding);
                                Singleton<CameraController>.Instance.IsPlayerWallsliding = true;
                                if (string.IsNullOrEmpty(_wallSlideSound) == false)
                                {
                                    _wallSlideAudioObject = AudioController.Play(_wallSlideSound);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                int contactsCount = _physicsCollider.GetContacts(Constants.Physics.LevelCollisionMovableJumpableOnlyContactFilter, _mainColliderContacts);
                if (contactsCount > 0)
                {
                    for (int i = 0; i < contactsCount; i++)
                    {
                        // On the ground, a movable jumpable contact with a normal within about 45
                        // degrees of down triggers a raycast from 0.96 above, and a hit snaps the
                        // pawn to that point for a platform grab.
                        if (Vector2.Dot(_mainColliderContacts[i].normal, Vector2.down) > 0.7f)
                        {
                            if (Physics2D.Raycast(transform.position + Vector3.up * 0.96f, Vector2.down, Constants.Physics.LevelCollisionMovableJumpableOnlyContactFilter, Constants.Physics.RaycastHit2DPool, 0.48f) > 0)
                            {
                                Vector3 grabPos = Constants.Physics.RaycastHit2DPool[0].point;
                                _queueJump = false;
                                _playerAnimatorController.GrabPlatform(true);
                                grabPos.z = transform.position.z;
                                transform.position = grabPos;
                                _rigidBody2d.velocity = Vector2.zero;
                                return;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            Vector2 vel = _rigidBody2d.velocity;
            // Eases vertical speed toward minus the target speed; a factor of 15 with a 0.02 step
            // moves 30% of the gap per step.
            vel = Vector2.Lerp(vel, new Vector2(vel.x, -_wallSlideTargetSpeed), _wallSlideSpeedEaseFactor * Time.fixedDeltaTime);
            _rigidBody2d.velocity = vel;

            if (InAir == false)
            {
                _wallSliding = false;
                _playerAnimatorController.SetIsSliding(_wallSliding);
                AudioController.Stop(_wallSlideSound);
                Singleton<CameraController>.Instance.IsPlayerWallsliding = false;
                Debug.DrawRay(transform.position, Vector2.down, Color.red, 5f);
            }
            else
            {
                int contactsCount = _physicsCollider.GetContacts(Constants.Physics.LevelCollisionsContactFilter, _mainColliderContacts);
                if (contactsCount > 0)
                {
                    Vector2 normal = Vector2.zero;

                    for (int i = 0; i < contactsCount; i++)
                    {
                        normal = _mainColliderContacts[i].normal;

                        // The slide ends on landing, on any contact that is not near-vertical, or
                        // when contacts run out.
                        if (Mathf.Abs(Vector2.Dot(normal, Vector2.right)) < 0.7f)
                        {
                            Debug.DrawRay(transform.position, normal, Color.red, 5f);
                            _wallSliding = false;
                            _playerAnimatorController.SetIsSliding(_wallSliding);
                            AudioController.Stop(_wallSlideSound);
                            Singleton<CameraController>.Instance.IsPlayerWallsliding = false;
                        }
                    }
                }
                else
                {
                    _wallSliding = false;
                    _playerAnimatorController.SetIsSliding(_wallSliding);
                    AudioController.Stop(_wallSlideSound);
                    Singleton<CameraController>.Instance.IsPlayerWallsliding = false;
                    Debug.DrawRay(transform.position, Vector2.up, Color.red, 5f);
                }
            }

        }

        if (_queueJump)
        {
            if (_wallSliding)
            {
                // Wall jumps need jumps left, the damage cooldown passed and no nearby spikes;
                // otherwise the queued jump is discarded.
                if (_wallJumpCount < _maxWallJumps && Time.time > _wallSlideCooldownEndTime)
                {
                    if (!_spikeProximityDetector.IsOverlappingSpikes)
                    {
                        _wallJumpCount++;
                        _wallSliding = false;
                        _playerAnimatorController.WallslideJump();
                        _playerAnimatorController.SetIsSliding(_wallSliding);
                        AudioController.Stop(_wallSlideSound);
                        Singleton<CameraController>.Instance.IsPlayerWallsliding = false;
                        // Same turn rule as the mid-air wall jump: input not toward the wall turns
                        // away with the wall jump force, input toward it keeps facing with the up
                        // force.
                        bool flipQuery = _horizontalInput < 0f != IsFlipX;
                        bool flipNew = IsFlipX ^ flipQuery;
                        SetFlipLeft(flipNew, true);
                        Vector2 force = flipQuery ? _wallSlideJumpForce : _wallSlideJumpUpForce;
                        _rigidBody2d.velocity = (IsFlipX ? Vector2.left : Vector2.right) * force.x + Vector2.up * force.y;
                    }
                }
            }
            else if (_activeGauntletSlidingArea != null)
            {
                _playerAnimatorController.GauntletSlideJump();
                DetachFromGauntletSlidingArea();
                _rigidBody2d.velocity = (IsFlipX ? Vector2.left : Vector2.right) * _gauntletSlideJumpForce.x + Vector2.up * _gauntletSlideJumpForce.y;
            }
            else if (_longDashing)
            {
                // During a long dash the queued jump only adds vertical velocity, and only on the
                // ground.
                if (_inAirOld == false)
                {
                    _rigidBody2d.velocity += new Vector2(0f, _longDashJumpAddVelocity);
                }
            }
            else
            {
                // A normal jump keeps x velocity and sets y to the jump impulse; the timestamp
                // delays gauntlet attachment.
                _jumpActionTimestamp = Time.time;
                _rigidBody2d.velocity = new Vector2(_rigidBody2d.velocity.x, _jumpImpulse);
            }

            _queueJump = false;
        }

        if (_queueAirdrop)
        {
            // The second air drop impulse cancels any velocity inhibitor and restores gravity
            // before overwriting velocity.
            if (_physicsInhibitorCoroutine != null)
            {
                StopCoroutine(_physicsInhibitorCoroutine);
                _physicsInhibitorCoroutine = null;
            }

            _rigidBody2d.gravityScale = 1f;

            Vector2 velocity = _airDropImpulse2;
            velocity.x *= _flipX ? -1f : 1f;
            _rigidBody2d.velocity = velocity;

            _queueAirdrop = false;
        }

        // Per-step ground data is cleared so the next physics step collects it fresh.
        _groundMovableVelocity = Vector2.zero;
        _groundMovableCheckedThisFrame.Clear();
        _touchingGroundJumpableTimed = false;
    }

    [ContextMenu("reset scimitars curves")]
    private void resetScimitarCurves()
    {
        // Rebuilds both curves with one key per frame up to round(total / frame) inclusive, each
        // rising 0.02 per key, e.g. total 0.5 and frame 0.05 give 11 keys at a slope of 0.4 units
        // per second.
        int totalKeys = Mathf.RoundToInt(_scimitarsTotalDuration / _scimitarsFrameDuration);

        _scimitarsPositionXcurve = new AnimationCurve();
        _scimitarsPositionYcurve = new AnimationCurve();

        for (int i = 0; i <= totalKeys; i++)
        {
            _scimitarsPositionXcurve.AddKey(_scimitarsFrameDuration * i, i * 0.02f);
            _scimitarsPositionYcurve.AddKey(_scimitarsFrameDuration * i, i * 0.02f);
        }
    }

    #endregion

    #region static

    public static void UnlockGauntlet()
    {
        // Writes the flag GetCanAttachToGauntletSlidingArea checks before any gauntlet attachment.
        SaveSystem.SavesHandler.ActiveSave.PlayerData.Upgrade_Gauntlet = true;
    }

    public static void UnlockLongDash()
    {
        SaveSystem.SavesHandler.ActiveSave.PlayerData.Upgrade_LongDash = true;
    }

    #endregion
}
