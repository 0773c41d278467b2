/*
 * Connects player input and save data to the player pawn. Start subscribes handlers to the
 * PlayerInputFacade singleton, and OnDestroy removes the same set. Most handlers forward to
 * PlayerPawn, and a few also re-raise events for other listeners. Update turns held attack and
 * dash buttons into a charged attack and a long dash once a hold delay has passed, measured from
 * unscaled timestamps taken on press. Moonhunger setup scales incoming damage and on-hit mana from
 * world-save multipliers, and reapplies them as ratios when the state changes. While enabled, a
 * coroutine keeps recording a stable grounded position as the grave spawn point.
 */
using System;
using ClockStone;
using SaveSystem;
using UnityEngine;

/// <summary>
/// Relies on base Awake having set _unitPawn to a PlayerPawn. The cast yields null otherwise, and
/// _playerPawn is used without null checks.
/// </summary>
public class PlayerController : UnitController
{
    [Header("Player")]
    [SerializeField]
    private DamageReceiver _damageReceiver;

    [SerializeField]
    private DamagingTriggerGroupPlayer _damagingTriggerGroup;

    private PlayerPawn _playerPawn;

    private bool _isOriginal;

    /// <summary>
    /// Once this becomes true it stays true for this controller. The save is read on each access
    /// only until it first reports the unlock.
    /// </summary>
    private bool _tutorialParryUnlockedCached;

    /// <summary>
    /// Unscaled time of the last press. Update reads it only while the matching down flag is set,
    /// and that flag is set at the same moment, so the -999 start value is not compared against a
    /// real hold.
    /// </summary>
    private float _attackLightInputDownTimestamp = -999f;

    private float _dashInputDownTimestamp = -999f;

    /// <summary>
    /// Down flags are set on press and cleared either on release or when Update fires the held
    /// action, so each hold fires that action at most once.
    /// </summary>
    private bool _isAttackLightInputDown;

    private bool _isDashInputDown;

    private bool _isJumpInputDown;

    private Vector2 _graveSafeSpawnPos;

    private bool _graveTookDamageRecently;

    private const float _graveCheckTimeInterval = 2f;

    private Coroutine _graveCheckCoroutine;

    public event Action<PlayerController, bool> OnUseAction;

    public event Action<PlayerController, float> OnVerticalInputAction;

    public event Action<PlayerController> OnJumpInputAction;

    public PlayerPawn PlayerPawn => _playerPawn;

    public Vector2 SaveGravePosition => _graveSafeSpawnPos;

    public bool IsOriginal
    {
        set
        {
            // A chained assignment stores the value both locally and on the pawn.
            _playerPawn.IsOriginal = (_isOriginal = value);
        }
    }

    public void SetOnLadder(bool newValue, int direction, Ladder ladder)
    {
        _playerPawn.SetOnLadder(newValue, direction, ladder);
    }

    public void JumpFromLadder()
    {
        _playerPawn.JumpFromLadder();
    }

    private bool IsParryAvailable
    {
        get
        {
            if (!_tutorialParryUnlockedCached && SavesHandler.ActiveSave.PlayerData.TutorialParryUnlocked)
            {
                _tutorialParryUnlockedCached = true;
            }
            return _tutorialParryUnlockedCached;
        }
    }

    protected override void InitMoonhungerProperties()
    {
        base.InitMoonhungerProperties();
        // The same multiplier is applied to spell and non-spell incoming damage, while on-hit mana
        // uses its own multiplier. Later state changes apply only the ratio between the new and
        // old values (see OnMoonhungerStateChanged).
        _damageReceiver.ApplyDamageInputSpellDelta(SavesHandler.ActiveSave.WorldData.GetPlayerInputDamageMultiplier());
        _damageReceiver.ApplyDamageInputNonSpellDelta(SavesHandler.ActiveSave.WorldData.GetPlayerInputDamageMultiplier());
        _damagingTriggerGroup.ApplyOnHitManaBonus(SavesHandler.ActiveSave.WorldData.GetPlayerOnHitManaBonusMultiplier());
        // This handler is removed again in OnDestroy and on death, both guarded by
        // _affectedByMoonhunger.
        SavesHandler.ActiveSave.WorldData.OnMoonhungerStateChanged += OnMoonhungerStateChanged;
    }

    private System.Collections.IEnumerator CGraveSafePositionDetector()
    {
        while (true)
        {
            // Between captures the coroutine waits 2 s, then polls every 0.1 s until three polls
            // in a row find the pawn not on movable ground, not on jumpable timed ground and not
            // in the air. For example, the samples stable, stable, air, stable, stable, stable
            // move the counter 1, 2, 0, 1, 2, 3, so the loop ends after six polls (0.6 s).
            yield return new WaitForSeconds(_graveCheckTimeInterval);
            bool onTimedGround = false;
            bool inAir = false;
            int stableChecks = 0;
            do
            {
                yield return new WaitForSeconds(0.1f);
                bool onMovableGround = _playerPawn.IsTouchingMovableGround;
                onTimedGround = _playerPawn.IsTouchingJumpableTimedGround;
                inAir = _playerPawn.InAir;
                if (onMovableGround | onTimedGround | inAir)
                {
                    stableChecks = 0;
                }
                else
                {
                    stableChecks++;
                }
            }
            while (stableChecks < 3);
            // Damage since the last cycle, death, or a save-restricted scene skips this capture
            // and keeps the previous position. The damage flag is cleared here so the next cycle
            // can capture again.
            if (_graveTookDamageRecently || _isDead || Singleton<SceneController>.Instance.SaveRestricted)
            {
                _graveTookDamageRecently = false;
                continue;
            }
            // A save point in the player's zone overrides the player's own position with that save
            // point's forced grave spawn transform.
            if (Singleton<SceneController>.Instance.SavePointInPlayerZone == null)
            {
                _graveSafeSpawnPos = base.transform.position;
            }
            else
            {
                _graveSafeSpawnPos = Singleton<SceneController>.Instance.SavePointInPlayerZone.ForceGraveSpawnPos.position;
            }
        }
    }

    private void OnSpecialAttackHitDone()
    {
    }

    private void OnMoonhungerStateChanged(bool oldMoonhungerState, bool newMoonhungerState)
    {
        // Each multiplier is passed as the ratio of new to old. For example, going from 1.5 to 1.0
        // applies 1.0 / 1.5 ≈ 0.667, and going back applies 1.5.
        float prevMultiplier = SavesHandler.ActiveSave.WorldData.GetPlayerInputDamageMultiplier(oldMoonhungerState);
        float currMultiplier = SavesHandler.ActiveSave.WorldData.GetPlayerInputDamageMultiplier();
        _damageReceiver.ApplyDamageInputSpellDelta(currMultiplier / prevMultiplier);
        _damageReceiver.ApplyDamageInputNonSpellDelta(currMultiplier / prevMultiplier);
        float prevOnHitManaMultiplier = SavesHandler.ActiveSave.WorldData.GetPlayerOnHitManaBonusMultiplier(oldMoonhungerState);
        float currOnHitManaMultiplier = SavesHandler.ActiveSave.WorldData.GetPlayerOnHitManaBonusMultiplier();
        _damagingTriggerGroup.ApplyOnHitManaBonus(currOnHitManaMultiplier / prevOnHitManaMultiplier);
    }

    private void OnHorizontalInputChange(float horizontal)
    {
        _playerPawn.SetHorizontalMovement(horizontal);
    }

    private void OnVerticalInputChange(float vertical)
    {
        // The pawn is updated before any listener of OnVerticalInputAction is notified.
        _playerPawn.SetVerticalMovement(vertical);
        if (this.OnVerticalInputAction != null)
        {
            this.OnVerticalInputAction(this, vertical);
        }
    }

    private void OnJumpInput(bool isKeyDown)
    {
        // The pawn receives both press and release, but OnJumpInputAction is raised only on press.
        _playerPawn.JumpAsPlayer(isKeyDown);
        _isJumpInputDown = isKeyDown;
        if (isKeyDown && this.OnJumpInputAction != null)
        {
            this.OnJumpInputAction(this);
        }
    }

    private void OnAttack1Input(bool isKeyDown)
    {
        _isAttackLightInputDown = isKeyDown;
        // A press starts the short attack and begins the charge timer. A release undoes the
        // charged attack whether or not Update has already fired it.
        if (isKeyDown)
        {
            _playerPawn.AttackAsPlayerShort1();
            _attackLightInputDownTimestamp = UnityEngine.Time.unscaledTime;
        }
        else
        {
            _playerPawn.AttackAsPlayerCharged1Undo();
        }
    }

    private void OnAttack2Input(bool isKeyDown)
    {
        // Only presses matter for the special attack; releases are ignored.
        if (isKeyDown)
        {
            _playerPawn.AttackAsPlayerSpecial();
        }
    }

    private void OnDashInput(bool isKeyDown)
    {
        _isDashInputDown = isKeyDown;
        // A press dashes and begins the long-dash timer. A release ends the long dash.
        if (isKeyDown)
        {
            _playerPawn.Dash();
            _dashInputDownTimestamp = UnityEngine.Time.unscaledTime;
        }
        else
        {
            _playerPawn.DoLongDash(newValue: false);
        }
    }

    private void OnUseActionInput(bool isKeyDown)
    {
        if (this.OnUseAction != null)
        {
            this.OnUseAction(this, isKeyDown);
        }
    }

    private void OnUseHealInput(bool isKeyDown)
    {
        _playerPawn.UseHeal(isKeyDown);
    }

    private void OnUseSpell1Input(bool isKeyDown)
    {
        if (isKeyDown)
        {
            _playerPawn.UseSpell1();
        }
    }

    private void OnUseSpell2Input(bool isKeyDown)
    {
        if (isKeyDown)
        {
            _playerPawn.UseSpell2();
        }
    }

    private void OnParryInput(bool isKeyDown)
    {
        // Parry presses are ignored until the save reports the parry unlocked.
        if (isKeyDown && IsParryAvailable)
        {
            _playerPawn.UseParry();
        }
    }

    protected override void OnHealthChanged(float current, int total, float delta, HealthEntity.EHealthChangeType changeType, bool wasCrit)
    {
        base.OnHealthChanged(current, total, delta, changeType, wasCrit);
        // Only the Damage change type makes the grave detector skip its next capture; other health
        // changes do not.
        if (changeType == HealthEntity.EHealthChangeType.Damage)
        {
            _graveTookDamageRecently = true;
        }
    }

    protected override void OnHealthEntityDeath(int deathAnimationIndex)
    {
        base.OnHealthEntityDeath(deathAnimationIndex);
        if (_affectedByMoonhunger)
        {
            // Unsubscribing on death as well as in OnDestroy is harmless, because removing a
            // handler that is no longer attached leaves the event unchanged.
            SavesHandler.ActiveSave.WorldData.OnMoonhungerStateChanged -= OnMoonhungerStateChanged;
        }
        EventMessenger.Broadcast(new EventPlayerDeath
        {
            PlayerController = this
        });
    }

    protected override void Awake()
    {
        base.Awake();
        // Runs after base.Awake so that _unitPawn is already available for the cast.
        _playerPawn = _unitPawn as PlayerPawn;
        _damagingTriggerGroup.OnSpecialAttackHit += OnSpecialAttackHitDone;
    }

    protected override void Start()
    {
        base.Start();
        // Input handlers are attached in Start and detached in OnDestroy, so they stay active
        // while the object is disabled. Only the grave coroutine follows enable and disable.
        Singleton<PlayerInputFacade>.Instance.OnHorizontalChange += OnHorizontalInputChange;
        Singleton<PlayerInputFacade>.Instance.OnVerticalChange += OnVerticalInputChange;
        Singleton<PlayerInputFacade>.Instance.OnJump += OnJumpInput;
        Singleton<PlayerInputFacade>.Instance.OnAttack1 += OnAttack1Input;
        Singleton<PlayerInputFacade>.Instance.OnAttack2 += OnAttack2Input;
        Singleton<PlayerInputFacade>.Instance.OnDash += OnDashInput;
        Singleton<PlayerInputFacade>.Instance.OnUseAction += OnUseActionInput;
        Singleton<PlayerInputFacade>.Instance.OnUseHeal += OnUseHealInput;
        Singleton<PlayerInputFacade>.Instance.OnUseSpell1 += OnUseSpell1Input;
        Singleton<PlayerInputFacade>.Instance.OnUseSpell2 += OnUseSpell2Input;
        Singleton<PlayerInputFacade>.Instance.OnParry += OnParryInput;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (_affectedByMoonhunger)
        {
            SavesHandler.ActiveSave.WorldData.OnMoonhungerStateChanged -= OnMoonhungerStateChanged;
        }
        _damagingTriggerGroup.OnSpecialAttackHit -= OnSpecialAttackHitDone;
        Singleton<PlayerInputFacade>.Instance.OnHorizontalChange -= OnHorizontalInputChange;
        Singleton<PlayerInputFacade>.Instance.OnVerticalChange -= OnVerticalInputChange;
        Singleton<PlayerInputFacade>.Instance.OnJump -= OnJumpInput;
        Singleton<PlayerInputFacade>.Instance.OnAttack1 -= OnAttack1Input;
        Singleton<PlayerInputFacade>.Instance.OnAttack2 -= OnAttack2Input;
        Singleton<PlayerInputFacade>.Instance.OnDash -= OnDashInput;
        Singleton<PlayerInputFacade>.Instance.OnUseAction -= OnUseActionInput;
        Singleton<PlayerInputFacade>.Instance.OnUseHeal -= OnUseHealInput;
        Singleton<PlayerInputFacade>.Instance.OnUseSpell1 -= OnUseSpell1Input;
        Singleton<PlayerInputFacade>.Instance.OnUseSpell2 -= OnUseSpell2Input;
        Singleton<PlayerInputFacade>.Instance.OnParry -= OnParryInput;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Each enable resets the spawn position to the current position and starts a fresh
        // detector. OnDisable stops it through the stored handle.
        _graveSafeSpawnPos = base.transform.position;
        _graveCheckCoroutine = StartCoroutine(CGraveSafePositionDetector());
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        StopCoroutine(_graveCheckCoroutine);
    }

    protected override void Update()
    {
        base.Update();
        // Uses unscaled time, so time scaling does not change how long a hold takes. For example,
        // if the delay were 0.3 s, a press at 10.0 fires the charged attack on the first frame
        // after 10.3. The flag is cleared before the call so the attack fires once per hold.
        if (_isAttackLightInputDown && UnityEngine.Time.unscaledTime > _attackLightInputDownTimestamp + Constants.Input.InputDelayChargedAttacks)
        {
            _isAttackLightInputDown = false;
            _playerPawn.AttackAsPlayerCharged1();
        }
        if (_isDashInputDown && UnityEngine.Time.unscaledTime > _dashInputDownTimestamp + Constants.Input.InputDelayLongDash)
        {
            _isDashInputDown = false;
            _playerPawn.DoLongDash(newValue: true);
        }
    }
}
