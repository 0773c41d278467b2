/*
 * Holds an additive buff duration fraction and shows it as a signed percentage.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier PlayerBuffDuration", menuName = "Unit Modifiers/Player Buff Duration")]
public class UnitModifierPlayerBuffDuration : UnitModifierBase
{
	public override string InfoScreenValue
	{
		get
		{
			// Example: 0.2 displays as "+20 %", and 0 displays as "+0 %".
			return string.Format("<nobr>{0} %</nobr>", (BuffDurationAdd * 100f).ToString("+0;-#"));
		}
	}

	public float BuffDurationAdd;
}
