/*
 * Gives a chance to gain extra modifiers on a kill. When the player controller reports a killing
 * blow, a roll of Random.Range(0, 1) at or below _chance registers every listed modifier on that
 * controller.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier AfterKillModifiersApply", menuName = "Unit Modifiers/AfterKillModifiersApply")]
public class UnitModifierAfterKillDamageIncreaser : UnitModifierBase
{
	[SerializeField, Range(0.0f, 1.0f)]
	private float _chance;
	[SerializeField]
	private UnitModifierBase[] _modifiers;

	public void RunOnPlayerKilledSomeone(PlayerModifierController modifierController)
	{
		if (Random.Range(0.0f, 1.0f) <= _chance)
		{
			for (int a = 0; a < _modifiers.Length; a++)
			{
				modifierController.RegisterModifierSelf(_modifiers[a]);
			}
		}
	}
}
