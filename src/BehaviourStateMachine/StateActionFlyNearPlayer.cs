/*
 * Sends the unit flying toward a point beside the player target. The offset comes from one
 * configured vector for ground pawns and another for airborne pawns. Its x is mirrored so the unit
 * stays on whichever side it is already on. A random extra offset is rolled once per Reset and
 * reused on every update. The command is rebuilt each time TimedUpdate runs, and completion does
 * not depend on reaching the point.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
    public class StateActionFlyNearPlayer : StateActionInterval
    {
        [SerializeField]
        private Vector2 _relativePosToPlayer;
        [SerializeField]
        private Vector2 _relativePosToAirborne;
        [SerializeField]
        private Vector2 _randomPositionAdd;
        [SerializeField]
        private bool _checkTriggers;

        private Vector2 _randomAddCurrent;

        protected override void TimedUpdate(State parentState)
        {
            base.TimedUpdate(parentState);

            if (parentState.ParentBehaviour.PlayerTargetUnit == null)
            {
                return;
            }

            UnitPawn targetPawn = parentState.ParentBehaviour.PlayerTargetUnit.UnitPawn;
            Vector2 targetPos = targetPawn.transform.position;
            // xAdd is +1 when the unit is right of the target and -1 when it is left. Mathf.Sign
            // also returns 1 when both x values are equal.
            float xAdd = Mathf.Sign(parentState.Unit.transform.position.x - targetPos.x);


            if (!(targetPawn is UnitPawnAirborne))
            {
                targetPos += new Vector2(_relativePosToPlayer.x * xAdd, _relativePosToPlayer.y);
            }
            else
            {
                targetPos += new Vector2(_relativePosToAirborne.x * xAdd, _relativePosToAirborne.y);
            }
            // The per-reset random offset is added after the side offset, so it is not mirrored.
            targetPos += _randomAddCurrent;

            UnitCommandMoveTo unitComamnd = new UnitCommandMoveTo(parentState.Unit, targetPos, UnitPawn.EMovementAvailabilityCheckType.None, _checkTriggers);
            parentState.Unit.SetCommand(unitComamnd);
        }

        protected override void ValidateIsCompleted()
        {
            // The action reports completion whenever it is validated, independent of the move
            // command's outcome.
            _isCompleted = true;
        }

        public override void Reset()
        {
            base.Reset();
            _isCompleted = false;
            // Picks a random angle over a full turn in radians and places the offset on an ellipse
            // with radii _randomPositionAdd. For example, radii (2,1) at angle π/2 give (2,0).
            float random = Random.Range(0f, 6.2831855f);
            _randomAddCurrent.x = _randomPositionAdd.x * Mathf.Sin(random);
            _randomAddCurrent.y = _randomPositionAdd.y * Mathf.Cos(random);
        }
    }
}
