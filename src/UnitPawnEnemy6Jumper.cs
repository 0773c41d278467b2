/*
 * Makes the pawn leap toward its player target along a ballistic path. JumpToPlayer works out a
 * landing point limited to a distance range and blocked by level geometry, snaps it to the ground,
 * and starts the jumper with a time based on distance. A coroutine watches progress to fire an
 * almost-landed animation trigger, and the jumper's callback fires the jump-end trigger.
 */
using System.Collections;
using System.Collections.Generic;
using ClockStone;
using UnityEngine;

public class UnitPawnEnemy6Jumper : UnitPawn
{
	[Header("Enemy Jumper")]
	[SerializeField] private RigidbodyBallisticLerp _jumper;
	[SerializeField] private float _jumpDurationMultiplier = 0.2f;
	[SerializeField, Range(0f, 1f)] private float _prepareLandJumpDistance01;
	[SerializeField] private Vector2 _jumpDistanceClamp;

	Coroutine _waitAlmostLandCoroutine;

	public void JumpToPlayer()
	{
		if (_behaviourInstance == null) return;

		Vector2 startPos = _rigidBody2d.position;
		UnitController playerController = _behaviourInstance.PlayerTargetUnit;
		if (playerController == null) return;

		Vector2 targetPos = playerController.transform.position;

		// Both points are raised by 0.16 before the distance and raycasts are computed.
		startPos.y += 0.16f;
		targetPos.y += 0.16f;

		float fullDistance = Vector2.Distance(startPos, targetPos);

		// Only distances outside the clamp range are adjusted. With a range of (2, 6) and the
		// player 10 away, the target becomes 6 units toward the player, or the first level hit
		// along that path. Distances inside the range skip the path raycast.
		if (fullDistance < _jumpDistanceClamp.x || _jumpDistanceClamp.y < fullDistance)
		{
			float clampedDistance = Mathf.Clamp(fullDistance, _jumpDistanceClamp.x, _jumpDistanceClamp.y);
			Debug.DrawRay(startPos, (targetPos - startPos).normalized * clampedDistance, Color.cyan, 1.0f);

			if (Physics2D.Raycast(startPos, targetPos - startPos, Constants.Physics.LevelCollisionsContactFilter, Constants.Physics.RaycastHit2DPool, clampedDistance) > 0)
			{
				targetPos = Constants.Physics.RaycastHit2DPool[0].point;
			}
			else
			{
				targetPos = startPos + (targetPos - startPos).normalized * clampedDistance;
			}
		}

		Debug.DrawRay(targetPos, Vector2.down * 1f, Color.green, 1.0f);

		// Snaps the target to ground within 1 unit below it. With no ground hit, the target simply
		// drops 1 unit.
		if (Physics2D.Raycast(targetPos, Vector2.down, Constants.Physics.LevelCollisionsContactFilter, Constants.Physics.RaycastHit2DPool, 1f) > 0)
		{
			targetPos = Constants.Physics.RaycastHit2DPool[0].point;
		}
		else
		{
			targetPos.y -= 1;
		}

		// Duration grows with distance: 5 units at a multiplier of 0.2 gives 1 s.
		float duration = Vector2.Distance(startPos, targetPos) * _jumpDurationMultiplier;

		SetFlipLeft(targetPos.x < startPos.x, true);
		_jumper.StartMove(_rigidBody2d.position, targetPos, duration, OnJumpEnded);

		// The previous watcher is stopped so only one coroutine tracks the current jump.
		if (_waitAlmostLandCoroutine != null)
			StopCoroutine(_waitAlmostLandCoroutine);
		_waitAlmostLandCoroutine = StartCoroutine(CWaitForAlmostLand());
	}

	/// <summary>
	/// Polls each frame until the jump ends or the covered fraction reaches the threshold, and
	/// fires onAlmostLanded only in the second case.
	/// </summary>
	private IEnumerator CWaitForAlmostLand()
	{
		while (true)
		{
			if (!_jumper.IsRunning)
			{
				_waitAlmostLandCoroutine = null;
				yield break;
			}

			if (_jumper.DistanceCovered01 >= _prepareLandJumpDistance01)
			{
				_unitAnimatorController.TriggerCustomFrameCount("onAlmostLanded", 10);
				_waitAlmostLandCoroutine = null;
				yield break;
			}

			yield return null;
		}
	}

	private void OnJumpEnded()
	{
		_unitAnimatorController.TriggerCustomFrameCount("onJumpEnded", 10);
	}
}
