/*
 * Marker with no data; PlayerModifierController counts active instances for IsDashChainActive.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier DashChain", menuName = "Unit Modifiers/Dash Chain")]
public class UnitModifierDashChain : UnitModifierBase
{

}
