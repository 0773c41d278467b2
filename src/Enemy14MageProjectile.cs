/*
 * Projectile that flies straight at a fixed target point and belongs to a shared group list. Its
 * solid collider turns on only near the target, and it dies on hit, on collision or when its
 * lifetime expires. Impact pitch rises with the number of group members already gone.
 */
using System.Collections.Generic;
using UnityEngine;

public class Enemy14MageProjectile : ProjectileBase
{
	[SerializeField] private float _speed = 2.0f;
	[SerializeField] private float _lifeTime = 2.0f;
	[SerializeField] private Rigidbody2D _rb;
	[SerializeField] private DamagingTrigger _damager;
	/// <summary>
	/// 0.24 world units by default.
	/// </summary>
	[SerializeField] private float _collisionEnableDistanceFromTarget = 0.12f * 2.0f;
	[SerializeField] private Collider2D _collisionCollider;
	[SerializeField] private string[] _onHitSoundIDs;
	
	private Vector2 _targetPosition;
	private float _spawnTime;
	private float _dieTime;
	private bool _dying;

	private List<Enemy14MageProjectile> _projectileGroup = null;
	private int _expectedGroupSize = 0;

	public void Init(Vector2 target, List<Enemy14MageProjectile> projectileGroup, int expectedGroupSize)
	{
		_projectileGroup = projectileGroup;
		_expectedGroupSize = expectedGroupSize;
		// The projectile joins the caller's shared list here and is removed in Die.
		projectileGroup.Add(this);
		_targetPosition = target;
		Vector2 directionVector = target - (Vector2)transform.position;
		_rb.velocity = directionVector.normalized * _speed;
		_spawnTime = Time.time;
		_dieTime = _spawnTime + _lifeTime;
	}

	public override void DestroyThis()
	{
		Die();
	}
	
	private void Die()
	{
		// Die is guarded by _dying, stops physics and removes the projectile from the group at
		// once, but destroys it only after 0.5 s.
		_dying = true;
		_damager.gameObject.SetActive(false);
		_rb.velocity = Vector2.zero;
		_rb.simulated = false;
		_projectileGroup.Remove(this);
		Destroy(gameObject, 0.5f);
	}
	
	private void OnDamagerHit(DamagingTrigger source, DamageReceiver receiver, int finalDamage, bool wasKillingBlow)
	{
		if (_dying)
		{
			return;
		}
		Die();
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (_dying)
		{
			return;
		}
		Die();
		// Die has already removed this projectile, so with 5 expected and 3 still listed,
		// TransformPitch receives 2.
		float pitch = ClockStone.AudioObject.TransformPitch(_expectedGroupSize- _projectileGroup.Count);
		for (int i = 0; i < _onHitSoundIDs.Length; i++)
		{
			AudioController.Play(_onHitSoundIDs[i], transform.position).pitch = pitch;
		}

	}
	
	private void OnEnable()
	{
		_damager.OnHitSomething += OnDamagerHit;
	}

	private void OnDisable()
	{
		_damager.OnHitSomething -= OnDamagerHit;
	}

	private void FixedUpdate()
	{
		if (_dying)
		{
			return;
		}
		if (Time.time > _dieTime)
		{
			Die();
			return;
		}
		if (!_collisionCollider.enabled)
		{
			// Distance is measured to the original target point, not to any moving object.
			bool shouldActivateCollision = Vector2.Distance(transform.position, _targetPosition) < _collisionEnableDistanceFromTarget;
			if (shouldActivateCollision)
			{
				_collisionCollider.enabled = true;
			}
		}
	}
}
