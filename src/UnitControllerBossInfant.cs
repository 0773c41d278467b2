/*
 * Drives a staged boss whose stage goes from 0 to 1 to 2 as its health fraction drops below two
 * thresholds; each switch sets the behaviour flag "stage" and raises OnStageSwitched. The
 * behaviour instance sends string messages that map to moving to a new slot, stopping or resuming
 * movement, and aborting attacks. Animation callbacks end the intro, spawn clones and switch the
 * pawn's visual stage. The health entity reports a reached damage limit, which queues a scream and
 * arms a new random limit, and spike hits. Clones are instances of this class with _isClone set:
 * they skip stage logic and the healthbar, and the original kills them when it dies.
 */
using UnityEngine;

public class UnitControllerBossInfant : UnitController
{
	[Header("Boss Infant")]
	[SerializeField]
	private bool _isClone;
	[SerializeField]
	[Range(0f, 1f)]
	private float _healthStage1 = 0.45f;
	[SerializeField]
	[Range(0f, 1f)]
	private float _healthStage2 = 0.1f;
	[SerializeField]
	private SpriteRenderer _deathStatuePrefab;
	[Header("Stage 0")]
	[SerializeField]
	private float _stage0PosChangeInterval = 8f;
	[SerializeField]
	private float _stage0PosChangeDistance = 3f;
	[SerializeField]
	private Vector2 _screamDmgLimitStage0;
	[SerializeField]
	private float _screamRetentionTimeStage0;
	[SerializeField]
	private float _cloneStage0Cooldown = 10f;
	[SerializeField]
	[Range(0f, 1f)]
	private float _cloneStage1ChanceDouble = 0.3f;
	[SerializeField]
	private UnitController _cloneStage0Prefab;
	[Header("Stage 1")]
	[SerializeField]
	private Vector2 _screamDmgLimitStage1;
	[SerializeField]
	private float _screamRetentionTimeStage1;
	[SerializeField]
	private UnitController _cloneStage1Prefab;
	private const string k_s0changePos = "s0changePos";
	private const string k_screamQueued = "screamQueued";
	private const string k_s0abortMovement = "s0abortMovement";
	private const string k_s0resumeMovement = "s0resumeMovement";
	private const string k_s0abortAttacks = "s0abortAttacks";
	private const string k_s0cloningAvailable = "s0cloningAvailable";
	private bool _introFinished;
	/// <summary>
	/// Starts at 0, so the first proximity move can happen as soon as Time.time exceeds
	/// _stage0PosChangeInterval.
	/// </summary>
	private float _lastChangePosTime;
	private float _nextCheckTime;
	private const float _checkInterval = 0.5f;
	private int _stageCurrent;
	/// <summary>
	/// Starts at 0, so cloning first opens once Time.time passes _cloneStage0Cooldown.
	/// </summary>
	private float _allClonesDeathTimestamp;
	private bool _cloningAvailable;
	/// <summary>
	/// Clones spawned by this instance. Entries are removed as they die or cleared when the stage 1
	/// clone replaces them.
	/// </summary>
	private System.Collections.Generic.List<UnitController> _activeClones = new System.Collections.Generic.List<UnitController>();
	private UnitPawnBossInfant _unitPawnInfant;
	protected BossInfantPositionController _positionController;
	protected PlayerController _playerController;
	private HealthEntityBossInfant _healthEntityInfant;
	private Transform _occupiedPosition;
	public event System.Action<int> OnStageSwitched;
	public event System.Action<UnitController> OnCloneSpawned;
	public void SetFlyingPosition(Vector2 newPos)
	{
		_unitPawnInfant.SetTargetMove(newPos, global::UnitPawn.EMovementAvailabilityCheckType.WallAndFalls, false);
	}
	public void ChangePositionStage0()
	{
		_unitPawnInfant.SetReceiverSpikesEnabled(false);
		// The previous slot is the reference point, or this transform on the first call. The
		// chosen slot is stored so FreePosition can release it on death.
		_occupiedPosition = _positionController.GetNewPositionForStage0(_occupiedPosition ? _occupiedPosition : base.transform);
		SetFlyingPosition(_occupiedPosition.position);
	}
	public void AbortMovement(bool abort)
	{
		_unitPawnInfant.AbortMovement(abort);
	}
	public void AbortAttacks()
	{
		_unitPawnInfant.AbortAttacks();
	}
	private void SetCloningAvailable(bool value)
	{
		_cloningAvailable = value;
		// Mirrors the bool into the behaviour flag as 1 or 0, so the behaviour sees the same state
		// that Update's cooldown check uses.
		_behaviourInstance.SetFlag("s0cloningAvailable", value ? 1f : 0f);
	}
	private void OnCloneDeath(UnitController unit)
	{
		// Unsubscribing first stops a clone from reporting its death to this boss twice.
		unit.OnDeathCallback -= OnCloneDeath;
		_activeClones.Remove(unit);
		if (_activeClones.Count == 0)
		{
			// Starts the cloning cooldown that Update measures against _cloneStage0Cooldown.
			_allClonesDeathTimestamp = Time.time;
		}
	}
	private void OnAnimationCallbackOnIntroFinished()
	{
		_introFinished = true;
		// The original disabled its receivers in Awake, so it takes no damage until its spawn
		// animation ends.
		_unitPawnInfant.EnableDamageReceivers(true);
		if ((bool)_behaviourInstance)
		{
			_behaviourInstance.StartBehaviour();
		}
	}
	private void OnAnimationCallbackCloneStage0()
	{
		SetCloningAvailable(false);
		// Infinity keeps Update's cooldown check from reopening cloning while any clone is alive.
		_allClonesDeathTimestamp = float.PositiveInfinity;
		// With a chance of 0.3, a roll of 0.2 spawns two clones and a roll of 0.5 spawns one.
		int cloneCount = ((!(Random.Range(0f, 1f) < _cloneStage1ChanceDouble)) ? 1 : 2);
		for (int i = 0; i < cloneCount; i++)
		{
			// The prefab must carry a UnitControllerBossInfant component, otherwise the cast
			// yields null.
			UnitControllerBossInfant clone = Object.Instantiate(_cloneStage0Prefab, base.transform.position, Quaternion.identity) as UnitControllerBossInfant;
			// Parenting to the boss's parent, not the boss, keeps clones out of the boss's own
			// hierarchy.
			clone.transform.SetParent(base.transform.parent);
			_activeClones.Add(clone);
			clone.OnDeathCallback += OnCloneDeath;
			if (this.OnCloneSpawned != null)
			{
				this.OnCloneSpawned(clone);
			}
		}
	}
	private void OnAnimationCallbackCloneStage1()
	{
		// Iterating backwards keeps indices valid if a death callback removes a clone from the
		// list during the loop.
		for (int i = _activeClones.Count - 1; i >= 0; i--)
		{
			_activeClones[i].HealthEntity.Die(0);
		}
		_activeClones.Clear();
		// This clone is not subscribed to OnCloneDeath, so it stays listed until the boss dies.
		UnitControllerBossInfant clone = Object.Instantiate(_cloneStage1Prefab, base.transform.position, Quaternion.identity) as UnitControllerBossInfant;
		clone.transform.SetParent(base.transform.parent);
		_activeClones.Add(clone);
		if (this.OnCloneSpawned != null)
		{
			this.OnCloneSpawned(clone);
		}
	}
	private void OnAnimationCallbackSetStage1()
	{
		_unitPawnInfant.SetStage1();
	}
	private void OnAnimationCallbackSetStage2()
	{
		_unitPawnInfant.SetStage2();
	}
	protected override void OnBehaviourMessage(string message)
	{
		// The base class handles the message first. Unmatched messages are ignored here.
		base.OnBehaviourMessage(message);
		if (message == "s0changePos")
		{
			ChangePositionStage0();
		}
		else if (message == "s0abortMovement")
		{
			AbortMovement(true);
		}
		else if (message == "s0resumeMovement")
		{
			AbortMovement(false);
		}
		else if (message == "s0abortAttacks")
		{
			AbortAttacks();
		}
	}
	private void OnEnoughDamageTaken()
	{
		if ((bool)_behaviourInstance)
		{
			_behaviourInstance.SetFlag("screamQueued", 1f);
			// Stage 2 reuses the stage 1 values. A limit of (20, 40) gives 20 to 39 after
			// truncation, and 40 only when the roll hits the maximum exactly.
			Vector2 screamDmgLimit = ((_stageCurrent == 0) ? _screamDmgLimitStage0 : _screamDmgLimitStage1);
			float retentionTime = ((_stageCurrent == 0) ? _screamRetentionTimeStage0 : _screamRetentionTimeStage1);
			_healthEntityInfant.Setup((int)Random.Range(screamDmgLimit.x, screamDmgLimit.y), retentionTime);
		}
	}
	private void OnDamagedBySpikes()
	{
		// Only stage 0 answers a spike hit by relocating.
		if (_stageCurrent == 0)
		{
			ChangePositionStage0();
		}
	}
	protected override void OnHealthChanged(float newHealth, int maxHealth, float delta, HealthEntity.EHealthChangeType changeType, bool isCrit)
	{
		base.OnHealthChanged(newHealth, maxHealth, delta, changeType, isCrit);
		if (_isClone)
		{
			return;
		}
		switch (_stageCurrent)
		{
		case 0:
			// With maxHealth 1000 and a threshold of 0.45, health 449 gives 0.449 and switches to
			// stage 1. Each call advances at most one stage, so a drop straight below the stage 2
			// threshold reaches stage 2 only on the next health change.
			if (newHealth / (float)maxHealth < _healthStage1)
			{
				_stageCurrent = 1;
				_behaviourInstance.SetFlag("stage", _stageCurrent);
				if (this.OnStageSwitched != null)
				{
					this.OnStageSwitched(_stageCurrent);
				}
			}
			break;
		case 1:
			if (newHealth / (float)maxHealth < _healthStage2)
			{
				_stageCurrent = 2;
				_behaviourInstance.SetFlag("stage", _stageCurrent);
				if (this.OnStageSwitched != null)
				{
					this.OnStageSwitched(_stageCurrent);
				}
			}
			break;
		}
	}
	protected override void OnHealthEntityDeath(int deathAnimationIndex)
	{
		base.OnHealthEntityDeath(deathAnimationIndex);
		// Releases the slot so the position controller can hand it out again.
		_positionController.FreePosition(_occupiedPosition);
		for (int i = _activeClones.Count - 1; i >= 0; i--)
		{
			_activeClones[i].HealthEntity.Die(0);
		}
		_activeClones.Clear();
	}
	protected override void Awake()
	{
		base.Awake();
		_stageCurrent = 0;
		_unitPawnInfant = _unitPawn as UnitPawnBossInfant;
		_healthEntityInfant = _healthEntity as HealthEntityBossInfant;
		_healthEntityInfant.OnDamageLimitAchieved += OnEnoughDamageTaken;
		_healthEntityInfant.OnDamagedBySpikes += OnDamagedBySpikes;
		// Arms the first damage limit with stage 0 values.
		_healthEntityInfant.Setup((int)Random.Range(_screamDmgLimitStage0.x, _screamDmgLimitStage0.y), _screamRetentionTimeStage0);
		_positionController = Object.FindObjectOfType<BossInfantPositionController>();
		if (!_isClone)
		{
			// Hidden from damage until the intro animation callback re-enables the receivers.
			_unitPawnInfant.EnableDamageReceivers(false);
			_unitPawnInfant.UnitAnimatorController.SetTrigger("doSpawnAnimation", true);
		}
		if (_isClone)
		{
			_unitPawnInfant.SetIsClone();
		}
	}
	protected override void Start()
	{
		base.Start();
		_behaviourInstance.SetFlag("stage", _stageCurrent);
		if (_stageCurrent == 1)
		{
			_unitPawnInfant.SetStage1();
		}
		else if (_stageCurrent == 2)
		{
			_unitPawnInfant.SetStage2();
		}
		_playerController = SceneController.Instance.Player;
		if (!_isClone)
		{
			MoonscarsUI.ScreenUIController.Instance.ShowUnitHealthbar(this, Constants.Localization.BossNamesTerms[Constants.EBossNames.Infant].ToLocalized());
		}
		else
		{
			// Clones fly straight to a stage 0 slot on start.
			ChangePositionStage0();
		}
	}
	protected override void Update()
	{
		base.Update();
		if (!(_playerController == null) && _introFinished && _stageCurrent == 0 && !(Time.time <= _nextCheckTime))
		{
			// Adding the interval instead of resetting from Time.time means that after a lag, for
			// example an intro ending at 3.2 s with this at 0, the check runs on successive frames
			// until the value passes 3.2.
			_nextCheckTime += _checkInterval;
			// Relocates only when the interval has elapsed and the player is closer than
			// _stage0PosChangeDistance.
			if (_lastChangePosTime + _stage0PosChangeInterval < Time.time && Vector2.Distance(base.transform.position, _playerController.BehaviourRaycastTarget.position) < _stage0PosChangeDistance)
			{
				_lastChangePosTime = Time.time;
				ChangePositionStage0();
			}
			if (!_cloningAvailable && Time.time > _allClonesDeathTimestamp + _cloneStage0Cooldown)
			{
				SetCloningAvailable(true);
			}
		}
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
		_healthEntityInfant.OnDamageLimitAchieved -= OnEnoughDamageTaken;
		_healthEntityInfant.OnDamagedBySpikes -= OnDamagedBySpikes;
		// Only an original that actually died leaves a statue, not a clone and not a boss
		// destroyed while alive.
		if (!_isClone && _isDead)
		{
			Vector3 position = base.transform.position;
			position.z = -0.8f;
			SpriteRenderer spriteRenderer = Object.Instantiate(_deathStatuePrefab, position, Quaternion.identity);
			spriteRenderer.flipX = IsFlipX;
			// Detached to the scene root so the statue does not depend on the boss's parent.
			spriteRenderer.transform.SetParent(null);
		}
	}
}
