/*
 * Marker asset that adds no fields or overrides to its base.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier PlayerCocoonRavenousOnUse", menuName = "Unit Modifiers/Player Cocoon Ravenous On Use")]
public class UnitModifierPlayerCocoonRavenousOnUse : UnitModifierBase
{
}
