/*
 * Airborne pawn of the boss head: switches max flight speed between the bite speed and the speed
 * saved in Awake, and manages spit projectiles that are summoned one per hold position, queued,
 * and shot oldest first at the player.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitPawnLaiosHead : UnitPawnAirborne
{
	[Header("Laios")]
	[SerializeField]
	private float _biteFlySpeed;

	[SerializeField]
	private BossLaiosSpitProjectile _spitPrefab;

	[SerializeField]
	private Transform[] _spitHoldPos;

	private PlayerController _player;

	private float _normalFlySpeed;

	/// <summary>
	/// 3 is only the initial capacity; the queue grows with the number of hold positions.
	/// </summary>
	private Queue<BossLaiosSpitProjectile> _activeSpits = new Queue<BossLaiosSpitProjectile>(3);

	public void SetSpeedFast()
	{
		_flightMaxSpeed = _biteFlySpeed;
	}

	public void SetSpeedNormal()
	{
		_flightMaxSpeed = _normalFlySpeed;
	}

	private void OnAnimationSummonSpits()
	{
		for (int i = 0; i < _spitHoldPos.Length; i++)
		{
			BossLaiosSpitProjectile spit = Object.Instantiate(_spitPrefab, base.transform.position, Quaternion.identity);
			spit.Init(_spitHoldPos[i]);
			_activeSpits.Enqueue(spit);
		}
	}

	private void OnAnimationPopSpit()
	{
		if (_activeSpits.Count > 0)
		{
			_activeSpits.Dequeue().ShootTo(_player.BehaviourRaycastTarget.position, 0f);
		}
	}

	private void OnPlayerDeath(UnitController unit)
	{
		// Destroys all waiting spits when the player dies.
		while (_activeSpits.Count > 0)
		{
			Object.Destroy(_activeSpits.Dequeue().gameObject);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		_normalFlySpeed = _flightMaxSpeed;
		_player = Singleton<SceneController>.Instance.Player;
		_player.OnDeathCallback += OnPlayerDeath;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		while (_activeSpits.Count > 0)
		{
			BossLaiosSpitProjectile spit = _activeSpits.Dequeue();
			// The null check also catches spits already destroyed elsewhere, which Unity's
			// overloaded == treats as null.
			if (spit != null)
			{
				Object.Destroy(spit.gameObject);
			}
		}
		_player.OnDeathCallback -= OnPlayerDeath;
	}
}
