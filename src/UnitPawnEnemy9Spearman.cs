/*
 * Drives a flying spearman's attack in two animation events. Aim casts a ray prefab toward the
 * player and stores a target, and a later shoot event launches a spear at that stored point. A
 * looping sound runs from enable to disable or death, and separate fly sounds play per animation
 * event.
 */
using ClockStone;
using UnityEngine;

public class UnitPawnEnemy9Spearman : UnitPawnAirborne
{
	[Header("Enemy9 Spearman")]

	[SerializeField] private Enemy9Spear _spearPrefab;
	[SerializeField] private Transform _spearSpawnPosition;
	[SerializeField] private BossOC_SpikeRay _rayPrefab;

	[Space]
	[SerializeField] private string _loopSoundID;
	[SerializeField] private string _flySimpleSoundID;
	[SerializeField] private string _flyAggroSoundID;

	AudioObject _loopSound;

	/// <summary>
	/// Written by the aim callback and read by the shoot callback. If aim returned early, shooting
	/// uses the previous target, or zero before any aim.
	/// </summary>
	Vector2 _shootTarget;

	public override void Die_Internal(int deathAnimationIndex = 0)
	{
		base.Die_Internal(deathAnimationIndex);

		if (_loopSound != null)
		{
			_loopSound.Stop();
			_loopSound = null;
		}
	}

	private void OnAnimationCallbackDoFlySound()
	{
		AudioController.Play(IsEngagedWithPlayer ? _flyAggroSoundID : _flySimpleSoundID, transform.position);
	}

	private void OnAnimationCallbackAim()
	{
		Vector3 shootPos				= _spearSpawnPosition.position;
		if (_behaviourInstance	== null)					return;

		UnitController playerTarget		= _behaviourInstance.PlayerTargetUnit;
		if (playerTarget					== null)					return;

		Vector3 targetPos				= playerTarget.transform.position;
		Vector2 aimDir					= targetPos - shootPos;

		BossOC_SpikeRay ray				= Instantiate(_rayPrefab, shootPos, Quaternion.identity);
		Vector2 rayResult				= ray.Init(aimDir, radiusEndMax: 30, radiusEndMin: 0);

		// A nonzero point from the ray becomes the target. Zero falls back to the player's
		// position at aim time.
		if (rayResult != Vector2.zero)	{ _shootTarget = rayResult; return; }

		_shootTarget					= targetPos;
	}

	private void OnAnimationCallbackShootSpear()
	{
		Enemy9Spear spear = Instantiate(_spearPrefab, _spearSpawnPosition.position, Quaternion.identity);
		spear.Init(_shootTarget);
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		_loopSound = AudioController.Play(_loopSoundID, transform);
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		if (_loopSound != null)
		{
			_loopSound.Stop();
			_loopSound = null;
		}
	}
}
