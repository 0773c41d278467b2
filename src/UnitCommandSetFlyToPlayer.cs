/*
 * Turns the airborne pawn's fly-to-player mode on or off after first setting its move target to
 * where it stands. It completes on the first poll, since ValidateCompleted always returns true.
 */
using UnityEngine;

public class UnitCommandSetFlyToPlayer : UnitCommandBase
{
	private bool _setEnabled;

	public UnitCommandSetFlyToPlayer(UnitController target, bool setEnabled)
		: base(target)
	{
		_setEnabled = setEnabled;
	}

	public override bool ValidateCompleted()
	{
		return true;
	}

	public override void Action()
	{
		// The target's pawn is expected to be a UnitPawnAirborne.
		UnitPawnAirborne unitPawnAirborne = _target.UnitPawn as UnitPawnAirborne;
		unitPawnAirborne.SetTargetMove(unitPawnAirborne.transform.position, UnitPawn.EMovementAvailabilityCheckType.WallAndFalls, checkTriggers: false);
		unitPawnAirborne.IsSetToFlyToPlayer = _setEnabled;
	}
}
