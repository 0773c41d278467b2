/*
 * Runs a boss's attack effects from animation event callbacks: a healing ray when a non-player
 * unit is killed, a shadow spawned beside the player, a horizontal teleport to the target, and a
 * spike volley. The volley needs two callbacks in order. PrepareSpikes fans out ray predictions
 * from _spikesPredict and stores their end points; ShootSpikes then spawns one spike per stored
 * point from _spikesOrigin. ShootSpikes indexes that list up to _spikesCount, so it needs an
 * earlier PrepareSpikes with the same count.
 */
using System;
using System.Collections.Generic;
using ClockStone;
using UnityEngine;

public class UnitPawnBoss2 : UnitPawn
{
	[Header("Boss 2 Old Castle")]
	[SerializeField]
	private UnitHealingRay _unitKillVampirismRay;

	[SerializeField]
	private string _healingSoundID;

	[SerializeField]
	private Transform _spikesOrigin;

	[SerializeField]
	private Transform _spikesPredict;

	[SerializeField]
	private BossOC_SpikeRay _spikeRayPrefab;

	[SerializeField]
	private Enemy9Spear _spikePrefab;

	[SerializeField]
	private int _spikesCount = 5;

	[SerializeField]
	private float _spikesAngle = 15f;

	[SerializeField]
	private BossOC_Shadow _shadowPrefab;

	[SerializeField]
	private float _shadowSpacing;

	[SerializeField]
	private float _shadowSpawnPosY;

	private UnitController _unitController;

	/// <summary>
	/// End points filled by PrepareSpikes and read by ShootSpikes. The list is cleared at the start
	/// of each preparation.
	/// </summary>
	private List<Vector2> _spikeTargetPoints = new List<Vector2>();

	/// <summary>
	/// Horizontal bounds for shadow spawns, used by the clamp below.
	/// </summary>
	private const float _shadowLeftLimit = -142.5155f;

	private const float _shadowRightLimit = -134.9978f;

	public void SummonVampirismRay(UnitPawn killedUnit)
	{
		// Player kills give no heal and no sound.
		if (!(killedUnit is PlayerPawn))
		{
			UnityEngine.Object.Instantiate(_unitKillVampirismRay, base.transform.position, Quaternion.identity).Init(killedUnit, this, fromOldWorld: false);
			AudioController.Play(_healingSoundID);
		}
	}

	private void OnAnimationCallbackSpawnShadow()
	{
		UnitController playerTargetUnit = _behaviourInstance.PlayerTargetUnit;
		// side is +1 when the player is right of the boss and -1 when left; Mathf.Sign gives +1
		// when they line up. The shadow therefore appears _shadowSpacing beyond the player, on the
		// side away from the boss.
		float side = Mathf.Sign(playerTargetUnit.BehaviourRaycastTarget.position.x - base.BehaviourRaycastTarget.position.x);
		Vector3 position = playerTargetUnit.transform.position + new Vector3(_shadowSpacing * side, 0f, -1.1f);
		position.x = Mathf.Clamp(position.x, _shadowLeftLimit, _shadowRightLimit);
		// Height is fixed to _shadowSpawnPosY whatever the player's height.
		position.y = _shadowSpawnPosY;
		UnityEngine.Object.Instantiate(_shadowPrefab, position, Quaternion.identity, base.transform.parent).Init(playerTargetUnit);
	}

	private void OnAnimationCallbackTeleportToPlayer()
	{
		UnitController target = _unitController.BehaviourInstance.PlayerTargetUnit;
		if (target == null)
		{
			Debug.LogWarning("Boss OC jump target unit is null. Defaulting to player.");
			target = Singleton<SceneController>.Instance.Player;
		}
		// Only x is copied from the target, so the boss keeps its own height. MovePosition applies
		// the move on the next physics step.
		Vector2 position = _rigidBody2d.position;
		position.x = target.UnitPawn.UnitRigidBody.position.x;
		_rigidBody2d.MovePosition(position);
	}

	private void OnAnimationCallbackPrepareSpikes()
	{
		Vector3 position = _spikesPredict.position;
		Vector2 direction = _behaviourInstance.PlayerTargetUnit.transform.position - position;
		_spikeTargetPoints.Clear();
		for (int i = 0; i < _spikesCount; i++)
		{
			// The angles are centred on the aim direction: 5 spikes at 15 degrees give -30, -15,
			// 0, 15, 30.
			float angle = _spikesAngle * ((float)i - (float)(_spikesCount - 1) * 0.5f);
			Vector2 rotatedDirection = Quaternion.Euler(0f, 0f, angle) * direction;
			// The ray's Init returns the point that the spike with the same index later aims at.
			Vector2 endPoint = UnityEngine.Object.Instantiate(_spikeRayPrefab, position, Quaternion.identity).Init(rotatedDirection, 30f, 0f);
			_spikeTargetPoints.Add(endPoint);
		}
	}

	private void OnAnimationCallbackShootSpikes()
	{
		Vector3 position = _spikesOrigin.position;
		for (int i = 0; i < _spikesCount; i++)
		{
			UnityEngine.Object.Instantiate(_spikePrefab, position, Quaternion.identity).Init(_spikeTargetPoints[i]);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		_unitController = GetComponent<UnitController>();
	}
}
