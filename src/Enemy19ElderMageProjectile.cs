/*
 * Elder mage projectile with two phases. After Init it is pulled toward a follow transform without
 * damaging anything. ShootTo launches it at a fixed speed, and it homes with a limited turn rate
 * until the target falls behind it. It dies on collision, when its lifetime ends, or as soon as
 * the followed transform is gone.
 */
using UnityEngine;

public class Enemy19ElderMageProjectile : ProjectileBase
{
	[SerializeField] private float _speed = 1.0f;
	[SerializeField] private float _maxTurnRate = 10.0f;
	[SerializeField] private bool _ableToLoseLock = true;
	[SerializeField] private float _lifeTime = 15.0f;
	[SerializeField] private Rigidbody2D _rb;
	[SerializeField] private Collider2D _physicsCollider;
	[SerializeField] private GameObject _damager;
	[SerializeField] private ProjectileDamageReceiver _projectileDamageReceiver;

	[Header("SFX")]
	[SerializeField] private string _spawnSoundID;
	[SerializeField] private string _loopSoundID;
	[SerializeField] private string _deathSoundID;

	private float _spawnTime;
	private float _dieTime;

	private Transform _followTransform;

	private bool _onPlayer;
	private bool _lostTrack;

	private ClockStone.AudioObject _loopSound;
	
	public void Init(Transform followTransform)
	{
		_followTransform = followTransform;
		_spawnTime = Time.time;
		_dieTime = _spawnTime + _lifeTime;
		// The projectile's own damage receiver stays off until ShootTo, so it cannot be hit while
		// held.
		_projectileDamageReceiver.gameObject.SetActive(false);
		AudioController.Play(_spawnSoundID, transform.position);
	}

	public void ShootTo(Transform followTransform)
	{
		_projectileDamageReceiver.gameObject.SetActive(true);
		_followTransform = followTransform;
		_onPlayer = true;
		_rb.velocity = ((Vector2)_followTransform.position - _rb.position).normalized * _speed;
		_physicsCollider.enabled = true;
		_damager.SetActive(true);
		_loopSound = AudioController.Play(_loopSoundID, transform);
	}

	public override void DestroyThis()
	{
		_damager.SetActive(false);
		_physicsCollider.enabled = false;
		_rb.velocity = Vector2.zero;
		_rb.simulated = false;
		// The loop sound exists only after ShootTo.
		if (_loopSound is not null)
		{
			_loopSound.Stop();
		}
		AudioController.Play(_deathSoundID, transform.position);
		Destroy(gameObject, 0.5f);
	}
	
	private void OnCollisionEnter2D(Collision2D collision)
	{
		DestroyThis();
	}

	private void FixedUpdate()
	{
		if (_followTransform == null)
		{
			// If the followed transform has been destroyed, the projectile is removed immediately
			// in either phase.
			Destroy(gameObject);
			return;
		}
		Vector2 directionVector = (Vector2)_followTransform.position - _rb.position;
		if (!_onPlayer)
		{
			// While held, velocity is five times the offset, so a 0.2 unit gap gives 1 unit/s and
			// the projectile settles onto the anchor.
			_rb.velocity = directionVector * 5.0f;
		}
		else
		{
			// A negative dot product means the target is behind the direction of travel;
			// _lostTrack is never reset, so the projectile then flies straight.
			if (_ableToLoseLock && Vector2.Dot(_rb.velocity, directionVector) < 0.0f)
			{
				_lostTrack = true;
			}
			
			if (!_lostTrack)
			{
				// The turn is capped per physics step: 10 degrees/s times a 0.02 s step allows 0.2
				// degrees, and the result is rescaled to _speed.
				directionVector = Vector3.RotateTowards(_rb.velocity, directionVector, _maxTurnRate * Time.fixedDeltaTime * Mathf.Deg2Rad, 0.0f);
				_rb.velocity = directionVector.normalized * _speed;
			}
		}

		// The lifetime counts from Init, so time spent held also uses it up.
		if (Time.time > _dieTime)
		{
			Destroy(gameObject);
			return;
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawRay(_rb.position, _rb.velocity);
	}
}
