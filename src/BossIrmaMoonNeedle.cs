/*
 * A needle projectile turns to face its target while an anticipation animation plays, then flies
 * at fixed speed toward where the target was when it launched. When the anticipation loop
 * completes, Shoot runs: it swaps animations, sets the velocity and records the aimed point.
 * FixedUpdate turns on the collision collider once the needle is near that point, and destroys the
 * needle with an explosion when its random lifetime runs out. A collision freezes it in place as a
 * static sprite that no longer deals damage, but it stays until its lifetime ends or DestroyThis
 * removes it without the explosion.
 */
using UnityEngine;

public class BossIrmaMoonNeedle : ProjectileBase
{
	[SerializeField]
	private Vector2 _lifeTimeRandom;

	[SerializeField]
	private float _speed = 2f;

	[SerializeField]
	private float _collisionEnableDistanceFromTarget = 0.24f;

	[SerializeField]
	private Transform _rendererTransform;

	[SerializeField]
	private GameObject _explosionPrefab;

	[Header("Visuals")]
	[SerializeField]
	private SpritesheetController _anticipAnimation;

	[SerializeField]
	private SpritesheetController _flyAnimation;

	[SerializeField]
	private SpriteRenderer _spriteRenderer;

	[SerializeField]
	private Sprite _staticSprite;

	[Header("Collider setup")]
	[SerializeField]
	private Rigidbody2D _rb;

	[SerializeField]
	private Collider2D _collisionCollider;

	[SerializeField]
	private DamagingTrigger _damagingTrigger;

	[Header("SFX")]
	[SerializeField]
	private string[] _hitSoundIDs;

	[SerializeField]
	private string[] _dieSoundIDs;

	private Transform _target;

	/// <summary>
	/// World point the needle was launched at; the collision collider is enabled by distance to
	/// this point, not to the live target.
	/// </summary>
	private Vector2 _targetPosAimed;

	/// <summary>
	/// Absolute Time.time deadline; FixedUpdate compares the current time against it.
	/// </summary>
	private float _dieTime;

	/// <summary>
	/// True from Init until Shoot, so the sprite keeps tracking the target only during the
	/// anticipation.
	/// </summary>
	private bool _shouldAim;

	public void Init(Transform target)
	{
		_shouldAim = true;
		_target = target;
		Vector2 toTarget = (Vector2)_target.position - (Vector2)base.transform.position;
		// LookRotation with forward as the view axis turns the renderer so its local up points
		// along toTarget in the 2D plane.
		_rendererTransform.rotation = Quaternion.LookRotation(Vector3.forward, toTarget);
		// Lifetime is a random pick between x and y of _lifeTimeRandom; for (3, 5) the needle dies
		// 3 to 5 seconds after Init.
		_dieTime = Time.time + Random.Range(_lifeTimeRandom.x, _lifeTimeRandom.y);
	}

	public void Shoot()
	{
		_anticipAnimation.enabled = false;
		_flyAnimation.enabled = true;
		// With no target left, the needle fires along the renderer's current up, which is the last
		// direction it aimed.
		Vector2 aimDirection = (_target != null) ? ((Vector2)_target.position - (Vector2)base.transform.position) : (Vector2)_rendererTransform.up;
		_rb.velocity = aimDirection.normalized * _speed;
		_rendererTransform.rotation = Quaternion.LookRotation(Vector3.forward, aimDirection);
		// The no-target case aims one unit ahead along aimDirection, which is what the
		// collider-distance check uses.
		_targetPosAimed = (_target != null) ? (Vector2)_target.position : (Vector2)base.transform.position + aimDirection;
		_shouldAim = false;
	}

	/// <summary>
	/// Plays the die sounds and removes the needle at once, without spawning the explosion that the
	/// timed death in FixedUpdate spawns.
	/// </summary>
	public override void DestroyThis()
	{
		for (int i = 0; i < _dieSoundIDs.Length; i++)
		{
			AudioController.Play(_dieSoundIDs[i], base.transform.position, null);
		}
		Object.Destroy(base.gameObject);
	}

	private void OnAnticipationAnimComplete(SpritesheetController controller)
	{
		Shoot();
	}

	private void OnEnable()
	{
		_anticipAnimation.OnLoopComplete += OnAnticipationAnimComplete;
	}

	private void OnDisable()
	{
		_anticipAnimation.OnLoopComplete -= OnAnticipationAnimComplete;
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		_flyAnimation.enabled = false;
		_spriteRenderer.sprite = _staticSprite;
		// Turning off simulation stops the body dead, leaving the needle stuck where it hit.
		_rb.simulated = false;
		_damagingTrigger.gameObject.SetActive(value: false);
		for (int i = 0; i < _hitSoundIDs.Length; i++)
		{
			AudioController.Play(_hitSoundIDs[i], base.transform.position, null);
		}
	}

	private void FixedUpdate()
	{
		if (_shouldAim && _target != null)
		{
			Vector2 toTarget = (Vector2)_target.position - (Vector2)base.transform.position;
			_rendererTransform.rotation = Quaternion.LookRotation(Vector3.forward, toTarget);
		}
		// The enabled check keeps this from running after the collider is already on. With the
		// default 0.24, the collider turns on once the needle is within 0.24 units of the aimed
		// point.
		if (!_collisionCollider.enabled && Vector2.Distance(base.transform.position, _targetPosAimed) < _collisionEnableDistanceFromTarget)
		{
			_collisionCollider.enabled = true;
		}
		if (Time.time > _dieTime)
		{
			Object.Instantiate(_explosionPrefab, base.transform.position, Quaternion.identity);
			for (int i = 0; i < _dieSoundIDs.Length; i++)
			{
				AudioController.Play(_dieSoundIDs[i], base.transform.position, null);
			}
			Object.Destroy(base.gameObject);
		}
	}
}
