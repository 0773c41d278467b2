/*
 * Moves a flying pawn by steering its rigidbody velocity toward a target point on every physics
 * step. The target comes from SetTargetMove or, while IsSetToFlyToPlayer is on, from the player
 * pawn's position plus a lead from that pawn's velocity; the player pawn is re-read from the
 * behaviour every half second. The last non-zero target is kept, so once the run target is cleared
 * on arrival the pawn keeps hovering at that point. Incoming push forces are replaced by the
 * serialized overrides, and death stops the body's simulation.
 */
using ClockStone;
using UnityEngine;

public class UnitPawnAirborne : UnitPawn
{
	[Header("UnitPawn Airborne")]
	[SerializeField]
	protected float _flightMaxSpeed = 2f;

	[SerializeField]
	protected float _speedCoef = 1f;

	[SerializeField]
	protected float _flightAcceleration = 1f;

	[SerializeField]
	protected float _flightTargetAddAltitude = 0.24f;

	[SerializeField]
	protected float _targetPositionRandomizedRadius = 1f;

	[SerializeField]
	protected float _flightToPlayerVelocityAddMultiplier;

	[SerializeField]
	protected float _flightToPlayerVelocityAddAltitude;

	[SerializeField]
	protected float _pushbackDurationOveride = 0.5f;

	[SerializeField]
	protected Vector2 _pushbackForceOverride;

	protected bool _isSetToFlyToPlayer;

	/// <summary>
	/// Seconds between re-reads of the player target. targetRefreshNextTime advances by this step,
	/// not from the current time.
	/// </summary>
	private float targetRefreshInterval = 0.5f;

	protected UnitPawn _targetPawn;

	protected Vector2 _lastTargetFlyPos;

	/// <summary>
	/// Collider state captured in Awake. SetCollisionEnabled can turn the collider on only if it
	/// started enabled.
	/// </summary>
	private bool _physicsCollisionEnabledByDefault;

	private float targetRefreshNextTime;

	public bool IsSetToFlyToPlayer
	{
		get
		{
			return _isSetToFlyToPlayer;
		}
		set
		{
			_isSetToFlyToPlayer = value;
			if (value)
			{
				// If this check fails, the flag stays true and _targetPawn keeps whatever value it
				// had.
				if (_behaviourInstance != null && _behaviourInstance.PlayerTargetUnit != null)
				{
					_targetPawn = _behaviourInstance.PlayerTargetUnit.UnitPawn;
					_unitAnimatorController.SetRunning(isRunning: true);
				}
				else
				{
					Debug.LogError("UnitPawnAirborne::IsSetToFlyToPlayer(set) - was not been able to set _targetPawn");
				}
			}
			else
			{
				_targetPawn = null;
				_unitAnimatorController.SetRunning(isRunning: false);
			}
		}
	}

	/// <summary>
	/// No wall or fall check is made here; checkType and checkTriggers are ignored. A zero pos
	/// clears the run target but leaves _lastTargetFlyPos, so the flier keeps steering to its last
	/// point.
	/// </summary>
	public override void SetTargetMove(Vector2 pos, EMovementAvailabilityCheckType checkType = EMovementAvailabilityCheckType.WallAndFalls, bool checkTriggers = false)
	{
		_targetRunPos = pos;
		if (pos != Vector2.zero)
		{
			_lastTargetFlyPos = pos;
		}
	}

	protected override void OnPushForceReceived(Vector2 force, float physicsDuration, bool overrideVelocity)
	{
		// Keeps the incoming horizontal direction but replaces both magnitudes: force (-3, 5) with
		// override (2, 1) becomes (-2, 1).
		force.x = Mathf.Abs(_pushbackForceOverride.x) * Mathf.Sign(force.x);
		force.y = _pushbackForceOverride.y;
		base.OnPushForceReceived(force, _pushbackDurationOveride, overrideVelocity);
	}

	public void SetCollisionEnabled(bool value)
	{
		if (_physicsCollider != null)
		{
			_physicsCollider.enabled = value && _physicsCollisionEnabledByDefault;
		}
	}

	public override void Die_Internal(int deathAnimationIndex = 0)
	{
		base.Die_Internal(deathAnimationIndex);
		_rigidBody2d.simulated = false;
		_rigidBody2d.velocity = Vector2.zero;
	}

	protected virtual void FixedUpdateAir()
	{
		// While a physics penalty lasts, velocity decays by 10% each step and no steering happens.
		if (_physicsPenaltyOverTimestamp > Time.time)
		{
			_rigidBody2d.velocity *= 0.9f;
			return;
		}
		if (Time.time > targetRefreshNextTime && _behaviourInstance != null)
		{
			// When Time.time is far ahead of targetRefreshNextTime, it catches up by only one
			// interval per step, so the refresh runs on every step until it catches up.
			targetRefreshNextTime += targetRefreshInterval;
			UnitController playerTargetUnit = _behaviourInstance.PlayerTargetUnit;
			_targetPawn = ((playerTargetUnit != null) ? _behaviourInstance.PlayerTargetUnit.UnitPawn : null);
		}
		if (IsSetToFlyToPlayer && _targetPawn != null)
		{
			_targetRunPos = (Vector2)_targetPawn.transform.position + Vector2.up * _flightToPlayerVelocityAddAltitude + _targetPawn.VelocityRigidbody * _flightToPlayerVelocityAddMultiplier;
		}
		Vector2 flyTarget = ((!(_targetRunPos != Vector2.zero)) ? _lastTargetFlyPos : _targetRunPos);
		// New jitter is added each step, up to _targetPositionRandomizedRadius, which makes the
		// hover wobble.
		flyTarget += UnityEngine.Random.insideUnitCircle * _targetPositionRandomizedRadius;
		flyTarget.y += _flightTargetAddAltitude;
		Vector2 position = _rigidBody2d.position;
		Vector2 velocity = _rigidBody2d.velocity;
		// Desired speed grows with distance: 3 units away with _speedCoef 1 asks for 3 units/s
		// before the clamp.
		Vector2 desiredVelocity = (flyTarget - position) * _speedCoef;
		// The arrival test uses the target without jitter and widens the range by the jitter
		// radius. On arrival the run target is cleared through SetTargetMove, which subclasses can
		// override.
		if (Vector2.Distance(position, _targetRunPos + new Vector2(0f, _flightTargetAddAltitude)) < Constants.AI.MoveTargetProximityRange + _targetPositionRandomizedRadius)
		{
			SetTargetMove(Vector2.zero);
		}
		// Velocity changes by at most _flightAcceleration per step and is then capped at
		// _flightMaxSpeed. With acceleration 1 and max speed 2, a pawn at rest aiming for (3, 0)
		// goes to (1, 0), then (2, 0), and stays there.
		_rigidBody2d.velocity = Vector2.ClampMagnitude(Vector2.MoveTowards(velocity, desiredVelocity, _flightAcceleration), _flightMaxSpeed);
	}

	protected override void Awake()
	{
		base.Awake();
		if (_physicsCollider != null)
		{
			_physicsCollisionEnabledByDefault = _physicsCollider.enabled;
		}
	}

	protected virtual void OnEnable()
	{
		// Seeds the hover point with the current position, so a freshly enabled flier with no
		// target holds still instead of flying toward the origin.
		_lastTargetFlyPos = _rigidBody2d.position;
	}

	protected override void FixedUpdate()
	{
		if (!_dead)
		{
			FixedUpdateAir();
		}
	}
}
