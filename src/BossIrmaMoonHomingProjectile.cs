/*
 * Moves a homing projectile in two phases. After Init it trails a transform tightly, and after
 * ShootTo it flies at fixed speed, turning at a capped rate toward the target. Collisions and
 * healing a stage-1 boss pawn go through DestroyThis, which adds the explosion and sounds. Losing
 * the target or running out of lifetime destroys the object without them.
 */
using ClockStone;
using UnityEngine;

public class BossIrmaMoonHomingProjectile : ProjectileBase
{
	[SerializeField] private Rigidbody2D _rb;
	[SerializeField] private Collider2D _physicsCollider;
	[SerializeField] private float _speed = 1f;
	[SerializeField] private float _maxTurnRate = 10f;
	[SerializeField] private bool _ableToLoseLock = true;
	[SerializeField] private GameObject _damager;
	[SerializeField] private HealingTrigger _healingTrigger;
	[SerializeField] private GameObject _explosionPrefab;
	[SerializeField] private float _lifeTime = 15f;
	[SerializeField] private ProjectileDamageReceiver _projectileDamageReceiver;

	[Header("VFX")]
	[SerializeField] private GameObject _rendererAnticipation;
	[SerializeField] private GameObject _rendererAfterInit;
	[SerializeField] private GameObject _onShootVFX;

	[Header("SFX")]
	[SerializeField] private string _flyLoopSoundID;
	[SerializeField] private string[] _explodeSoundIDs = null;


	private float _spawnTime;
	private float _dieTime;

	private Transform _followTransform;

	private bool _onPlayer;
	private bool _lostTrack;
	private int _deflection;

	private AudioObject _loopSound;

	/// <summary>
	/// Lifetime counts from this call. The damage receiver stays hidden until the projectile is
	/// shot.
	/// </summary>
	public void Init(Transform followTransform, int deflection = 0)
	{
		_followTransform = followTransform;

		_spawnTime = Time.time;
		_dieTime = _spawnTime + _lifeTime;
		_deflection = deflection;

		_projectileDamageReceiver.gameObject.SetActive(false);
	}

	public void ShootTo(Transform followTransform)
	{
		_projectileDamageReceiver.gameObject.SetActive(true);

		_followTransform = followTransform;
		_onPlayer = true;
		// Launches straight at the target at _speed, and FixedUpdate steers from this heading.
		_rb.velocity = ((Vector2)_followTransform.position - _rb.position).normalized * _speed;

		_physicsCollider.enabled = true;
		_damager.SetActive(true);

		if (_rendererAnticipation != null && _rendererAfterInit != null)
		{
			_rendererAfterInit.SetActive(true);
			_rendererAnticipation.SetActive(false);
		}

		if (_onShootVFX != null)
		{
			_ = Instantiate(_onShootVFX, transform.position, Quaternion.identity);
		}

		if (string.IsNullOrEmpty(_flyLoopSoundID) == false)
		{
			_loopSound = AudioController.Play(_flyLoopSoundID, transform);
		}
	}

	public override void DestroyThis()
	{
		_loopSound?.Stop();

		if (_explosionPrefab != null)
		{
			_ = Instantiate(_explosionPrefab, transform.position, Quaternion.identity);
		}

		for (int i = 0; i < _explodeSoundIDs.Length; i++)
		{
			_ = AudioController.Play(_explodeSoundIDs[i], transform.position);
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// An unused int parameter is accepted and ignored.
	/// </summary>
	private void OnDeath(int animation) => DestroyThis();

	private void OnHealedSomething(HealingTrigger healingTrigger, DamageReceiver damageReceiver, int amount)
	{
		if (damageReceiver.UnitPawn != null && damageReceiver.UnitPawn is UnitPawnBossIrma1)
		{
			DestroyThis();
		}
	}

	private void Awake()
	{
		if (_healingTrigger != null)
		{
			_healingTrigger.OnHealedSomething += OnHealedSomething;
		}

		if (_rendererAnticipation != null && _rendererAfterInit != null)
		{
			_rendererAfterInit.SetActive(false);
			_rendererAnticipation.SetActive(true);
		}
	}

	private void OnDestroy()
	{
		if (_healingTrigger != null)
		{
			_healingTrigger.OnHealedSomething -= OnHealedSomething;
		}
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		DestroyThis();
	}

	private void FixedUpdate()
	{
		if (_followTransform == null)
		{
			Destroy(gameObject);
			return;
		}

		// With deflection d, diff is rotated by 90°×d and added back, scaled by 0.2×squared length
		// clamped to 0.75. For d=1 and diff (2,0), the rotated vector is (0,2), the factor 0.8
		// clamps to 0.75, and diff becomes (2,1.5).
		Vector2 diff = (Vector2)_followTransform.position - _rb.position;

		if (_onPlayer == true)
		{
			// side position
			Vector2 deflectedNormal = Quaternion.Euler(0f, 0f, 90f * _deflection) * diff;
			diff += deflectedNormal * Mathf.Clamp(deflectedNormal.sqrMagnitude * 0.2f, 0f, 0.75f);
		}

		if (_onPlayer == false)
		{
			// Before shooting, the velocity is five times the offset, so it pulls back toward the
			// followed point faster the farther it drifts.
			_rb.velocity = diff * 5f;
		}
		else
		{
			// Once velocity points away from the target, the lock is lost for good and the
			// projectile keeps flying straight.
			if (_ableToLoseLock && Vector2.Dot(_rb.velocity, diff) < 0f)
			{
				_lostTrack = true;
			}

			if (_lostTrack == false)
			{
				// Turns at most _maxTurnRate degrees per second, so 10°/s with a 0.02s step gives
				// 0.2° per step. Speed is then reset to _speed.
				diff = Vector3.RotateTowards(_rb.velocity, diff, _maxTurnRate * Time.fixedDeltaTime * Mathf.Deg2Rad, 0f);
				_rb.velocity = diff.normalized * _speed;
			}
		}

		if (Time.time > _dieTime)
		{
			Destroy(gameObject);
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawRay(_rb.position, _rb.velocity);
	}
}
