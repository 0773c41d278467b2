/*
 * Tentacle that waits _anticipationDuration after being enabled, then sets the animator's deployed
 * bool. Its finish handler may spawn an enemy before destroying the tentacle.
 */
using UnityEngine;

public class BossWandaTentacle : MonoBehaviour
{
	[SerializeField] private Animator _animator;
	[SerializeField] private float _anticipationDuration;

	[SerializeField] private UnitController _enemySpawnPrefab;
	[SerializeField] private Transform _enemySpawnPosition;
	[SerializeField] private SpriteRenderer _renderer;

    [Header("SFX")]
    [SerializeField] private string _deploySimpleSoundID;
    [SerializeField] private string _deployHardSoundID;

	private readonly string k_deployedAnimatorParameter = "deployed";

	private float _deployTime;
	private bool _shouldSpawnEnemy;
	private bool _isDeployed;

	private bool _isGarden;

	public void Init(Vector2 position, bool flipped, bool shouldSpawnEnemy, bool isGarden)
	{
		_isGarden = isGarden;
		transform.position = position;
		_shouldSpawnEnemy = shouldSpawnEnemy;
		if (flipped)
		{
			// Flipped tentacles, used for the top bound, are turned 180 degrees about z instead of
			// being mirrored by scale.
			transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);
		}
	}

	private void OnAnimationCallbackFinished()
	{
		if (_shouldSpawnEnemy)
		{
			Vector3 spawnPos = _enemySpawnPosition.position;
			spawnPos.z = -1.0f;
			// The enemy is parented to the tentacle's parent so that it outlives the Destroy
			// below.
			UnitController enemy = Instantiate(_enemySpawnPrefab, spawnPos, Quaternion.identity, transform.parent);
			enemy.UnitPawn.ApplyShading(ShadingSettingsSO.EShadingChoice.Depths, 0.1f);
		}
		Destroy(gameObject);
	}

    private void OnAnimationCallbackSFXDeploy()
    {
        // Garden tentacles play the simple deploy sound and stage 1 tentacles play the hard one.
        AudioController.Play(_isGarden ? _deploySimpleSoundID : _deployHardSoundID, transform.position);
    }

    private void Awake()
	{
		// Flips the sprite horizontally with a 50% chance.
		_renderer.flipX = UnityEngine.Random.Range(0.0f, 1.0f) < 0.5f;
	}

	private void OnEnable()
	{
		// OnEnable runs during Instantiate, before Init, so the anticipation timer starts when the
		// tentacle is created.
		_deployTime = Time.time + _anticipationDuration;
	}

	private void Update()
	{
		// _isDeployed latches, so the animator bool is set only once.
		if (!_isDeployed && Time.time >= _deployTime)
		{
			_isDeployed = true;
			_animator.SetBool(k_deployedAnimatorParameter, true);
		}
	}
}
