/*
 * Marker asset that adds no fields or overrides to its base.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier Player Dash Damages", menuName = "Unit Modifiers/Player Dash Damages")]
public class UnitModifierPlayerDashDamages : UnitModifierBase
{
}
