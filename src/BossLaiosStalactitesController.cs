/*
 * Drops stalactites in two boss stages and shakes the camera while a drop run is active. In stage
 * 1, finished hand attacks are counted through IncrementTorsoAttackCountStage1. Each time a
 * randomly chosen target is reached, a run of random sequences drops each stalactite from one pool
 * at most once. In stage 2, FallStage2 waits, drops a random number of stalactites from the left
 * or right set, then calls back. The shared _isBusy flag blocks stage 1 counting during a run and
 * keeps the camera shake loop going.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossLaiosStalactitesController : MonoBehaviour
{
	[SerializeField] private CameraShakeProperties _cameraShakeSingle;
	
	[Header("Stage 1")]
	[SerializeField] private Vector2Int _torsoAttacksCount;
	[SerializeField] private float _initialWaitTime = 3;
	[SerializeField] private Stalactite[] _stalactites;
	[SerializeField] private Vector2Int _stage1sequenceCount;
	[SerializeField] private Vector2 _stage1sequenceInterval;
	[SerializeField] private Vector2Int _stage1CountInSequence;
	[SerializeField] private Vector2 _stage1intervalInSequence;
	
	[Header("Stage 2")]
	[SerializeField] private Stalactite[] _stalactitesLeft;
	[SerializeField] private Stalactite[] _stalactitesRight;
	[SerializeField] private float _initialWaitTimeStage2 = 1;
	[SerializeField] private Vector2Int _stage2Count;
	[SerializeField] private Vector2 _stage2Interval;

	private int _torsoAttacksCurrent;
	private int _torsoAttacksTarget;
	private bool _isBusy;

	public bool IsBusy => _isBusy;

	public void FallStage2(bool isLeft, Action onCompleted, GameObject sender)
	{
		StartCoroutine(CFallStage2(isLeft ? _stalactitesLeft : _stalactitesRight, onCompleted, sender));
		StartCoroutine(CCameraShake());
	}

	public void IncrementTorsoAttackCountStage1()
	{
		if (_isBusy)
			return;

		if (++_torsoAttacksCurrent >= _torsoAttacksTarget)
		{
			_torsoAttacksCurrent = 0;
			// Integer Random.Range excludes its maximum, hence the +1: a range of (2, 4) yields 2,
			// 3 or 4 attacks before the next run.
			_torsoAttacksTarget = UnityEngine.Random.Range(_torsoAttacksCount.x, _torsoAttacksCount.y + 1);
			// CFallStage1 is started first because it sets _isBusy before its first yield, so
			// CCameraShake finds it true and keeps looping.
			StartCoroutine(CFallStage1());
			StartCoroutine(CCameraShake());
		}
	}

	private IEnumerator CFallStage2(Stalactite[] targets, Action onCompleted, GameObject sender)
	{
		yield return new WaitForSeconds(_initialWaitTimeStage2);
		_isBusy = true;
		// Inclusive count, using the same +1 rule as stage 1.
		int count = UnityEngine.Random.Range(_stage2Count.x, _stage2Count.y + 1);

		List<Stalactite> available = new List<Stalactite>(targets.Length);
		Stalactite previous = null;
		for (int i = 0; i < count; i++)
		{
			// get a list of available stalactites
			for (int j = 0; j < targets.Length; j++)
			{
				// This skips stalactites that are still falling and the one dropped last, so the
				// same one never falls twice in a row. If all are excluded, available is empty and
				// this drop is skipped.
				if (targets[j].IsBusy || targets[j] == previous)
					continue;
				else
					available.Add(targets[j]);
			}

			// select a random stalactite
			if (available.Count > 0)
			{
				int selectedIndex = UnityEngine.Random.Range(0, available.Count);
				previous = available[selectedIndex];
				previous.Fall();
			}

			// clear the stalactite list, get some sleep
			available.Clear();
			yield return new WaitForSeconds(UnityEngine.Random.Range(_stage2Interval.x, _stage2Interval.y));
		}

		_isBusy = false;
		// Unity reports a destroyed GameObject as null, so the callback is skipped if the sender
		// was destroyed during the run.
		if(sender != null)
			onCompleted?.Invoke();
	}
	
	private IEnumerator CFallStage1()
	{
		_isBusy = true;
		int sequenceCount = UnityEngine.Random.Range(_stage1sequenceCount.x, _stage1sequenceCount.y + 1);

		// This is a working copy: each pick is removed, so a stalactite falls at most once per
		// run, and both loops end early once all have fallen.
		List<Stalactite> remainingStalactites = new List<Stalactite>(_stalactites);

		yield return new WaitForSeconds(_initialWaitTime);
		for (int sequence = 0; sequence < sequenceCount && remainingStalactites.Count > 0; sequence++)
		{
			int countInSequence = UnityEngine.Random.Range(_stage1CountInSequence.x, _stage1CountInSequence.y + 1);
			for (int i = 0; i < countInSequence && remainingStalactites.Count > 0; i++)
			{
				// select a random stalactite
				int selectedIndex = UnityEngine.Random.Range(0, remainingStalactites.Count);
				Stalactite stalactite = remainingStalactites[selectedIndex];
				remainingStalactites.RemoveAt(selectedIndex);

				// drop the stalactite
				stalactite.Fall();
				yield return new WaitForSeconds(UnityEngine.Random.Range(_stage1intervalInSequence.x, _stage1intervalInSequence.y));
			}
			
			// intermission before next sequence
			yield return new WaitForSeconds(UnityEngine.Random.Range(_stage1sequenceInterval.x, _stage1sequenceInterval.y));
		}

		// The intermission also follows the last sequence, so _isBusy stays true through that
		// extra wait.
		_isBusy = false;
	}

	private IEnumerator CCameraShake()
	{
		while (_isBusy)
		{
			Singleton<CameraController>.Instance.ApplyCameraShake(
				_cameraShakeSingle.TranslateX,
				_cameraShakeSingle.TranslateY,
				_cameraShakeSingle.Zoom,
				_cameraShakeSingle.Duration,
				_cameraShakeSingle.TranslateMultiplier,
				false);
				// Shakes are reissued every three quarters of their duration so they overlap; a
				// 0.4 s shake repeats every 0.3 s.
				yield return new WaitForSeconds(_cameraShakeSingle.Duration * 0.75f);
		}
	}

	private void Awake()
	{
		_torsoAttacksTarget = UnityEngine.Random.Range(_torsoAttacksCount.x, _torsoAttacksCount.y + 1);
	}
}
