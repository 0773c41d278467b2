/*
 * Runs one hand of a two-stage boss: Update starts a hammer attack, or in stage 2 a boulder
 * attack, when the player is in that attack's trigger zone and its cooldown has passed. Each
 * attack sets an animator trigger, and methods for its phases spawn waves, take aim, throw the
 * head and finally reset the cooldown and _attacking. OnStartedAttack reports true at each start
 * and false at each finish. Nothing attacks until OnSpawnAnimationOver has run, and AttacksLocked
 * or S2HeartUncovered hold attacks back.
 */
using System.Collections;
using UnityEngine;

public class LaiosHandTop : MonoBehaviour
{
	[SerializeField]
	private float _hammerCooldown = 5f;

	[SerializeField]
	private float _hammerCooldownS2 = 15f;

	[SerializeField]
	private float _boulderCooldown = 10f;

	[SerializeField]
	private PlayerTrigger _triggerZoneHammer;

	[SerializeField]
	private PlayerTrigger _triggerZoneBoulder;

	[SerializeField]
	private LaiosHammerWave _wavePrefab;

	[SerializeField]
	private Transform _waveSpawnLeft;

	[SerializeField]
	private Transform _waveSpawnRight;

	[SerializeField]
	private GameObject _headStage2;

	[SerializeField]
	private BossLaiosBoulderProjectile _boulderPrefab;

	[SerializeField]
	private Transform _boulderSpawnPos;

	private const string k_doHammer = "doHammer";

	private const string k_doBoulder = "doBoulder";

	private const string k_isStage2 = "isStage2";

	private const string k_dead = "isDead";

	private PlayerController _player;

	private Animator _animator;

	private float _hammerNextTime;

	private float _boulderNextTime;

	private bool _attacking;

	private bool _playerInHammerZone;

	private bool _playerInBoulderZone;

	private bool _spawnAnimOver;

	private bool _isStage2;

	private Vector2 _boulderTargetPosition;

	public bool S2HeartUncovered { get; set; }

	public bool AttacksLocked { get; set; }

	public bool IsAttacking => _attacking;

	public event System.Action<LaiosHandTop, bool> OnStartedAttack;

	/// <summary>
	/// Sets the death animator bool and destroys the hand 7 seconds later.
	/// </summary>
	public void Die()
	{
		_animator.SetBool("isDead", value: true);
		Object.Destroy(base.gameObject, 7f);
	}

	public void DoHammer()
	{
		_attacking = true;
		_animator.SetTrigger("doHammer");
		this.OnStartedAttack?.Invoke(this, arg2: true);
	}

	public void DoBoulder()
	{
		_attacking = true;
		_animator.SetTrigger("doBoulder");
		this.OnStartedAttack?.Invoke(this, arg2: true);
		// Mirrors the hand toward the player: hand at x=5 with the player at x=2 gives sign 1 and
		// normal scale, with the player at x=8 it gives -1; OnAnimationBoulderDone restores scale
		// 1.
		float facingSign = Mathf.Sign(base.transform.position.x - _player.transform.position.x);
		base.transform.localScale = new Vector3(facingSign, 1f, 1f);
	}

	public void DoChangeStage2()
	{
		_isStage2 = true;
		_animator.SetBool("isStage2", value: true);
		_headStage2.SetActive(value: true);
	}

	/// <summary>
	/// Brings the stage-2 head back 2 seconds after it is hidden for a throw.
	/// </summary>
	private IEnumerator CLateHeadRespawn()
	{
		yield return new WaitForSeconds(2f);
		_headStage2.SetActive(value: true);
	}

	private void OnSpawnAnimationOver()
	{
		_spawnAnimOver = true;
		// Delays the first attacks by a full cooldown: ending at t=3 allows a hammer after t=8 in
		// stage 1 (t=18 in stage 2) and a boulder after t=13.
		_hammerNextTime = Time.time + (_isStage2 ? _hammerCooldownS2 : _hammerCooldown);
		_boulderNextTime = Time.time + _boulderCooldown;
	}

	private void OnAnimationSpawnWaves()
	{
		Object.Instantiate(_wavePrefab, _waveSpawnLeft.position, Quaternion.identity, base.transform).Init(left: true);
		Object.Instantiate(_wavePrefab, _waveSpawnRight.position, Quaternion.identity, base.transform).Init(left: false);
	}

	public void OnAnimationAimHead()
	{
		// Stores the target now, so the boulder later flies to where the player was at aim time,
		// not at throw time.
		_boulderTargetPosition = _player.BehaviourRaycastTarget.position;
	}

	private void OnAnimationThrowHead()
	{
		_headStage2.SetActive(value: false);
		StartCoroutine(CLateHeadRespawn());
		// Parented to the hand's parent, so the hand's mirrored scale does not flip the boulder.
		Object.Instantiate(_boulderPrefab, _boulderSpawnPos.position, Quaternion.identity, base.transform.parent).Init(_boulderTargetPosition);
	}

	private void OnAnimationHammerDone()
	{
		// Clearing _attacking lets Update pick the next attack once a cooldown passes.
		_hammerNextTime = Time.time + (_isStage2 ? _hammerCooldownS2 : _hammerCooldown);
		_attacking = false;
		this.OnStartedAttack?.Invoke(this, arg2: false);
	}

	private void OnAnimationBoulderDone()
	{
		_boulderNextTime = Time.time + _boulderCooldown;
		_attacking = false;
		base.transform.localScale = new Vector3(1f, 1f, 1f);
		this.OnStartedAttack?.Invoke(this, arg2: false);
	}

	private void OnPlayerEnterZone(PlayerTrigger trigger, PlayerController player)
	{
		// Both zones share these handlers and are told apart by reference; the two checks are not
		// exclusive.
		if (trigger == _triggerZoneHammer)
		{
			_playerInHammerZone = true;
		}
		if (trigger == _triggerZoneBoulder)
		{
			_playerInBoulderZone = true;
		}
	}

	private void OnPlayerExitZone(PlayerTrigger trigger, PlayerController player)
	{
		if (trigger == _triggerZoneHammer)
		{
			_playerInHammerZone = false;
		}
		if (trigger == _triggerZoneBoulder)
		{
			_playerInBoulderZone = false;
		}
	}

	private void Awake()
	{
		_animator = GetComponent<Animator>();
		_player = Singleton<SceneController>.Instance.Player;
		_triggerZoneHammer.OnPlayerEnter += OnPlayerEnterZone;
		_triggerZoneHammer.OnPlayerExit += OnPlayerExitZone;
		_triggerZoneBoulder.OnPlayerEnter += OnPlayerEnterZone;
		_triggerZoneBoulder.OnPlayerExit += OnPlayerExitZone;
	}

	private void OnDestroy()
	{
		_triggerZoneHammer.OnPlayerEnter -= OnPlayerEnterZone;
		_triggerZoneHammer.OnPlayerExit -= OnPlayerExitZone;
		_triggerZoneBoulder.OnPlayerEnter -= OnPlayerEnterZone;
		_triggerZoneBoulder.OnPlayerExit -= OnPlayerExitZone;
	}

	private void Update()
	{
		if (!_spawnAnimOver || AttacksLocked || S2HeartUncovered || _attacking)
		{
			return;
		}
		// The hammer wins when both attacks are ready; the boulder is checked only in stage 2.
		if (_playerInHammerZone && Time.time > _hammerNextTime)
		{
			DoHammer();
		}
		else if (_isStage2 && _playerInBoulderZone && Time.time > _boulderNextTime)
		{
			DoBoulder();
		}
	}
}
