/*
 * A mine that arms after a short delay and then explodes on the first player or unit that enters
 * it, on its health entity's death, or when its timeout passes. Exploding spawns the explosion
 * prefab and destroys the mine. Handlers are subscribed only at arming, so contact before then
 * does nothing. Sounds follow their own coroutine timer.
 */
using System.Collections;
using ClockStone;
using UnityEngine;

public class GroundMine : MonoBehaviour
{
	[SerializeField] private HealthEntity _healthEntity;
	[SerializeField] private GameObject _explosionPrefab;
	[SerializeField] private SimpleSpriteColorizer _spriteColorizer;
	[SerializeField] private SpritesheetController _spritesheetController;
	[SerializeField] private float _lateActivationDuration = 0.5f;
	[SerializeField] private float _timeoutDuration = 7f;
	
	[Header("Sound")]
	[SerializeField] private string _deploySoundID = null;
	[SerializeField] private string _loopSoundID = null;
	[SerializeField] private string _explodeSoundID = null;

	private PlayerTrigger _playerTrigger;
	private UnitTrigger _unitTrigger;
	private float _activateTime;
	private bool _active;
	private float _timeoutTime;


	private IEnumerator CSoundPlay()
	{
		// The deploy sound plays 0.5 seconds after Awake and the loop at 1 second, apart from the
		// arming time.
		yield return new WaitForSeconds(0.5f);
		AudioController.Play(_deploySoundID, transform);
		
		yield return new WaitForSeconds(0.5f);
		AudioController.Play(_loopSoundID, transform);
	}
	
	
	private void Explode()
	{
		AudioController.Play(_explodeSoundID, transform.position, null);

		Instantiate(_explosionPrefab, transform.position, Quaternion.identity);
		Destroy(gameObject);
	}
	

	private void OnPlayerEnter(PlayerTrigger trigger, PlayerController player)
	{
		Explode();
	}

	private void OnUnitEnter(UnitTrigger trigger, UnitController unit)
	{
		Explode();
	}

	private void OnMineDestroyed(int anim)
	{
		Explode();
	}


	private void Awake()
	{
		_playerTrigger = GetComponent<PlayerTrigger>();
		_unitTrigger = GetComponent<UnitTrigger>();
		_activateTime = Time.time + _lateActivationDuration;
		// The timeout counts from arming: with the defaults, 0.5 seconds to arm plus 7 seconds,
		// the mine goes off 7.5 seconds after Awake.
		_timeoutTime = _activateTime + _timeoutDuration;
		
		StartCoroutine(CSoundPlay());
	}

	private void Update()
	{
		// The _active flag lets this block run only once, so each handler is subscribed a single
		// time.
		if (!_active && Time.time > _activateTime)
		{
			_active = true;
			if (_spritesheetController != null)
			{
				_spritesheetController.enabled = true;
			}

			if (_playerTrigger != null)
			{
				_playerTrigger.OnPlayerEnter += OnPlayerEnter;
			}

			if (_unitTrigger != null)
			{
				_unitTrigger.OnUnitEnter += OnUnitEnter;
			}

			if (_healthEntity != null)
			{
				_healthEntity.OnDeath += OnMineDestroyed;
			}
		}

		if (_active && Time.time > _timeoutTime)
		{
			Explode();
		}
	}
}
