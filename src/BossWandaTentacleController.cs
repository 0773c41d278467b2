/*
 * Spawns boss tentacles at the player's current x, at either the top or the bottom arena bound.
 * Stage 1 uses a timer in Update, active while passive spawning is on, to fire single or triple
 * volleys. Stage 2 runs a garden coroutine that spawns a random number of tentacles and then
 * invokes the caller's callback. It also opens and removes the blocking tentacles that close the
 * arena.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class BossWandaTentacleController : MonoBehaviour
{
	[SerializeField] private BossWandaTentacle _tentaclePrefab;
	[SerializeField] private float _stage1ChanceTripleSpawn = 0.5f;
	[SerializeField] private float _spawnOffset = 0.64f;
	/// <summary>
	/// Minimum and maximum seconds between stage 1 volleys.
	/// </summary>
	[SerializeField] private Vector2 _stage1CooldownRange;
	[SerializeField] private float _stage1SingleEnemySpawnChance = 0.5f;
	/// <summary>
	/// Integer Random.Range excludes the maximum, so (3, 6) yields 3 to 5 tentacles.
	/// </summary>
	[SerializeField] private Vector2Int _stage2GardenTentacleAmountRandom;
	[SerializeField] private float _stage2GardenTimeInterval = 0.5f;
	[SerializeField, Space] private Transform _boundLT;
	[SerializeField] private Transform _boundRB;
	[SerializeField] private Animator[] _blockingTentacles;

	private readonly string k_blockingTentaclesDeployed = "deployed";

	public bool IsPassiveSpawnActive => _isPassiveSpawningActive;

	private bool _isPassiveSpawningActive;
	private PlayerController _player;
	private float _nextSpawnTime;

	private Coroutine _gardenCoroutine;
	private System.Action _onGardenCompleteCallback;

	public void SetPassiveSpawning(bool newState)
	{
		_isPassiveSpawningActive = newState;
		if (newState)
		{
			// Enabling schedules the first volley one random cooldown later, not at once.
			_nextSpawnTime = Time.time + Random.Range(_stage1CooldownRange.x, _stage1CooldownRange.y);
		}
	}

	public void EnableBlockingTentacles()
	{
		for (int i = 0; i < _blockingTentacles.Length; i++)
		{
			_blockingTentacles[i].gameObject.SetActive(true);
		}
	}

	public void DisableBlockingTentacles()
	{
		for (int i = 0; i < _blockingTentacles.Length; i++)
		{
			_blockingTentacles[i].SetBool(k_blockingTentaclesDeployed, false);
			// Each blocking tentacle has its deployed bool cleared and its object destroyed 5
			// seconds later.
			Destroy(_blockingTentacles[i].gameObject, 5.0f);
		}
		if (_gardenCoroutine is not null)
		{
			StopCoroutine(_gardenCoroutine);
			// An interrupted garden drops its callback without invoking it, unlike OnPlayerDeath.
			_onGardenCompleteCallback = null;
			_gardenCoroutine = null;
		}
	}

	public void StartWanda2Garden(System.Action onCompleteCallback)
	{
		_onGardenCompleteCallback = onCompleteCallback;
		_gardenCoroutine = StartCoroutine(CGardenAttack());
	}

	private IEnumerator CGardenAttack()
	{
		int count = Random.Range(_stage2GardenTentacleAmountRandom.x, _stage2GardenTentacleAmountRandom.y);
		for (int i = 0; i < count; i++)
		{
			SpawnTentacle(0.0f, false, true);
			// The callback fires after the last wait, so 4 tentacles at 0.5 s intervals finish
			// after 2 s.
			yield return new WaitForSeconds(_stage2GardenTimeInterval);
		}
		_onGardenCompleteCallback?.Invoke();
		_onGardenCompleteCallback = null;
		_gardenCoroutine = null;
	}

	private void SpawnTentacle(float offsetX, bool shouldSpawnEnemy, bool isGarden)
	{
		// A top tentacle is spawned flipped, since isUp doubles as the flipped argument.
		bool isUp = Random.Range(0.0f, 1.0f) < 0.5f;
		var posY = isUp ? _boundLT.position.y : _boundRB.position.y;
		Vector2 tentaclePos = new Vector2(_player.transform.position.x + offsetX, posY);
		var tentacle = Instantiate(_tentaclePrefab, transform);
		tentacle.Init(tentaclePos, isUp, shouldSpawnEnemy, isGarden);
	}

	private void SpawnTentaclesStage1()
	{
		bool tripleSpawn = Random.Range(0.0f, 1.0f) < _stage1ChanceTripleSpawn;
		int tentacleCount = tripleSpawn ? 3 : 1;
		// With a count of 3, i runs from -1 to 1, giving offsets of -0.64, 0 and 0.64 by default;
		// with a count of 1, only i = 0 runs.
		for (int i = -tentacleCount / 2; i < tentacleCount / 2 + 1; i++)
		{
			// Only a single spawn can carry an enemy, and it does so with
			// _stage1SingleEnemySpawnChance.
			bool spawnEnemy = !tripleSpawn && Random.Range(0.0f, 1.0f) < _stage1SingleEnemySpawnChance;
			SpawnTentacle(i * _spawnOffset, spawnEnemy, false);
		}
	}

	private void OnPlayerDeath(UnitController unit)
	{
		if (_gardenCoroutine is not null)
		{
			StopCoroutine(_gardenCoroutine);
			_gardenCoroutine = null;
		}
		// The callback is invoked even if no garden is running; it is null after a garden
		// completes normally.
		_onGardenCompleteCallback?.Invoke();
		_onGardenCompleteCallback = null;
	}

	private void Awake()
	{
		_player = SceneController.Instance.Player;
		_player.OnDeathCallback += OnPlayerDeath;
	}

	private void Update()
	{
		if (!_isPassiveSpawningActive)
		{
			return;
		}
		// The next time is rolled before spawning, so each volley is one random cooldown after the
		// previous one.
		if (Time.time > _nextSpawnTime)
		{
			_nextSpawnTime = Time.time + Random.Range(_stage1CooldownRange.x, _stage1CooldownRange.y);
			SpawnTentaclesStage1();
		}
	}
}
