/*
 * Controls one boss palm: Init sets its side, stores idle and sign positions, joins a trigger zone
 * whose enter and exit set the _playerInZone flag, and routes palm damage to the boss health.
 * Behaviour messages fly the palm to the stored positions, and the earthquake step asks the
 * stalactites controller to fall and sets doSignEnd when it reports back.
 */
using UnityEngine;

public class UnitControllerLaiosPalm : UnitController
{
	[Header("Laios")]
	[SerializeField]
	private DamageReceiver _damageReceiver;

	private bool _isLeft;

	private UnitPawnLaiosPalm _unitPawnPalm;

	private Vector2 _idlePos;

	private Vector2 _signPos;

	private BossLaiosStalactitesController _stalactitesCotroller;

	private const string k_playerInZone = "_playerInZone";

	private BehaviourStateMachine.BehaviourFlag _playerInZoneFlag;

	private const string k_flyToIdle = "flyToIdle";

	private const string k_flyToSign = "flyToSign";

	private const string k_doSignEnd = "doSignEnd";

	private PlayerTrigger _triggerZone;

	/// <summary>
	/// Kills the health entity and destroys the palm 7 seconds later.
	/// </summary>
	public void Die()
	{
		_healthEntity.Die();
		Object.Destroy(base.gameObject, 7f);
	}

	/// <summary>
	/// Needs _unitPawnPalm from Awake; the positions are copied as world coordinates, so later
	/// movement of those transforms is not followed.
	/// </summary>
	public void Init(bool isLeft, PlayerTrigger trigger, HealthEntity bossHealth, Transform idlePos, Transform signPos, BossLaiosStalactitesController stalactitesController)
	{
		_isLeft = isLeft;
		_unitPawnPalm.SetFlipLeft(_isLeft, force: true);
		_idlePos = idlePos.position;
		_signPos = signPos.position;
		_stalactitesCotroller = stalactitesController;
		_triggerZone = trigger;
		_triggerZone.OnPlayerEnter += OnPlayerEnterZone;
		_triggerZone.OnPlayerExit += OnPlayerExitZone;
		_damageReceiver.AddHealthEntity(bossHealth);
	}

	protected override void OnBehaviourMessage(string message)
	{
		base.OnBehaviourMessage(message);
		if (message == "flyToIdle")
		{
			_unitPawnPalm.SetTargetMove(_idlePos, UnitPawn.EMovementAvailabilityCheckType.WallAndFalls);
		}
		else if (message == "flyToSign")
		{
			_unitPawnPalm.SetTargetMove(_signPos, UnitPawn.EMovementAvailabilityCheckType.WallAndFalls);
		}
	}

	private void OnPlayerEnterZone(PlayerTrigger trigger, PlayerController player)
	{
		_playerInZoneFlag.Value = 1f;
	}

	private void OnPlayerExitZone(PlayerTrigger trigger, PlayerController player)
	{
		_playerInZoneFlag.Value = 0f;
	}

	private void OnAnimationStartEarthquake()
	{
		_stalactitesCotroller.FallStage2(_isLeft, OnEarthquakeFinished, base.gameObject);
	}

	private void OnEarthquakeFinished()
	{
		_unitPawnPalm.UnitAnimatorController.SetTrigger("doSignEnd", true);
	}

	protected override void Awake()
	{
		base.Awake();
		_unitPawnPalm = _unitPawn as UnitPawnLaiosPalm;
	}

	protected override void Start()
	{
		base.Start();
		_playerInZoneFlag = _behaviourInstance.GetFlag("_playerInZone");
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Unsubscribes from the trigger passed to Init; Init must have run, since _triggerZone is
		// only set there.
		_triggerZone.OnPlayerEnter -= OnPlayerEnterZone;
		_triggerZone.OnPlayerExit -= OnPlayerExitZone;
	}
}
