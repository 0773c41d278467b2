/*
 * Holds a mana heal power multiplier and reports its change from 1 as a signed percentage.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier Mana Heal Power", menuName = "Unit Modifiers/Mana Heal Power")]
public class UnitModifierManaHealPower : UnitModifierBase
{
	public override string InfoScreenValue
	{
		get
		{
			// Example: 1.25 gives 25 and shows "+25 %", and 0.75 shows "-25 %".
			return string.Format("<nobr>{0} %</nobr>", ((ManaHealPowerMultiplier - 1f) * 100f).ToString("+0;-#"));
		}
	}

	public float ManaHealPowerMultiplier = 1f;
}
