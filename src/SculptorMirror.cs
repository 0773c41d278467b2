using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using ClockStone;


/// <summary>
/// A mirror that spawns enemies on a cycle. It breaks instead of dying when its health runs out and
/// returns to Nominal once healed.
/// </summary>
public class SculptorMirror : MonoBehaviour
{
    public enum EMirrorState
    {
        Nominal,
        Broken,
        Repairing,
        Inactive
    }

    [Serializable]
    public struct SpawnSetting
    {
        public GameObject Prefab;
        public float Cooldown;
    }

    public event Action<SculptorMirror, EMirrorState> OnMirrorChangedState;



    [SerializeField]
    private EMirrorState _startingState;
    [SerializeField]
    private HealthEntity _healthEntity;
    [SerializeField]
    private Collider2D _damageReceiverCollider;

    [SerializeField]
    private SpriteRenderer _spriteRenderer;
    [SerializeField]
    private SpritesheetController _spriteSheetController;
    [SerializeField]
    private Sprite _brokenSprite;
    [SerializeField]
    private Sprite _inactiveSprite;

    [SerializeField]
    private Transform _theFirstOnePosition;

    [Space]
    [SerializeField]
    private Vector2 _startDelayRange;

    [SerializeField]
    private SpawnSetting[] _spawnSettings;
    [SerializeField]
    private bool _breakOnStage2;


    [Header("FX")]
    [SerializeField]
    private string _spawnSoundID;
    [SerializeField]
    private GameObject _spawnFx;
    [SerializeField]
    private string[] _healSoundID;
    [SerializeField]
    private GameObject _healingFX;

    [SerializeField]
    private string _breakSoundID;



    /// <summary>
    /// Awake switches to Inactive before Activate applies _startingState.
    /// </summary>
    private EMirrorState _currentState = EMirrorState.Inactive;
    public EMirrorState CurrentState => _currentState;


    private List<UnitController> _activeUnits = new List<UnitController>();

    private Coroutine _spawnCycleCoroutine;
    private Coroutine _spawnSingleCoroutine;

    private SculptorProjectilePack _activeProjectilePack;
    private List<AudioObject> _healSounds = new List<AudioObject>();


    public Transform TheFirstOnePosition => _theFirstOnePosition;
    public Vector2 WandaJumpLimitsX { get; set; }
    public bool ShouldBreakOnStage2 => _breakOnStage2;


    public void Spawn(GameObject prefab)
    {
        _spawnSingleCoroutine = StartCoroutine(ISingleSpawn(prefab));
    }

    /// <summary>
    /// Emptying the list ends a running spawn cycle at its next loop and stops new cycles from
    /// starting on Nominal.
    /// </summary>
    public void ClearSpawnList()
    {
        _spawnSettings = new SpawnSetting[0];
    }

    public void Activate()
    {
        SwitchState(_startingState);

        _damageReceiverCollider.enabled = true;
        _healthEntity.SpawnHealthbar();
    }

    public void SwitchState(EMirrorState newState)
    {
        if (newState == EMirrorState.Nominal)
        {
            _spriteSheetController.enabled = true;
            _damageReceiverCollider.enabled = true;

            // Stop healing in case it was healing, just in case
            _healingFX.SetActive(false);
            for (int i = 0; i < _healSounds.Count; i++)
            {
                _healSounds[i].Stop();
            }
            _healSounds.Clear();

            if (_spawnCycleCoroutine == null
            && _spawnSettings.Length > 0) // in the first stage it has no attack
            {
                _spawnCycleCoroutine = StartCoroutine(ISpawnCycle());
            }
        }
        else if (newState == EMirrorState.Broken)
        {
            _spriteSheetController.enabled = false;
            _damageReceiverCollider.enabled = false;
            _spriteRenderer.sprite = _brokenSprite;
            // Broken mirrors keep 1 HP, so a heal returns them toward full instead of reviving a
            // dead entity.
            _healthEntity.SetHP(1);

            // Stop healing in case it was healing, just in case
            _healingFX.SetActive(false);
            for (int i = 0; i < _healSounds.Count; i++)
            {
                _healSounds[i].Stop();
            }
            _healSounds.Clear();

            if (_activeProjectilePack != null)
            {
                _activeProjectilePack.AbortSpawn();
            }

            // If the spawn cycle was still ongoing, abort it
            // It will be reaclculated once the mirror is out of its repair stage, to account for losses in unit cooldowns
            if (_spawnCycleCoroutine != null)
            {
                StopCoroutine(_spawnCycleCoroutine);
                _spawnCycleCoroutine = null;
            }
            if (_spawnSingleCoroutine != null)
            {
                StopCoroutine(_spawnSingleCoroutine);
                _spawnSingleCoroutine = null;
            }
        }
        else if (newState == EMirrorState.Repairing)
        {
            // Nothing should be changed here, since the mirror should not be able to act but it should remain visible
            // Maintaining the broken sprite is just a safecheck in case Broken state does not affect this one
            _spriteRenderer.sprite = _brokenSprite;

            _spriteSheetController.enabled = false;
            _damageReceiverCollider.enabled = false;

            _healingFX.SetActive(true);
            for (int i = 0; i < _healSounds.Count; i++)
            {
                _healSounds[i].Stop();
            }
            _healSounds.Clear();

            for (int i = 0; i < _healSoundID.Length; i++)
            {
                // Handles are kept so any later state change can stop the looping heal sounds.
                _healSounds.Add(AudioController.Play(_healSoundID[i], transform));
            }
        }
        else if (newState == EMirrorState.Inactive)
        {
            _spriteSheetController.enabled = false;
            _spriteRenderer.sprite = _inactiveSprite;

            _healingFX.SetActive(false);
            for (int i = 0; i < _healSounds.Count; i++)
            {
                _healSounds[i].Stop();
            }
            _healSounds.Clear();


            if (_activeProjectilePack != null)
            {
                _activeProjectilePack.AbortSpawn();
            }

            // If the spawn cycle was still ongoing, abort it
            // It will be reaclculated once the mirror is out of its repair stage, to account for losses in unit cooldowns
            if (_spawnCycleCoroutine != null)
            {
                StopCoroutine(_spawnCycleCoroutine);
                _spawnCycleCoroutine = null;
            }
            if (_spawnSingleCoroutine != null)
            {
                StopCoroutine(_spawnSingleCoroutine);
                _spawnSingleCoroutine = null;
            }
        }

        _currentState = newState;
        OnMirrorChangedState?.Invoke(this, newState);
    }


    // Broken state absorbs damage but does not substract it
    // Repairing state absorbs healing and adds it, so transition to nominal will be automatically set by HealthEntity
    // Inactive absoerbs nothing

    /// <summary>
    /// Attempts to take healing. Broken mirrors will keep hp = 1 until healed
    /// Returns whether or not this mirror is fully healed
    /// </summary>
    public bool TakeHeal(float amount)
    {
        // Full health is an exact comparison of CurrentHP and MaxHP, so the heal must reach MaxHP
        // exactly.
        _healthEntity.TakeHeal(amount);

        // Returns whether or not the mirror is fully healed and can exit thte repair stage
        return (_healthEntity.CurrentHP == _healthEntity.MaxHP);
    }


    public void KillUnits()
    {
        // No foreach to ensure the list is emptied, bc OnDeathCallback is not guaranteed to happen if the unit is already dead
        for (int i = _activeUnits.Count - 1; i >= 0; i--)
        {
            Debug.Log($"Trying to remove unit for mirror {gameObject.name} at index {i}");
            // Going backwards keeps the loop valid when the death callback removes the unit from
            // the list during the call.
            _activeUnits[i].HealthEntity.Die(0);
        }
    }

    public void HideHealthbar()
    {
        _damageReceiverCollider.enabled = false;
        _healthEntity.DestroyHealthbar();
    }


    #region COROUTINES

    private IEnumerator ISpawnCycle()
    {
        // A random start offset keeps mirrors that switch state together from spawning in step.
        float startDelayOffset = UnityEngine.Random.Range(_startDelayRange.x, _startDelayRange.y);
        yield return new WaitForSeconds(startDelayOffset);

        while (true)
        {
            if (_spawnSettings.Length == 0)
            {
                yield break;
            }

            SpawnSetting spawnSetting = _spawnSettings[UnityEngine.Random.Range(0, _spawnSettings.Length)];
            Spawn(spawnSetting.Prefab);
            yield return new WaitForSeconds(spawnSetting.Cooldown);
        }
    }

    private IEnumerator ISingleSpawn(GameObject prefab)
    {
        _spawnFx.SetActive(true);

        // The spawn effect plays 0.7 s in total before the unit appears, with the sound at 0.45 s.
        yield return new WaitForSeconds(0.45f);

        if (!string.IsNullOrEmpty(_spawnSoundID))
        {
            AudioController.Play(_spawnSoundID, transform.position);
        }

        yield return new WaitForSeconds(0.25f);

        Vector3 posTemp = transform.position;
        posTemp.z = -1f;

        // The unit is parented to the mirror, so destroying the mirror also destroys its units.
        GameObject unitGO = Instantiate(prefab, posTemp, Quaternion.identity, transform);

        UnitControllerBossSculptorWandaDash wandaJump = unitGO.GetComponent<UnitControllerBossSculptorWandaDash>();
        if (wandaJump != null)
        {
            wandaJump.SetJumpHorizontalLimits(WandaJumpLimitsX);
        }

        BossOC_Shadow ocShadow = unitGO.GetComponent<BossOC_Shadow>();
        if (ocShadow != null)
        {
            ocShadow.Init(SceneController.Instance.Player);
        }

        SculptorProjectilePack projectilePack = unitGO.GetComponent<SculptorProjectilePack>();
        if (projectilePack != null)
        {
            // Only the latest pack is tracked; a new pack replaces the reference to an older one.
            _activeProjectilePack = projectilePack;
            _activeProjectilePack.OnFinished += OnProjectilePackFinished;
        }

        UnitController unit = unitGO.GetComponent<UnitController>();
        if (unit != null)
        {
            _activeUnits.Add(unit);
            unit.OnDeathCallback += OnUnitDeath;
        }

        _spawnSingleCoroutine = null;
    }


    #endregion

    #region CALLBACKS

    private void OnMirrorDamagedEnough(HealthEntity healthEntity)
    {
        AudioController.Play(_breakSoundID, transform.position);

        SwitchState(EMirrorState.Broken);
    }

    private void OnProjectilePackFinished(SculptorProjectilePack pack)
    {
        pack.OnFinished -= OnProjectilePackFinished;
    }

    private void OnUnitDeath(UnitController unit)
    {
        unit.OnDeathCallback -= OnUnitDeath;
        _activeUnits.Remove(unit);
    }
    #endregion


    private void Awake()
    {
        SwitchState(EMirrorState.Inactive);
        // The health entity calls back here instead of dying, which is how the mirror breaks.
        _healthEntity.EnableBuddhaMode(OnMirrorDamagedEnough);

        _damageReceiverCollider.enabled = false;
    }

    private void OnDestroy()
    {
        _healthEntity.DisableBuddhaMode();
    }
}
