/*
 * Keeps one SceneSetupInfo per usable database entry and steps each through a small state machine
 * once per frame from Update, with the player's 2D position as its only input. Start fills the
 * list. Update finds the player and calls UpdateScene on every entry. StartLoading, FinishLoading,
 * SetEnabled, StartUnloading and the Unloading case of UpdateScene change an entry's State. Async
 * loads and unloads are polled through the entry's LoadAsyncOperation, so each transition finishes
 * on a later frame. The public queries read the same list and treat Enabled and Disabled as
 * loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Streams the chunk scenes of the scene database around the player, each frame, by the boxes of
/// their SceneBounds: a chunk starts loading additively when the player enters its LoadBox, is
/// enabled inside its EnableBox, disabled outside its DisableBox and unloaded outside its
/// UnloadBox. A loaded chunk's AdditiveSceneController also loads its functional scene.
/// </summary>
public class SceneStreamerController : Singleton<SceneStreamerController>
{
    /// <summary>
    /// Entries are never removed here; their State fields carry all streaming progress from one
    /// frame to the next.
    /// </summary>
    private readonly List<SceneSetupInfo> _scenes = new List<SceneSetupInfo>();
    /// <summary>
    /// Found lazily in Update. While it is null, no point is passed: pending loads and unloads
    /// still finish, but no chunk changes box state.
    /// </summary>
    private PlayerController _player;

    /// <summary>
    /// True while any chunk is loading or unloading, or a loaded chunk's functional scene is still
    /// loading.
    /// </summary>
    public bool LoadingInProgress
    {
        get
        {
            for (int i = 0; i < _scenes.Count; i++)
            {
                // A loaded chunk counts until its controller reports FunctionalSceneLoaded. A
                // Failed entry never counts.
                if (_scenes[i].State == EAdditiveSceneState.Loading || _scenes[i].State == EAdditiveSceneState.Unloading
                    || IsLoaded(_scenes[i]) && _scenes[i].SceneController != null && !_scenes[i].SceneController.FunctionalSceneLoaded)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// The loaded collision chunk whose bounding box holds the point, or null.
    /// </summary>
    public AdditiveSceneController GetSceneAtPoint(Vector3 point)
    {
        for (int i = 0; i < _scenes.Count; i++)
        {
            SceneSetupInfo setup = _scenes[i];
            // Returns the first match in list order, so where bounding boxes overlap the earlier
            // database entry wins. The Vector3 is converted to Vector2, which drops z.
            if (IsLoaded(setup) && setup.SceneController != null && setup.SceneInfo.IsCollision
                && setup.SceneInfo.SceneBounds.BoundingBox.Contains(point))
            {
                return setup.SceneController;
            }
        }
        return null;
    }

    /// <summary>
    /// The controllers of every loaded chunk, enabled or not.
    /// </summary>
    public List<AdditiveSceneController> GetActiveSceneControllers()
    {
        // A new list is built on each call, so callers can keep or change it without touching the
        // streamer's entries.
        List<AdditiveSceneController> controllers = new List<AdditiveSceneController>();
        for (int i = 0; i < _scenes.Count; i++)
        {
            if (IsLoaded(_scenes[i]) && _scenes[i].SceneController != null)
            {
                controllers.Add(_scenes[i].SceneController);
            }
        }
        return controllers;
    }

    /// <summary>
    /// Unloads the loaded chunks marked IsToForceReload; streaming loads them fresh again while
    /// the player is in their LoadBox.
    /// </summary>
    public void UnloadScenesForReload()
    {
        for (int i = 0; i < _scenes.Count; i++)
        {
            // Only Enabled or Disabled entries qualify; an entry that is still Loading finishes
            // its load as usual.
            if (IsLoaded(_scenes[i]) && _scenes[i].SceneInfo.IsToForceReload)
            {
                StartUnloading(_scenes[i]);
            }
        }
    }

    private static bool IsLoaded(SceneSetupInfo setup)
    {
        // Loading, Unloading and Failed entries do not count as loaded.
        return setup.State == EAdditiveSceneState.Enabled || setup.State == EAdditiveSceneState.Disabled;
    }

    private void UpdateScene(SceneSetupInfo setup, bool hasPoint, Vector2 point)
    {
        SceneBounds bounds = setup.SceneInfo.SceneBounds;

        // Most cases move an entry by one step per frame. For example, a chunk whose load has just
        // finished is unloaded at the earliest on the next frame.
        switch (setup.State)
        {
            case EAdditiveSceneState.NotLoaded:
                if (hasPoint && bounds.LoadBox.Contains(point))
                {
                    StartLoading(setup);
                }
                break;

            case EAdditiveSceneState.Loading:
                // A null operation counts as done, so the entry cannot stay in Loading. Whether to
                // enable is decided from where the player is when the load ends. A player who has
                // left EnableBox by then gets a Disabled chunk.
                if (setup.LoadAsyncOperation == null || setup.LoadAsyncOperation.isDone)
                {
                    FinishLoading(setup, hasPoint && bounds.EnableBox.Contains(point));
                }
                break;

            case EAdditiveSceneState.Disabled:
                if (!hasPoint)
                {
                    break;
                }
                // EnableBox is checked first, so a point inside it enables the chunk even if the
                // boxes are not nested. Between EnableBox and UnloadBox the chunk stays disabled.
                if (bounds.EnableBox.Contains(point))
                {
                    SetEnabled(setup, true);
                }
                else if (!bounds.UnloadBox.Contains(point))
                {
                    StartUnloading(setup);
                }
                break;

            case EAdditiveSceneState.Enabled:
                if (!hasPoint)
                {
                    break;
                }
                // Leaving DisableBox always disables first. If the point is also outside UnloadBox
                // in the same frame, unloading starts at once instead of waiting a frame in
                // Disabled.
                if (!bounds.DisableBox.Contains(point))
                {
                    SetEnabled(setup, false);
                    if (!bounds.UnloadBox.Contains(point))
                    {
                        StartUnloading(setup);
                    }
                }
                break;

            case EAdditiveSceneState.Unloading:
                if (setup.LoadAsyncOperation == null || setup.LoadAsyncOperation.isDone)
                {
                    // SceneObj goes back to the default Scene, so later IsValid checks find no
                    // scene. The controller was already cleared in StartUnloading.
                    setup.LoadAsyncOperation = null;
                    setup.SceneObj = default(Scene);
                    setup.State = EAdditiveSceneState.NotLoaded;
                }
                break;
        }
    }

    private void StartLoading(SceneSetupInfo setup)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(setup.SceneInfo.SceneName, LoadSceneMode.Additive);
        // LoadSceneAsync gives null when the scene cannot be loaded. UpdateScene has no Failed
        // case, so the entry is skipped from then on.
        if (operation == null)
        {
            Debug.LogError("SceneStreamerController::StartLoading() - scene <" + setup.SceneInfo.SceneName + "> could not be loaded; it is no longer streamed");
            setup.State = EAdditiveSceneState.Failed;
            return;
        }

        setup.LoadAsyncOperation = operation;
        setup.State = EAdditiveSceneState.Loading;
    }

    private void FinishLoading(SceneSetupInfo setup, bool enable)
    {
        setup.LoadAsyncOperation = null;

        Scene scene = SceneManager.GetSceneByName(setup.SceneInfo.SceneName);
        if (!scene.IsValid() || !scene.isLoaded)
        {
            // Unloaded by someone else before it finished; streaming starts over.
            setup.State = EAdditiveSceneState.NotLoaded;
            return;
        }

        setup.SceneObj = scene;
        // Starting the functional scene load here keeps LoadingInProgress true until the
        // controller reports it loaded.
        setup.SceneController = FindSceneController(scene);
        if (setup.SceneController == null)
        {
            Debug.LogWarning("SceneStreamerController::FinishLoading() - scene <" + scene.name + "> has no AdditiveSceneController");
        }
        else
        {
            setup.SceneController.LoadFunctionalScene();
        }

        SetEnabled(setup, enable);
    }

    private static AdditiveSceneController FindSceneController(Scene scene)
    {
        GameObject[] roots = scene.GetRootGameObjects();
        for (int i = 0; i < roots.Length; i++)
        {
            // includeInactive is true, so a controller under a disabled object is still found. The
            // first root in order that has one wins.
            AdditiveSceneController controller = roots[i].GetComponentInChildren<AdditiveSceneController>(true);
            if (controller != null)
            {
                return controller;
            }
        }
        return null;
    }

    private static void SetEnabled(SceneSetupInfo setup, bool value)
    {
        // With a controller, enabling is left to it. Otherwise every root object of the scene is
        // toggled directly.
        if (setup.SceneController != null)
        {
            setup.SceneController.SetSceneEnabled(value);
        }
        else if (setup.SceneObj.isLoaded)
        {
            GameObject[] roots = setup.SceneObj.GetRootGameObjects();
            for (int i = 0; i < roots.Length; i++)
            {
                roots[i].SetActive(value);
            }
        }

        // State is set even when neither branch ran, so the entry's state follows the request.
        setup.State = value ? EAdditiveSceneState.Enabled : EAdditiveSceneState.Disabled;
    }

    private static void StartUnloading(SceneSetupInfo setup)
    {
        AdditiveSceneController controller = setup.SceneController;
        string functionalName = setup.SceneInfo.SceneNameFunctional;
        // The controller's own unload is used when its functional scene exists. Otherwise the
        // scene is looked up by name.
        if (controller != null && controller.FunctionalScene.IsValid())
        {
            controller.UnloadFunctionalScene();
        }
        else if (!string.IsNullOrEmpty(functionalName))
        {
            // The functional scene may still be on its way in; it must not stay behind.
            Scene functionalScene = SceneManager.GetSceneByName(functionalName);
            if (functionalScene.IsValid())
            {
                SceneManager.UnloadSceneAsync(functionalScene);
            }
        }

        // An invalid SceneObj gives a null operation, which the Unloading case treats as finished,
        // so the entry returns to NotLoaded on the next update.
        setup.LoadAsyncOperation = setup.SceneObj.IsValid() ? SceneManager.UnloadSceneAsync(setup.SceneObj) : null;
        setup.SceneController = null;
        setup.State = EAdditiveSceneState.Unloading;
    }

    private void Awake()
    {
        RegisterSingleton(this);
    }

    private void Start()
    {
        // Without either database the list stays empty, and each Update then only looks for the
        // player.
        SceneDatabaseSO database = AssetDatabaseSO.Instance != null ? AssetDatabaseSO.Instance.SceneDatabase : null;
        if (database == null)
        {
            Debug.LogError("SceneStreamerController::Start() - no scene database");
            return;
        }

        SceneDatabaseSO.SceneInfo[] sceneList = database.SceneList;
        for (int i = 0; i < sceneList.Length; i++)
        {
            // Null and platform-ignored entries are skipped, so positions in _scenes need not
            // match positions in the database.
            if (sceneList[i] == null || sceneList[i].GetShouldBeIgnoredOnThisPlatform())
            {
                continue;
            }

            SceneSetupInfo setup = new SceneSetupInfo();
            setup.SceneInfo = sceneList[i];
            setup.State = EAdditiveSceneState.NotLoaded;
            _scenes.Add(setup);
        }
    }

    private void Update()
    {
        if (_player == null)
        {
            // The search repeats every frame until a PlayerController exists.
            _player = FindObjectOfType<PlayerController>();
        }

        bool hasPoint = _player != null;
        Vector2 point = hasPoint ? (Vector2)_player.transform.position : Vector2.zero;

        for (int i = 0; i < _scenes.Count; i++)
        {
            UpdateScene(_scenes[i], hasPoint, point);
        }
    }

    private void OnDestroy()
    {
        ResetInstance();
    }
}
