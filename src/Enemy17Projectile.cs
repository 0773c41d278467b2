/*
 * Projectile launched at a point with a random lifetime. Its solid collider enables near that
 * point, and a collision only freezes it and disarms its damage. When the lifetime ends, it spawns
 * an explosion, plays the death sounds and destroys itself.
 */
using UnityEngine;

public class Enemy17Projectile : ProjectileBase
{
	[SerializeField] private float _speed = 2.0f;
	[Header("Collider setup")]
	[SerializeField] private Rigidbody2D _rb;
	[SerializeField] private Collider2D _collisionCollider;
	[SerializeField] private DamagingTrigger _damagingTrigger;
	[SerializeField] private Collider2D _damageReceiverCollider;
	[SerializeField] private float _collisionEnableDistanceFromTarget = 0.12f * 2.0f;

	[Header("SFX")]
	[SerializeField] private string[] _hitSoundIDs;
	[SerializeField] private string[] _dieSoundIDs;

	/// <summary>
	/// Lifetime in seconds is rolled between x and y in Init.
	/// </summary>
	[SerializeField] private Vector2 _lifeTimeRandom;
	[SerializeField] private Transform _rendererTransform;
	[SerializeField] private GameObject _explosionPrefab;

	private Vector2 _targetPosition;
	private float _dieTime;

	public void Init(Vector2 target)
	{
		_targetPosition = target;
		Vector2 directionVector = target - (Vector2)transform.position;
		_rb.velocity = directionVector.normalized * _speed;
		// LookRotation with forward as z and the travel direction as up turns the renderer toward
		// the direction of flight.
		_rendererTransform.rotation = Quaternion.LookRotation(Vector3.forward, directionVector);
		_dieTime = Time.time + UnityEngine.Random.Range(_lifeTimeRandom.x, _lifeTimeRandom.y);
	}

	public override void DestroyThis()
	{
		for (int i = 0; i < _dieSoundIDs.Length; i++)
		{
			AudioController.Play(_dieSoundIDs[i], transform.position);
		}
		Destroy(gameObject);
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		// A collision disables physics and damage but does not destroy the projectile; it waits
		// for the timed explosion in FixedUpdate.
		_rb.simulated = false;
		_damagingTrigger.gameObject.SetActive(false);
		for (int i = 0; i < _hitSoundIDs.Length; i++)
		{
			AudioController.Play(_hitSoundIDs[i], transform.position);
		}
	}

	private void FixedUpdate()
	{
		if (!_collisionCollider.enabled)
		{
			bool shouldActivateCollision = Vector2.Distance(transform.position, _targetPosition) < _collisionEnableDistanceFromTarget;
			if (shouldActivateCollision)
			{
				_collisionCollider.enabled = true;
			}
		}
		// The timed death always spawns the explosion, while DestroyThis only plays the sounds.
		if (Time.time > _dieTime)
		{
			Instantiate(_explosionPrefab, transform.position, Quaternion.identity);
			for (int i = 0; i < _dieSoundIDs.Length; i++)
			{
				AudioController.Play(_dieSoundIDs[i], transform.position);
			}
			Destroy(gameObject);
		}
	}
}
