/*
 * Tells the player's pawn that gauntlet sliding is available while the player is inside this
 * trigger, and clears it with null on exit.
 */
using UnityEngine;

public class GauntletSlideArea : MonoBehaviour
{
	[SerializeField] private PlayerTrigger _trigger;


	public void SpriteToCollision()
	{
	}

	
	private void OnPlayerEnter(PlayerTrigger trigger, PlayerController player)
	{
		player.PlayerPawn.SetGauntletSlidingAreaAvailable(this);
	}

	private void OnPlayerExit(PlayerTrigger trigger, PlayerController player)
	{
		player.PlayerPawn.SetGauntletSlidingAreaAvailable(null);
	}

	
	private void Awake()
	{
		_trigger.OnPlayerEnter += OnPlayerEnter;
		_trigger.OnPlayerExit += OnPlayerExit;
	}
}
