/// <summary>
/// The streaming boxes of one chunk scene around its content's BoundingBox, usually nested from
/// the inside out as Enable, Disable, Load and Unload: the scene loads when the player enters
/// LoadBox, turns on inside EnableBox, turns off outside DisableBox and unloads outside UnloadBox.
/// </summary>
[System.Serializable]
public struct SceneBounds
{
    public SceneBoundsBox BoundingBox;
    public SceneBoundsBox EnableBox;
    public SceneBoundsBox DisableBox;
    public SceneBoundsBox LoadBox;
    public SceneBoundsBox UnloadBox;
}
