/*
 * Holds additive and multiplicative crit chance; the info text shows ChanceAdd as a signed
 * percent, so 0.15 reads +15 %.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier CritChance", menuName = "Unit Modifiers/Crit Chance")]
public class UnitModifierCritChance : UnitModifierBase
{
	public override string InfoScreenValue => $"<nobr>{(ChanceAdd * 100.0f).ToString("+0;-#")} %</nobr>";

	public float ChanceAdd;
	public float ChanceMultiplier = 1.0f;
}
