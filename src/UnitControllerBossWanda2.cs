/*
 * Feeds the behaviour graph with choices for the second Wanda fight. On the update message it
 * picks a random off-cooldown melee index and a random off-cooldown ranged index, writing -1 when
 * none is ready. Each damage event counts toward a random hit goal that raises the garden flag.
 * Start binds the flag objects from _behaviourInstance after base.Start, and both handlers later
 * write to them. The garden animation callback pins the body as kinematic at its spawn height and
 * passes subscribers OnGardenAttacksFinished, which restores dynamic physics and fires the stop
 * trigger.
 */
using System;
using System.Collections.Generic;
using MoonscarsUI;
using UnityEngine;

public class UnitControllerBossWanda2 : UnitController
{
    [Serializable]
    public struct AttackInfo
    {
        public string CooldownKey;
        public string TimestampKey;
    }

    /// <summary>
    /// Pairs the two behaviour flags of one attack; the attack is ready once the current time
    /// passes its timestamp plus its cooldown.
    /// </summary>
    public struct AttackFlags
    {
        public BehaviourStateMachine.BehaviourFlag Cooldown;
        public BehaviourStateMachine.BehaviourFlag Timestamp;
        
        private bool IsCooldownReady => Time.time > (Timestamp.Value + Cooldown.Value); 
    }
    
    [Header("Wanda 2")]
    [SerializeField]
    private AttackInfo[] _meleeAttacks;
    [SerializeField]
    private AttackInfo[] _rangedAttacks;
    [SerializeField]
    private Vector2Int _gardenDamageCounterRandom;
    [SerializeField]
    private DamageReceiver _damageReceiver;
    
    private UnitPawnWanda2 _unitPawnWanda2;

    /// <summary>
    /// One entry per serialized attack, in the same order, so an index chosen here names the
    /// matching attack in _meleeAttacks or _rangedAttacks.
    /// </summary>
    private List<AttackFlags> _meleeFlags = new List<AttackFlags>();
    private List<AttackFlags> _rangedFlags = new List<AttackFlags>();
    private int _gardenDamageCounterGoal;
    private int _gardenDamageCounterCurrent;
    /// <summary>
    /// Height captured in Awake; the garden phase moves the body back to it.
    /// </summary>
    private float _spawnPosY;
    
    private const string k_flagMeleeAvailable = "_meleeAttackAvailable"; 
    private BehaviourStateMachine.BehaviourFlag _meleeAvailableFlag;
    private const string k_flagRangedAvailable = "_rangedAttackAvailable"; 
    private BehaviourStateMachine.BehaviourFlag _rangedAvailableFlag;
    private const string k_updateCommand = "updateAttacksAvailability";
    private const string k_resetGardenCommand = "resetGarden";
    
    private const string k_flagGardenAvailable = "_gardenAvailable";
    private BehaviourStateMachine.BehaviourFlag _gardenAvailableFlag;
    private const string k_gardenAnimatorStopTrigger = "stopGarden";
    
    public event Action<Action> OnDoGardenStart;
    
    public void SetJumpHorizontalLimits(Vector2 horizontalLimits)
    {
        _unitPawnWanda2.SetJumpHorizontalLimits(horizontalLimits);
    }
    
    protected override void OnBehaviourMessage(string message)
    {
        base.OnBehaviourMessage(message);
        
        if (message == k_updateCommand && _behaviourInstance != null)
        {
            var availableAttacks = new List<int>();
            
            for (int i = 0; i < _meleeFlags.Count; i++)
            {
                var flags = _meleeFlags[i];
                // Example: a timestamp of 10 and a cooldown of 3 make the attack available only
                // once Time.time exceeds 13.
                if (Time.time > flags.Timestamp.Value + flags.Cooldown.Value)
                    availableAttacks.Add(i);
            }

            // -1 tells the graph that no melee attack is ready; otherwise a uniformly random ready
            // index is chosen.
            if (availableAttacks.Count == 0)
                _meleeAvailableFlag.Value = -1;
            else
                _meleeAvailableFlag.Value = availableAttacks[UnityEngine.Random.Range(0, availableAttacks.Count)];

            // The list is reused, so it must be emptied before the ranged indices are gathered.
            availableAttacks.Clear();

            for (int i = 0; i < _rangedFlags.Count; i++)
            {
                var flags = _rangedFlags[i];
                if (Time.time > flags.Timestamp.Value + flags.Cooldown.Value)
                    availableAttacks.Add(i);
            }

            if (availableAttacks.Count == 0)
                _rangedAvailableFlag.Value = -1;
            else
                _rangedAvailableFlag.Value = availableAttacks[UnityEngine.Random.Range(0, availableAttacks.Count)];
        }
        else if (message == k_resetGardenCommand)
        {
            // Draws a fresh goal, restarts the count and lowers the garden flag.
            _gardenDamageCounterGoal = UnityEngine.Random.Range(_gardenDamageCounterRandom.x, _gardenDamageCounterRandom.y);
            _gardenDamageCounterCurrent = 0;
            _gardenAvailableFlag.Value = 0;
        }
    }
    
    private void OnDamageReceived(int amount, DamagingTrigger sender)
    {
        // Each damage event counts as one hit whatever its amount; with a goal of 4, the fourth
        // hit raises the flag and starts a new count.
        _gardenDamageCounterCurrent++;
        if (_gardenDamageCounterCurrent >= _gardenDamageCounterGoal)
        {
            _gardenDamageCounterGoal = UnityEngine.Random.Range(_gardenDamageCounterRandom.x, _gardenDamageCounterRandom.y);
            _gardenDamageCounterCurrent = 0;
            _gardenAvailableFlag.Value = 1;
        }
    }
    
    private void OnAnimationCallbackDoGarden()
    {
        OnDoGardenStart?.Invoke(OnGardenAttacksFinished);

        // Kinematic mode stops forces from acting on the body, so it stays at the spawn height it
        // is moved to.
        UnitPawn.UnitRigidBody.bodyType = RigidbodyType2D.Kinematic;
        UnitPawn.UnitRigidBody.velocity = Vector2.zero;
        UnitPawn.UnitRigidBody.MovePosition(new Vector2(UnitPawn.UnitRigidBody.position.x, _spawnPosY));
    }
    
    private void OnGardenAttacksFinished()
    {
        UnitPawn.UnitAnimatorController.SetTrigger(k_gardenAnimatorStopTrigger);
        UnitPawn.UnitRigidBody.bodyType = RigidbodyType2D.Dynamic;
    }
    
    protected override void Awake()
    {
        base.Awake();
        
        // Null when the pawn is not a UnitPawnWanda2, which SetJumpHorizontalLimits then
        // dereferences.
        _unitPawnWanda2 = _unitPawn as UnitPawnWanda2;
        _spawnPosY = UnitPawn.UnitRigidBody.position.y;
    }
    
    protected override void Start()
    {
        base.Start();
        
        _gardenDamageCounterGoal = UnityEngine.Random.Range(_gardenDamageCounterRandom.x, _gardenDamageCounterRandom.y);
        _damageReceiver.OnDamageReceived += OnDamageReceived;
        
        var bossName = Constants.Localization.BossNamesTerms[Constants.EBossNames.Wanda];
        Singleton<ScreenUIController>.Instance.ShowUnitHealthbar(this, bossName.ToLocalized());

        _gardenAvailableFlag = _behaviourInstance.GetFlag(k_flagGardenAvailable);
        _meleeAvailableFlag = _behaviourInstance.GetFlag(k_flagMeleeAvailable);
        _rangedAvailableFlag = _behaviourInstance.GetFlag(k_flagRangedAvailable);

        for (int i = 0; i < _meleeAttacks.Length; i++)
        {
            var attack = _meleeAttacks[i];
            var flags = new AttackFlags()
            {
                Cooldown = _behaviourInstance.GetFlag(attack.CooldownKey),
                Timestamp = _behaviourInstance.GetFlag(attack.TimestampKey),
            };
            
            _meleeFlags.Add(flags);
        }
        
        for (int i = 0; i < _rangedAttacks.Length; i++)
        {
            var attack = _rangedAttacks[i];
            var flags = new AttackFlags()
            {
                Cooldown = _behaviourInstance.GetFlag(attack.CooldownKey),
                Timestamp = _behaviourInstance.GetFlag(attack.TimestampKey),
            };
            
            _rangedFlags.Add(flags);
        }
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        // Detaching stops the receiver from calling into this destroyed controller.
        _damageReceiver.OnDamageReceived -= OnDamageReceived;
    }
}
