/*
 * Marker with no data; PlayerModifierController counts active instances for DeathNoPenalties.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier DeathNoPenalties", menuName = "Unit Modifiers/Death No Penalties")]
public class UnitModifierDeathNoPenalties : UnitModifierBase
{
}
