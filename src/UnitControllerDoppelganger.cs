/*
 * Drives a doppelganger enemy on top of the shared UnitController. It does three jobs. It heals
 * itself after taking enough damage. It tracks which buffs and spells are off cooldown and reports
 * them to its behaviour state machine through flags. It can die automatically after a timer. Start
 * caches flag handles and settings copies, and Update uses them each frame to add entries to the
 * availability lists once their cooldowns expire. OnBehaviourFlagChanged removes an entry when its
 * timestamp flag changes. The "updateBuffsSpells" message publishes a random available entry back
 * to the state machine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitControllerDoppelganger : UnitController
{
    #region Healing

    /// <summary>
    /// Inspector tuning for self-healing: the damage amount and time window go to the health entity
    /// in Awake, and each heal tick restores _healTickValue HP for at most _healMaxDuration
    /// seconds.
    /// </summary>
    [Header("Healing")]
    [SerializeField] private int _damageReceiveForHeal;
    [SerializeField] private float _damageReceiveForHealTime;
    [SerializeField] private float _healTickValue;
    [SerializeField] private float _healMaxDuration;

    /// <summary>
    /// Names shared with the behaviour state machine and animator: k_shouldDoHeal is a behaviour
    /// flag set to 1 or 0, and k_stopHeal is an animator trigger.
    /// </summary>
    private const string k_shouldDoHeal = "shouldDoHeal";
    private const string k_stopHeal = "stopHeal";

    /// <summary>
    /// Time.time at which an active heal is forced to end; set when the heal-start callback runs.
    /// </summary>
    private float _healEndTime;
    /// <summary>
    /// True only between the heal-start callback and StopHealing; it gates both the full-HP stop in
    /// the tick callback and the timeout in Update.
    /// </summary>
    private bool _doingHeal;

    /// <summary>
    /// Typed casts of the base pawn and health entity, made once in Awake; the healing code
    /// dereferences the health cast without a null check, so the health entity must be a
    /// HealthEntityDoppelganger.
    /// </summary>
    private HealthEntityDoppelganger _healthEntityDoppelganger;
    private UnitPawnDoppelganger _unitPawnDoppelganger;


    /// <summary>
    /// Ends a heal from either exit path (full HP or timeout): it clears the flag, fires the
    /// animator's stop trigger, and turns off ShouldIgnoreDamageRetaining, which the heal-start
    /// callback turned on.
    /// </summary>
    private void StopHealing()
    {
        _doingHeal = false;
        UnitPawn.UnitAnimatorController.SetTrigger(k_stopHeal, true);
        _healthEntityDoppelganger.ShouldIgnoreDamageRetaining = false;
    }

    #endregion

    #region Behaviour

    /// <summary>
    /// Each key/value pair is written into the behaviour instance in Start, after base.Start and
    /// before any flag handles are fetched.
    /// </summary>
    [Header("Behaviour")]
    [SerializeField] FlagKeyValuePair[] _flagsOverride;
    /// <summary>
    /// At most one entry per buff or spell type is used for cooldown tracking, because Start keeps
    /// the last matching entry; the cast callbacks, however, act on every matching entry.
    /// </summary>
    [SerializeField] BuffSettings[] _buffSettings;
    [SerializeField] SpellSettings[] _spellSettings;

    // Buffs and Spells
    private const string k_updateCommand = "updateBuffsSpells";

    /// <summary>
    /// Flags read by the behaviour state machine: the "any" flags hold the count of available
    /// entries, and the "index" flags hold the enum value of one randomly picked entry.
    /// </summary>
    private const string k_anyBuffAvailable = "anyBuffAvailable";
    private const string k_buffIndexToChose = "buffIndexToChose";

    /// <summary>
    /// Copies of the matching settings entries, taken in Start; Update reads AvailableToUse from
    /// these copies, not from the arrays.
    /// </summary>
    private BuffSettings _buffCorrosiveTouchSettings;
    private BuffSettings _buffRageSettings;

    /// <summary>
    /// Each ability has a cooldown flag and a timestamp flag; it becomes available again once
    /// Time.time exceeds timestamp + cooldown.
    /// </summary>
    private BehaviourStateMachine.BehaviourFlag _corrosiveTouchCooldown;
    private BehaviourStateMachine.BehaviourFlag _corrosiveTouchTimestamp;

    private BehaviourStateMachine.BehaviourFlag _rageCooldown;
    private BehaviourStateMachine.BehaviourFlag _rageTimestamp;

    private const string k_anySpellAvaialble = "anySpellAvailable";
    private const string k_spellIndexToChose = "spellIndexToChose";

    /// <summary>
    /// Set in Update to a random 0, 1 or 2 whenever at least one spell becomes available in that
    /// frame.
    /// </summary>
    private const string k_spellChainIndexFollow = "spellChainIndexFollow";
    private BehaviourStateMachine.BehaviourFlag _chainIndexFollow;

    private SpellSettings _spellBurstSettings;
    private SpellSettings _spellSeismicSettings;

    private BehaviourStateMachine.BehaviourFlag _burstCooldown;
    private BehaviourStateMachine.BehaviourFlag _burstTimestamp;

    private BehaviourStateMachine.BehaviourFlag _seismicCooldown;
    private BehaviourStateMachine.BehaviourFlag _seismicTimestamp;
    
    // Weapons
    private SpellSettings _specialHammerSettings;
    private SpellSettings _specialWhirlwindSettings;
    private SpellSettings _specialSpearSettings;
    private SpellSettings _specialClawsSettings;
    private SpellSettings _specialHarpoonSettings;
    private SpellSettings _specialGauntletSettings;
    private SpellSettings _specialScimitarsSettings;

    /// <summary>
    /// The weapon-special spells use the same cooldown/timestamp flag pair as Burst and Seismic.
    /// </summary>
    private BehaviourStateMachine.BehaviourFlag _hammerCooldown;
    private BehaviourStateMachine.BehaviourFlag _hammerTimestamp;

    private BehaviourStateMachine.BehaviourFlag _whirlwindCooldown;
    private BehaviourStateMachine.BehaviourFlag _whirlwindTimestamp;

    private BehaviourStateMachine.BehaviourFlag _spearCooldown;
    private BehaviourStateMachine.BehaviourFlag _spearTimestamp;

    private BehaviourStateMachine.BehaviourFlag _clawsCooldown;
    private BehaviourStateMachine.BehaviourFlag _clawsTimestamp;

    private BehaviourStateMachine.BehaviourFlag _harpoonCooldown;
    private BehaviourStateMachine.BehaviourFlag _harpoonTimestamp;

    private BehaviourStateMachine.BehaviourFlag _gauntletCooldown;
    private BehaviourStateMachine.BehaviourFlag _gauntletTimestamp;

    private BehaviourStateMachine.BehaviourFlag _scimitarsCooldown;
    private BehaviourStateMachine.BehaviourFlag _scimitarsTimestamp;
    

    /// <summary>
    /// The explicit numeric values matter, because UpdateSpellsAvailability casts the chosen enum
    /// to int and writes it into a flag; for example, SpecialSpear is published as 4.
    /// </summary>
    [System.Serializable]
    public enum EBuffs { CorrosiveTouch = 0, Rage = 1 }
    [System.Serializable]
    public enum ESpells { Burst = 0, Seismic = 1,
                          SpecialHammer = 2, SpecialWhirlwind = 3, SpecialSpear = 4,
                          SpecialClaws = 5, SpecialHarpoon = 6, SpecialGauntlet = 7, SpecialScimitars = 8 }

    /// <summary>
    /// One inspector-set flag override, applied to the behaviour instance in Start.
    /// </summary>
    [System.Serializable]
    public struct FlagKeyValuePair
    {
        public string Key;
        public float Value;
    }

    /// <summary>
    /// Links a buff type to the modifier it registers, the visual prefab it spawns, and the names
    /// of its cooldown and timestamp flags.
    /// </summary>
    [System.Serializable]
    public struct BuffSettings
    {
        public EBuffs BuffType;
        public UnitModifierBase Modifier;
        public BuffEffectController BuffPrefab;
        public string FlagCooldown;
        public string FlagTimestamp;
        /// <summary>
        /// If this is false in the copy taken in Start, Update never adds the buff to the available
        /// list.
        /// </summary>
        public bool AvailableToUse;
    }

    /// <summary>
    /// Links a spell type to the item whose action runs on cast, and the names of its cooldown and
    /// timestamp flags.
    /// </summary>
    [System.Serializable]
    public struct SpellSettings
    {
        public ESpells SpellType;
        public PlayerItemSpell SpellItem;
        public string FlagCooldown;
        public string FlagTimestamp;
        /// <summary>
        /// Weapon specials are switched to true in Start when they match the player's last weapon;
        /// Burst and Seismic keep the inspector value.
        /// </summary>
        public bool AvailableToUse;
    }

    /// <summary>
    /// Abilities currently off cooldown: Update adds to these lists, and OnBehaviourFlagChanged
    /// removes from them; each type appears at most once because both sides check Contains first.
    /// </summary>
    private List<EBuffs> _buffsAvailable = new List<EBuffs>();
    private List<ESpells> _spellsAvailable = new List<ESpells>();

    /// <summary>
    /// Publishes availability to the behaviour instance; it does nothing before the instance
    /// exists.
    /// </summary>
    private void UpdateSpellsAvailability()
    {
        if (_behaviourInstance == null) { return; }

        _behaviourInstance.SetFlag(k_anyBuffAvailable, _buffsAvailable.Count);
        if (_buffsAvailable.Count > 0)
        {
            // Random.Range with int arguments excludes the upper bound. With two buffs available,
            // the index is 0 or 1, and the chosen buff's enum value, not the list index, is
            // written.
            int index = Random.Range(0, _buffsAvailable.Count);
            _behaviourInstance.SetFlag(k_buffIndexToChose, (int)_buffsAvailable[index]);
        }

        // When the list is empty, the count flag drops to 0 and the previous index flag is left
        // unchanged.
        _behaviourInstance.SetFlag(k_anySpellAvaialble, _spellsAvailable.Count);
        if (_spellsAvailable.Count > 0)
        {
            int index = Random.Range(0, _spellsAvailable.Count);
            _behaviourInstance.SetFlag(k_spellIndexToChose, (int)_spellsAvailable[index]);
        }
    }

    #endregion

    #region Doppelganger
    /// <summary>
    /// Doppelganger lifetime settings: whether death triggers the scene's clone absorption, and an
    /// optional self-destruct timer.
    /// </summary>
    [Header("Doppelganger")]
    [SerializeField] private bool _absorbOnDeath = true;
    /// <summary>
    /// Any value at or below 0 disables the timer, so the default of -1 never starts it or
    /// registers with UnitsHandler.
    /// </summary>
    [SerializeField] private float _autoKillTimer = -1f;
    #endregion

    /// <summary>
    /// Taken from the scene in Awake so this unit can react to the player's death; cleared once
    /// unsubscribed so the later paths skip the unsubscribe.
    /// </summary>
    private PlayerController _player;


    /// <summary>
    /// Non-null only while the auto-kill timer runs; it also marks that this unit is registered
    /// with UnitsHandler, so every path that stops it also unregisters.
    /// </summary>
    Coroutine _autoKillTimerCoroutine;
    IEnumerator CAutoKillWithTimer(float duration)
    {
        yield return new WaitForSeconds(duration);

        // Skips the kill if the unit already died some other way during the wait.
        if(!_isDead)
        {
            HealthEntity.Die(0);
        }

        _autoKillTimerCoroutine = null;
    }



    /// <summary>
    /// Called by the health entity's OnDamageLimitAchieved event; it only raises the flag, and the
    /// behaviour state machine decides when to start the heal.
    /// </summary>
    private void OnDamageToHealReceived()
    {
        _behaviourInstance?.SetFlag(k_shouldDoHeal, 1f);
    }

    /// <summary>
    /// Heal start: clears the request flag so it won't fire again, starts the timeout, and turns on
    /// ShouldIgnoreDamageRetaining until StopHealing turns it off.
    /// </summary>
    private void OnAnimationCallbackHealStarted()
    {
        _doingHeal = true;
        _behaviourInstance?.SetFlag(k_shouldDoHeal, 0f);
        // For example, with _healMaxDuration 3 and a start at Time.time 10, Update forces
        // StopHealing on the first frame at or after 13.
        _healEndTime = Time.time + _healMaxDuration;
        _healthEntityDoppelganger.ShouldIgnoreDamageRetaining = true;
    }

    /// <summary>
    /// Each tick heals even when _doingHeal is false; only the early stop depends on it.
    /// </summary>
    private void OnAnimationCallbackHealTick()
    {
        _healthEntityDoppelganger.TakeHeal(_healTickValue);
        // This uses exact equality, so the heal ends early only when HP lands exactly on MaxHP;
        // otherwise Update's timeout ends it.
        if (_doingHeal && _healthEntityDoppelganger.CurrentHP == _healthEntityDoppelganger.MaxHP)
        {
            StopHealing();
        }
    }

    /// <summary>
    /// A change to an ability's timestamp flag marks it as used, so the ability leaves its
    /// available list until Update sees its cooldown expire again.
    /// </summary>
    private void OnBehaviourFlagChanged(BehaviourStateMachine.BehaviourFlag flag)
    {
        // This is an else-if chain, so at most one entry is removed per flag change; the Contains
        // check makes repeated changes harmless.
        if (flag == _corrosiveTouchTimestamp && _buffsAvailable.Contains(EBuffs.CorrosiveTouch))
        {
            _buffsAvailable.Remove(EBuffs.CorrosiveTouch);
            Debug.Log("<color=red>Corrosive Touch -</color>");
        }
        else if (flag == _rageTimestamp && _buffsAvailable.Contains(EBuffs.Rage))
        {
            _buffsAvailable.Remove(EBuffs.Rage);
            Debug.Log("<color=red>Rage -</color>");
        }


        else if (flag == _burstTimestamp && _spellsAvailable.Contains(ESpells.Burst))
        {
            _spellsAvailable.Remove(ESpells.Burst);
            Debug.Log("<color=red>Burst -</color>");
        }
        else if (flag == _seismicTimestamp && _spellsAvailable.Contains(ESpells.Seismic))
        {
            _spellsAvailable.Remove(ESpells.Seismic);
            Debug.Log("<color=red>Seismic -</color>");
        }

        else if (flag == _hammerTimestamp && _spellsAvailable.Contains(ESpells.SpecialHammer))
        {
            _spellsAvailable.Remove(ESpells.SpecialHammer);
            Debug.Log("<color=red>HAMMER -</color>");
        }
        else if (flag == _whirlwindTimestamp && _spellsAvailable.Contains(ESpells.SpecialWhirlwind))
        {
            _spellsAvailable.Remove(ESpells.SpecialWhirlwind);
            Debug.Log("<color=red>WHIRLWIND -</color>");
        }
        else if (flag == _spearTimestamp && _spellsAvailable.Contains(ESpells.SpecialSpear))
        {
            _spellsAvailable.Remove(ESpells.SpecialSpear);
            Debug.Log("<color=red>SPEAR -</color>");
        }
        else if (flag == _clawsTimestamp && _spellsAvailable.Contains(ESpells.SpecialClaws))
        {
            _spellsAvailable.Remove(ESpells.SpecialClaws);
            Debug.Log("<color=red>CLAWS -</color>");
        }
        else if (flag == _harpoonTimestamp && _spellsAvailable.Contains(ESpells.SpecialHarpoon))
        {
            _spellsAvailable.Remove(ESpells.SpecialHarpoon);
            Debug.Log("<color=red>HARPOON -</color>");
        }
        else if (flag == _gauntletTimestamp && _spellsAvailable.Contains(ESpells.SpecialGauntlet))
        {
            _spellsAvailable.Remove(ESpells.SpecialGauntlet);
            Debug.Log("<color=red>GAUNTLET -</color>");
        }
        else if (flag == _scimitarsTimestamp && _spellsAvailable.Contains(ESpells.SpecialScimitars))
        {
            _spellsAvailable.Remove(ESpells.SpecialScimitars);
            Debug.Log("<color=red>SCIMITARS -</color>");
        }
    }

    protected override void OnBehaviourMessage(string message)
    {
        base.OnBehaviourMessage(message);
        // base runs first; only the update command triggers a fresh random pick of buff and spell.
        if (message == k_updateCommand) { UpdateSpellsAvailability(); }
    }

    /// <summary>
    /// Applies every settings entry matching the buff type: it registers the modifier on its own
    /// pawn and spawns a local visual effect sized to the buff's duration.
    /// </summary>
    private void OnAnimationCallbackDoBuff(EBuffs buffType)
    {
        for (int i = 0; i < _buffSettings.Length; i++)
        {
            BuffSettings buffSetting = _buffSettings[i];
            if (buffSetting.BuffType == buffType)
            {
                _unitPawn.ModifierController.RegisterModifierSelf(buffSetting.Modifier);

                // The spawned prefab must carry a BuffEffectController; Init is called on the
                // GetComponent result without a null check.
                BuffEffectController requestedBuffVisual = _unitPawn.EffectsSpawner.SpawnEffectLocal(buffSetting.BuffPrefab.transform, false, float.MaxValue).GetComponent<BuffEffectController>();
                // The visual's lifetime is the modifier duration scaled by the pawn's buff time
                // multiplier; for example, duration 5 with multiplier 1.5 gives 7.5.
                requestedBuffVisual.Init(buffSetting.Modifier.Duration * _unitPawn.ModifierController.BuffTimeMultiplier);
            }
        }
    }

    /// <summary>
    /// Runs the spell item's generic-unit action on the doppelganger pawn for every entry matching
    /// the type; AvailableToUse is not consulted here.
    /// </summary>
    private void OnAnimationCallbackDoSpell(ESpells spellType)
    {
        for (int i = 0; i < _spellSettings.Length; i++)
        {
            SpellSettings spellSetting = _spellSettings[i];
            if (spellSetting.SpellType == spellType)
            {
                spellSetting.SpellItem.DoActionGenericUnit(_unitPawnDoppelganger);
            }
        }
    }

    /// <summary>
    /// Death cleanup after base handling: it detaches from the player, absorbs the clone if
    /// enabled, and cancels a running auto-kill timer together with its UnitsHandler registration.
    /// </summary>
    protected override void OnHealthEntityDeath(int deathAnimationIndex)
    {
        base.OnHealthEntityDeath(deathAnimationIndex);

        if (_player != null)
        {
            _player.OnDeathCallback -= OnPlayerDeath;
            _player = null;
        }

        if(_absorbOnDeath)
        {
            SceneController.Instance.AbsorbClone();
        }

        // Unregistration happens only when the coroutine reference is still set, which keeps it
        // paired with the registration in OnEnable.
        if(_autoKillTimerCoroutine != null)
        {
            StopCoroutine(_autoKillTimerCoroutine);
            _autoKillTimerCoroutine = null;

            UnitsHandler.Instance.UnregisterDecoyOrFriendlyDoppel(this);
        }
    }

    /// <summary>
    /// When the player dies, the health entity's damage retention is dropped and the handler
    /// removes itself, so it runs at most once.
    /// </summary>
    private void OnPlayerDeath(UnitController player)
    {
        HealthEntity.IgnoreDamageRetain();

        if (_player != null)
        {
            _player.OnDeathCallback -= OnPlayerDeath;
            _player = null;
        }
    }

    /// <summary>
    /// SceneController.Instance.Player must exist when Awake runs, because the death subscription
    /// dereferences it directly.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _unitPawnDoppelganger = _unitPawn as UnitPawnDoppelganger;
        _healthEntityDoppelganger = _healthEntity as HealthEntityDoppelganger;
        // Subscribes before Setup, so the damage-limit event has its handler from the start.
        _healthEntityDoppelganger.OnDamageLimitAchieved += OnDamageToHealReceived;
        _healthEntityDoppelganger.Setup(_damageReceiveForHeal, _damageReceiveForHealTime);

        _player = SceneController.Instance.Player;
        _player.OnDeathCallback += OnPlayerDeath;
    }

    /// <summary>
    /// The order matters: overrides first, then the flag-change subscription, then the flag lookups
    /// and settings copies that Update depends on.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        for (int f = 0; f < _flagsOverride.Length; f++)
        {
            FlagKeyValuePair flagOverride = _flagsOverride[f];
            _behaviourInstance.SetFlag(flagOverride.Key, flagOverride.Value);
        }

        // Subscribed after the overrides are written, so those writes happen before the handler is
        // attached.
        _behaviourInstance.OnFlagChanged += OnBehaviourFlagChanged;

        // A type with no settings entry leaves its copy at default (AvailableToUse false) and its
        // flags null; Update short-circuits on AvailableToUse, so those null flags are never read.
        for (int i = 0; i < _buffSettings.Length; i++)
        {
            if (_buffSettings[i].BuffType == EBuffs.CorrosiveTouch)
            {
                _buffCorrosiveTouchSettings = _buffSettings[i];
                _corrosiveTouchCooldown = _behaviourInstance.GetFlag(_buffCorrosiveTouchSettings.FlagCooldown);
                _corrosiveTouchTimestamp = _behaviourInstance.GetFlag(_buffCorrosiveTouchSettings.FlagTimestamp);
            }
            if (_buffSettings[i].BuffType == EBuffs.Rage)
            {
                _buffRageSettings = _buffSettings[i];
                _rageCooldown = _behaviourInstance.GetFlag(_buffRageSettings.FlagCooldown);
                _rageTimestamp = _behaviourInstance.GetFlag(_buffRageSettings.FlagTimestamp);
            }
        }

        // Looked up by a fixed name, unlike the per-entry flag names in the settings arrays.
        _chainIndexFollow = _behaviourInstance.GetFlag(k_spellChainIndexFollow);
        for (int i = 0; i < _spellSettings.Length; i++)
        {
            if (_spellSettings[i].SpellType == ESpells.Burst)
            {
                _spellBurstSettings = _spellSettings[i];
                _burstCooldown = _behaviourInstance.GetFlag(_spellBurstSettings.FlagCooldown);
                _burstTimestamp = _behaviourInstance.GetFlag(_spellBurstSettings.FlagTimestamp);
            }
            if (_spellSettings[i].SpellType == ESpells.Seismic)
            {
                _spellSeismicSettings = _spellSettings[i];
                _seismicCooldown = _behaviourInstance.GetFlag(_spellSeismicSettings.FlagCooldown);
                _seismicTimestamp = _behaviourInstance.GetFlag(_spellSeismicSettings.FlagTimestamp);
            }
            // Each weapon special is enabled only when the player's last weapon is the matching
            // type; SpecialClaws matches Painwheel.
            if (_spellSettings[i].SpellType == ESpells.SpecialHammer)
            {
                if (PlayerInventory.LastWeapon != null && PlayerInventory.LastWeapon.WeaponType == Constants.PlayerRelated.EPlayerWeaponType.Hammer)
                {
                    // This writes into the array element itself, because SpellSettings is a
                    // struct; the copy on the next line then carries the flag into Update.
                    _spellSettings[i].AvailableToUse = true;
                }
                _specialHammerSettings = _spellSettings[i];
                _hammerCooldown = _behaviourInstance.GetFlag(_specialHammerSettings.FlagCooldown);
                _hammerTimestamp = _behaviourInstance.GetFlag(_specialHammerSettings.FlagTimestamp);
            }
            if (_spellSettings[i].SpellType == ESpells.SpecialWhirlwind)
            {
                if (PlayerInventory.LastWeapon != null && PlayerInventory.LastWeapon.WeaponType == Constants.PlayerRelated.EPlayerWeaponType.Whirlwind)
                {
                    _spellSettings[i].AvailableToUse = true;
                }
                _specialWhirlwindSettings = _spellSettings[i];
                _whirlwindCooldown = _behaviourInstance.GetFlag(_specialWhirlwindSettings.FlagCooldown);
                _whirlwindTimestamp = _behaviourInstance.GetFlag(_specialWhirlwindSettings.FlagTimestamp);
            }
            if (_spellSettings[i].SpellType == ESpells.SpecialSpear)
            {
                if (PlayerInventory.LastWeapon != null && PlayerInventory.LastWeapon.WeaponType == Constants.PlayerRelated.EPlayerWeaponType.Spear)
                {
                    _spellSettings[i].AvailableToUse = true;
                }
                _specialSpearSettings = _spellSettings[i];
                _spearCooldown = _behaviourInstance.GetFlag(_specialSpearSettings.FlagCooldown);
                _spearTimestamp = _behaviourInstance.GetFlag(_specialSpearSettings.FlagTimestamp);
            }
            if (_spellSettings[i].SpellType == ESpells.SpecialClaws)
            {
                if (PlayerInventory.LastWeapon != null && PlayerInventory.LastWeapon.WeaponType == Constants.PlayerRelated.EPlayerWeaponType.Painwheel)
                {
                    _spellSettings[i].AvailableToUse = true;
                }
                _specialClawsSettings = _spellSettings[i];
                _clawsCooldown = _behaviourInstance.GetFlag(_specialClawsSettings.FlagCooldown);
                _clawsTimestamp = _behaviourInstance.GetFlag(_specialClawsSettings.FlagTimestamp);
            }
            if (_spellSettings[i].SpellType == ESpells.SpecialHarpoon)
            {
                if (PlayerInventory.LastWeapon != null && PlayerInventory.LastWeapon.WeaponType == Constants.PlayerRelated.EPlayerWeaponType.Harpoon)
                {
                    _spellSettings[i].AvailableToUse = true;
                }
                _specialHarpoonSettings = _spellSettings[i];
                _harpoonCooldown = _behaviourInstance.GetFlag(_specialHarpoonSettings.FlagCooldown);
                _harpoonTimestamp = _behaviourInstance.GetFlag(_specialHarpoonSettings.FlagTimestamp);
            }
            if (_spellSettings[i].SpellType == ESpells.SpecialGauntlet)
            {
                if (PlayerInventory.LastWeapon != null && PlayerInventory.LastWeapon.WeaponType == Constants.PlayerRelated.EPlayerWeaponType.Gauntlet)
                {
                    _spellSettings[i].AvailableToUse = true;
                }
                _specialGauntletSettings = _spellSettings[i];
                _gauntletCooldown = _behaviourInstance.GetFlag(_specialGauntletSettings.FlagCooldown);
                _gauntletTimestamp = _behaviourInstance.GetFlag(_specialGauntletSettings.FlagTimestamp);
            }
            if (_spellSettings[i].SpellType == ESpells.SpecialScimitars)
            {
                if (PlayerInventory.LastWeapon != null && PlayerInventory.LastWeapon.WeaponType == Constants.PlayerRelated.EPlayerWeaponType.Scimitars)
                {
                    _spellSettings[i].AvailableToUse = true;
                }
                _specialScimitarsSettings = _spellSettings[i];
                _scimitarsCooldown = _behaviourInstance.GetFlag(_specialScimitarsSettings.FlagCooldown);
                _scimitarsTimestamp = _behaviourInstance.GetFlag(_specialScimitarsSettings.FlagTimestamp);
            }
        }
    }


    /// <summary>
    /// Unsubscribes from the player if neither death path has already done so.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (_player != null)
        {
            _player.OnDeathCallback -= OnPlayerDeath;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        
        // A positive timer starts the kill countdown and registers the unit; re-enabling restarts
        // the full countdown.
        if(_autoKillTimer > 0f)
        {
            _autoKillTimerCoroutine = StartCoroutine(CAutoKillWithTimer(_autoKillTimer));
            UnitsHandler.Instance.RegisterDecoyOrFriendlyDoppel(this);
        }
    }

    /// <summary>
    /// Disabling cancels the countdown and unregisters, matching OnEnable, so a disable/enable
    /// cycle never registers twice.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();

        if (_autoKillTimerCoroutine != null)
        {
            StopCoroutine(_autoKillTimerCoroutine);
            _autoKillTimerCoroutine = null;

            UnitsHandler.Instance.UnregisterDecoyOrFriendlyDoppel(this);
        }
    }

    /// <summary>
    /// Each frame it enforces the heal timeout, then re-adds each ability whose cooldown has
    /// expired and that is not already listed.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (_doingHeal && _healEndTime <= Time.time)
        {
            StopHealing();
        }

        // For example, with timestamp 10 and cooldown 4, the buff is added on the first frame
        // where Time.time is above 14.
        if (_buffCorrosiveTouchSettings.AvailableToUse &&
            !_buffsAvailable.Contains(EBuffs.CorrosiveTouch) &&
            Time.time > _corrosiveTouchTimestamp.Value + _corrosiveTouchCooldown.Value)
        {
            _buffsAvailable.Add(EBuffs.CorrosiveTouch);
            Debug.Log("<color=green>Corrosive Touch +</color>");
        }
        if (_buffRageSettings.AvailableToUse &&
            !_buffsAvailable.Contains(EBuffs.Rage) &&
            Time.time > _rageTimestamp.Value + _rageCooldown.Value)
        {
            _buffsAvailable.Add(EBuffs.Rage);
            Debug.Log("<color=green>Rage +</color>");
        }

        // Tracks spells only; buffs becoming available do not affect the chain index.
        bool changedFlag = false;
        if (_spellBurstSettings.AvailableToUse &&
            !_spellsAvailable.Contains(ESpells.Burst) &&
            Time.time > _burstTimestamp.Value + _burstCooldown.Value)
        {
            changedFlag = true;
            _spellsAvailable.Add(ESpells.Burst);
            Debug.Log("<color=green>Burst +</color>");
        }
        if (_spellSeismicSettings.AvailableToUse &&
            !_spellsAvailable.Contains(ESpells.Seismic) &&
            Time.time > _seismicTimestamp.Value + _seismicCooldown.Value)
        {
            changedFlag = true; 
            _spellsAvailable.Add(ESpells.Seismic);
            Debug.Log("<color=green>Seismic +</color>");
        }
        if (_specialHammerSettings.AvailableToUse &&
            !_spellsAvailable.Contains(ESpells.SpecialHammer) &&
            Time.time > _hammerTimestamp.Value + _hammerCooldown.Value)
        {
            changedFlag = true;
            _spellsAvailable.Add(ESpells.SpecialHammer);
            Debug.Log("<color=green>HAMMER +</color>");
        }
        if (_specialWhirlwindSettings.AvailableToUse &&
            !_spellsAvailable.Contains(ESpells.SpecialWhirlwind) &&
            Time.time > _whirlwindTimestamp.Value + _whirlwindCooldown.Value)
        {
            changedFlag = true;
            _spellsAvailable.Add(ESpells.SpecialWhirlwind);
            Debug.Log("<color=green>WHIRLWIND +</color>");
        }
        if (_specialSpearSettings.AvailableToUse &&
            !_spellsAvailable.Contains(ESpells.SpecialSpear) &&
            Time.time > _spearTimestamp.Value + _spearCooldown.Value)
        {
            changedFlag = true;
            _spellsAvailable.Add(ESpells.SpecialSpear);
            Debug.Log("<color=green>SPEAR +</color>");
        }
        if (_specialClawsSettings.AvailableToUse &&
            !_spellsAvailable.Contains(ESpells.SpecialClaws) &&
            Time.time > _clawsTimestamp.Value + _clawsCooldown.Value)
        {
            changedFlag = true;
            _spellsAvailable.Add(ESpells.SpecialClaws);
            Debug.Log("<color=green>CLAWS +</color>");
        }
        if (_specialHarpoonSettings.AvailableToUse &&
            !_spellsAvailable.Contains(ESpells.SpecialHarpoon) &&
            Time.time > _harpoonTimestamp.Value + _harpoonCooldown.Value)
        {
            changedFlag = true;
            _spellsAvailable.Add(ESpells.SpecialHarpoon);
            Debug.Log("<color=green>HARPOON +</color>");
        }
        if (_specialGauntletSettings.AvailableToUse &&
            !_spellsAvailable.Contains(ESpells.SpecialGauntlet) &&
            Time.time > _gauntletTimestamp.Value + _gauntletCooldown.Value)
        {
            changedFlag = true;
            _spellsAvailable.Add(ESpells.SpecialGauntlet);
            Debug.Log("<color=green>GAUNTLET +</color>");
        }
        if (_specialScimitarsSettings.AvailableToUse &&
            !_spellsAvailable.Contains(ESpells.SpecialScimitars) &&
            Time.time > _scimitarsTimestamp.Value + _scimitarsCooldown.Value)
        {
            changedFlag = true;
            _spellsAvailable.Add(ESpells.SpecialScimitars);
            Debug.Log("<color=green>SCIMITARS +</color>");
        }

        if (changedFlag)
        {
            // The integer Random.Range excludes the maximum, so the follow index is 0, 1 or 2.
            int randomValue = Random.Range(0, 3);
            _chainIndexFollow.Value = randomValue;
        }
    }
}
