/*
 * A physics-driven pickup that, after a one-second delay, flies to the player once within absorb
 * distance, then credits one unit of its currency and destroys itself. FixedUpdate drives it: it
 * strips the rigidbody and collider once the body sleeps, and destroys the orb after ten seconds
 * or when no player was found at enable time. It starts the absorb coroutine at most once and then
 * does nothing more.
 */
using System.Collections;
using UnityEngine;

public class CurrencyOrb : MonoBehaviour
{
	[System.Serializable] public enum EDropType
	{
		BonePowder,
		Gland = 2,
	}
	
	[SerializeField] private Rigidbody2D _rb = null;
	[SerializeField] private CircleCollider2D _collider = null;
	[SerializeField] private EDropType _dropType = EDropType.BonePowder;

	private const float _lifeTime = 10f;
	private const float _delayAbsorbTime = 1f;
	private const float _absorbDistance = 1f;
	private const float _absorbDuration = 0.2f;

	private float _enableTimeStamp;
	private Transform _playerTransform;
	private Coroutine _absorbCoroutine;
	private Vector3 _absorbStartPosition;


	public void SetVelocity(Vector2 velocity)
	{
        _rb.velocity = velocity;
	}


	private IEnumerator CAbsorbByPlayer()
	{
		_absorbStartPosition = transform.position;

		float startTime = Time.time;
		// Travel time scales with the starting distance: at 0.5 units away the multiplier is 0.5,
		// so the flight takes 0.1 seconds.
		float distanceMultiplier = Vector2.Distance(_absorbStartPosition, _playerTransform.position) / _absorbDistance;
		float endTime = startTime + _absorbDuration * distanceMultiplier;
		while (Time.time < endTime)
		{
			float progress = Mathf.InverseLerp(startTime, endTime, Time.time);
			// The player's position is read each frame, so the orb follows a moving player.
			transform.position = Vector3.Lerp(_absorbStartPosition, _playerTransform.position, progress);
			yield return null;
		}
		
		if (_dropType == EDropType.BonePowder)
		{
			PlayerInventory.AddGoldCurrentInstance(1);
		}
		else if (_dropType == EDropType.Gland)
		{
			PlayerInventory.AddGlands(1);
		}
		
		Destroy(gameObject);
	}


	private void OnEnable()
	{
		_enableTimeStamp = Time.time;

		PlayerController player = SceneController.Instance.Player;
		if (player != null)
		{
			_playerTransform = player.BehaviourRaycastTarget;
		}
	}

	private void FixedUpdate()
	{
		if (_absorbCoroutine != null)
		{
			// Ignore life duration and distance as absorb has started.
			return;
		}

		if (_rb != null && _rb.IsSleeping())
		{
			Destroy(_rb);
			Destroy(_collider);
		}

		// Lifetime passed.
		if (Time.time > _enableTimeStamp + _lifeTime || _playerTransform == null)
		{
			Destroy(gameObject);
			return;
		}
		
		if (Time.time > _enableTimeStamp + _delayAbsorbTime)
		{
			if (Vector2.Distance(transform.position, _playerTransform.position) < _absorbDistance)
			{
				// The body may already be gone from the sleep check above, hence the null test;
				// removing it keeps physics from fighting the lerp.
				if (_rb != null)
				{
					Destroy(_rb);
					Destroy(_collider);
				}

				_absorbCoroutine = StartCoroutine(CAbsorbByPlayer());
			}
		}
	}
}
