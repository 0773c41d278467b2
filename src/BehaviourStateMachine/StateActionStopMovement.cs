/*
 * Sets the unit's move target to Vector3.zero, using wall-and-fall checks, when the action runs.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
    public class StateActionStopMovement : StateActionBase
    {
        protected override void DoAction(State parentState)
        {
            parentState.Unit.SetMoveTarget(Vector3.zero, UnitPawn.EMovementAvailabilityCheckType.WallAndFalls);
        }
    }
}
