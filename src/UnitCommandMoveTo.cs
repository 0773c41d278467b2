/*
 * A move order that hands a target point to the unit and completes as soon as the pawn's move
 * target is no longer that point.
 */
using UnityEngine;

public class UnitCommandMoveTo : UnitCommandBase
{
	private Vector2 _pos;

	private UnitPawn.EMovementAvailabilityCheckType _movementAvailabilityCheckType;

	private bool _checkTriggers;

	public UnitCommandMoveTo(UnitController target, Vector2 pos, UnitPawn.EMovementAvailabilityCheckType movementAvailabilityCheckType, bool checkTriggers)
		: base(target)
	{
		_pos = pos;
		_movementAvailabilityCheckType = movementAvailabilityCheckType;
		_checkTriggers = checkTriggers;
	}

	public override bool ValidateCompleted()
	{
		// Completion is read from the pawn: once its move target differs from _pos, whether
		// replaced or reset, the order ends.
		return _target.UnitPawn.MoveTargetPos != _pos;
	}

	public override void Action()
	{
		_target.SetMoveTarget(_pos, _movementAvailabilityCheckType, _checkTriggers);
	}
}
