/*
 * Holds a buildup duration multiplier and shows its change from 1 as a signed percentage.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier PlayerBuildupDuration", menuName = "Unit Modifiers/Player Buildup Duration")]
public class UnitModifierPlayerBuildupDuration : UnitModifierBase
{
	public override string InfoScreenValue
	{
		get
		{
			// Example: 0.8 gives -20, which displays as "-20 %".
			return string.Format("<nobr>{0} %</nobr>", ((BuildupDurationMultiplier - 1f) * 100f).ToString("+0;-#"));
		}
	}

	public float BuildupDurationMultiplier = 1f;
}
