/*
 * Drives a boss unit that picks buffs and spells from cooldown-gated pools and heals itself when
 * enough damage is taken. Each frame, Update re-adds an ability to its pool once the current time
 * passes its timestamp flag plus its cooldown flag. OnBehaviourFlagChanged removes an ability from
 * the pool when its timestamp flag changes. On the behaviour's update message, the pool sizes and
 * one random pick from each pool are written back as flags. Animation callbacks run the chosen
 * buff or spell and drive the heal cycle, which ends at full HP, when the maximum heal duration
 * runs out, or when StopHealing is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitControllerBossIrma1 : UnitController
{
    #region HealthAndHealing

    [Header ("Healing")]
    [SerializeField] private int _damageReceiveForHeal;
    [SerializeField] private float _damageReceiveForHealTime;
    /// <summary>
    /// HP restored by each heal-tick animation callback.
    /// </summary>
    [SerializeField] private float _healTickValue;
    /// <summary>
    /// Upper bound in seconds on one heal; OnAnimationCallbackHealStarted turns it into
    /// _healEndTime.
    /// </summary>
    [SerializeField] private float _healMaxDuration;

    private const string k_shouldDoHeal = "shouldDoHeal";
    private const string k_stopHeal = "stopHeal";

    private HealthEntityDoppelganger _healthEntityDoppelganger;
    private UnitPawnBossIrma1 _unitPawnIrma1;
    /// <summary>
    /// Absolute time at which Update ends an ongoing heal, e.g. a start at 20 with a maximum
    /// duration of 4 gives 24.
    /// </summary>
    private float _healEndTime;
    /// <summary>
    /// True from the heal-start callback until StopHealing; Update and the tick callback only stop
    /// a heal while this is set.
    /// </summary>
    private bool _doingHeal;

    #endregion


    #region Moon

    /// <summary>
    /// While set, Update never offers MoonArmor again, even after its cooldown has elapsed.
    /// </summary>
    private bool _moonArmorActive;

    public event Action OnMoonArmorTriggered;

    #endregion


    #region Buffs

    /// <summary>
    /// Inspector entries that Start matches by BuffType; a type missing from this array keeps a
    /// default struct whose AvailableToUse is false, so it is never offered.
    /// </summary>
    [SerializeField] private BuffSettings[] _buffSettings;

    [Serializable]
    public struct BuffSettings
    {
        public EBuffs BuffType;
        public UnitModifierBase Modifier;
        public BuffEffectController BuffPrefab;
        public string FlagCooldown;
        public string FlagTimestamp;
        public bool AvailableToUse;
    }

    [Serializable]
    public enum EBuffs
    {
        CorrosiveTouch,
        Rage,
        MoonArmor
    }

    /// <summary>
    /// Buffs whose cooldown has elapsed; the Contains checks before each Add keep every buff in the
    /// list at most once.
    /// </summary>
    List<EBuffs> _buffsAvailable = new List<EBuffs>();

    const string k_updateCommand = "updateBuffsSpells";
    const string k_anyBuffAvailable = "anyBuffAvailable";
    const string k_buffIndexToChose = "buffIndexToChose";

    /// <summary>
    /// Copies of the matching inspector entries taken in Start; as structs they do not follow later
    /// changes to the array.
    /// </summary>
    BuffSettings _buffCorrosiveTouchSettings;
    BuffSettings _buffRageSettings;
    BuffSettings _moonArmorSettings;

    /// <summary>
    /// Flags resolved in Start from the names in the settings; Update treats timestamp plus
    /// cooldown as the time the ability becomes available again.
    /// </summary>
    BehaviourStateMachine.BehaviourFlag _corrosiveTouchCooldown;
    BehaviourStateMachine.BehaviourFlag _corrosiveTouchTimestamp;

    BehaviourStateMachine.BehaviourFlag _rageCooldown;
    BehaviourStateMachine.BehaviourFlag _rageTimestamp;

    BehaviourStateMachine.BehaviourFlag _moonArmorCooldown;
    BehaviourStateMachine.BehaviourFlag _moonArmorTimestamp;


    #endregion


    #region Spells

    [SerializeField] private SpellSettings[] _spellSettings;

    [Serializable]
    public struct SpellSettings
    {
        public ESpells SpellType;
        public PlayerItemSpell SpellItem;
        public string FlagCooldown;
        public string FlagTimestamp;
        public bool AvailableToUse;
    }

    [Serializable]
    public enum ESpells
    {
        Burst,
        Seismic,
        SpecialHammer,
        SpecialWhirlwind,
        SpecialSpear,
        SpecialClaws,
        SpecialHarpoon
    }

    /// <summary>
    /// Spells whose cooldown has elapsed, each present at most once for the same reason as
    /// _buffsAvailable.
    /// </summary>
    List<ESpells> _spellsAvailable = new List<ESpells>();

    const string k_anySpellAvaialble = "anySpellAvailable";
    const string k_spellIndexToChose = "spellIndexToChose";
    const string k_spellChainIndexFollow = "spellChainIndexFollow";


    /// <summary>
    /// Flag Update sets to a random value 0, 1 or 2 whenever at least one spell became available
    /// that frame.
    /// </summary>
    BehaviourStateMachine.BehaviourFlag _chainIndexFollow;

    SpellSettings _spellBurstSettings;
    SpellSettings _spellSeismicSettings;

    SpellSettings _specialHammerSettings;
    SpellSettings _specialWhirlwindSettings;
    SpellSettings _specialSpearSettings;
    SpellSettings _specialClawsSettings;
    SpellSettings _specialHarpoonSettings;


    BehaviourStateMachine.BehaviourFlag _burstCooldown;
    BehaviourStateMachine.BehaviourFlag _burstTimestamp;

    BehaviourStateMachine.BehaviourFlag _seismicCooldown;
    BehaviourStateMachine.BehaviourFlag _seismicTimestamp;


    BehaviourStateMachine.BehaviourFlag _hammerCooldown;
    BehaviourStateMachine.BehaviourFlag _hammerTimestamp;

    BehaviourStateMachine.BehaviourFlag _whirlwindCooldown;
    BehaviourStateMachine.BehaviourFlag _whirlwindTimestamp;

    BehaviourStateMachine.BehaviourFlag _spearCooldown;
    BehaviourStateMachine.BehaviourFlag _spearTimestamp;

    BehaviourStateMachine.BehaviourFlag _clawsCooldown;
    BehaviourStateMachine.BehaviourFlag _clawsTimestamp;

    BehaviourStateMachine.BehaviourFlag _harpoonCooldown;
    BehaviourStateMachine.BehaviourFlag _harpoonTimestamp;

    #endregion


    #region PublicAPI

    /// <summary>
    /// Writes the current time to the moon armor timestamp flag, which Update compares against, so
    /// the cooldown counts from this moment, and records whether the armor is active so Update
    /// stops offering it while it is up.
    /// </summary>
    public void SetMoonArmor(bool value, HealthEntity armorHealthEntity)
    {
        _behaviourInstance.SetFlag(_moonArmorTimestamp.Key, Time.time);
        _unitPawnIrma1.SetMoonArmor(value, armorHealthEntity);
        _moonArmorActive = value;
    }

    /// <summary>
    /// Halts the behaviour state machine before handing the pawn the moon transform, so no further
    /// behaviour steps run during the merge.
    /// </summary>
    public void SetMerging(Transform moonTransform)
    {
        _behaviourInstance.StopBehaviour();
        _unitPawnIrma1.SetMerging(moonTransform);
    }

    #endregion


    #region PrivateAPI

    /// <summary>
    /// Clears the heal state, fires the stop-heal animator trigger and lets the doppelganger resume
    /// retaining damage; this is the single exit path for both the full-HP and the time-out cases.
    /// </summary>
    void StopHealing()
    {
        _doingHeal = false;
        UnitPawn.UnitAnimatorController.SetTrigger(k_stopHeal, true);
        _healthEntityDoppelganger.ShouldIgnoreDamageRetaining = false;
    }

    /// <summary>
    /// Publishes the pool sizes and one random pick per pool. The stored value is the enum value,
    /// not the list index: with buffs [Rage, MoonArmor], a random index of 1 stores MoonArmor, i.e.
    /// 2. When a pool is empty, only its count (0) is written and the previous index flag is left
    /// as it was.
    /// </summary>
    void UpdateSpellsAvailability()
    {
        _behaviourInstance.SetFlag(k_anyBuffAvailable, _buffsAvailable.Count);

        if (_buffsAvailable.Count > 0)
        {
            // Random.Range with int arguments excludes the upper bound, so the index stays within
            // the list.
            int buffIndex = UnityEngine.Random.Range(0, _buffsAvailable.Count);
            _behaviourInstance.SetFlag(k_buffIndexToChose, (int) _buffsAvailable[buffIndex]);
        }

        _behaviourInstance.SetFlag(k_anySpellAvaialble, _spellsAvailable.Count);

        if (_spellsAvailable.Count > 0)
        {
            int spellIndex = UnityEngine.Random.Range(0, _spellsAvailable.Count);
            _behaviourInstance.SetFlag(k_spellIndexToChose, (int) _spellsAvailable[spellIndex]);
        }
    }

    #endregion


    #region AnimationCallbacks

    #region Healing

    /// <summary>
    /// Fired by the doppelganger when the damage limit is reached; the null-conditional covers
    /// calls that arrive before the behaviour instance exists.
    /// </summary>
    void OnDamageToHealReceived()
    {
        _behaviourInstance?.SetFlag(k_shouldDoHeal, 1);
    }

    /// <summary>
    /// Clears the heal request so the behaviour does not start another heal, sets the time limit,
    /// and makes the doppelganger ignore damage retaining while healing.
    /// </summary>
    void OnAnimationCallbackHealStarted()
    {
        _doingHeal = true;
        _behaviourInstance?.SetFlag(k_shouldDoHeal, 0);
        _healEndTime = Time.time + _healMaxDuration;
        _healthEntityDoppelganger.ShouldIgnoreDamageRetaining = true;
    }

    /// <summary>
    /// The heal is applied before the check, so a tick that fills HP to MaxHP ends the heal at
    /// once; a tick arriving after the heal stopped still heals but does not call StopHealing
    /// again.
    /// </summary>
    void OnAnimationCallbackHealTick()
    {
        _healthEntityDoppelganger.TakeHeal(_healTickValue);

        if (_doingHeal && _healthEntityDoppelganger.CurrentHP == _healthEntityDoppelganger.MaxHP)
        {
            StopHealing();
        }
    }

    #endregion


    /// <summary>
    /// A timestamp change means the ability was just used, so it leaves its pool until Update
    /// re-adds it after the cooldown. Each flag maps to at most one ability, so the method returns
    /// after the first match; the Contains condition skips the removal when the ability is not in
    /// the pool.
    /// </summary>
    void OnBehaviourFlagChanged(BehaviourStateMachine.BehaviourFlag flag)
    {
        #region Buffs

        if (flag == _corrosiveTouchTimestamp && _buffsAvailable.Contains(EBuffs.CorrosiveTouch))
        {
            _buffsAvailable.Remove(EBuffs.CorrosiveTouch);
            Debug.Log("<color=red>Corrosive Touch -</color>");
            return;
        }

        if (flag == _rageTimestamp && _buffsAvailable.Contains(EBuffs.Rage))
        {
            _buffsAvailable.Remove(EBuffs.Rage);
            Debug.Log("<color=red>Rage -</color>");
            return;
        }

        if (flag == _moonArmorTimestamp && _buffsAvailable.Contains(EBuffs.MoonArmor))
        {
            _buffsAvailable.Remove(EBuffs.MoonArmor);
            Debug.Log("<color=red>ARMOR -</color>");
            return;
        }

        #endregion


        #region Spells

        if (flag == _burstTimestamp && _spellsAvailable.Contains(ESpells.Burst))
        {
            _spellsAvailable.Remove(ESpells.Burst);
            Debug.Log("<color=red>Burst -</color>");
            return;
        }

        if (flag == _seismicTimestamp && _spellsAvailable.Contains(ESpells.Seismic))
        {
            _spellsAvailable.Remove(ESpells.Seismic);
            Debug.Log("<color=red>Seismic -</color>");
            return;
        }

        if (flag == _hammerTimestamp && _spellsAvailable.Contains(ESpells.SpecialHammer))
        {
            _spellsAvailable.Remove(ESpells.SpecialHammer);
            Debug.Log("<color=red>HAMMER -</color>");
            return;
        }

        if (flag == _whirlwindTimestamp && _spellsAvailable.Contains(ESpells.SpecialWhirlwind))
        {
            _spellsAvailable.Remove(ESpells.SpecialWhirlwind);
            Debug.Log("<color=red>WHIRLWIND -</color>");
            return;
        }

        if (flag == _spearTimestamp && _spellsAvailable.Contains(ESpells.SpecialSpear))
        {
            _spellsAvailable.Remove(ESpells.SpecialSpear);
            Debug.Log("<color=red>SPEAR -</color>");
            return;
        }

        if (flag == _clawsTimestamp && _spellsAvailable.Contains(ESpells.SpecialClaws))
        {
            _spellsAvailable.Remove(ESpells.SpecialClaws);
            Debug.Log("<color=red>CLAWS -</color>");
            return;
        }

        if (flag == _harpoonTimestamp && _spellsAvailable.Contains(ESpells.SpecialHarpoon))
        {
            _spellsAvailable.Remove(ESpells.SpecialHarpoon);
            Debug.Log("<color=red>HARPOON -</color>");
        }

        #endregion
    }

    /// <summary>
    /// Reacts only to the update command, after the base class has handled the message.
    /// </summary>
    protected override void OnBehaviourMessage(string message)
    {
        base.OnBehaviourMessage(message);

        if (message == k_updateCommand)
        {
            UpdateSpellsAvailability();
        }
    }

    /// <summary>
    /// Runs the effect for every settings entry of the requested type. MoonArmor only raises
    /// OnMoonArmorTriggered for an outside listener; the other buffs register their modifier and
    /// spawn an effect whose timer is the modifier duration scaled by the buff time multiplier,
    /// e.g. 6 × 1.5 = 9 seconds.
    /// </summary>
    void OnAnimationCallbackDoBuff(EBuffs buffType)
    {
        for (int i = 0; i < _buffSettings.Length; i++)
        {
            BuffSettings buffSetting = _buffSettings[i];

            if (buffSetting.BuffType == buffType)
            {
                if (buffType == EBuffs.MoonArmor)
                {
                    OnMoonArmorTriggered?.Invoke();
                }
                else
                {
                    _unitPawn.ModifierController.RegisterModifierSelf(buffSetting.Modifier);

                    // The effect is spawned with a lifetime of float.MaxValue, so its end is
                    // governed by the duration passed to Init.
                    var effect = _unitPawn.EffectsSpawner.SpawnEffectLocal(buffSetting.BuffPrefab.transform, false, float.MaxValue);
                    effect.GetComponent<BuffEffectController>().Init(buffSetting.Modifier.Duration * _unitPawn.ModifierController.BuffTimeMultiplier);
                }
            }
        }
    }

    /// <summary>
    /// Casts the spell item of every entry matching the requested type, with the Irma pawn as
    /// caster.
    /// </summary>
    void OnAnimationCallbackDoSpell(ESpells spellType)
    {
        for (int i = 0; i < _spellSettings.Length; i++)
        {
            SpellSettings spellSetting = _spellSettings[i];

            if (spellSetting.SpellType == spellType)
            {
                spellSetting.SpellItem.DoActionGenericUnit(_unitPawnIrma1);
            }
        }
    }

    #endregion


    /// <summary>
    /// Unsubscribes before the base death handling so that flag changes after death no longer touch
    /// the pools.
    /// </summary>
    protected override void OnHealthEntityDeath(int deathAnimationIndex)
    {
        if (_behaviourInstance != null)
        {
            _behaviourInstance.OnFlagChanged -= OnBehaviourFlagChanged;
        }

        base.OnHealthEntityDeath(deathAnimationIndex);
    }


    #region MonoBehaviour

    /// <summary>
    /// Needs the base Awake to assign _unitPawn and _healthEntity first; the health entity must be
    /// a HealthEntityDoppelganger, or the subscription below dereferences null.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        _unitPawnIrma1 = _unitPawn as UnitPawnBossIrma1;
        _healthEntityDoppelganger = _healthEntity as HealthEntityDoppelganger;
        _healthEntityDoppelganger.OnDamageLimitAchieved += OnDamageToHealReceived;
        _healthEntityDoppelganger.Setup(_damageReceiveForHeal, _damageReceiveForHealTime);
    }

    /// <summary>
    /// Runs after base.Start, which makes _behaviourInstance available. Resolves the cooldown and
    /// timestamp flags for each configured buff and spell by the names in their settings, and
    /// subscribes to flag changes so the pools can shrink when abilities are used.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        _behaviourInstance.OnFlagChanged += OnBehaviourFlagChanged;


        for (int i = 0; i < _buffSettings.Length; i++)
        {
            if (_buffSettings[i].BuffType == EBuffs.CorrosiveTouch)
            {
                _buffCorrosiveTouchSettings = _buffSettings[i];
                _corrosiveTouchCooldown = _behaviourInstance.GetFlag(_buffCorrosiveTouchSettings.FlagCooldown);
                _corrosiveTouchTimestamp = _behaviourInstance.GetFlag(_buffCorrosiveTouchSettings.FlagTimestamp);
            }
            else if (_buffSettings[i].BuffType == EBuffs.Rage)
            {
                _buffRageSettings = _buffSettings[i];
                _rageCooldown = _behaviourInstance.GetFlag(_buffRageSettings.FlagCooldown);
                _rageTimestamp = _behaviourInstance.GetFlag(_buffRageSettings.FlagTimestamp);
            }
            else if (_buffSettings[i].BuffType == EBuffs.MoonArmor)
            {
                _moonArmorSettings = _buffSettings[i];
                _moonArmorCooldown = _behaviourInstance.GetFlag(_moonArmorSettings.FlagCooldown);
                _moonArmorTimestamp = _behaviourInstance.GetFlag(_moonArmorSettings.FlagTimestamp);
            }
        }

        _chainIndexFollow = _behaviourInstance.GetFlag(k_spellChainIndexFollow);

        for (int i = 0; i < _spellSettings.Length; i++)
        {
            if (_spellSettings[i].SpellType == ESpells.Burst)
            {
                _spellBurstSettings = _spellSettings[i];
                _burstCooldown = _behaviourInstance.GetFlag(_spellBurstSettings.FlagCooldown);
                _burstTimestamp = _behaviourInstance.GetFlag(_spellBurstSettings.FlagTimestamp);
            }
            else if (_spellSettings[i].SpellType == ESpells.Seismic)
            {
                _spellSeismicSettings = _spellSettings[i];
                _seismicCooldown = _behaviourInstance.GetFlag(_spellSeismicSettings.FlagCooldown);
                _seismicTimestamp = _behaviourInstance.GetFlag(_spellSeismicSettings.FlagTimestamp);
            }
            else if (_spellSettings[i].SpellType == ESpells.SpecialHammer)
            {
                _specialHammerSettings = _spellSettings[i];
                _hammerCooldown = _behaviourInstance.GetFlag(_specialHammerSettings.FlagCooldown);
                _hammerTimestamp = _behaviourInstance.GetFlag(_specialHammerSettings.FlagTimestamp);
            }
            else if (_spellSettings[i].SpellType == ESpells.SpecialWhirlwind)
            {
                _specialWhirlwindSettings = _spellSettings[i];
                _whirlwindCooldown = _behaviourInstance.GetFlag(_specialWhirlwindSettings.FlagCooldown);
                _whirlwindTimestamp = _behaviourInstance.GetFlag(_specialWhirlwindSettings.FlagTimestamp);
            }
            else if (_spellSettings[i].SpellType == ESpells.SpecialSpear)
            {
                _specialSpearSettings = _spellSettings[i];
                _spearCooldown = _behaviourInstance.GetFlag(_specialSpearSettings.FlagCooldown);
                _spearTimestamp = _behaviourInstance.GetFlag(_specialSpearSettings.FlagTimestamp);
            }
            else if (_spellSettings[i].SpellType == ESpells.SpecialClaws)
            {
                _specialClawsSettings = _spellSettings[i];
                _clawsCooldown = _behaviourInstance.GetFlag(_specialClawsSettings.FlagCooldown);
                _clawsTimestamp = _behaviourInstance.GetFlag(_specialClawsSettings.FlagTimestamp);
            }
            else if (_spellSettings[i].SpellType == ESpells.SpecialHarpoon)
            {
                _specialHarpoonSettings = _spellSettings[i];
                _harpoonCooldown = _behaviourInstance.GetFlag(_specialHarpoonSettings.FlagCooldown);
                _harpoonTimestamp = _behaviourInstance.GetFlag(_specialHarpoonSettings.FlagTimestamp);
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Guarded because the behaviour instance may be missing; removing a handler that
        // OnHealthEntityDeath already removed has no effect.
        if (_behaviourInstance != null)
        {
            _behaviourInstance.OnFlagChanged -= OnBehaviourFlagChanged;
        }
    }

    /// <summary>
    /// Ends a timed-out heal, then refills the pools. An ability is added only if it is enabled in
    /// its settings, not already pooled, and past its cooldown: timestamp 10 with cooldown 5
    /// qualifies once Time.time exceeds 15.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (_doingHeal && _healEndTime <= Time.time)
        {
            StopHealing();
        }


        #region Buffs Check

        if (_buffCorrosiveTouchSettings.AvailableToUse &&
            !_buffsAvailable.Contains(EBuffs.CorrosiveTouch) &&
            Time.time >
            _corrosiveTouchTimestamp.Value + _corrosiveTouchCooldown.Value)
        {
            _buffsAvailable.Add(EBuffs.CorrosiveTouch);
            Debug.Log("<color=green>Corrosive Touch +</color>");
        }

        if (_buffRageSettings.AvailableToUse &&
            !_buffsAvailable.Contains(EBuffs.Rage) &&
            Time.time >
            _rageTimestamp.Value + _rageCooldown.Value)
        {
            _buffsAvailable.Add(EBuffs.Rage);
            Debug.Log("<color=green>Rage +</color>");
        }

        // The moon armor also waits until the armor is no longer active.
        if (_moonArmorSettings.AvailableToUse && !_moonArmorActive &&
            !_buffsAvailable.Contains(EBuffs.MoonArmor) &&
            Time.time > _moonArmorTimestamp.Value + _moonArmorCooldown.Value)
        {
            _buffsAvailable.Add(EBuffs.MoonArmor);
            Debug.Log("<color=green>ARMOR +</color>");
        }

        #endregion


        bool spellAvailable = false;

        #region Spells Check

        if (_spellBurstSettings.AvailableToUse &&
            !_spellsAvailable.Contains(ESpells.Burst) &&
            Time.time > _burstTimestamp.Value + _burstCooldown.Value)
        {
            spellAvailable = true;
            _spellsAvailable.Add(ESpells.Burst);
            Debug.Log("<color=green>Burst +</color>");
        }

        if (_spellSeismicSettings.AvailableToUse &&
            !_spellsAvailable.Contains(ESpells.Seismic) &&
            Time.time > _seismicTimestamp.Value + _seismicCooldown.Value)
        {
            spellAvailable = true;
            _spellsAvailable.Add(ESpells.Seismic);
            Debug.Log("<color=green>Seismic +</color>");
        }

        if (_specialHammerSettings.AvailableToUse &&
            !_spellsAvailable.Contains(ESpells.SpecialHammer) &&
            Time.time > _hammerTimestamp.Value + _hammerCooldown.Value)
        {
            spellAvailable = true;
            _spellsAvailable.Add(ESpells.SpecialHammer);
            Debug.Log("<color=green>HAMMER +</color>");
        }

        if (_specialWhirlwindSettings.AvailableToUse &&
            !_spellsAvailable.Contains(ESpells.SpecialWhirlwind) &&
            Time.time > _whirlwindTimestamp.Value + _whirlwindCooldown.Value)
        {
            spellAvailable = true;
            _spellsAvailable.Add(ESpells.SpecialWhirlwind);
            Debug.Log("<color=green>WHIRLWIND +</color>");
        }

        if (_specialSpearSettings.AvailableToUse &&
            !_spellsAvailable.Contains(ESpells.SpecialSpear) &&
            Time.time > _spearTimestamp.Value + _spearCooldown.Value)
        {
            spellAvailable = true;
            _spellsAvailable.Add(ESpells.SpecialSpear);
            Debug.Log("<color=green>SPEAR +</color>");
        }

        if (_specialClawsSettings.AvailableToUse &&
            !_spellsAvailable.Contains(ESpells.SpecialClaws) &&
            Time.time > _clawsTimestamp.Value + _clawsCooldown.Value)
        {
            spellAvailable = true;
            _spellsAvailable.Add(ESpells.SpecialClaws);
            Debug.Log("<color=green>CLAWS +</color>");
        }

        if (_specialHarpoonSettings.AvailableToUse &&
            !_spellsAvailable.Contains(ESpells.SpecialHarpoon) &&
            Time.time > _harpoonTimestamp.Value + _harpoonCooldown.Value)
        {
            spellAvailable = true;
            _spellsAvailable.Add(ESpells.SpecialHarpoon);
            Debug.Log("<color=green>HARPOON +</color>");
        }

        // Only a frame in which a spell newly entered the pool rerolls the chain index;
        // Random.Range(0, 3) yields 0, 1 or 2.
        if (spellAvailable)
        {
            int indexFollow = UnityEngine.Random.Range(0, 3);
            _chainIndexFollow.Value = indexFollow;
        }

        #endregion
    }

    #endregion
}
