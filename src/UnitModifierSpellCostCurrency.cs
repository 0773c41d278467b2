/*
 * Asset holding two integer spell costs, both zero by default.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier SpellCostBP", menuName = "Unit Modifiers/Spell Cost BP")]
public class UnitModifierSpellCostCurrency : UnitModifierBase
{
	public int SpellCostBP;

	public int SpellCostGlands;
}
