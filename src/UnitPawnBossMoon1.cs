/*
 * A flying boss whose attacks run from animation callbacks. Homing projectiles spawn at an extrude
 * point for each orbit and move to that orbit. The shoot callback then releases them one at a time
 * at the player, newest first, with a burst sound half a second before each shot. The needle and
 * healing attacks each pair a start callback with a shoot callback. The healing shot flies to the
 * unit given to Init. Armor switches the damage target to another health pool.
 */
using System.Collections;
using System.Collections.Generic;
using ClockStone;
using UnityEngine;

public class UnitPawnBossMoon1 : UnitPawnAirborne
{
	[Header("Moon")]
	[SerializeField]
	private Transform[] _projectileOrbits;

	[SerializeField]
	private Transform[] _projectileOrbitsExtrude;

	[SerializeField]
	private BossIrmaMoonHomingProjectile _homingProjectilePrefab;

	/// <summary>
	/// Total seconds per shot: 0.5 comes before the shot and the rest after it, so 1.5 gives 0.5
	/// before and 1 after.
	/// </summary>
	[SerializeField]
	private float _homingProjectileShootInterval;

	[SerializeField]
	private BossIrmaMoonNeedle _needlePrefab;

	[SerializeField]
	private BossIrmaMoonHomingProjectile _healingProjectilePrefab;

	[Header("SFX")]
	[SerializeField]
	private string _moonArmorHitSoundID;

	[SerializeField]
	private string _homingBackgroundSoundID;

	[SerializeField]
	private string _homingBurstSoundID;

	[SerializeField]
	private string _needleBackgroundSoundID;

	private UnitControllerBossIrma1 _irma;

	private PlayerController _playerController;

	private BossIrmaMoonHomingProjectile _healingProjectile;

	private List<BossIrmaMoonHomingProjectile> _homingProjectiles = new List<BossIrmaMoonHomingProjectile>();

	private DamageReceiverBossIrma _damageReceiverIrma;

	private ClockStone.AudioObject _homingBackgroundSound;

	private ClockStone.AudioObject _needleBackgroundSound;

	public void Init(UnitControllerBossIrma1 irma)
	{
		_irma = irma;
	}

	public void SetMoonArmor(bool value, HealthEntity armorHealthEntity)
	{
		_damageReceiver.SetHealthEntity(value ? armorHealthEntity : _healthEntity);
		if (value)
		{
			_damageReceiverIrma.OverrideHitSound(_moonArmorHitSoundID);
		}
		else
		{
			_damageReceiverIrma.ResetHitSound();
		}
	}

	private IEnumerator CShootHomingProjectiles()
	{
		// Fires from newest to oldest and removes each entry, so the list ends empty.
		for (int i = _homingProjectiles.Count - 1; i >= 0; i--)
		{
			AudioController.Play(_homingBurstSoundID, base.transform);
			yield return new WaitForSeconds(0.5f);
			if (_playerController != null)
			{
				_homingProjectiles[i].ShootTo(_playerController.BehaviourRaycastTarget);
			}
			else
			{
				Object.Destroy(_homingProjectiles[i].gameObject);
			}
			_homingProjectiles.RemoveAt(i);
			yield return new WaitForSeconds(_homingProjectileShootInterval - 0.5f);
		}
		// The background sound started with the spawn stops only after the last shot.
		if (_homingBackgroundSound != null)
		{
			_homingBackgroundSound.Stop();
			_homingBackgroundSound = null;
		}
	}

	private void OnAnimationCallbackSpawnHomingProjectiles()
	{
		if (_playerController != null)
		{
			for (int i = 0; i < _projectileOrbits.Length; i++)
			{
				Transform targetOrbit = _projectileOrbits[i];
				BossIrmaMoonHomingProjectile projectile = Object.Instantiate(_homingProjectilePrefab, _projectileOrbitsExtrude[i].position, Quaternion.identity, base.transform.parent);
				_homingProjectiles.Add(projectile);
				projectile.Init(targetOrbit, 0);
			}
		}
		// The background sound starts even when no projectiles spawn because the player is
		// missing.
		_homingBackgroundSound = AudioController.Play(_homingBackgroundSoundID, base.transform);
	}

	private void OnAnimationCallbackShootHomingProjectiles()
	{
		StartCoroutine(CShootHomingProjectiles());
	}

	private void OnAnimationCallbackNeedleStart()
	{
		_needleBackgroundSound = AudioController.Play(_needleBackgroundSoundID);
	}

	private void OnAnimationCallbackShootNeedle()
	{
		if (_playerController == null)
		{
			// The needle sound is stopped whether or not a needle is fired.
			_needleBackgroundSound.Stop();
			Debug.LogWarning("UnitPawnBossMoon1::OnAnimationCallbackShootNeedle() - _playerController is null");
		}
		else
		{
			Object.Instantiate(_needlePrefab, base.transform.position, Quaternion.identity, base.transform.parent).Init(_playerController.BehaviourRaycastTarget);
			_needleBackgroundSound.Stop();
		}
	}

	private void OnAnimationCallbackSpawnHealingProjectile()
	{
		_healingProjectile = Object.Instantiate(_healingProjectilePrefab, base.transform.position, Quaternion.identity, base.transform.parent);
		_healingProjectile.Init(base.transform, 0);
	}

	private void OnAnimationCallbackShootHealingProjectile()
	{
		// Needs SpawnHealingProjectile to have run first and Init to have set the partner unit.
		_healingProjectile.ShootTo(_irma.BehaviourRaycastTarget);
	}

	protected override void Awake()
	{
		base.Awake();
		// The player is looked up once, in Awake. Every attack checks it for null before aiming.
		_playerController = Singleton<SceneController>.Instance.Player;
		_damageReceiverIrma = _damageReceiver as DamageReceiverBossIrma;
	}
}
