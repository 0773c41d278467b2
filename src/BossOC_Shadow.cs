/*
 * An animation-driven shadow attack that faces the target unit and fires a fan of spikes at it.
 * The prepare callback casts one telegraph ray per spike from the predict point and stores where
 * each ray hit the level. The shoot callback spawns spears from the origin aimed at those stored
 * points, and the end callback destroys the shadow. The prepare callback must run before the shoot
 * callback, because the shoot callback indexes the stored list by spike number.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossOC_Shadow : MonoBehaviour
{
	[SerializeField]
	private int _spikesCount = 5;

	[SerializeField]
	private float _spikesAngle = 15f;

	[SerializeField]
	private Transform _spikesOrigin;

	[SerializeField]
	private Transform _spikesPredict;

	[SerializeField]
	private BossOC_SpikeRay _spikeRayPrefab;

	[SerializeField]
	private Enemy9Spear _spikePrefab;

	private List<Vector2> _spikeTargetPoints = new List<Vector2>();

	private UnitController _targetUnit;

	public void Init(UnitController targetUnit)
	{
		_targetUnit = targetUnit;
		// Mirrors the shadow horizontally to face the target: scale x is -1 when the target is to
		// the left.
		base.transform.localScale = new Vector3((_targetUnit.transform.position.x < base.transform.position.x) ? (-1) : 1, 1f, 1f);
	}

	private void OnAnimationCallbackPrepareSpikes()
	{
		Vector3 position = _spikesPredict.position;
		Vector2 toTarget = _targetUnit.transform.position - position;
		_spikeTargetPoints.Clear();
		for (int i = 0; i < _spikesCount; i++)
		{
			// Spreads the spikes symmetrically around the target direction; with 5 spikes at 15
			// degrees, the angles are -30, -15, 0, 15 and 30.
			float angle = _spikesAngle * ((float)i - (float)(_spikesCount - 1) * 0.5f);
			Vector2 rayDirection = Quaternion.Euler(0f, 0f, angle) * toTarget;
			BossOC_SpikeRay spikeRay = Object.Instantiate(_spikeRayPrefab, position, Quaternion.identity);
			// A ray that hits nothing still adds Vector2.zero, which keeps list indices matched to
			// spear indices.
			_spikeTargetPoints.Add(spikeRay.Init(rayDirection));
		}
	}

	private void OnAnimationCallbackShootSpikes()
	{
		Vector3 position = _spikesOrigin.position;
		for (int i = 0; i < _spikesCount; i++)
		{
			Enemy9Spear spear = Object.Instantiate(_spikePrefab, position, Quaternion.identity);
			spear.Init(_spikeTargetPoints[i]);
		}
	}

	private void OnAnimationCallbackEnd()
	{
		Object.Destroy(base.gameObject);
	}
}
