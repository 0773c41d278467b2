using System;
using SaveSystem;
using UnityEngine;

/// <summary>
/// Level object that spawns one unit from its prefab, as a child at its own position, and watches
/// it. A unit with an ID that the save records as dead is not spawned: a permanent death keeps
/// the spawner off for good, any other death registers it with UnitsHandler as a dead spawner, so
/// resting at a save point (which clears those records) brings the unit back through Reactivate.
/// The same happens when the spawned unit dies in play, unless it is permanently dead.
/// </summary>
public class UnitSpawner : MonoBehaviour
{
    /// <summary>
    /// Raised for every unit this spawner creates, right after its settings are applied.
    /// </summary>
    public event Action<UnitSpawner, UnitController> OnUnitSpawned;
    /// <summary>
    /// Raised when the spawned unit dies (not when it is despawned).
    /// </summary>
    public event Action<UnitSpawner, UnitController> OnUnitDeath;

    [SerializeField] protected UnitController _unitPrefab;
    /// <summary>
    /// ID given to the spawned unit; its death is saved under this ID in the spawner's scene. An
    /// empty ID keeps no record.
    /// </summary>
    [SerializeField] protected string _unitID;
    /// <summary>
    /// A permanently dead unit never comes back, not even after a rest.
    /// </summary>
    [SerializeField] protected bool _permanentlyDead;
    [SerializeField] protected UnitPawnSpawnerSettings _spawnerSettings;

    protected UnitController _spawnedUnit;
    protected bool _unitDead;

    private bool _started;
    private bool _registeredDead;

    /// <summary>
    /// Whether a death registers this spawner with UnitsHandler so that a rest respawns the unit.
    /// </summary>
    protected virtual bool RespawnsAfterRest => !_permanentlyDead;

    /// <summary>
    /// Called by UnitsHandler on a rest for a unit that is still alive: the unit is removed and a
    /// fresh one takes its place, as if the level had just loaded.
    /// </summary>
    public virtual void DeSpawn()
    {
        if (_spawnedUnit == null)
        {
            Debug.LogWarning("UnitSpawner::DeSpawn() - trying to despawn when there's no unit!");
            return;
        }

        RemoveSpawnedUnit();
        SpawnUnit(_unitPrefab, transform, _spawnerSettings);
    }

    /// <summary>
    /// Called by UnitsHandler on a rest for a spawner whose unit died; UnitsHandler drops it from
    /// its dead list afterwards. The spawner comes back on and spawns a new unit.
    /// </summary>
    public void Reactivate()
    {
        _unitDead = false;
        _registeredDead = false;
        gameObject.SetActive(true);

        // Before its first Start the spawner spawns from Start; afterwards it has to do it here.
        if (_started && _spawnedUnit == null)
        {
            SpawnUnit(_unitPrefab, transform, _spawnerSettings);
        }
    }

    /// <summary>
    /// Creates the unit, hands it this spawner's ID and settings and starts watching its death.
    /// </summary>
    protected UnitController SpawnUnit(UnitController prefab, Transform parent, UnitPawnSpawnerSettings settings)
    {
        if (prefab == null)
        {
            Debug.LogError("UnitSpawner::SpawnUnit() - no unit prefab on " + gameObject.name);
            return null;
        }

        UnitController unit = Instantiate(prefab, transform.position, Quaternion.identity, parent);
        unit.ParentSpawner = this;
        unit.UnitID = _unitID;
        unit.PermanentlyDead = _permanentlyDead;
        unit.SetSpawnerSettings(settings);
        unit.OnDeathCallback += OnSpawnedUnitDeath;

        _spawnedUnit = unit;
        _unitDead = false;

        OnUnitSpawned?.Invoke(this, unit);
        return unit;
    }

    /// <summary>
    /// Destroys the live unit without counting it as a death.
    /// </summary>
    protected void RemoveSpawnedUnit()
    {
        if (_spawnedUnit == null)
        {
            return;
        }

        _spawnedUnit.OnDeathCallback -= OnSpawnedUnitDeath;
        Destroy(_spawnedUnit.gameObject);
        _spawnedUnit = null;
    }

    /// <summary>
    /// The unit saves its own death record (UnitController does it when it has an ID).
    /// </summary>
    private void OnSpawnedUnitDeath(UnitController unit)
    {
        unit.OnDeathCallback -= OnSpawnedUnitDeath;
        _spawnedUnit = null;
        _unitDead = true;

        OnUnitDeath?.Invoke(this, unit);

        if (RespawnsAfterRest)
        {
            RegisterDead();
        }
    }

    private void RegisterDead()
    {
        if (_registeredDead)
        {
            return;
        }

        _registeredDead = true;
        Singleton<UnitsHandler>.Instance.RegisterSpawnerDead(this);
    }

    /// <summary>
    /// True when the save holds a death for this spawner's unit ID; the spawner then turns itself
    /// off, and registers as dead unless the death is permanent.
    /// </summary>
    private bool ApplySavedDeath()
    {
        if (string.IsNullOrEmpty(_unitID))
        {
            return false;
        }

        if (!SavesHandler.ActiveSave.GetIsUnitDead(gameObject.scene, _unitID, out bool forever))
        {
            return false;
        }

        _unitDead = true;
        if (!forever && RespawnsAfterRest)
        {
            RegisterDead();
        }
        gameObject.SetActive(false);
        return true;
    }

    #region MonoBehaviour

    /// <summary>
    /// Spawning waits for Start, so that owners can subscribe to OnUnitSpawned in their Awake,
    /// even when they switch the spawner on there.
    /// </summary>
    protected virtual void Start()
    {
        _started = true;

        if (ApplySavedDeath())
        {
            return;
        }

        if (_spawnedUnit == null && !_unitDead)
        {
            SpawnUnit(_unitPrefab, transform, _spawnerSettings);
        }
    }

    protected virtual void OnDestroy()
    {
        if (_spawnedUnit != null)
        {
            _spawnedUnit.OnDeathCallback -= OnSpawnedUnitDeath;
        }

        if (_registeredDead)
        {
            UnitsHandler unitsHandler = Singleton<UnitsHandler>.Instance;
            if (unitsHandler != null)
            {
                unitsHandler.UnregisterSpawnerDead(this);
            }
        }
    }

    #endregion
}
