/*
 * Swipes at the player while they stand in the trigger zone, with a cooldown between swipes.
 * Attacks begin only after the spawn animation reports its end, and never while AttacksLocked is
 * set or a swipe is running. OnStartedSwipe fires with true when a swipe starts and with false
 * when the swipe animation event reports it done; the owner uses this for attack locking and
 * counting.
 */
using System;
using UnityEngine;

public class LaiosHandBottom : MonoBehaviour
{
	public event Action<LaiosHandBottom, bool> OnStartedSwipe;

	[SerializeField] private PlayerTrigger _triggerZone;
	[SerializeField] private DamageReceiver _damageReceiver;
	[SerializeField] private float _swipeCooldown = 5;

	[Header("Swipe FX")]
	[SerializeField] private Transform _swipeFxSpawnPos;
	[SerializeField] private GameObject _swipeFxPrefab;

	private const string k_swipeAnimatorKey = "doSwipe";
	private const string k_changeStage2 = "changeStage2";

	private Animator _animator;

	private float _swipeNextTime;

	private bool _attacking;
	private bool _playerInZoneSwipe;
	private bool _spawnAnimOver;

	public bool AttacksLocked { get; set; }
	public bool IsAttacking => _attacking;

	public void DoSwipe()
	{
		_attacking = true;
		_animator.SetTrigger(k_swipeAnimatorKey);
		OnStartedSwipe?.Invoke(this, true);
	}

	public void AddHealthEntity(HealthEntity healthEntity)
	{
		_damageReceiver.AddHealthEntity(healthEntity);
	}

	public void DoChangeStage2()
	{
		_animator.SetTrigger(k_changeStage2);
		Destroy(gameObject, 1);
	}

	// ANIM EVENT
	private void SpawnSwipeFX()
	{
		GameObject fx = Instantiate(_swipeFxPrefab, _swipeFxSpawnPos.position, Quaternion.identity);
		// A negative world x scale, as on the mirrored right hand, mirrors the FX too.
		if (_swipeFxSpawnPos.lossyScale.x < 0)
			fx.transform.localScale = new Vector3(-1, 1, 1);
	}

	// ANIM EVENT
	private void OnSpawnAnimationOver()
	{
		_spawnAnimOver = true;
		// The first swipe waits a full cooldown after spawning.
		_swipeNextTime = Time.time + _swipeCooldown;
	}

	// ANIM EVENT
	private void OnAnimationSwipeDone()
	{
		// The cooldown counts from the end of the swipe, so a 5 s cooldown leaves at least 5 s
		// between one swipe finishing and the next starting.
		_swipeNextTime = Time.time + _swipeCooldown;
		_attacking = false;
		OnStartedSwipe?.Invoke(this, false);
	}

	private void OnPlayerEnterZone(PlayerTrigger trigger, PlayerController player)
	{
		_playerInZoneSwipe = true;
	}

	private void OnPlayerExitZone(PlayerTrigger trigger, PlayerController player)
	{
		_playerInZoneSwipe = false;
	}

	private void Awake()
	{
		_animator = GetComponent<Animator>();

		_triggerZone.OnPlayerEnter += OnPlayerEnterZone;
		_triggerZone.OnPlayerExit += OnPlayerExitZone;
	}

	private void OnDestroy()
	{
		_triggerZone.OnPlayerEnter -= OnPlayerEnterZone;
		_triggerZone.OnPlayerExit -= OnPlayerExitZone;
	}

	private void Update()
	{
		if (!_spawnAnimOver || AttacksLocked || _attacking) 
			return;

		// Swipe
		if (_playerInZoneSwipe && Time.time > _swipeNextTime)
		{
			DoSwipe();
		}
	}
}
