/*
 * Connects a unit's pawn, health and AI behaviour. Awake wires up the health events. Start
 * registers the unit, builds the behaviour instance from the template, then applies world health
 * and drop bonuses. Orders run one at a time through SetCommand and are polled in Update. Death
 * saves state, tears down the behaviour, rolls currency and item drops, fires callbacks and
 * triggers, and destroys the object after a delay.
 */
using System;
using BehaviourStateMachine;
using static Constants.Localization;
using SaveSystem;
using UnityEngine;

public class UnitController : MonoBehaviour
{
	[SerializeField]
	protected Transform _behaviourRaycastTarget;

	[SerializeField]
	protected Transform _dialoguePositionTransform;

	[SerializeField]
	private ENpcNames _npcName;

	[SerializeField]
	protected ParticleSystem _ravenousParticles;

	[SerializeField]
	protected bool _affectedByMoonhunger = true;

	[SerializeField]
	protected bool _canBeRavenous = true;

	[SerializeField]
	[Header("AI")]
	protected BehaviourSO _behaviourTemplate;

	[SerializeField]
	protected bool _doNotRegisterUnit;

	[SerializeField]
	protected bool _doNotRegisterUnitDeath;

	[SerializeField]
	protected bool _canBeEnraged;

	[SerializeField]
	protected bool _isFriendly;

	[SerializeField]
	protected bool _autoRunBehaviour = true;

	[SerializeField]
	private int _braveryPointsOnDeath = 1;

	[Header("Currency")]
	[SerializeField]
	[Range(0f, 1f)]
	private float _dropGoldChance;

	[SerializeField]
	private Vector2Int _dropGoldRange;

	[SerializeField]
	[Range(0f, 1f)]
	private float _dropGlandChance;

	[Header("Others")]
	[SerializeField]
	protected bool _targetableForChainJumper = true;

	/// <summary>
	/// Built from _behaviourTemplate in Start; stopped, destroyed and set to null on death.
	/// </summary>
	protected BehaviourSO _behaviourInstance;

	protected UnitPawn _unitPawn;

	protected HealthEntity _healthEntity;

	/// <summary>
	/// Holds at most one order. Replaced orders are aborted, and finished ones are cleared in
	/// Update.
	/// </summary>
	protected UnitCommandBase _activeCommand;

	protected UnitPawnSpawnerSettings _spawnerSettings;

	protected bool _isDead;

	protected string _unitID;

	protected bool _permanentlyDead;

	protected string _onDeathTrigger;

	protected bool _isEnraged;

	protected bool _isRavenous;

	public HealthEntity HealthEntity => _healthEntity;

	public UnitPawn UnitPawn => _unitPawn;

	public BehaviourSO BehaviourTemplate => _behaviourTemplate;

	public BehaviourSO BehaviourInstance => _behaviourInstance;

	public UnitCommandBase ActiveCommand => _activeCommand;

	public Transform BehaviourRaycastTarget => _behaviourRaycastTarget;

	public Transform DialoguePositionTransform => _dialoguePositionTransform;

	public bool IsDead => _isDead;

	public bool IsFlipX => _unitPawn.IsFlipX;

	public string UnitID
	{
		get
		{
			return _unitID;
		}
		set
		{
			_unitID = value;
		}
	}

	public bool PermanentlyDead
	{
		get
		{
			return _permanentlyDead;
		}
		set
		{
			_permanentlyDead = value;
		}
	}

	public string OnDeathTrigger
	{
		get
		{
			return _onDeathTrigger;
		}
		set
		{
			_onDeathTrigger = value;
		}
	}

	/// <summary>
	/// Backed by _doNotRegisterUnitDeath, so setting it controls whether death reaches the save.
	/// </summary>
	public bool UnitIDdoNotSave
	{
		get
		{
			return _doNotRegisterUnitDeath;
		}
		set
		{
			_doNotRegisterUnitDeath = value;
		}
	}

	public bool IsFriendly => _isFriendly;

	public bool IsTargetableForChainJumper => _targetableForChainJumper;

	public ENpcNames NpcName => _npcName;

	public UnitSpawner ParentSpawner { get; set; }

	public Cocoon ParentCocoon { get; set; }

	public event Action<BehaviourStateMachine.EventInput.EStateTrigger> OnBehaviourTriggerInvoked;

	public event Action<UnitController, bool> OnEngagedWithPlayer;

	public event Action<UnitController> OnDeathCallback;

	public virtual void SetCommand(UnitCommandBase newCommand)
	{
		// The old order is aborted first, raising its OnAbort and letting it unsubscribe. The new
		// order's Action then runs immediately, and its completion is polled in Update.
		if (_activeCommand != null)
		{
			_activeCommand.Abort();
			_activeCommand = null;
		}
		_activeCommand = newCommand;
		_activeCommand.Action();
	}

	public virtual void FaceCurrentTargetForced()
	{
		if (!(_behaviourInstance == null))
		{
			UnitController playerTargetUnit = _behaviourInstance.PlayerTargetUnit;
			if (!(playerTargetUnit == null))
			{
				FaceTarget(playerTargetUnit.transform.position, faceAway: false, ignoreCheck: true);
			}
		}
	}

	public virtual bool FaceTarget(Vector2 targetPos, bool faceAway = false, bool ignoreCheck = false)
	{
		// Faces left when the target is left of this transform, inverted by faceAway. A target on
		// the left with faceAway false flips left; with faceAway true, the unit faces right.
		// Returns SetFlipLeft's result.
		return _unitPawn.SetFlipLeft((((targetPos.x < base.transform.position.x) ? true : false) ^ (faceAway ? true : false)) ? true : false, ignoreCheck);
	}

	public virtual void Attack(Vector2 targetPos, int customAnimation = -1, bool doNotFlip = false)
	{
		_unitPawn.Attack(targetPos, customAnimation, doNotFlip);
	}

	public virtual void SetMoveTarget(Vector2 target, UnitPawn.EMovementAvailabilityCheckType movementCheckType = UnitPawn.EMovementAvailabilityCheckType.WallAndFalls, bool checkTriggers = false)
	{
		_unitPawn.SetTargetMove(target, movementCheckType, checkTriggers);
	}

	public virtual void Jump()
	{
		_unitPawn.Jump();
	}

	public virtual void InvokeBehaviourTrigger(EventInput.EStateTrigger trigger)
	{
		// The pawn is told first, then subscribers such as attack and jump orders, which mark
		// themselves done here.
		_unitPawn.BehaviourTriggerInvoked(trigger);
		this.OnBehaviourTriggerInvoked?.Invoke(trigger);
	}

	public virtual void SetBehaviourActive(bool value)
	{
		// Starts or stops only when the state differs, so repeated calls change nothing.
		if (value)
		{
			if (!_behaviourInstance.IsBehaviourActive)
			{
				_behaviourInstance.StartBehaviour();
			}
		}
		else if (_behaviourInstance.IsBehaviourActive)
		{
			_behaviourInstance.StopBehaviour();
		}
	}

	public void SetBehaviourAutostart(bool newValue)
	{
		_autoRunBehaviour = newValue;
	}

	public void SetSpawnerSettings(UnitPawnSpawnerSettings settings)
	{
		_spawnerSettings = settings;
		// Can only turn autostart off; settings without the override leave the current value.
		if (_spawnerSettings.OverrideDisableAutorunBehaviour)
		{
			SetBehaviourAutostart(newValue: false);
		}
		// Flip and shading are applied to the pawn at once.
		_unitPawn.SetFlipLeft(_spawnerSettings.StartFlippedX);
		_unitPawn.ApplyShading(_spawnerSettings.Shading);
	}

	public void SetRavenous()
	{
		// Does nothing for units that cannot be ravenous, and applies only once; a second call
		// logs a warning and returns.
		if (_canBeRavenous)
		{
			if (_isRavenous)
			{
				Debug.LogWarning("UnitController::SetRavenous() - already set as ravenous.");
				return;
			}
			_isRavenous = true;
			_ = SavesHandler.ActiveSave.BraveryData;
			CloningSystemSettingSO cloningSystemSettings = AssetDatabaseSO.Instance.CloningSystemSettings;
			// Example: MaxHP 100 with a 1.5 health multiplier becomes 150. A drop range of 2..5
			// with a 1.5 drop multiplier becomes 3..8, since 7.5 rounds to 8.
			_healthEntity.SetMaxHP(Mathf.RoundToInt((float)_healthEntity.MaxHP * cloningSystemSettings.RavenousHealthMultiplier));
			_unitPawn.DamagingTriggerGroup.ApplyDamageMultiplier(cloningSystemSettings.RavenousDamageMultiplier);
			_dropGoldRange.x = Mathf.RoundToInt((float)_dropGoldRange.x * cloningSystemSettings.RavenousBonePowderDropMultiplier);
			_dropGoldRange.y = Mathf.RoundToInt((float)_dropGoldRange.y * cloningSystemSettings.RavenousBonePowderDropMultiplier);
			// Particles and red shading mark the unit; the death handler later stops the particle
			// emission.
			_ravenousParticles.gameObject.SetActive(value: true);
			_unitPawn.ShaderController.SetRedness(value: true);
		}
	}

	protected virtual void InitMoonhungerProperties()
	{
		// Multiplies max HP and both drop bounds by world bonuses, rounding each to the nearest
		// integer; it is called at the end of Start.
		if (!_affectedByMoonhunger)
		{
			return;
		}
		_healthEntity.SetMaxHP(Mathf.RoundToInt((float)_healthEntity.MaxHP * SavesHandler.ActiveSave.WorldData.GetEnemyMaxHealthBonus()));
		float enemyBonePowederDropBonus = SavesHandler.ActiveSave.WorldData.GetEnemyBonePowederDropBonus();
		_dropGoldRange.x = Mathf.RoundToInt((float)_dropGoldRange.x * enemyBonePowederDropBonus);
		_dropGoldRange.y = Mathf.RoundToInt((float)_dropGoldRange.y * enemyBonePowederDropBonus);
	}

	protected virtual void EnableEnraged()
	{
		if (_behaviourInstance != null)
		{
			_behaviourInstance.SetEnraged(_isEnraged);
		}
	}

	protected virtual void OnHealthChanged(float current, int total, float delta, HealthEntity.EHealthChangeType changeType, bool wasCrit)
	{
		// Enrages once, the first time health falls strictly below the threshold fraction of
		// total. Later changes, including healing back above it, leave the unit enraged.
		if (_canBeEnraged && !_isEnraged && current < Constants.AI.EnragedThreshold * (float)total)
		{
			_isEnraged = true;
			EnableEnraged();
		}
	}

	protected virtual void OnHealthEntityDeath(int deathAnimationIndex)
	{
		_isDead = true;
		// Death is saved only for units with a non-empty ID that are not flagged to skip saving.
		if (!string.IsNullOrEmpty(_unitID) && !UnitIDdoNotSave)
		{
			SavesHandler.ActiveSave.SetUnitDead(this, _permanentlyDead);
		}
		// The behaviour is stopped and destroyed before the pawn plays its death, and the pawn's
		// reference to it is cleared as well.
		if (_behaviourInstance != null)
		{
			_behaviourInstance.StopBehaviour();
			UnityEngine.Object.Destroy(_behaviourInstance);
			_behaviourInstance = null;
			_unitPawn.SetUsedBehaviourInstance(null);
		}
		_unitPawn.Die_Internal(deathAnimationIndex);
		// Example: a chance of 0.25 drops when the roll lands below 0.25. A range of 2..4 then
		// yields 2, 3 or 4, scaled by ReinforcementBonusBP and rounded.
		if (_dropGoldChance > UnityEngine.Random.Range(0f, 1f))
		{
			int amount = Mathf.RoundToInt((float)UnityEngine.Random.Range(_dropGoldRange.x, _dropGoldRange.y + 1) * PlayerInventory.ReinforcementBonusBP);
			UnityEngine.Object.Instantiate(AssetDatabaseSO.Instance.CurrencyDropBP, BehaviourRaycastTarget.position, Quaternion.identity).Init(CurrencyDrop.EDropType.BonePowder, amount, BehaviourRaycastTarget, Singleton<SceneController>.Instance.Player.BehaviourRaycastTarget);
		}
		// The gland bonus is added to the chance, so a combined value above 1 always drops.
		if (_dropGlandChance + PlayerInventory.ReinforcementBonusGland > UnityEngine.Random.Range(0f, 1f))
		{
			UnityEngine.Object.Instantiate(AssetDatabaseSO.Instance.CurrencyDropGland, BehaviourRaycastTarget.position, Quaternion.identity).Init(CurrencyDrop.EDropType.Gland, 1, BehaviourRaycastTarget, Singleton<SceneController>.Instance.Player.BehaviourRaycastTarget);
		}
		PlayerItemBaseSO[] itemsDropOnDeath = _spawnerSettings.ItemsDropOnDeath;
		if (itemsDropOnDeath != null)
		{
			// Null entries are skipped, and items already owned are not added again.
			for (int i = 0; i < itemsDropOnDeath.Length; i++)
			{
				PlayerItemBaseSO item = itemsDropOnDeath[i];
				if (item == null)
				{
					continue;
				}
				if (PlayerInventory.IsItemOwned(item))
				{
					Debug.LogWarning("UnitController::OnDeath() - item to drop already owned");
				}
				else
				{
					PlayerInventory.AddItemToInventory(item);
				}
			}
		}
		if (_isRavenous)
		{
			// Emission is switched off rather than deactivating the object, so particles already
			// emitted are left to finish.
			ParticleSystem.EmissionModule emission = _ravenousParticles.emission;
			emission.enabled = false;
		}
		SavesHandler.ActiveSave.BraveryData.AddPoints(_braveryPointsOnDeath);
		if (!string.IsNullOrEmpty(_spawnerSettings.OnDeathSetFlagKey))
		{
			SavesHandler.ActiveSave.GlobalFlags.SetFlag(_spawnerSettings.OnDeathSetFlagKey, _spawnerSettings.OnDeathSetFlagValue);
		}
		// Unregistered here; OnDestroy checks _isDead so it does not unregister a second time.
		if (!_doNotRegisterUnit)
		{
			Singleton<UnitsHandler>.Instance.UnregisterUnit(this, _isFriendly);
		}
		this.OnDeathCallback?.Invoke(this);
		if (!string.IsNullOrEmpty(_onDeathTrigger))
		{
			TriggerReceiver triggerReceiver = TriggerReceiver.GetTrigger(_onDeathTrigger);
			if (triggerReceiver != null)
			{
				triggerReceiver.TriggerSimple();
			}
		}
		// Counts only non-friendly units that are not the player.
		if (!_isFriendly && this != Singleton<SceneController>.Instance.Player)
		{
			Singleton<PlayStationActivityManager>.Instance.UnitDied();
		}
		// The dead unit stays in the scene for ten seconds before being destroyed.
		UnityEngine.Object.Destroy(base.gameObject, 10f);
	}

	protected virtual void OnBehaviourEngagedWithPlayer(bool newValue)
	{
		_unitPawn.IsEngagedWithPlayer = newValue;
		this.OnEngagedWithPlayer?.Invoke(this, newValue);
	}

	protected virtual void OnBehaviourMessage(string message)
	{
	}

	protected virtual void Awake()
	{
		_unitPawn = GetComponent<UnitPawn>();
		// The pawn learns friendliness before the health setup.
		_unitPawn._SetIsFriendlyController(_isFriendly);
		_healthEntity = GetComponent<HealthEntity>();
		// Both handlers are removed again in OnDestroy.
		_healthEntity.OnHealthChanged += OnHealthChanged;
		_healthEntity.OnDeath += OnHealthEntityDeath;
	}

	protected virtual void Start()
	{
		if (!_doNotRegisterUnit)
		{
			Singleton<UnitsHandler>.Instance.RegisterUnit(this, _isFriendly);
		}
		if (_behaviourTemplate != null)
		{
			// Created through BehaviourSO.CreateInstance from the template. This instance, not the
			// template, is what the unit starts, stops and destroys.
			_behaviourInstance = BehaviourSO.CreateInstance(_behaviourTemplate);
			_behaviourInstance.Initialise(this, _autoRunBehaviour);
			_behaviourInstance.OnEngagedWithPlayer += OnBehaviourEngagedWithPlayer;
			_behaviourInstance.OnBehaviourMessage += OnBehaviourMessage;
			_behaviourInstance.OverrideDoNotPatrol = _spawnerSettings.OverrideDisablePatrol;
			_unitPawn.SetUsedBehaviourInstance(_behaviourInstance);
		}
		InitMoonhungerProperties();
	}

	protected virtual void OnEnable()
	{
		// On the first enable Start has not yet run, so no instance exists and nothing happens;
		// later re-enables restart the behaviour.
		if (_behaviourInstance != null)
		{
			_behaviourInstance.StartBehaviour();
		}
	}

	protected virtual void OnDisable()
	{
		// Disabling aborts the current order, so commands subscribed to this unit stop listening.
		if (_activeCommand != null)
		{
			_activeCommand.Abort();
			_activeCommand = null;
		}
		if (_behaviourInstance != null)
		{
			_behaviourInstance.StopBehaviour();
		}
	}

	protected virtual void OnDestroy()
	{
		if (_behaviourInstance != null)
		{
			_behaviourInstance.StopBehaviour();
			_behaviourInstance.OnEngagedWithPlayer -= OnBehaviourEngagedWithPlayer;
			_behaviourInstance.OnBehaviourMessage -= OnBehaviourMessage;
		}
		if (_healthEntity != null)
		{
			_healthEntity.OnHealthChanged -= OnHealthChanged;
			_healthEntity.OnDeath -= OnHealthEntityDeath;
		}
		else
		{
			Debug.LogWarning("UnitController::OnDestroy() - health entity is null for unit: " + base.gameObject.name);
		}
		// Dead units were already unregistered by the death handler.
		if (!_isDead && !_doNotRegisterUnit)
		{
			Singleton<UnitsHandler>.Instance.UnregisterUnit(this, _isFriendly);
		}
	}

	protected virtual void Update()
	{
		// Polled every frame. A completed order gets SuccessStop, which raises OnSuccess, and is
		// then cleared.
		if (_activeCommand != null && _activeCommand.ValidateCompleted())
		{
			_activeCommand.SuccessStop();
			_activeCommand = null;
		}
	}
}
