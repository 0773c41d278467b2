/*
 * On each hit whose trigger properties enable buildup, registers every listed modifier on the hit
 * unit's controller, where the PlayerBuildup cooldown may still reject them.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier Buildup", menuName = "Unit Modifiers/Special Weapon Buildup")]
public class UnitModifierBuildup : UnitModifierBase
{
	[SerializeField]
	private UnitModifierBase[] _modifiersOnGotHitNonSpell;

	public void UnitReceivedDamage(UnitModifierController modifierController, DamagingTrigger sender)
	{
		if (sender.Properties.ShouldTriggerBuildup)
		{
			for (int a = 0; a < _modifiersOnGotHitNonSpell.Length; a++)
			{
				modifierController.RegisterModifierSelf(_modifiersOnGotHitNonSpell[a]);
			}
		}
	}
}
