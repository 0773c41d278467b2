/*
 * Marker asset that adds no fields or overrides to its base.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier PlayerAirSlash3Available", menuName = "Unit Modifiers/Player Air Slash 3 Available")]
public class UnitModifierPlayerAirSlash3Available : UnitModifierBase
{
}
