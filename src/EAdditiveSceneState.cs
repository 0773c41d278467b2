/// <summary>
/// Where a streamed chunk scene is in its life: loaded scenes are either enabled (their objects
/// active) or disabled.
/// </summary>
public enum EAdditiveSceneState
{
    NotLoaded,
    Loading,
    Disabled,
    Enabled,
    Unloading,
    /// <summary>
    /// The scene could not be loaded; it is no longer streamed.
    /// </summary>
    Failed
}
