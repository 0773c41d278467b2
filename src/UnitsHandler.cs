/*
 * Keeps the scene-wide registry of units: hostile and friendly lists, hostile units engaged with
 * the player, graves, dead spawners and cocoons waiting to come back, and capped lists of decoys
 * or friendly doppels and summoned UnitControllerEnemy24_BoyUnstable units. Units add and remove
 * themselves through the Register and Unregister pairs. For hostile units, registration also hooks
 * OnEngagedWithPlayer, so the engaged list follows each unit's events and every change broadcasts
 * the new count. Lookups are linear scans. ReactivateSpawnersDead first drops destroyed entries,
 * then reactivates and empties both dead lists. A player death kills every registered decoy or
 * friendly doppel.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitsHandler : Singleton<UnitsHandler>
{
    /// <summary>
    /// Cap checked after each registration; going over it kills the oldest entry at index 0.
    /// </summary>
    [SerializeField] private int _maximumDecoysOrFriendlyDoppelsCount = 3;
    [SerializeField] private int _maximumSummonedUnstableBoysCount = 3;
    
    public event System.Action<int> OnUnitsEngagedWithPlayerCountChanged;
    public event System.Action OnUnitRegisteredDead;

    /// <summary>
    /// These properties return ToArray copies, so callers can iterate them while units register or
    /// unregister.
    /// </summary>
    public UnitController[] ActiveUnits => _activeUnits.ToArray();
    public UnitController[] ActiveFriendlyUnits => _activeFriendlyUnits.ToArray();
    public UnitSpawnerGrave[] ActiveSpawnerGraves => _activeSpawnerGraves.ToArray();
    public UnitSpawner[] UnitSpawnersDead => _unitSpawnersDead.ToArray();
    public Cocoon[] CocoonsDead => _cocoonsDead.ToArray();

    public int ActiveFriendlyUnitsCount => _activeFriendlyUnits.Count;
    /// <summary>
    /// Counts only hostile units; TutorialController polls it until it reaches zero.
    /// </summary>
    public int EngagedUnits => _engagedUnits.Count;

    private SceneController _sceneController;
    
    private List<UnitController> _activeUnits = new List<UnitController>();
    /// <summary>
    /// Filled only by OnUnitEngagedWithPlayer, one Add or Remove per event.
    /// </summary>
    private List<UnitController> _engagedUnits = new List<UnitController>();

    private List<UnitController> _activeFriendlyUnits = new List<UnitController>();

    private List<UnitSpawnerGrave> _activeSpawnerGraves = new List<UnitSpawnerGrave>();

    private List<UnitSpawner> _unitSpawnersDead = new List<UnitSpawner>();
    private List<Cocoon> _cocoonsDead = new List<Cocoon>();

    private List<UnitControllerDoppelganger> _decoysAndFriendlyDoppels = new List<UnitControllerDoppelganger>();
    private List<UnitControllerEnemy24_BoyUnstable> _unstableBoys = new List<UnitControllerEnemy24_BoyUnstable>();


    /// <summary>
    /// The isFriendly flag picks the list and whether the engagement hook is added, so
    /// UnregisterUnit must be called with the same value.
    /// </summary>
    public void RegisterUnit(UnitController unit, bool isFriendly = false)
    {
        (!isFriendly ? _activeUnits : _activeFriendlyUnits).Add(unit);
        if (!isFriendly)
        {
            unit.OnEngagedWithPlayer += OnUnitEngagedWithPlayer;
        }
    }
    
    /// <summary>
    /// A missing unit only logs an error; Remove and the unsubscribe still run and do nothing
    /// harmful.
    /// </summary>
    public void UnregisterUnit(UnitController unit, bool isFriendly = false)
    {
        List<UnitController> units = !isFriendly ? _activeUnits : _activeFriendlyUnits;
        if(!units.Contains(unit))
            Debug.LogError($"ERR: Unit <{unit.gameObject.name}> not in list");

        units.Remove(unit);
        if (!isFriendly)
        {
            unit.OnEngagedWithPlayer -= OnUnitEngagedWithPlayer;
        }
    }

    /// <summary>
    /// Returns the first unit in list order whose UnitID matches. If none matches, it logs a
    /// warning and returns null.
    /// </summary>
    public UnitController FindUnit(string unitID, bool isFriendly = false)
    {
        List<UnitController> units = !isFriendly ? _activeUnits : _activeFriendlyUnits;
        for (int i = 0; i < units.Count; i++)
        {
            if(units[i].UnitID == unitID)
                return units[i];
        }

        Debug.LogWarning("Couldn't find active unit.");
        return null;
    }

    /// <summary>
    /// An empty list returns null with distance left at Infinity. The strict "&lt;" keeps the
    /// earlier unit when two are the same distance away.
    /// </summary>
    public UnitController GetClosestActive(Vector2 pos, out float distance, bool friendly = false)
    {
        UnitController closest = null;
        distance = Mathf.Infinity;
        float curDistance;
        List<UnitController> units = !friendly ? _activeUnits : _activeFriendlyUnits;
        for (int i = 0; i < units.Count; i++)
        {
            curDistance = Vector2.Distance(units[i].transform.position, pos);
            if (curDistance < distance)
            {
                distance = curDistance;
                closest = units[i];
            }
        }
        return closest;
    }
    

    /// <summary>
    /// Only this UnitSpawner overload raises OnUnitRegisteredDead; the Cocoon overload just adds to
    /// its list.
    /// </summary>
    public void RegisterSpawnerDead(UnitSpawner spawner)
    {
        _unitSpawnersDead.Add(spawner);
        OnUnitRegisteredDead?.Invoke();
    }
    public void RegisterSpawnerDead(Cocoon cocoon) => _cocoonsDead.Add(cocoon);

    public void UnregisterSpawnerDead(UnitSpawner spawner) => _unitSpawnersDead.Remove(spawner);
    public void UnregisterSpawnerDead(Cocoon cocoon) => _cocoonsDead.Remove(cocoon);
    
    /// <summary>
    /// Loops over a snapshot so it stays valid if a DeSpawn unregisters units from _activeUnits. A
    /// unit with both a parent cocoon and a parent spawner despawns both.
    /// </summary>
    public void RespawnAliveUnits()
    {
        foreach (var unit in _activeUnits.ToArray())
        {
            if(unit.ParentCocoon != null)
                unit.ParentCocoon.DeSpawn();
            if(unit.ParentSpawner != null)
                unit.ParentSpawner.DeSpawn();
        }
    }
    
    /// <summary>
    /// Walks backward so RemoveAt never skips an entry. Unity's null check also catches destroyed
    /// objects. For example, [A, null, B, null] removes 2 and warns with that count, leaving [A,
    /// B].
    /// </summary>
    public void ReactivateSpawnersDead()
    {
        int nullCount = 0;
        for(int i = _unitSpawnersDead.Count - 1; i >= 0; i--)
        {
            if(_unitSpawnersDead[i] == null)
            {
                nullCount++;
                _unitSpawnersDead.RemoveAt(i);
            }
        }

        if (nullCount > 0)
        {
            Debug.LogWarning("<color=red>UnitsHandler::ReactivateSpawnersDead() - Removed NULL spawners: </color>"+nullCount);
        }

        nullCount = 0;
        for(int i = _cocoonsDead.Count - 1; i >= 0; i--)
        {
            if(_cocoonsDead[i] == null)
            {
                nullCount++;
                _cocoonsDead.RemoveAt(i);
            }
        }

        if (nullCount > 0)
        {
            Debug.LogWarning("<color=red>UnitsHandler::ReactivateSpawnersDead() - Removed NULL cocoons: </color>"+nullCount);
        }
        
        // Removing from the end each time empties the list as each spawner is reactivated, so one
        // call handles every entry exactly once.
        for(int i = _unitSpawnersDead.Count-1; i >= 0 ; i--)
        {
            _unitSpawnersDead[i].Reactivate();
            _unitSpawnersDead.RemoveAt(i);
        }
        for(int i = _cocoonsDead.Count - 1 ; i >= 0; i--)
        {
            _cocoonsDead[i].Reactivate();
            _cocoonsDead.RemoveAt(i);
        }
    }

    public void RegisterGrave(UnitSpawnerGrave grave)
    {
        _activeSpawnerGraves.Add(grave);
    }
    public void UnregisterGrave(UnitSpawnerGrave grave)
    {
        _activeSpawnerGraves.Remove(grave);
    }

    /// <summary>
    /// Returns null and Infinity when no graves are registered; on equal distances the earlier
    /// grave wins.
    /// </summary>
    public UnitSpawnerGrave FindNearestGrave(Vector2 sourcePos, out float closestDistance)
    {
        UnitSpawnerGrave closestGrave = null;
        closestDistance = Mathf.Infinity;

        for (int i = 0; i < _activeSpawnerGraves.Count; i++)
        {
            UnitSpawnerGrave grave = _activeSpawnerGraves[i];
            float distance = Vector2.Distance(sourcePos, grave.transform.position);
            if (distance < closestDistance)
            {
                closestDistance = distance;
                closestGrave = grave;
            }
        }

        return closestGrave;
    }

    [ContextMenu("Start All Behaviours")]
    public void StartAllBehaviours()
    {
        // Combines the two lists in a new list, leaving both registries unchanged.
        List<UnitController> units = new List<UnitController>(_activeUnits);
        units.AddRange(_activeFriendlyUnits);

        for (int i = 0; i < units.Count; i++)
        {
            UnitController unit = units[i];
            // Skips null units, inactive objects and units without a behaviour instance.
            if(unit == null || !unit.gameObject.activeInHierarchy || unit.BehaviourInstance == null)
                continue;

            unit.SetBehaviourActive(true);
        }
    }
    
    [ContextMenu("Stop All Behaviours")]
    public void StopAllBehaviours()
    {
        List<UnitController> units = new List<UnitController>(_activeUnits);
        units.AddRange(_activeFriendlyUnits);

        for (int i = 0; i < units.Count; i++)
        {
            UnitController unit = units[i];
            // Only units without a behaviour instance are skipped here; inactive units are still
            // stopped.
            if(unit.BehaviourInstance == null)
                continue;
        
            unit.SetBehaviourActive(false);
        }
    }

    /// <summary>
    /// A duplicate is rejected with an error. With a cap of 3, the fourth registration makes Count
    /// 4 and kills the entry at index 0. The list is not trimmed here; entries leave only through
    /// UnregisterDecoyOrFriendlyDoppel.
    /// </summary>
    public void RegisterDecoyOrFriendlyDoppel(UnitControllerDoppelganger unit)
    {
        if (_decoysAndFriendlyDoppels.Contains(unit))
        {
            Debug.LogError("UnitsHandler::RegisterDecoyOrFriendlyDoppel() - already registered!");
            return;
        }
        _decoysAndFriendlyDoppels.Add(unit);
        if (_decoysAndFriendlyDoppels.Count > _maximumDecoysOrFriendlyDoppelsCount)
        {
            _decoysAndFriendlyDoppels[0].HealthEntity.Die();
        }
    }

    public void UnregisterDecoyOrFriendlyDoppel(UnitControllerDoppelganger unit)
    {
        if (!_decoysAndFriendlyDoppels.Contains(unit))
        {
            Debug.LogError("UnitsHandler::UnregisterDecoyOrFriendlyDoppel() - not registered!");
            return;
        }
        _decoysAndFriendlyDoppels.Remove(unit);
    }

    /// <summary>
    /// Same duplicate and cap rule as RegisterDecoyOrFriendlyDoppel, using
    /// _maximumSummonedUnstableBoysCount and removal through UnregisterSummonedUnstableBoy.
    /// </summary>
    public void RegisterSummonedUnstableBoy(UnitControllerEnemy24_BoyUnstable unit)
    {
        if (_unstableBoys.Contains(unit))
        {
            Debug.LogError("UnitsHandler::RegisterSummonedUnstableBoy() - already registered!");
            return;
        }
        _unstableBoys.Add(unit);
        if (_unstableBoys.Count > _maximumSummonedUnstableBoysCount)
        {
            _unstableBoys[0].HealthEntity.Die();
        }
    }

    public void UnregisterSummonedUnstableBoy(UnitControllerEnemy24_BoyUnstable unit)
    {
        if (!_unstableBoys.Contains(unit))
        {
            Debug.LogError("UnitsHandler::UnregisterSummonedUnstableBoy() - not registered!");
            return;
        }
        _unstableBoys.Remove(unit);
    }

    /// <summary>
    /// Raises the event after every change, so listeners get the count that results from this
    /// change.
    /// </summary>
    private void OnUnitEngagedWithPlayer(UnitController unit, bool isEngaged)
    {
        if (isEngaged)
        {
            _engagedUnits.Add(unit);
        }
        else
        {
            _engagedUnits.Remove(unit);
        }
        OnUnitsEngagedWithPlayerCountChanged?.Invoke(_engagedUnits.Count);
    }

    /// <summary>
    /// Iterates a copy so the loop stays valid if Die leads to an unregister that changes the list.
    /// </summary>
    private void OnPlayerDeath(PlayerController obj)
    {
        foreach (var doppel in _decoysAndFriendlyDoppels.ToArray())
        {
            doppel.HealthEntity.Die();
        }
    }

    #region MONOBEHAVIOUR

    private void Awake()
    {
        RegisterSingleton(this);
    }

    /// <summary>
    /// The scene controller is cached so OnDestroy can unsubscribe. Its Unity null check also skips
    /// a controller that has been destroyed or was never set because Start did not run.
    /// </summary>
    private void Start()
    {
        _sceneController = SceneController.Instance;
        _sceneController.OnPlayerDeathCallback += OnPlayerDeath;
    }

    private void OnDestroy()
    {
        if (_sceneController != null)
        {
            _sceneController.OnPlayerDeathCallback -= OnPlayerDeath;
        }
    }

    #endregion
}
