/*
 * Controls a second moon boss that repositions itself, picks attacks off cooldown and triggers a
 * "braker" phase after enough attacks. Every half second, Update moves the boss away when the
 * player gets close and toggles the crown attack by range. On the behaviour's update message, one
 * ready attack index or -1 is written to a flag, and the attack counter is checked against the
 * braker threshold. Init must supply the position controller and target points before these paths
 * run, and SetBehaviourActive(false) ends the fight by stopping Update's checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitControllerBossMoon2 : UnitController
{
    [SerializeField] float _posChangeInterval = 8;
    [SerializeField] float _posChangeDistance = 3;

    /// <summary>
    /// Attack count the _attacksCount flag must exceed before OnBrakerTriggered fires and the count
    /// resets to 0.
    /// </summary>
    [SerializeField] int _attacksCountBraker = 10;

    [SerializeField] AttackInfo[] _attackInfos;
    /// <summary>
    /// Built in Start in the same order as _attackInfos, so the index chosen by the update command
    /// is also an index into _attackInfos.
    /// </summary>
    List<AttackFlags> _attackFlags = new List<AttackFlags>();
    [SerializeField] float _crownAttackRange = 1.92f;
    [SerializeField] DamageReceiver _damageReceiver;

    /// <summary>
    /// A class rather than a struct, so Update's change to the crown entry's AvailableToUse is seen
    /// through the same reference stored in _attackFlags.
    /// </summary>
    [Serializable]
    public class AttackInfo
    {
        public EAttackName AttackName;
        public string CooldownKey;
        public string TimestampKey;
        public bool AvailableToUse;
    }

    public struct AttackFlags
    {
        public BehaviourStateMachine.BehaviourFlag Cooldown;
        public BehaviourStateMachine.BehaviourFlag Timestamp;
        public AttackInfo AttackInfo;

        bool IsCooldownReady => Time.time > Timestamp.Value + Cooldown.Value;
    }

    [Serializable]
    public enum EAttackName
    {
        Crescents,
        NeedleRain,
        NeedleCrown,
        Rays
    }

    BossMoon2PositionController _positionController;
    PlayerController _playerController;
    UnitPawnBossMoon2 _moonPawn;

    Transform _occupiedPosition;
    Transform _brakerPosition;

    Transform _needleRainPos;

    float _lastChangePosTime;

    AttackInfo _crownAttackInfo;

    public event Action OnBrakerTriggered;

    const string k_changePos = "changePos";
    float _nextCheckTime;
    const float _checkInterval = 0.5f;

    bool _needleRainActive;

    const string k_updateCommand = "updateAttacksAvailability";
    const string k_flagAttackAvailable = "_attackAvailable";
    const string k_attacksCount = "_attacksCount";
    const string k_brakerActive = "_brakerActive";

    const string k_commandFlyToNeedleOn = "commandFlyToNeedleOn";
    const string k_commandFlyToNeedleOff = "commandFlyToNeedleOff";
    
    BehaviourStateMachine.BehaviourFlag _attackAvailbleFlag;
    BehaviourStateMachine.BehaviourFlag _attacksCountFlag;
    BehaviourStateMachine.BehaviourFlag _brakerActiveFlag;

    bool _fightOver;

    public void Init(BossMoon2PositionController positionController, Transform brakerPosition, Transform needlePosition)
    {
        _positionController = positionController;
        _brakerPosition = brakerPosition;
        _needleRainPos = needlePosition;
    }

    /// <summary>
    /// Asks the position controller for a new point relative to the currently occupied one, or to
    /// the boss's own transform the first time, and flies there; the interval timer restarts here.
    /// </summary>
    public void ChangePosition()
    {
        _lastChangePosTime = Time.time;
        _occupiedPosition = _positionController.GetNewPosition(_occupiedPosition != null ? _occupiedPosition : transform);

        SetFlyingTargetPos(_occupiedPosition.position);
    }

    public void SetFlyingTargetPos(Vector2 pos)
    {
        _moonPawn.SetTargetMove(pos, global::UnitPawn.EMovementAvailabilityCheckType.WallAndFalls, false);
    }

    /// <summary>
    /// The damage receiver is hidden while the braker is active and shown again when it is not;
    /// either way the boss flies to the braker position.
    /// </summary>
    public void SetBrakerActive(bool value)
    {
        _brakerActiveFlag.Value = value ? 1 : 0;
        _damageReceiver.gameObject.SetActive(!value);
        SetFlyingTargetPos(_brakerPosition.position);
    }

    /// <summary>
    /// Turning the behaviour off aborts pawn attacks, freezes the boss at its current position and
    /// sets _fightOver, which stops all later Update checks.
    /// </summary>
    public override void SetBehaviourActive(bool value)
    {
        base.SetBehaviourActive(value);

        if (!value)
        {
            _moonPawn.AbortAttacks();
            _fightOver = true;
            SetFlyingTargetPos(transform.position);
        }
    }

    public void DetachIrma()
    {
        _moonPawn.DetachIrma();
    }

    protected override void OnBehaviourMessage(string message)
    {
        base.OnBehaviourMessage(message);

        if (message == k_changePos)
        {
            ChangePosition();
        }

        else if (message == k_updateCommand)
        {
            // Collects attacks that are past their cooldown and enabled, then stores one at
            // random, or -1 when none is ready. With ready indexes [0, 3], the flag becomes 0 or
            // 3.
            if (_behaviourInstance != null)
            {
                List<int> freeAttackIndexes = new List<int>();
                for (int i = 0; i < _attackFlags.Count; i++)
                {
                    AttackFlags attackFlag = _attackFlags[i];

                    if (Time.time > attackFlag.Timestamp.Value + attackFlag.Cooldown.Value && attackFlag.AttackInfo.AvailableToUse)
                    {
                        freeAttackIndexes.Add(i);
                    }
                }

                if (freeAttackIndexes.Count == 0)
                {
                    _attackAvailbleFlag.Value = -1;
                }
                else
                {
                    _attackAvailbleFlag.Value = freeAttackIndexes[UnityEngine.Random.Range(0, freeAttackIndexes.Count)];
                }

                // With a threshold of 10, a count of 11 resets the counter and raises the braker
                // event.
                if (_attacksCountFlag.Value > _attacksCountBraker)
                {
                    _attacksCountFlag.Value = 0;
                    OnBrakerTriggered?.Invoke();
                }
            }
        }
        else if (message == k_commandFlyToNeedleOn)
        {
            // While needle rain is active, Update skips the proximity-driven repositioning so the
            // boss stays at the needle point.
            _needleRainActive = true;
            SetFlyingTargetPos(_needleRainPos.position);
            Debug.Log("needle ON");
        }
        else if (message == k_commandFlyToNeedleOff)
        {
            _needleRainActive = false;
            Debug.Log("needle OFF");
        }
    }

    /// <summary>
    /// Releases the occupied position in the position controller once death handling is done.
    /// </summary>
    protected override void OnHealthEntityDeath(int deathAnimationIndex)
    {
        base.OnHealthEntityDeath(deathAnimationIndex);
        _positionController.FreePosition();
    }

    #region MonoBehaviour

    protected override void Awake()
    {
        base.Awake();
        _moonPawn = _unitPawn as UnitPawnBossMoon2;
    }

    protected override void Start()
    {
        base.Start();

        _playerController = SceneController.Instance.Player;
        // Starting the timer here makes the first proximity-driven move wait a full interval.
        _lastChangePosTime = Time.time;

        _attacksCountFlag = _behaviourInstance.GetFlag(k_attacksCount);
        _brakerActiveFlag = _behaviourInstance.GetFlag(k_brakerActive);

        _attackAvailbleFlag = _behaviourInstance.GetFlag(k_flagAttackAvailable);

        for (int i = 0; i < _attackInfos.Length; i++)
        {
            AttackInfo info = _attackInfos[i];

            AttackFlags attackFlags = new AttackFlags()
            {
                Cooldown = _behaviourInstance.GetFlag(info.CooldownKey),
                Timestamp = _behaviourInstance.GetFlag(info.TimestampKey),
                AttackInfo = _attackInfos[i]
            };

            _attackFlags.Add(attackFlags);

            if (info.AttackName == EAttackName.NeedleCrown)
            {
                _crownAttackInfo = info;
            }
        }
    }

    protected override void Update()
    {
        base.Update();

        if (_playerController == null || _fightOver)
            return;

        if (Time.time > _nextCheckTime)
        {
            // The next due time advances from the previous one rather than from now, so after a
            // gap the check runs on consecutive frames until it catches up with Time.time.
            _nextCheckTime += _checkInterval;

            // Repositions only while neither needle rain nor the braker is active, once the
            // interval has elapsed and the player is closer than _posChangeDistance; e.g. a last
            // change at 12 with an interval of 8 allows a move after 20.
            if (!_needleRainActive && _brakerActiveFlag.Value == 0 && _lastChangePosTime + _posChangeInterval < Time.time &&
                Vector2.Distance(transform.position, _playerController.BehaviourRaycastTarget.position) <
                _posChangeDistance)
            {
                ChangePosition();
            }

            // The crown attack is offered only while the player is within _crownAttackRange; this
            // must run after Start has found a NeedleCrown entry.
            _crownAttackInfo.AvailableToUse = Vector2.Distance(_playerController.BehaviourRaycastTarget.position, transform.position) < _crownAttackRange;
        }
    }

    #endregion
}
