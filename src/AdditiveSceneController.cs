/*
 * Controls one streamed scene piece: its own root object and an optional "functional" scene that
 * is loaded additively beside it. Awake subscribes OnSceneLoaded to scene loads only when an
 * enabled SceneStreamerController exists; that handler captures the functional scene and applies
 * the current enabled flag to it. SetSceneEnabled stores the same flag, so the functional scene
 * gets the right state whether it arrives before or after the call. The context-menu methods build
 * the nested streaming boxes in SceneBounds and write them, with the other settings, to the scene
 * database.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AdditiveSceneController : MonoBehaviour
{
    [SerializeField]
    private string _functionalSceneName;
    [SerializeField]
    private bool _isCollision;
    [SerializeField]
    private bool _isToForceReload;
    [SerializeField]
    private SceneBounds _bounds;
    /// <summary>
    /// Per-side growth used by ExtrudeBounds; each of the four boxes grows by a larger multiple of
    /// it.
    /// </summary>
    [SerializeField]
    private Vector2 _extrudeAmount;

    public SceneBounds SceneBounds
    {
        get => _bounds;
        set => _bounds = value;
    }

    /// <summary>
    /// Stays the default struct until OnSceneLoaded assigns it, so IsValid() is false before the
    /// first matching load.
    /// </summary>
    private Scene _functionalScene;
    /// <summary>
    /// Last value given to SetSceneEnabled; OnSceneLoaded applies it to a functional scene that
    /// finishes loading later.
    /// </summary>
    private bool _enabled;

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this is true when no functional scene name is set, or
    /// when the captured scene is both valid and loaded.
    /// </summary>
    public bool FunctionalSceneLoaded => string.IsNullOrEmpty(_functionalSceneName) || _functionalScene.IsValid() && _functionalScene.isLoaded;

    public Scene FunctionalScene => _functionalScene;

    public void UnloadFunctionalScene()
    {
        if (_functionalScene.IsValid())
        {
            SceneManager.UnloadSceneAsync(_functionalScene);
        }
    }

    /// <summary>
    /// Starts an asynchronous additive load by name; the scene is only captured later, when
    /// OnSceneLoaded sees a scene with that name.
    /// </summary>
    public void LoadFunctionalScene()
    {
        if (!_functionalScene.isLoaded)
        {
            if (!string.IsNullOrEmpty(_functionalSceneName))
            {
                SceneManager.LoadSceneAsync(_functionalSceneName, LoadSceneMode.Additive);
            }
        }
        else
        {
            Debug.Log("LoadFunctionalScene: already loaded");
        }
    }

    /// <summary>
    /// Toggles this object and every root object of the functional scene, if one has been captured;
    /// the flag is kept for a scene that loads afterwards.
    /// </summary>
    public void SetSceneEnabled(bool value)
    {
        _enabled = value;

        gameObject.SetActive(value);

        if (_functionalScene.IsValid())
        {
            GameObject[] rootObjects = _functionalScene.GetRootGameObjects();

            foreach (var item in rootObjects)
            {
                item.SetActive(value);
            }
        }
    }

    /// <summary>
    /// Unloads the given scene by name, then the functional scene if one is valid; both unloads are
    /// asynchronous and are not awaited.
    /// </summary>
    public void UnloadScene(Scene thisSceneObj)
    {
        SceneManager.UnloadSceneAsync(thisSceneObj.name);

        UnloadFunctionalScene();
    }

    /// <summary>
    /// Editor tool that fits BoundingBox around the child renderers, including those on inactive
    /// objects.
    /// </summary>
    [ContextMenu("Calculate Bounding Box")]
    public void CalculateBoundingBox()
    {
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
        Bounds contentBounds;

        // With no renderers, the box is zero-sized and sits at this object's position.
        if (rendererComponents.Length == 0)
        {
            contentBounds = new Bounds(transform.position, Vector3.zero);
        }
        else
        {
            contentBounds = rendererComponents[0].bounds;
        }

        // The loop starts at index 1 because the box was seeded from renderer 0; later renderers
        // count only if their own GameObject is active.
        for (int i = 1; i < rendererComponents.Length; i++)
        {
            if (rendererComponents[i].gameObject.activeSelf)
            {
                contentBounds.Encapsulate(rendererComponents[i].bounds);
            }
        }

        _bounds.BoundingBox.center = contentBounds.center;
        _bounds.BoundingBox.size = contentBounds.size;
    }

    [ContextMenu("Align bounds to BoundingBox")]
    public void AlignBoundsToBoundingBox()
    {
        _bounds.EnableBox = _bounds.DisableBox = _bounds.LoadBox = _bounds.UnloadBox = _bounds.BoundingBox;
    }
    /// <summary>
    /// Grows the four boxes into nested rings around their current size. With an amount of (1, 2),
    /// EnableBox grows by 1 horizontally and 2 vertically on each side, DisableBox by 2 and 4,
    /// LoadBox by 3 and 6, and UnloadBox by 4 and 8. Each call adds again, so run it once, right
    /// after aligning the boxes.
    /// </summary>
    [ContextMenu("Extrude bounds")]
    public void ExtrudeBounds()
    {
        Vector2 extrude = _extrudeAmount;

        _bounds.EnableBox.min -= extrude;
        _bounds.EnableBox.max += extrude;

        _bounds.DisableBox.min -= extrude * 2;
        _bounds.DisableBox.max += extrude * 2;

        _bounds.LoadBox.min -= extrude * 3;
        _bounds.LoadBox.max += extrude * 3;

        _bounds.UnloadBox.min -= extrude * 4;
        _bounds.UnloadBox.max += extrude * 4;
    }

    /// <summary>
    /// Finds the loaded scene that holds this GameObject as a root object; an object nested under
    /// another root is not matched.
    /// </summary>
    public string GetSceneName()
    {
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene scene = SceneManager.GetSceneAt(i);

            if (scene.isLoaded)
            {
                GameObject[] rootObjects = scene.GetRootGameObjects();

                foreach (var item in rootObjects)
                {
                    if (item == this.gameObject)
                    {
                        return scene.name;
                    }
                }
            }
        }

        // Returned when no loaded scene lists this object as a root.
        return null;
    }

    /// <summary>
    /// Writes this piece's settings to the scene database under the name of its scene, marking the
    /// asset dirty when it updates an existing entry.
    /// </summary>
    [ContextMenu("Add-Update to SceneDB")]
    public void AddUpdateSceneDatabase()
    {
        string sceneName = GetSceneName();

        SceneDatabaseSO sceneDatabase = AssetDatabaseSO.Instance.SceneDatabase;

        SceneDatabaseSO.SceneInfo existingSceneInfo = sceneDatabase.GetSceneInfo(sceneName);

        if (existingSceneInfo != null)
        {
            existingSceneInfo.SceneBounds = _bounds;

            existingSceneInfo.SceneNameFunctional = _functionalSceneName;
            existingSceneInfo.IsCollision = _isCollision;
            existingSceneInfo.IsToForceReload = _isToForceReload;

            sceneDatabase.SetDirty();
        }
        else
        {
            // A new entry receives only the name, the functional scene name and the bounds.
            sceneDatabase.AddScene(sceneName, _functionalSceneName, _bounds);
        }
    }

    /// <summary>
    /// Reacts only to the scene whose name matches the functional scene name, storing it and giving
    /// its roots the current enabled state.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode loadMode)
    {
        if (scene.name == _functionalSceneName)
        {
            _functionalScene = scene;

            GameObject[] rootObjects = _functionalScene.GetRootGameObjects();

            foreach (var item in rootObjects)
            {
                item.SetActive(_enabled);
            }
        }
    }

    private void Awake()
    {
        if (Singleton<SceneStreamerController>.Instance != null && Singleton<SceneStreamerController>.Instance.enabled)
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnDrawGizmos()
    {
        _bounds.BoundingBox.DrawGizmos(Color.blue);
    }

    /// <summary>
    /// Shows all four streaming boxes in distinct colours while the object is selected; the blue
    /// bounding box is drawn at all times.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        _bounds.LoadBox.DrawGizmos(Color.yellow);
        _bounds.EnableBox.DrawGizmos(Color.green);
        _bounds.DisableBox.DrawGizmos(Color.gray);
        _bounds.UnloadBox.DrawGizmos(Color.red);
    }
}
