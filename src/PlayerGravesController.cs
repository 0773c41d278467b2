/*
 * Keeps spawned grave objects in step with the active save's list of player graves. Start spawns
 * one grave per saved entry and then follows add and remove events from the world data. When a
 * grave reports that it was absorbed, the controller asks the world data to delete that entry. The
 * grave objects themselves are destroyed in DeleteGrave, which the remove handler calls.
 */
using System.Collections.Generic;
using SaveSystem;

public class PlayerGravesController : Singleton<PlayerGravesController>
{
    [UnityEngine.SerializeField]
    private PlayerGrave _gravePrefab;

    private List<PlayerGrave> _activeGraves = new List<PlayerGrave>();

    public void SpawnNewGrave(WorldData.PlayerGraveData graveData)
    {
        var newGrave = UnityEngine.Object.Instantiate(_gravePrefab, transform);
        newGrave.Init(graveData);
        newGrave.OnGraveAbsorbed += OnGraveConsumed;

        _activeGraves.Add(newGrave);
    }

    public void DeleteGrave(WorldData.PlayerGraveData graveData)
    {
        for (int i = 0; i < _activeGraves.Count; i++)
        {
            // Graves are matched, using ==, against the data they were initialised with.
            if (_activeGraves[i].GraveData == graveData)
            {
                PlayerGrave graveToDelete = _activeGraves[i];

                // The handler is unsubscribed before destroying the grave, so its absorbed event
                // no longer reaches this controller.
                graveToDelete.OnGraveAbsorbed -= OnGraveConsumed;

                _activeGraves.Remove(graveToDelete);
                UnityEngine.Object.Destroy(graveToDelete.gameObject);
            }
        }
    }

    public void DisableGraveSounds()
    {
        for (int i = 0; i < _activeGraves.Count; i++)
        {
            _activeGraves[i].DisableSound();
        }
    }

    private void OnNewGraveRegistered(WorldData.PlayerGraveData graveData)
    {
        SpawnNewGrave(graveData);
    }

    private void OnGraveRemoved(WorldData.PlayerGraveData graveData)
    {
        DeleteGrave(graveData);
    }

    private void OnGraveConsumed(PlayerGrave grave)
    {
        SaveSystem.SavesHandler.ActiveSave.WorldData.DeleteGrave(grave.GraveData);
    }


    private void Awake()
    {
        RegisterSingleton(this);
    }

    private void Start()
    {
        var graves = SavesHandler.ActiveSave.WorldData.PlayerGraves;
        for (int i = 0; i < graves.Count; i++)
        {
            SpawnNewGrave(graves[i]);
        }
        // Subscribing after the initial loop means existing graves are spawned once, from the
        // list, and not a second time from add events.
        SavesHandler.ActiveSave.WorldData.OnGraveAdded += OnNewGraveRegistered;
        SavesHandler.ActiveSave.WorldData.OnGraveRemoved += OnGraveRemoved;
    }

    private void OnDestroy()
    {
        SavesHandler.ActiveSave.WorldData.OnGraveAdded -= OnNewGraveRegistered;
        SavesHandler.ActiveSave.WorldData.OnGraveRemoved -= OnGraveRemoved;
    }
}
