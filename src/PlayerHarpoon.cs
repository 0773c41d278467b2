/*
 * Moves a thrown harpoon that flies out horizontally, slows down, then homes back to a target
 * transform and destroys itself on arrival. Init must be called after spawning to set the
 * direction, return target, damager facing and loop sound. FixedUpdate rescales the active
 * damager's push force from distance curves and drives the rigidbody. It switches to returning
 * when the outbound velocity reverses or on any collision, at which point the outbound and inbound
 * damagers swap. The harpoon also dies if the target is gone or 10 s have passed since it was
 * enabled.
 */
using ClockStone;
using UnityEngine;

public class PlayerHarpoon : MonoBehaviour
{
	[SerializeField]
	private Rigidbody2D _rigidBody;

	[SerializeField]
	private Collider2D _physicsCollider;

	[SerializeField]
	private DamagingTrigger _damagerOut;

	[SerializeField]
	private DamagingTrigger _damagerIn;

	[SerializeField]
	private SpriteRenderer _renderer;

	[SerializeField]
	private float _startSpeed;

	[SerializeField]
	private float _brakePower;

	[SerializeField]
	private AnimationCurve _pushForcePerDistance;

	[SerializeField]
	private AnimationCurve _pullForcePerDistance;

	[SerializeField]
	private GameObject _onReturnFXprefab;

	[Space]
	[SerializeField]
	private string _loopSoundID;

	[SerializeField]
	private string _returnSoundID;

	private const float _autoDestroyDuration = 10f;

	private ClockStone.AudioObject _loopSoundObject;

	private Vector2 _velocity;

	private bool _isReturning;

	private bool _isFlip;

	private Transform _returnTarget;

	private float _returnSpeed;

	private float _autoDestoryTime;

	public void Init(bool isFlip, Transform returnTransform)
	{
		_renderer.flipX = (_isFlip = isFlip);
		_velocity = new Vector2(_startSpeed * ((!isFlip) ? 1 : (-1)), 0f);
		_returnTarget = returnTransform;
		// The inbound damager is mirrored relative to the outbound one because it travels the
		// opposite way.
		Vector3 localScale = new Vector3(isFlip ? (-1) : 1, 1f, 1f);
		_damagerOut.transform.localScale = localScale;
		localScale.x *= -1f;
		_damagerIn.transform.localScale = localScale;
		_loopSoundObject = AudioController.Play(_loopSoundID, base.transform);
	}

	private void Return()
	{
		_isReturning = true;
		_damagerOut.gameObject.SetActive(value: false);
		_damagerIn.gameObject.SetActive(value: true);
		// With the physics collider off, the returning harpoon passes through geometry and cannot
		// re-enter OnCollisionEnter2D.
		_physicsCollider.enabled = false;
	}

	private void Die()
	{
		if (_returnTarget != null)
		{
			Object.Instantiate(_onReturnFXprefab, _returnTarget.position, Quaternion.identity);
		}
		if (_loopSoundObject != null)
		{
			// The sound is unparented before the harpoon is destroyed, so it is not destroyed
			// along with it as a child.
			_loopSoundObject.transform.parent = null;
			_loopSoundObject.Stop();
		}
		AudioController.Play(_returnSoundID, base.transform.position, null);
		Object.Destroy(base.gameObject);
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (!_isReturning)
		{
			Return();
			// After a hit, the return starts at the outbound speed at impact.
			_returnSpeed = Mathf.Abs(_velocity.x);
		}
	}

	private void OnEnable()
	{
		_autoDestoryTime = Time.fixedTime + _autoDestroyDuration;
	}

	private void FixedUpdate()
	{
		if (_returnTarget == null || Time.fixedTime > _autoDestoryTime)
		{
			Die();
			return;
		}
		float distance = Vector2.Distance(_returnTarget.position, base.transform.position);
		if (!_isReturning)
		{
			Vector2 pushForce = _damagerOut.Properties.PushForce;
			// Only x is overridden; y keeps the damager's configured push.
			pushForce.x = _pushForcePerDistance.Evaluate(distance);
			_damagerOut.OverridePushForce(pushForce);
		}
		else
		{
			Vector2 pullForce = _damagerIn.Properties.PushForce;
			pullForce.x = _pullForcePerDistance.Evaluate(distance);
			_damagerIn.OverridePushForce(pullForce);
		}
		// The velocity applied here is the one computed on the previous step.
		_rigidBody.velocity = _velocity;
		if (!_isReturning)
		{
			// The brake pulls x toward zero. For example, with a speed of 20, a brake of 40 and a
			// step of 0.02 s, x drops 0.8 per step and reverses after 25 steps. That path calls
			// Return without setting _returnSpeed, so the return speed grows from its current
			// value.
			_velocity.x += (_isFlip ? _brakePower : (0f - _brakePower)) * Time.fixedDeltaTime;
		}
		else
		{
			_returnSpeed += _brakePower * Time.fixedDeltaTime;
			Vector2 diff = _returnTarget.position - base.transform.position;
			_velocity = diff.normalized * _returnSpeed;
		}
		if (!_isReturning && (_velocity.x < 0f) != _isFlip)
		{
			Return();
			_velocity.x = (_velocity.y = 0f);
		}
		// The arrival radius is two steps of travel, so a fast harpoon lands inside it instead of
		// overshooting.
		if (_isReturning && Vector2.Distance(_returnTarget.position, base.transform.position) <= _returnSpeed * Time.fixedDeltaTime * 2f)
		{
			Die();
		}
	}
}
