/*
 * Holds spell and buff cost multipliers. The info screen shows only the spell multiplier, as a
 * signed percentage change.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier SpellCost", menuName = "Unit Modifiers/Spell Cost")]
public class UnitModifierSpellCost : UnitModifierBase
{
	public override string InfoScreenValue
	{
		get
		{
			return string.Format("<nobr>{0} %</nobr>", ((SpellCostMultiplier - 1f) * 100f).ToString("+0;-#"));
		}
	}

	public float SpellCostMultiplier = 1f;

	public float BuffCostMultiplier = 1f;
}
