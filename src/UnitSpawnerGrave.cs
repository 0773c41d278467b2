using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Grave left by a dead unit: an inactive child of the unit that the unit's pawn switches on after
/// its death animation. While active it is listed in UnitsHandler, so revive rays (a priest's, or
/// the player's spell) can raise a unit from it and detonate rays can blow it up. It spawns
/// nothing by itself. Raising consumes it: the new unit, hostile or friendly, takes the dead
/// unit's shading, and the dead body (listening to OnGraveSpawned) bursts and goes away.
/// </summary>
public class UnitSpawnerGrave : UnitSpawner
{
    /// <summary>
    /// Raised when a unit has been raised from this grave.
    /// </summary>
    public event Action<UnitSpawnerGrave> OnGraveSpawned;
    /// <summary>
    /// Raised when the grave is destroyed without raising anything.
    /// </summary>
    public event Action<UnitSpawnerGrave> OnGraveDestroyed;

    /// <summary>
    /// Shading for the raised unit; the dead unit's pawn keeps it equal to its own shading.
    /// </summary>
    public ShadingSettingsSO.EShadingChoice SpawnShading;

    /// <summary>
    /// Raised on the player's side. The base spawner's prefab is the hostile one.
    /// </summary>
    [SerializeField] private UnitController _friendlyUnitPrefab;

    /// <summary>
    /// A raised unit is never brought back by a rest.
    /// </summary>
    protected override bool RespawnsAfterRest => false;

    /// <summary>
    /// Raises a unit, friendly or hostile, once; a grave that is not active any more (already
    /// used, or not yet switched on) does nothing.
    /// </summary>
    public void Spawn(bool friendly)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        UnitPawnSpawnerSettings settings = _spawnerSettings;
        settings.Shading = SpawnShading;

        // The unit stands on its own, in the grave's scene: the grave and the dead body it belongs
        // to go away now.
        UnitController unit = SpawnUnit(friendly ? _friendlyUnitPrefab : _unitPrefab, null, settings);
        if (unit == null)
        {
            return;
        }
        SceneManager.MoveGameObjectToScene(unit.gameObject, gameObject.scene);

        gameObject.SetActive(false);
        OnGraveSpawned?.Invoke(this);
    }

    /// <summary>
    /// Blows the grave up (a detonate ray calls this when it arrives): the dead body listening to
    /// OnGraveDestroyed goes away with it.
    /// </summary>
    public void DestroyGrave()
    {
        gameObject.SetActive(false);
        OnGraveDestroyed?.Invoke(this);
        Destroy(gameObject);
    }

    #region MonoBehaviour

    /// <summary>
    /// Unlike a level spawner, a grave spawns only when a ray asks it to.
    /// </summary>
    protected override void Start()
    {
    }

    private void OnEnable()
    {
        Singleton<UnitsHandler>.Instance.RegisterGrave(this);
    }

    private void OnDisable()
    {
        UnitsHandler unitsHandler = Singleton<UnitsHandler>.Instance;
        if (unitsHandler != null)
        {
            unitsHandler.UnregisterGrave(this);
        }
    }

    #endregion
}
