/*
 * Converts damage the player receives into mana, scaled by a coefficient.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier Player Ichor On Receive Damage", menuName = "Unit Modifiers/Player Ichor On Receive Damage")]
public class UnitModifierPlayerIchorOnReceiveDamage : UnitModifierBase
{
	public void PlayerReceivedDamage(int amount)
	{
		// The product is rounded: 7 damage at 0.3 gives 2.1, which rounds to 2.
		int ichorAmount = Mathf.RoundToInt((float)amount * IchorPerDamageCoeficient);
		// A rounded result of zero skips the mana call.
		if (ichorAmount != 0)
		{
            PlayerInventory.ModifyMana(ichorAmount, true);
		}
	}

	public float IchorPerDamageCoeficient = 1f;
}
