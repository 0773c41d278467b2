using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Tracks a single additive scene from its database entry through async loading to the loaded Scene
/// and its controller.
/// </summary>
public class SceneSetupInfo
{
    /// <summary> Data to load </summary>
    public SceneDatabaseSO.SceneInfo SceneInfo;

    /// <summary> State of loading. </summary>
    public EAdditiveSceneState _state;
    /// <summary> Current loading process. </summary>
    public AsyncOperation LoadAsyncOperation;
    /// <summary> Facade function access. </summary>
    public AdditiveSceneController SceneController;
    /// <summary> Final loading result. </summary>
    public Scene SceneObj;

    /// <summary> Access to the loading state. </summary>
    public EAdditiveSceneState State 
    { 
        get { return _state; }
        set { _state = value; }
    }
}
