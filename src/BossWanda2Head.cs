/*
 * A homing head that hovers near a spawn point until the player enters its engage trigger, then
 * flies at the player with a limited turn rate. Entering the explode trigger arms a delayed
 * explosion, and a collision arms an immediate one. While armed, the head slows down until
 * FixedUpdate calls ExplodeLate, which enables the damager. Killing the head through its health
 * defuses it instead, hiding it without damage. Both the explosion and the defuse raise
 * OnHeadExploded and destroy the object after a second.
 */
using System;
using UnityEngine;

public class BossWanda2Head : MonoBehaviour
{
	[SerializeField]
	private Rigidbody2D _rb;

	[SerializeField]
	private HealthEntity _healthEntity;

	[SerializeField]
	private SpriteRenderer _spriteRenderer;

	[SerializeField]
	private ParticleSystem _particleSystem;

	[SerializeField]
	private PlayerTrigger _triggerEngage;

	[SerializeField]
	private PlayerTrigger _triggerExplode;

	[SerializeField]
	private float _speed = 1f;

	[SerializeField]
	private float _maxTurnRate = 10f;

	[SerializeField]
	private GameObject _damager;

	[SerializeField]
	private float _explodeDelay = 0.5f;

	private Vector2 _followPos;

	/// <summary>
	/// Jitter of length 0.16 added to the follow point, re-rolled every 0.15 seconds.
	/// </summary>
	private Vector2 _randomOffset;

	private Transform _followTransform;

	/// <summary>
	/// Latches true once the head overshoots its target; from then on, its velocity is left
	/// unchanged.
	/// </summary>
	private bool _lostTrack;

	private PlayerController _player;

	private float _nextTimeRandomizeOffset;

	private bool _aboutToExplode;

	/// <summary>
	/// Time.time after which ExplodeLate fires; it stays 0 unless Explode sets it.
	/// </summary>
	private float _lateExplodeTime;

	private bool _exploded;

	/// <summary>
	/// Set by Defuse; it blocks any later explosion and keeps a second defuse from raising the
	/// event twice.
	/// </summary>
	private bool _defused;

	public event Action<BossWanda2Head> OnHeadExploded;

	public void Init(Vector2 spawnHoldPos)
	{
		_followPos = spawnHoldPos;
	}

	public void ShootTo(Transform followTransform)
	{
		_followTransform = followTransform;
		// The launch velocity points straight at the target at full speed; FixedUpdate then steers
		// it.
		_rb.velocity = ((Vector2)_followTransform.position - _rb.position).normalized * _speed;
	}

	private void Defuse()
	{
		if (!_defused)
		{
			Debug.Log("defuse");
			_defused = true;
			_rb.velocity = Vector2.zero;
			_rb.simulated = false;
			_spriteRenderer.gameObject.SetActive(value: false);
			this.OnHeadExploded?.Invoke(this);
			UnityEngine.Object.Destroy(base.gameObject, 1f);
		}
	}

	private void Explode(bool noDelay = false)
	{
		// Ignores repeat calls once armed, and any call after a defuse.
		if (_aboutToExplode || _defused)
		{
			return;
		}
		Debug.Log("explode");
		_aboutToExplode = true;
		// With noDelay, _lateExplodeTime keeps its old value, normally 0, so ExplodeLate runs on
		// the next physics step.
		if (!noDelay)
		{
			_lateExplodeTime = Time.time + _explodeDelay;
		}
		ParticleSystem.EmissionModule emission = _particleSystem.emission;
		emission.enabled = false;
	}

	private void ExplodeLate()
	{
		Debug.Log("explodeLate");
		_exploded = true;
		_damager.SetActive(value: true);
		_rb.velocity = Vector2.zero;
		_rb.simulated = false;
		_spriteRenderer.gameObject.SetActive(value: false);
		this.OnHeadExploded?.Invoke(this);
		UnityEngine.Object.Destroy(base.gameObject, 1f);
	}

	private void OnPlayerEnterEngage(PlayerTrigger trigger, PlayerController player)
	{
		if (!_aboutToExplode)
		{
			trigger.OnPlayerEnter -= OnPlayerEnterEngage;
			ShootTo(player.BehaviourRaycastTarget);
		}
	}

	private void OnPlayerEnterExplode(PlayerTrigger trigger, PlayerController player)
	{
		if (!_aboutToExplode)
		{
			trigger.OnPlayerEnter -= OnPlayerEnterExplode;
			Explode();
		}
	}

	private void OnDeathSelf(int animation)
	{
		Defuse();
	}

	private void Start()
	{
		_triggerEngage.OnPlayerEnter += OnPlayerEnterEngage;
		_triggerExplode.OnPlayerEnter += OnPlayerEnterExplode;
		_healthEntity.OnDeath += OnDeathSelf;
		_ = Singleton<SceneController>.Instance.Player;
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		Explode(noDelay: true);
	}

	private void FixedUpdate()
	{
		if (!_aboutToExplode)
		{
			if (Time.fixedTime > _nextTimeRandomizeOffset)
			{
				_nextTimeRandomizeOffset = Time.fixedTime + 0.15f;
				_randomOffset = ((Vector2)UnityEngine.Random.onUnitSphere).normalized * 0.16f;
			}
			// Aims at the hover point until ShootTo sets a follow transform, then at that
			// transform; the jitter applies in both cases.
			Vector2 toTarget = ((_followTransform == null) ? _followPos : ((Vector2)_followTransform.position)) + _randomOffset - _rb.position;
			if (_followTransform == null)
			{
				// While hovering, velocity is proportional to the distance, so the head eases
				// toward the hover point.
				_rb.velocity = toTarget * 1f;
			}
			else
			{
				// A negative dot product means the target is behind the current heading, so homing
				// stops for good.
				if (Vector2.Dot(_rb.velocity, toTarget) < 0f)
				{
					_lostTrack = true;
				}
				if (!_lostTrack)
				{
					// The turn is capped at _maxTurnRate degrees per second; at 10 degrees and a
					// 0.02 second step, that is 0.2 degrees per step.
					toTarget = Vector3.RotateTowards(_rb.velocity, toTarget, _maxTurnRate * Time.fixedDeltaTime * Mathf.Deg2Rad, 0f);
					_rb.velocity = toTarget.normalized * _speed;
					_spriteRenderer.flipX = toTarget.x < 0f;
				}
			}
		}
		else
		{
			// While armed, the head loses 5% of its speed each physics step until it explodes.
			_rb.velocity *= 0.95f;
			if (!_exploded && !_defused && Time.time > _lateExplodeTime)
			{
				ExplodeLate();
			}
		}
	}
}
