/*
 * Holds a spell debt return chance, 0.25 by default, which the info screen shows as "+25 %".
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier SpellIchorDebtReturn", menuName = "Unit Modifiers/Spell Debt Return")]
public class UnitModifierSpellIchorDebtReturn : UnitModifierBase
{
	public override string InfoScreenValue
	{
		get
		{
			return string.Format("<nobr>{0} %</nobr>", (SpellDebtReturnChance * 100f).ToString("+0;-#"));
		}
	}

	public float SpellDebtReturnChance = 0.25f;
}
