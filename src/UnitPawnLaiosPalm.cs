/// <summary>
/// Airborne pawn type for the palm, adding no members to UnitPawnAirborne.
/// </summary>
public class UnitPawnLaiosPalm : UnitPawnAirborne
{
}
