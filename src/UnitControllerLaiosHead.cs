/*
 * Controls the boss head through messages and flags of a behaviour state machine. Messages move
 * the head to a new or the highest position, switch fly speed, or write into the _attackAvailable
 * flag a random index of an attack whose cooldown has passed. Update also moves the head away when
 * the player gets close. Buddha mode on the head's health entity turns enough damage into
 * OnHeadEnoughDamgeTaken, and SetRecovering blocks damage, then heals the head.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitControllerLaiosHead : UnitController
{
	/// <summary>
	/// Flag pair of one attack; it is ready once Time.time passes Timestamp + Cooldown, e.g.
	/// timestamp 12 with cooldown 4 is ready after t=16.
	/// </summary>
	public struct AttackFlags
	{
		public BehaviourStateMachine.BehaviourFlag Cooldown;

		public BehaviourStateMachine.BehaviourFlag Timestamp;

		private bool IsCooldownReady => Time.time > Timestamp.Value + Cooldown.Value;
	}

	/// <summary>
	/// Flag names looked up in Start; the order of _attackInfos sets the attack indexes written to
	/// _attackAvailable.
	/// </summary>
	[Serializable]
	public struct AttackInfo
	{
		public string CooldownKey;

		public string TimestampKey;
	}

	[SerializeField]
	private DamageReceiver _damageReceiver;

	[SerializeField]
	private float _posChangeInterval = 8f;

	[SerializeField]
	private AttackInfo[] _attackInfos;

	private List<AttackFlags> _attackFlags = new List<AttackFlags>();

	private const string k_changePos = "changePos";

	private const string k_changePosFar = "changePosFar";

	private const string k_changePosDisabled = "_changePosDisabled";

	private BehaviourStateMachine.BehaviourFlag _changePosDisabledFlag;

	private const string k_setSpeedFast = "setSpeedFast";

	private const string k_setSpeedNormal = "setSpeedNormal";

	private const string k_isIdling = "_isIdling";

	private BehaviourStateMachine.BehaviourFlag _isIdlingFlag;

	private const string k_recovering = "_recovering";

	private BehaviourStateMachine.BehaviourFlag _recoveringFlag;

	private const string k_updateCommand = "updateAttacksAvailability";

	private const string k_flagAttackAvailable = "_attackAvailable";

	private BehaviourStateMachine.BehaviourFlag _attackAvailbleFlag;

	private bool _restrictAttacking;

	private float _lastChangePosTime;

	private float _nextCheckTime;

	private const float _checkInterval = 0.5f;

	private UnitPawnLaiosHead _unitPawnHead;

	private BossLaiosHeadPositionController _positionController;

	private PlayerController _playerController;

	private HealthEntityLaiosHead _healthEntityLaiosHead;

	private Transform _occupiedPosition;

	/// <summary>
	/// Any nonzero flag value counts as idling.
	/// </summary>
	public bool IsIdling => _isIdlingFlag.Value != 0f;

	public event System.Action OnHeadEnoughDamgeTaken;

	public void DoChangeStage2()
	{
		_healthEntity.Die();
	}

	public void SetRestrictAttacking()
	{
		_restrictAttacking = true;
	}

	public void SetRecovering(bool state)
	{
		_recoveringFlag.Value = ((!state) ? 0f : 1f);
		// Entering recovery makes the head ignore damage; leaving it releases that, heals by 10000
		// and marks the head gilded.
		if (state)
		{
			_healthEntityLaiosHead.IgnoreDamageRetain();
			return;
		}
		_healthEntityLaiosHead.IgnoreDamageRelease();
		_healthEntityLaiosHead.TakeHeal(10000f);
		_healthEntityLaiosHead.SetGilded(state: true);
	}

	public void AddHealthEntity(HealthEntity healthEntity)
	{
		_damageReceiver.AddHealthEntity(healthEntity);
	}

	public void SetPositionController(BossLaiosHeadPositionController controller)
	{
		_positionController = controller;
	}

	public void SetFlyingTargetPos(Vector2 pos)
	{
		_unitPawnHead.SetTargetMove(pos, UnitPawn.EMovementAvailabilityCheckType.WallAndFalls);
	}

	public void ChangePosition()
	{
		_lastChangePosTime = Time.time;
		// The previous position, or the head's own transform on the first move, is passed to the
		// position controller.
		_occupiedPosition = _positionController.GetNewPosition((_occupiedPosition != null) ? _occupiedPosition : base.transform);
		SetFlyingTargetPos(_occupiedPosition.position);
	}

	public void ChangePositionHighest()
	{
		_lastChangePosTime = Time.time;
		_occupiedPosition = _positionController.GetHighestPos(_playerController.BehaviourRaycastTarget.position);
		SetFlyingTargetPos(_occupiedPosition.position);
	}

	protected override void OnBehaviourMessage(string message)
	{
		base.OnBehaviourMessage(message);
		if (message == "changePos")
		{
			ChangePosition();
		}
		else if (message == "changePosFar")
		{
			ChangePositionHighest();
		}
		else if (message == "setSpeedFast")
		{
			_unitPawnHead.SetSpeedFast();
		}
		else if (message == "setSpeedNormal")
		{
			_unitPawnHead.SetSpeedNormal();
		}
		else
		{
			if (!(message == "updateAttacksAvailability") || !(_behaviourInstance != null))
			{
				return;
			}
			if (_restrictAttacking)
			{
				// -1 tells the behaviour that no attack is available.
				_attackAvailbleFlag.Value = -1f;
				return;
			}
			List<int> freeAttackIndexes = new List<int>();
			for (int i = 0; i < _attackFlags.Count; i++)
			{
				AttackFlags attackFlags = _attackFlags[i];
				if (Time.time > attackFlags.Timestamp.Value + attackFlags.Cooldown.Value)
				{
					freeAttackIndexes.Add(i);
				}
			}
			if (freeAttackIndexes.Count == 0)
			{
				_attackAvailbleFlag.Value = -1f;
			}
			else
			{
				// Random.Range with ints excludes the upper bound, so with attacks 0 and 2 ready
				// each is picked with chance 1/2.
				_attackAvailbleFlag.Value = freeAttackIndexes[UnityEngine.Random.Range(0, freeAttackIndexes.Count)];
			}
		}
	}

	private void OnEnoughDamageTaken(HealthEntity healthEntity)
	{
		this.OnHeadEnoughDamgeTaken?.Invoke();
	}

	protected override void OnHealthEntityDeath(int deathAnimationIndex)
	{
		base.OnHealthEntityDeath(deathAnimationIndex);
		_positionController.FreePosition();
	}

	protected override void Awake()
	{
		base.Awake();
		_unitPawnHead = _unitPawn as UnitPawnLaiosHead;
		_healthEntityLaiosHead = _healthEntity as HealthEntityLaiosHead;
		_healthEntityLaiosHead.EnableBuddhaMode(OnEnoughDamageTaken);
	}

	protected override void Start()
	{
		base.Start();
		_playerController = Singleton<SceneController>.Instance.Player;
		_changePosDisabledFlag = _behaviourInstance.GetFlag("_changePosDisabled");
		_recoveringFlag = _behaviourInstance.GetFlag("_recovering");
		_isIdlingFlag = _behaviourInstance.GetFlag("_isIdling");
		_attackAvailbleFlag = _behaviourInstance.GetFlag("_attackAvailable");
		for (int i = 0; i < _attackInfos.Length; i++)
		{
			AttackInfo attackInfo = _attackInfos[i];
			AttackFlags attackFlags = new AttackFlags
			{
				Cooldown = _behaviourInstance.GetFlag(attackInfo.CooldownKey),
				Timestamp = _behaviourInstance.GetFlag(attackInfo.TimestampKey)
			};
			_attackFlags.Add(attackFlags);
		}
	}

	protected override void Update()
	{
		base.Update();
		if (!(_playerController == null) && Time.time > _nextCheckTime)
		{
			// The deadline grows from its last value rather than from Time.time, by 0.5 per check;
			// starting at t=10 it stays below Time.time for about 20 checks, one per frame.
			_nextCheckTime += _checkInterval;
			// Relocates only if more than _posChangeInterval seconds passed since the last move,
			// the behaviour has not disabled it and the player is within 2 units: with the default
			// 8 s, a move at t=20 allows the next one after t=28.
			if (_lastChangePosTime + _posChangeInterval < Time.time && _changePosDisabledFlag.Value == 0f && Vector2.Distance(base.transform.position, _playerController.BehaviourRaycastTarget.position) < 2f)
			{
				ChangePosition();
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		_healthEntityLaiosHead.DisableBuddhaMode();
	}
}
