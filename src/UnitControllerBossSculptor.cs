/*
 * Chooses attacks for a two-stage boss by keeping lists of melee and global attacks whose
 * cooldowns have run out, and passes them to the behaviour state machine as flags. Start binds
 * each inspector settings entry to its named cooldown and timestamp flags. Each Update adds an
 * attack back to its list once the current time passes its timestamp plus its cooldown.
 * OnBehaviourFlagChanged takes an attack out of its list whenever its timestamp flag changes. When
 * the update message arrives, a random available attack of each kind is written as an index flag.
 * A global attack's callback may pick one different extra global, and an attack counter queues the
 * pace breaker.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MoonscarsUI;

public class UnitControllerBossSculptor : UnitController
{
    #region Attack flags info
    /// <summary>
    /// Values are cast to float for the _meleeIndex flag, so Spear becomes 0 and AoE becomes 1.
    /// </summary>
    [System.Serializable]
    public enum EMeleeAttacks
    {
        Spear,
        AoE
    }
    /// <summary>
    /// Cast to float for _globalIndex and the repeated-index flag, so SpearsVertical is 0 and
    /// SummonAngel is 5.
    /// </summary>
    [System.Serializable]
    public enum EGlobalAttacks
    {
        SpearsVertical,
        SpearsFan,
        SpearsHorizontal,
        SpearsLateral,
        SpearBoomerang,
        SummonAngel
    }

    [System.Serializable]
    public struct FlagKeyValuePair
    {
        public string Key;
        public float Value;
    }
    
    // Settings
    [System.Serializable]
    public class AttackMeleeSettings
    {
        public EMeleeAttacks AttackType;
        /// <summary>
        /// Name of the behaviour flag that holds this attack's cooldown length; Start looks it up
        /// once with GetFlag.
        /// </summary>
        public string FlagCooldown;
        /// <summary>
        /// Name of the flag that holds when the attack was last used; the attack is ready again
        /// once Time.time is greater than this plus the cooldown.
        /// </summary>
        public string FlagTimestamp;
        /// <summary>
        /// Update reads this as a gate, so false stops the attack from being added back to the
        /// available list.
        /// </summary>
        public bool AvailableToUse;
    }
    [System.Serializable]
    public class AttackGlobalSettings
    {
        public EGlobalAttacks AttackType;
        public string FlagCooldown;
        public string FlagTimestamp;
        public bool AvailableToUse;
        /// <summary>
        /// Read only by InitStage2, as the delay from the start of stage 2 until this global can be
        /// used.
        /// </summary>
        public float InitialCooldown;
    }

    // Instance
    public class MeleeAttackInfo
    {
        public AttackMeleeSettings Settings;
        public BehaviourStateMachine.BehaviourFlag CooldownFlag;
        public BehaviourStateMachine.BehaviourFlag TimestampFlag;
    }
    public class GlobalAttackInfo
    {
        public AttackGlobalSettings Settings;
        public BehaviourStateMachine.BehaviourFlag CooldownFlag;
        public BehaviourStateMachine.BehaviourFlag TimestampFlag;
    }

    [Header("Sculptor")]
    [SerializeField]
    private AttackMeleeSettings[] _attacksMeleeSettings;
    [SerializeField]
    private AttackGlobalSettings[] _attacksGlobalSettings;
    /// <summary>
    /// Chance that a global with no repeat pending gets a different repeat; at 0.6, a roll below
    /// 0.6 (about six times in ten) starts one.
    /// </summary>
    [SerializeField, Range(0.0f, 1.0f)]
    private float _repeatGlobalChance = 0.6f;
    /// <summary>
    /// The counter must go above this value, so at 15 the pace breaker is queued when the attack
    /// count reaches 16.
    /// </summary>
    [SerializeField]
    private int _paceBreakerAttackCount = 15;

    #endregion
    private UnitPawnBossSculptor _unitPawnSculptor;

    #region Flag constants

    private const string k_flagStage2Started = "_stage2Started";
    /// <summary>
    /// Behaviour message that makes the boss pick new random attack indices.
    /// </summary>
    private const string k_updateCommand = "updateAttacksAvailability";
    private const string k_anyMeleeAvailable = "_anyMeleeAvailable";
    private const string k_meleeIndex = "_meleeIndex";
    private const string k_anyGlobalAvailable = "_anyGlobalAvailable";
    private const string k_globalIndex = "_globalIndex";
    /// <summary>
    /// Flag that holds the enum value of the chosen repeat global, or -1 when no repeat is pending.
    /// </summary>
    private const string k_repeatedGlobalIndex = "_globalRepeatedIndex";

    private const string k_attackCount = "_attackCount";
    private const string k_paceBreakerQueued = "_paceBreakerQueued";
    /// <summary>
    /// Behaviour message that turns on the pawn's pace breaker animation.
    /// </summary>
    private const string k_paceBreakerStartCommand = "startPaceBreaker";

    #endregion

    /// <summary>
    /// Attacks whose cooldown is over; only entries in these lists can be picked by
    /// UpdateAttacksAvailability.
    /// </summary>
    private List<EMeleeAttacks> _meleesAvailable = new List<EMeleeAttacks>();
    private List<EGlobalAttacks> _globalsAvailable = new List<EGlobalAttacks>();

    /// <summary>
    /// Filled in Start, so methods that index these dictionaries must not run before Start.
    /// </summary>
    private Dictionary<EMeleeAttacks, MeleeAttackInfo> _meleeInfos;
    private Dictionary<EGlobalAttacks, GlobalAttackInfo> _globalInfos;
    private BehaviourStateMachine.BehaviourFlag _repeatedIndexFlag;
    private BehaviourStateMachine.BehaviourFlag _attackCountFlag;
    private BehaviourStateMachine.BehaviourFlag _paceBreakerQueuedFlag;

    #region Events
    public event Action<EGlobalAttacks> OnInvokedGlobal;
    public event Action OnPaceBreakerStarted;
    public event Action OnKneelingAction;
    public event Action OnHealthReachedZeroAction;
    #endregion

    public void InitStage2()
    {
        _unitPawnSculptor.InitStage2();

        _behaviourInstance.SetFlag(k_flagStage2Started, 1.0f);

        foreach (KeyValuePair<EGlobalAttacks, GlobalAttackInfo> inspected in _globalInfos)
        {
            // Sets the timestamp so that timestamp plus cooldown equals now plus InitialCooldown;
            // for example, at time 30 with cooldown 8 and initial 3 the timestamp is 25, so the
            // attack is ready after 33.
            inspected.Value.TimestampFlag.Value = Time.time - inspected.Value.CooldownFlag.Value + inspected.Value.Settings.InitialCooldown;
            // Removing the attack here makes it wait for the new timestamp, because Update adds it
            // back only after that time has passed.
            if (_globalsAvailable.Contains(inspected.Key))
                _globalsAvailable.Remove(inspected.Key);
        }
    }

    /// <summary>
    /// The attack type must have a settings entry, or the dictionary lookup throws
    /// KeyNotFoundException.
    /// </summary>
    public void SetGlobalAvailable(EGlobalAttacks attack, bool newState)
    {
        _globalInfos[attack].Settings.AvailableToUse = newState;
        // Disabling takes the attack out of the list at once. Enabling only lets Update add it
        // back on the first frame after its cooldown ends.
        if (!newState)
        {
            if (_globalsAvailable.Contains(attack))
                _globalsAvailable.Remove(attack);
        }
        string color = (newState) ? "green" : "red";
        Debug.Log(string.Format("AV: <color=cyan>{0}</color> is now <color={2}>{1}</color>", attack.ToString(), newState.ToString(), color));
    }
    public bool GetGlobalAvailable(EGlobalAttacks attack)
    {
        return _globalInfos[attack].Settings.AvailableToUse;
    }

    public void SetPaceBreakerFlyTransform(Transform target)
    {
        _unitPawnSculptor.SetPaceBreakerFlyTransform(target);
    }
    public void SetPaceBreakerLandToTransform(Transform target, Action onLanded = null)
    {
        _unitPawnSculptor.SetPaceBreakerLandToTransform(target, onLanded);
    }

    public void Kneel()
    {
        _unitPawnSculptor.Kneel();
    }

    private void UpdateAttacksAvailability()
    {
        // The count is stored as the flag value, so a value of zero means no melee attack is
        // available.
        _behaviourInstance.SetFlag(k_anyMeleeAvailable, _meleesAvailable.Count);
        if (_meleesAvailable.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, _meleesAvailable.Count);
            // For example, if only AoE is available, the melee index flag becomes 1.
            _behaviourInstance.SetFlag(k_meleeIndex, (float)_meleesAvailable[index]);
        }

        _behaviourInstance.SetFlag(k_anyGlobalAvailable, _globalsAvailable.Count);
        if (_globalsAvailable.Count > 0)
        {
            int      index = UnityEngine.Random.Range(0, _globalsAvailable.Count);
            _behaviourInstance.SetFlag(k_globalIndex, (float)_globalsAvailable[index]);
        }
    }

    private void ProcessGlobal(EGlobalAttacks lastUsed)
    {
        OnInvokedGlobal?.Invoke(lastUsed);
        // A value other than -1 means a repeat was already chosen, so this call clears it. As a
        // result, repeats are never chosen on two calls in a row.
        if (_repeatedIndexFlag.Value == -1.0f)
        {
            // SummonAngel is never followed by a repeat.
            if (lastUsed != EGlobalAttacks.SummonAngel && 
                UnityEngine.Random.Range(0.0f, 1.0f) < _repeatGlobalChance)
            {
                DoRepeatedGlobal(lastUsed);
            }
            else
            {
                ResetRepeatedGlobal();
            }
        }
        else
        {
            ResetRepeatedGlobal();
        }
    }

    private void DoRepeatedGlobal(EGlobalAttacks lastUsed)
    {
        List<EGlobalAttacks> availables = new List<EGlobalAttacks>();

        // Candidates are all enabled globals, whether or not their cooldown is over, so the repeat
        // can be an attack that is still cooling down.
        foreach (KeyValuePair<EGlobalAttacks, GlobalAttackInfo> inspected in _globalInfos)
        {
            if (inspected.Value.Settings.AvailableToUse)
                availables.Add(inspected.Key);
        }
        // The attack just used and SummonAngel are both left out, so the repeat is always a
        // different spear attack.
        if (availables.Contains(lastUsed))
            availables.Remove(lastUsed);
        if (availables.Contains(EGlobalAttacks.SummonAngel))
            availables.Remove(EGlobalAttacks.SummonAngel);

        if (availables.Count > 0)
        {
            string debug = "<color=yellow>Availables:</color> ";
            for (int i = 0; i < availables.Count; i++)
                debug += availables[i].ToString() + ",";
            Debug.Log(debug);

            EGlobalAttacks chosen = availables[UnityEngine.Random.Range(0, availables.Count)];

            // The repeat is given through its own flag. The normal global index is set to -1 and
            // the available count to 0, so that no ordinary global is picked at the same time.
            _repeatedIndexFlag.Value = (float)chosen;
            _behaviourInstance.SetFlag(k_globalIndex, -1.0f);
            _behaviourInstance.SetFlag(k_anyGlobalAvailable, 0.0f);

            Debug.Log($"Repeated chose with <color=yellow>{chosen.ToString()}</color> with index {((int)chosen).ToString()}");
        }
        else
            ResetRepeatedGlobal();
    }

    private void ResetRepeatedGlobal()
    {
        Debug.Log($"<color=yellow>Resetting</color> repeatables");
        _repeatedIndexFlag.Value = -1.0f;
    }

    /// <summary>
    /// Called on every flag change. A changed timestamp flag means the attack was just used, so it
    /// is taken out of the list until Update sees its cooldown is over.
    /// </summary>
    private void OnBehaviourFlagChanged(BehaviourStateMachine.BehaviourFlag flag)
    {
        foreach (KeyValuePair<EMeleeAttacks, MeleeAttackInfo> inspected in _meleeInfos)
        {
            if (flag == inspected.Value.TimestampFlag && 
                _meleesAvailable.Contains(inspected.Key))
            {
                _meleesAvailable.Remove(inspected.Key);
                Debug.Log($"CD: <color=red>-{inspected.Key.ToString()}</color>");
            }
        }

        foreach (KeyValuePair<EGlobalAttacks, GlobalAttackInfo> inspected in _globalInfos)
        {
            if (flag == inspected.Value.TimestampFlag &&
                _globalsAvailable.Contains(inspected.Key))
            {
                _globalsAvailable.Remove(inspected.Key);
                Debug.Log($"CD: <color=red>-{inspected.Key.ToString()}</color>");
            }
        }

        // Only a change to the attack count flag is checked here. Going past the limit resets the
        // count to 0 and raises the pace breaker queued flag.
        if (flag == _attackCountFlag && _attackCountFlag.Value > _paceBreakerAttackCount)
        {
            _attackCountFlag.Value = 0.0f;
            _paceBreakerQueuedFlag.Value = 1.0f;
        }
    }

    protected override void OnBehaviourMessage(string message)
    {
        base.OnBehaviourMessage(message);
        // Both messages are checked one after the other, so one message string can trigger at most
        // one of them.
        if (message == k_updateCommand)
        {
            UpdateAttacksAvailability();
        }
        if (message == k_paceBreakerStartCommand)
        {
            _unitPawnSculptor.SetPaceBreakerAnimation(true);
        }
    }

    /// <summary>
    /// Each of the six Invoke callbacks below passes its own global attack to ProcessGlobal, which
    /// raises OnInvokedGlobal and then decides about a repeat.
    /// </summary>
    private void OnAnimationCallbackInvokeSpearsVertical()
    {
        ProcessGlobal(EGlobalAttacks.SpearsVertical);
    }

    private void OnAnimationCallbackInvokeSpearsFan()
    {
        ProcessGlobal(EGlobalAttacks.SpearsFan);
    }

    private void OnAnimationCallbackInvokeSpearsHorizontal()
    {
        ProcessGlobal(EGlobalAttacks.SpearsHorizontal);
    }
    private void OnAnimationCallbackInvokeSpearsLateral()
    {
        ProcessGlobal(EGlobalAttacks.SpearsLateral);
    }

    private void OnAnimationCallbackInvokeSpearsBoomerang()
    {
        ProcessGlobal(EGlobalAttacks.SpearBoomerang);
    }

    private void OnAnimationCallbackInvokeAngelsSummon()
    {
        ProcessGlobal(EGlobalAttacks.SummonAngel);
    }

    private void OnAnimationCallbackPaceBreaker()
    {
        OnPaceBreakerStarted?.Invoke();
    }

    protected override void OnHealthEntityDeath(int deathAnimationIndex)
    {
        // Unsubscribing before the base death handling stops the cooldown code from reacting to
        // flag changes during and after death.
        _behaviourInstance.OnFlagChanged -= OnBehaviourFlagChanged;
        base.OnHealthEntityDeath(deathAnimationIndex);
    }

    private void OnPawnKneeling()
    {
        OnKneelingAction?.Invoke();
    }

    /// <summary>
    /// Passed to EnableBuddhaMode in Awake. It hides the health bar, makes the health entity
    /// invincible and lets subscribers handle the defeat.
    /// </summary>
    private void OnHealthReachedZero(HealthEntity healthEntity)
    {
        Singleton<ScreenUIController>.Instance.HideUnitHealthbar();
        healthEntity.Invincible = true;
        OnHealthReachedZeroAction?.Invoke();
    }

    protected override void Awake()
    {
        base.Awake();
        // The pawn must be a UnitPawnBossSculptor; otherwise the cast gives null and the next line
        // throws.
        _unitPawnSculptor = _unitPawn as UnitPawnBossSculptor;
        _unitPawnSculptor.OnKneelingAction += OnPawnKneeling;
        _healthEntity.EnableBuddhaMode(OnHealthReachedZero);
    }

    protected override void Start()
    {
        base.Start();
        // The subscription and the flag lookups come after base.Start, and OnHealthEntityDeath
        // removes this subscription again.
        _behaviourInstance.OnFlagChanged += OnBehaviourFlagChanged;
        _repeatedIndexFlag =          _behaviourInstance.GetFlag(k_repeatedGlobalIndex);
        _attackCountFlag =            _behaviourInstance.GetFlag(k_attackCount);
        _paceBreakerQueuedFlag =      _behaviourInstance.GetFlag(k_paceBreakerQueued);

        _meleeInfos = new Dictionary<EMeleeAttacks, MeleeAttackInfo>();
        for (int i = 0; i < _attacksMeleeSettings.Length; i++)
        {
            MeleeAttackInfo info = new MeleeAttackInfo()
            {
                Settings = _attacksMeleeSettings[i],
                CooldownFlag = _behaviourInstance.GetFlag(_attacksMeleeSettings[i].FlagCooldown),
                TimestampFlag = _behaviourInstance.GetFlag(_attacksMeleeSettings[i].FlagTimestamp),
            };
            // Keyed by attack type, so if two settings entries share a type, the later one
            // replaces the earlier.
            _meleeInfos[_attacksMeleeSettings[i].AttackType] = info;
        }

        _globalInfos = new Dictionary<EGlobalAttacks, GlobalAttackInfo>();
        for (int i = 0; i < _attacksGlobalSettings.Length; i++)
        {
            GlobalAttackInfo info = new GlobalAttackInfo()
            {
                Settings = _attacksGlobalSettings[i],
                CooldownFlag = _behaviourInstance.GetFlag(_attacksGlobalSettings[i].FlagCooldown),
                TimestampFlag = _behaviourInstance.GetFlag(_attacksGlobalSettings[i].FlagTimestamp),
            };
            _globalInfos[_attacksGlobalSettings[i].AttackType] = info;
        }
    }

    /// <summary>
    /// Buddha mode is turned off first, before the base teardown runs.
    /// </summary>
    protected override void OnDestroy()
    {
        _healthEntity.DisableBuddhaMode();
        base.OnDestroy();
        _unitPawnSculptor.OnKneelingAction -= OnPawnKneeling;
    }

    protected override void Update()
    {
        base.Update();

        foreach (KeyValuePair<EMeleeAttacks, MeleeAttackInfo> inspected in _meleeInfos)
        {
            if (inspected.Value.Settings.AvailableToUse)
            {
                if (!_meleesAvailable.Contains(inspected.Key) && 
                    Time.time > inspected.Value.TimestampFlag.Value + inspected.Value.CooldownFlag.Value)
                {
                    _meleesAvailable.Add(inspected.Key);
                    Debug.Log($"CD: <color=green>+{inspected.Key.ToString()}</color>");
                }
            }
        }

        foreach (KeyValuePair<EGlobalAttacks, GlobalAttackInfo> inspected in _globalInfos)
        {
            if (inspected.Value.Settings.AvailableToUse)
            {
                if (!_globalsAvailable.Contains(inspected.Key) &&
                    Time.time > inspected.Value.TimestampFlag.Value + inspected.Value.CooldownFlag.Value)
                {
                    _globalsAvailable.Add(inspected.Key);
                    Debug.Log($"CD: <color=green>+{inspected.Key.ToString()}</color>");
                }
            }
        }
    }
}
