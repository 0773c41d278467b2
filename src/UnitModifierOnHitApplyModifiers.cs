/*
 * Asset exposing a read-only array of modifiers set in the inspector; it defines no start or end
 * behavior itself.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier OnHitApplyModifiers", menuName = "Unit Modifiers/On Hit Apply Modifiers")]
public class UnitModifierOnHitApplyModifiers : UnitModifierBase
{
	[SerializeField]
	private UnitModifierBase[] _modifiersToApply;

	public UnitModifierBase[] ModifiersToApply
	{
		get
		{
			return _modifiersToApply;
		}
	}
}
