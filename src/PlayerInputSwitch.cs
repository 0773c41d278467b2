/// <summary>
/// Adds nothing to PlayerInputBase; all behaviour is inherited.
/// </summary>
public class PlayerInputSwitch : PlayerInputBase
{
}
