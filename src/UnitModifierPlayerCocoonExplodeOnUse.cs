/*
 * Marker asset that adds no fields or overrides to its base.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier PlayerCocoonExplodeOnUse", menuName = "Unit Modifiers/Player Cocoon Explode On Use")]
public class UnitModifierPlayerCocoonExplodeOnUse : UnitModifierBase
{
}
