/*
 * Tracks a kill-count activity. Once it starts, each counted unit death raises progress, and
 * reaching the serialized target ends it as a success. Player death, use of a save point or an
 * external abort end it as a failure. Start and stop both reset the count, and each does nothing
 * when the activity is already in that state. Listeners hear about it through the started,
 * progress and stop events. The static entry point can begin the activity outside gameplay by
 * first loading a fixed save slot and the root scene.
 */
using System;

public class PlayStationActivityManager : Singleton<PlayStationActivityManager>
{
    public event Action OnStarted;
    public event Action<bool> OnStop;
    public event Action<int> OnProgress;

    [UnityEngine.SerializeField]
    private int _targetKillCount = 30;

    private bool _tracking;
    private int _currentKillCount;
    private bool _activityEnabled;

    public int CurrentKillCount => _currentKillCount;
    public int TargetKillCount => _targetKillCount;


    public static void RunActivityFromAnywhere()
    {
        if (!UnityEngine.Application.isPlaying)
            return;

        // With no scene controller, gameplay isn't loaded, so the save named in saveSlot is
        // created if missing and selected, and the root scene is loaded before starting.
        if (Singleton<SceneController>.Instance == null)
        {
            string saveSlot = "Slot1_Rel";
            if (!SaveSystem.SavesHandler.CheckSaveExists(saveSlot))
                SaveSystem.SavesHandler.CreateNewSaveData(saveSlot);
            SaveSystem.SavesHandler.SaveName = saveSlot;

            UnityEngine.GameObject waiterGO = new UnityEngine.GameObject("GameSession waiter");
            var loader = waiterGO.AddComponent<SimpleLoadGameAndWaitForLoadComplete>();
            loader.LoadRootScene(() =>
            {
                // The manager should exist once the scene has loaded; if it doesn't, an error is
                // logged and the activity is not started.
                if (Singleton<PlayStationActivityManager>.Instance == null)
                {
                    UnityEngine.Debug.LogError("PlayStationActivityManager::RunActivityFromAnywhere() - after scene load, Instance is still null");
                    return;
                }
                Singleton<PlayStationActivityManager>.Instance.StartActivity();
            });
        }
        else
        {
            Singleton<PlayStationActivityManager>.Instance.StartActivity();
        }
    }

    public static void AbortActivityFromAnywhere()
    {
        PlayStationActivityManager instance = Singleton<PlayStationActivityManager>.Instance;
        if (instance != null)
        {
            instance.StopActivity(false);
        }
    }

    public void UnitDied()
    {
        if (!_tracking)
            return;
        // Kills made while the scene controller reports SaveRestricted are not counted.
        if (Singleton<SceneController>.Instance.SaveRestricted)
            return;

        _currentKillCount++;
        UnityEngine.Debug.Log("<color=yellow>PS activity progress: </color>" + _currentKillCount);
        OnProgress?.Invoke(_currentKillCount);

        // With the default target of 30, the 30th counted kill stops the activity with success.
        if (_currentKillCount >= _targetKillCount)
        {
            StopActivity(true);
        }
    }

    public void SavePointUsed()
    {
        StopActivity(false);
    }

    private void StartActivity()
    {
        if (_tracking)
            return;
        UnityEngine.Debug.Log("<color=yellow>Starting PS activity</color>");
        _tracking = true;
        _currentKillCount = 0;
        OnStarted?.Invoke();
    }

    private void StopActivity(bool success)
    {
        if (!_tracking)
            return;
        UnityEngine.Debug.Log("<color=yellow>Stopping PS activity</color>; Success: " + success);

        _tracking = false;
        _currentKillCount = 0;
        OnStop?.Invoke(success);
    }

    private void OnPlayerDeath(PlayerController player)
    {
        StopActivity(false);
    }


    private void Awake()
    {
        RegisterSingleton(this);
    }

    private void Start()
    {
        Singleton<SceneController>.Instance.OnPlayerDeathCallback += OnPlayerDeath;
    }

    private void OnDestroy()
    {
        Singleton<SceneController>.Instance.OnPlayerDeathCallback -= OnPlayerDeath;
        ResetInstance();
    }
}
