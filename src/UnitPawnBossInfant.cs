/*
 * A boss that flies using the inherited steering until SetStage1 or SetStage2 makes it a
 * gravity-bound walker; FixedUpdate picks the path from _isGrounded. Projectile attacks start from
 * animation callbacks as coroutines. _projectilesActivity holds the running coroutine, so a new
 * attack, the player's death or the boss's death can stop it. Small projectiles stay in
 * _smallProjectilesActive from spawn until they are shot or destroyed, and DespawnAllProjectiles
 * clears whatever is left. AbortMovement freezes the boss in place and hides the spike receiver,
 * and FixedUpdate turns the receiver back on once the flier settles at its hover point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ClockStone;
using UnityEngine;

public class UnitPawnBossInfant : UnitPawnAirborne
{
	[Header("Boss Infant")]
	[SerializeField]
	[Range(0f, 1000f)]
	private int _manaOnDeathMandatory;

	[SerializeField]
	private GameObject _damageReceiverSpikes;

	[SerializeField]
	private BossInfantSmallProjectile _smallProjectilePrefab;

	/// <summary>
	/// Needs at least _fewProjectilesCount entries; each projectile orbits the entry at its own
	/// index.
	/// </summary>
	[SerializeField]
	private Transform[] _fewProjectilesOrbits;

	[Header("Few Small Projectiles")]
	[SerializeField]
	private int _fewProjectilesCount = 3;

	[SerializeField]
	private float _fewProjectilesSpawnInterval = 0.5f;

	[SerializeField]
	private float _fewProjectilesPostSpawnDelay = 1f;

	[SerializeField]
	private float _fewProjectilesShootInterval = 0.5f;

	[SerializeField]
	private Transform[] _manyProjectilesOrbits;

	[Header("Few Small Projectiles")]
	[SerializeField]
	private int _manyProjectilesCount = 9;

	[SerializeField]
	private int _manyProjectilesSalvoCount = 3;

	/// <summary>
	/// Degrees between neighbouring projectiles in one salvo.
	/// </summary>
	[SerializeField]
	private float _manyProjectilesSalvoAngle = 15f;

	[SerializeField]
	private float _manyProjectilesSpawnInterval = 0.2f;

	[SerializeField]
	private float _manyProjectilesPostSpawnDelay = 1f;

	[SerializeField]
	private float _manyProjectilesShootInterval = 0.5f;

	/// <summary>
	/// Copied into the inherited push duration only by SetStage1.
	/// </summary>
	[SerializeField]
	private float _pushbackDurationOverrideS1 = 0.2f;

	[Header("Homing Projectile")]
	[SerializeField]
	private BossInfantHomingProjectile _homingProjectilePrefab;

	[SerializeField]
	private float _homingProjectileSpawnDelay;

	[SerializeField]
	private Transform _homingProjectileHoldPosition;

	[Header("Other")]
	[SerializeField]
	private BossInfantWideTentaclesController _s1lateralTentacles;

	private bool _isGrounded;

	private List<BossInfantSmallProjectile> _smallProjectilesActive = new List<BossInfantSmallProjectile>();

	/// <summary>
	/// While true, SetTargetMove ignores every call.
	/// </summary>
	private bool _movementAborted;

	private BossInfantHomingProjectile _homingProjectileActive;

	private PlayerController _playerController;

	private UnitAnimatorControllerBossInfant _animatorControllerInfant;

	private Coroutine _projectilesActivity;

	/// <summary>
	/// Gravity and a heavier mass make the body fall and resist pushes, and _isGrounded moves
	/// FixedUpdate off flight steering. SetStage2 differs only in the stage number and in leaving
	/// the push duration unchanged.
	/// </summary>
	public void SetStage1()
	{
		_isGrounded = true;
		_physicsCollider.enabled = true;
		_rigidBody2d.gravityScale = 1.5f;
		_rigidBody2d.mass = 25f;
		_animatorControllerInfant.SetStage(1);
		_pushbackDurationOveride = _pushbackDurationOverrideS1;
	}

	public void SetStage2()
	{
		_isGrounded = true;
		_physicsCollider.enabled = true;
		_rigidBody2d.gravityScale = 1.5f;
		_rigidBody2d.mass = 25f;
		_animatorControllerInfant.SetStage(2);
	}

	public override void SetTargetMove(Vector2 pos, EMovementAvailabilityCheckType checkType = EMovementAvailabilityCheckType.WallAndFalls, bool checkTriggers = false)
	{
		if (_movementAborted)
		{
			return;
		}
		// While airborne, the flier version only records the target.
		if (!_isGrounded)
		{
			base.SetTargetMove(pos, checkType, checkTriggers);
			return;
		}
		_movementAvailabilityCheckType = checkType;
		_movementAvailabilityCheckTriggers = checkTriggers;
		// When grounded, a target is dropped to zero if CalculateCanMoveDirection reports the way
		// toward it blocked. A zero pos or check type None skips the check.
		if (checkType != EMovementAvailabilityCheckType.None && pos != Vector2.zero)
		{
			_movementAvailabilityCheckTimestamp = Time.time;
			bool toRight = pos.x - base.transform.position.x > 0f;
			if (!CalculateCanMoveDirection(toRight ? 1 : (-1), -1f, checkType, checkTriggers))
			{
				pos = Vector2.zero;
			}
		}
		_targetRunPos = pos;
		// The running animation follows whether a target remains.
		_unitAnimatorController.SetRunning(_targetRunPos != Vector2.zero);
	}

	public void AbortMovement(bool aborted)
	{
		_damageReceiverSpikes.SetActive(!aborted);
		_movementAborted = aborted;
		if (aborted)
		{
			// Both the current and the last hover targets become the current spot, so the flier
			// holds position instead of resuming.
			_targetRunPos = (_lastTargetFlyPos = _rigidBody2d.position);
		}
	}

	public void AbortAttacks()
	{
		_animatorControllerInfant.AbortAttacks();
	}

	public void SetIsClone()
	{
		_animatorControllerInfant.SetIsClone();
	}

	public void SetReceiverSpikesEnabled(bool value)
	{
		_damageReceiverSpikes.SetActive(value);
	}

	public void EnableDamageReceivers(bool value)
	{
		_damageReceiver.gameObject.SetActive(value);
		_damageReceiverSpikes.SetActive(value);
	}

	private IEnumerator CSpawnFewProjectiles()
	{
		for (int c = 0; c < _fewProjectilesCount; c++)
		{
			BossInfantSmallProjectile smallProjectile = UnityEngine.Object.Instantiate(_smallProjectilePrefab, base.transform.position, Quaternion.identity, base.transform.parent);
			_smallProjectilesActive.Add(smallProjectile);
			smallProjectile.Init(_fewProjectilesOrbits[c]);
			// Every projectile except the last is followed by the spawn interval; the last gets
			// the longer post-spawn delay before shooting starts. For 3 projectiles at 0.5 and 1
			// this takes 0.5 + 0.5 + 1 = 2 seconds.
			yield return new WaitForSeconds((c == _fewProjectilesCount - 1) ? _fewProjectilesPostSpawnDelay : _fewProjectilesSpawnInterval);
		}
		// Walks the whole list from newest to oldest, not only this call's spawns, one shot per
		// interval. Each entry is removed, so the list ends empty. If the player is gone,
		// projectiles are destroyed instead.
		for (int i = _smallProjectilesActive.Count - 1; i >= 0; i--)
		{
			if (_playerController != null)
			{
				_smallProjectilesActive[i].ShootTo(_playerController.BehaviourRaycastTarget.position, 0f);
			}
			else
			{
				UnityEngine.Object.Destroy(_smallProjectilesActive[i].gameObject);
			}
			_smallProjectilesActive.RemoveAt(i);
			yield return new WaitForSeconds(_fewProjectilesShootInterval);
		}
		// A null handle tells the callbacks and DespawnAllProjectiles that no attack is running.
		_projectilesActivity = null;
	}

	private IEnumerator CSpawnManyProjectiles()
	{
		for (int i = 0; i < _manyProjectilesCount; i++)
		{
			BossInfantSmallProjectile smallProjectile = UnityEngine.Object.Instantiate(_smallProjectilePrefab, base.transform.position, Quaternion.identity, base.transform.parent);
			_smallProjectilesActive.Add(smallProjectile);
			// Needs at least _manyProjectilesCount orbit entries.
			smallProjectile.Init(_manyProjectilesOrbits[i]);
			yield return new WaitForSeconds((i == _manyProjectilesCount - 1) ? _manyProjectilesPostSpawnDelay : _manyProjectilesSpawnInterval);
		}
		// Fires in groups of _manyProjectilesSalvoCount from the end down to index 0; the last
		// group may be shorter, e.g. 9 and 3 visit 8..6, 5..3, then 2..0.
		for (int salvoStart = _smallProjectilesActive.Count - 1; salvoStart >= 0; salvoStart -= _manyProjectilesSalvoCount)
		{
			for (int i = salvoStart; i > salvoStart - _manyProjectilesSalvoCount && i >= 0; i--)
			{
				if (_playerController != null)
				{
					// Angle offset inside a salvo is salvo angle times (salvoStart - i - 1), giving
					// -15, 0, 15 for a salvo of 3 at 15 degrees.
					_smallProjectilesActive[i].ShootTo(_playerController.BehaviourRaycastTarget.position, _manyProjectilesSalvoAngle * (float)(salvoStart - i - 1));
				}
				else
				{
					UnityEngine.Object.Destroy(_smallProjectilesActive[i].gameObject);
				}
				_smallProjectilesActive.RemoveAt(i);
			}
			// The wait comes once per salvo, not once per projectile.
			yield return new WaitForSeconds(_manyProjectilesShootInterval);
		}
		_projectilesActivity = null;
	}

	private IEnumerator CSpawnHomingProjectile()
	{
		_homingProjectileActive = UnityEngine.Object.Instantiate(_homingProjectilePrefab, base.transform.position, Quaternion.identity, base.transform.parent);
		// The projectile waits at _homingProjectileHoldPosition until the delay ends.
		_homingProjectileActive.Init(_homingProjectileHoldPosition);
		yield return new WaitForSeconds(_homingProjectileSpawnDelay);
		if (_playerController != null)
		{
			_homingProjectileActive.ShootTo(_playerController.BehaviourRaycastTarget);
		}
		else
		{
			UnityEngine.Object.Destroy(_homingProjectileActive.gameObject);
		}
		// Once launched, the projectile is no longer tracked, so later despawns leave it alone.
		_homingProjectileActive = null;
		_projectilesActivity = null;
	}

	private void DespawnAllProjectiles()
	{
		if (_projectilesActivity != null)
		{
			// Stopped first so the coroutine cannot spawn or shoot any more after the cleanup.
			StopCoroutine(_projectilesActivity);
			_projectilesActivity = null;
		}
		if (_homingProjectileActive != null)
		{
			UnityEngine.Object.Destroy(_homingProjectileActive.gameObject);
		}
		for (int i = _smallProjectilesActive.Count - 1; i >= 0; i--)
		{
			BossInfantSmallProjectile projectile = _smallProjectilesActive[i];
			_smallProjectilesActive.RemoveAt(i);
			// A projectile already destroyed elsewhere compares equal to null under Unity's object
			// comparison and is only dropped from the list.
			if (projectile != null)
			{
				UnityEngine.Object.Destroy(projectile.gameObject);
			}
		}
	}

	public override void Die_Internal(int deathAnimationIndex = 0)
	{
		base.Die_Internal();
		if (_manaOnDeathMandatory > 0)
		{
			PlayerInventory.ModifyMana(_manaOnDeathMandatory, showAmountAboveHead: true);
		}
		// Clears attacks in progress so nothing keeps firing after the boss dies.
		DespawnAllProjectiles();
	}

	private void OnAnimationCallbackSpawnS1WideTentacles()
	{
		_s1lateralTentacles.Launch();
	}

	private void OnAnimationCallbackSpawnFewProjectiles()
	{
		// The bool conversion of a Unity object is false for a null or destroyed player, and then
		// no attack starts.
		if ((bool)_playerController)
		{
			if (_projectilesActivity != null)
			{
				// The stopped attack's small projectiles stay in the list, and the new attack's
				// shooting loop fires them as well.
				StopCoroutine(_projectilesActivity);
			}
			_projectilesActivity = StartCoroutine(CSpawnFewProjectiles());
		}
	}

	private void OnAnimationCallbackSpawnManyProjectiles()
	{
		if ((bool)_playerController)
		{
			if (_projectilesActivity != null)
			{
				StopCoroutine(_projectilesActivity);
			}
			_projectilesActivity = StartCoroutine(CSpawnManyProjectiles());
		}
	}

	private void OnAnimationCallbackSpawnHomingProjectile()
	{
		if ((bool)_playerController)
		{
			if (_projectilesActivity != null)
			{
				StopCoroutine(_projectilesActivity);
			}
			_projectilesActivity = StartCoroutine(CSpawnHomingProjectile());
		}
	}

	private void OnPlayerDeath(UnitController unitController)
	{
		DespawnAllProjectiles();
	}

	protected override void Awake()
	{
		base.Awake();
		_animatorControllerInfant = _unitAnimatorController as UnitAnimatorControllerBossInfant;
	}

	protected override void Start()
	{
		base.Start();
		_playerController = Singleton<SceneController>.Instance.Player;
		// Subscribes to the player's death so leftover projectiles are cleared; OnDestroy removes
		// the handler.
		_playerController.OnDeathCallback += OnPlayerDeath;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		_playerController.OnDeathCallback -= OnPlayerDeath;
	}

	protected override void FixedUpdate()
	{
		if (!_dead)
		{
			if (_isGrounded)
			{
				// Grounded stages use the inherited ground update instead of flight steering and
				// skip the spike check below.
				FixedUpdateGrounded();
				return;
			}
			FixedUpdateAir();
			// Spike receivers come back on once the flier reaches its last target height point
			// within 0.12 while movement is not aborted.
			if (!_damageReceiverSpikes.activeSelf && !_movementAborted && Vector2.Distance(_lastTargetFlyPos - new Vector2(0f, 0f - _flightTargetAddAltitude), _rigidBody2d.position) < 0.12f)
			{
				SetReceiverSpikesEnabled(value: true);
			}
		}
	}
}
