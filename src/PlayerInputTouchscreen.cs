/// <summary>
/// Extends PlayerInputBase, adding only two private float fields, _horizontal and _vertical.
/// </summary>
public class PlayerInputTouchscreen : PlayerInputBase
{
    private float _horizontal, _vertical;
}
