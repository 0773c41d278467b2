/*
 * Adds mana debt to the player's inventory whenever the trigger hits a receiver whose pawn is the
 * player.
 */
using UnityEngine;

public class Enemy19ElderMageCooldownResetDamager : MonoBehaviour
{
	[SerializeField] private DamagingTrigger _damagingTrigger;
	[SerializeField] private int _addManaDebt = 200;

	private void OnHitSomething(DamagingTrigger source, DamageReceiver receiver, int finalDamage, bool wasKillingBlow)
	{
		var unitPawn = receiver.UnitPawn;
		// Receivers without a unit pawn are ignored.
		if (unitPawn == null)
		{
			return;
		}

		if (unitPawn is PlayerPawn)
		{
			PlayerInventory.AddManaDebt(_addManaDebt);
		}
	}

	private void Awake()
	{
		_damagingTrigger.OnHitSomething += OnHitSomething;
	}

	private void OnDestroy()
	{
		_damagingTrigger.OnHitSomething -= OnHitSomething;
	}
}
