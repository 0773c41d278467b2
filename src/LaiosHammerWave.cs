/*
 * Moves the wave horizontally at _speed once Init sets its direction, and destroys it after it has
 * travelled _travelDistance from its start; 2 units at speed 2 take about one second. Init also
 * flips the damager for left waves and spawns an FX flipped for right waves.
 */
using UnityEngine;

public class LaiosHammerWave : MonoBehaviour
{
	[SerializeField] private DamagingTrigger _damager;
	[SerializeField] private Transform _fxPrefab;

	[SerializeField] private float _travelDistance = 2;
	[SerializeField] private float _speed = 2;

	private Vector2 _velocity;
	private float _startPosX;

	public void Init(bool left)
	{
		_velocity = new Vector2(_speed, 0);

		if (left) 
		{ 
			_velocity.x *= -1;
			_damager.transform.localScale = new Vector3(-1, 1, 1);
		}

		_startPosX = transform.position.x;
	
		Transform fx = Instantiate(_fxPrefab, transform.position, Quaternion.identity);
		if (!left)
			fx.transform.localScale = new Vector3(-1, 1, 1);
	}

	private void Update()
	{
		transform.Translate(_velocity * Time.deltaTime);

		if (Mathf.Abs(transform.position.x - _startPosX) > _travelDistance)
			Destroy(gameObject);
	}
}
