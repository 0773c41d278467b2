/// <summary>
/// Adds no members and behaves exactly like the base UnitController.
/// </summary>
public class UnitControllerBossSculptorChokranDash : UnitController
{
}
