/*
 * Mirrors the base pawn's flips onto a second sprite renderer, and spawns a projectile that is
 * told the current facing from an animation event.
 */
using UnityEngine;

public class UnitPawnWanda1 : UnitPawn
{
	[Header("Wanda 1")]

	[SerializeField] private BossWanda1Projectile _projectilePrefab;
	[SerializeField] private Transform _projectileShootPosition;
	[SerializeField] private SpriteRenderer _rendererOut;

	public override bool SetFlipLeft(bool newState, bool ignoreCheck = false)
	{
		bool flipAllowed = base.SetFlipLeft(newState, ignoreCheck);

		// Only flips the extra renderer when the base reports the flip was allowed.
		if (flipAllowed)
		{
			_rendererOut.flipX = newState;
		}

		return flipAllowed;
	}

	public void OnAnimationCallbackSpawnProjectile()
	{
		BossWanda1Projectile projectile		= Instantiate(_projectilePrefab, _projectileShootPosition.position, Quaternion.identity);
		// The projectile gets IsFlipX, so its direction follows the facing at spawn time.
		projectile.Init(IsFlipX);
	}
}
