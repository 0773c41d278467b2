/*
 * Marker asset that adds no fields or overrides to its base.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier Player Damage Projectiles", menuName = "Unit Modifiers/Player Damage Projectiles")]
public class UnitModifierPlayerDamageProjectiles : UnitModifierBase
{
}
