/*
 * A boss projectile pushed toward a fixed velocity each physics step until something makes it
 * explode. It explodes on collision, on the player entering its explode trigger, through
 * DestroyThis, or, when _destroyOnDamage is set, after its damaging trigger hits something.
 * Exploding stops the body, snaps it to a fixed world height, enables the damage trigger, plays
 * the explode animation and destroys the object a second later. Init also schedules destruction
 * after _lifeTime.
 */
using UnityEngine;

public class BossWanda1Projectile : ProjectileBase
{
	[SerializeField]
	private float _lifeTime = 10f;

	[SerializeField]
	private PlayerTrigger _triggerExplode;

	[SerializeField]
	private Vector2 _velocity;

	/// <summary>
	/// World y that the projectile is moved to when it explodes, whatever its height was.
	/// </summary>
	[SerializeField]
	private float _onExplodePosY = -105.163f;

	[SerializeField]
	private bool _destroyOnDamage;

	[SerializeField]
	private Rigidbody2D _rigidBody;

	[SerializeField]
	private SpriteRenderer _spriteRenderer;

	[SerializeField]
	private DamagingTrigger _damagingTrigger;

	[SerializeField]
	private SpritesheetController _animatorLoop;

	[SerializeField]
	private SpritesheetController _animatorExplode;

	public void Init(bool flip)
	{
		Object.Destroy(base.gameObject, _lifeTime);
		if (flip)
		{
			// Flipping mirrors the horizontal velocity along with the sprite; each Init call
			// negates it again.
			_velocity.x *= -1f;
		}
		_spriteRenderer.flipX = flip;
		if (_destroyOnDamage)
		{
			_damagingTrigger.OnHitSomething += OnHitSomething;
		}
	}

	public override void DestroyThis()
	{
		Explode();
	}

	private void Explode()
	{
		Debug.Log("explode");
		_damagingTrigger.gameObject.SetActive(value: true);
		_rigidBody.velocity = Vector2.zero;
		_rigidBody.simulated = false;
		Vector3 position = base.transform.position;
		position.y = _onExplodePosY;
		base.transform.position = position;
		_animatorLoop.enabled = false;
		_animatorExplode.enabled = true;
		// This one-second destroy runs alongside any lifetime destroy scheduled in Init.
		Object.Destroy(base.gameObject, 1f);
	}

	private void OnHitSomething(DamagingTrigger source, DamageReceiver target, int finalDamage, bool wasKillingBlow)
	{
		Explode();
	}

	private void OnPlayerEnterExplode(PlayerTrigger trigger, PlayerController player)
	{
		trigger.OnPlayerEnter -= OnPlayerEnterExplode;
		Explode();
	}

	private void Start()
	{
		_triggerExplode.OnPlayerEnter += OnPlayerEnterExplode;
	}

	private void FixedUpdate()
	{
		if (_rigidBody.simulated)
		{
			// The impulse equals the velocity gap, so for a body of mass 1 the velocity snaps to
			// _velocity each step, cancelling gravity and drag. Once exploded, simulation is off
			// and this stops.
			_rigidBody.AddForce(_velocity - _rigidBody.velocity, ForceMode2D.Impulse);
		}
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		Explode();
	}

	private void OnDestroy()
	{
		if (_destroyOnDamage)
		{
			_damagingTrigger.OnHitSomething -= OnHitSomething;
		}
	}
}
