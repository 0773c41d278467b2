/*
 * Each time TimedUpdate runs, issues a move command toward the player target, honouring the
 * configured movement check and trigger option. The action completes once a command reports
 * success, or at once when there is no target. Reset clears the completion flag.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
    public class StateActionRunToPlayer : StateActionInterval
    {
        [SerializeField]
        private UnitPawn.EMovementAvailabilityCheckType _movementCheckType = UnitPawn.EMovementAvailabilityCheckType.WallOnly;
        [SerializeField]
        private bool _otherWay;
        [SerializeField]
        private bool _checkTriggers;

        private bool _targetPosIsSet = false;

        protected override void TimedUpdate(State parentState)
        {
            base.TimedUpdate(parentState);

            if (parentState.ParentBehaviour.PlayerTargetUnit == null)
            {
                // No target counts as done, so the state is not held waiting.
                _targetPosIsSet = true;
                return;
            }

            Vector2 playerPos = parentState.ParentBehaviour.PlayerTargetUnit.transform.position;
            Vector2 parentPos = parentState.Unit.transform.position;

            // _otherWay swaps the goal for a point one unit farther from the player on the unit's
            // own side. For example, unit x 5 and player x 2 give sign +1 and goal x 6, while the
            // goal's y stays at the player's y.
            if (_otherWay)
            {
                float sign = parentPos.x - playerPos.x;
                sign = Mathf.Sign(sign);
                playerPos.x = parentPos.x + sign;
            }

            UnitCommandMoveTo unitComamnd = new UnitCommandMoveTo(parentState.Unit, playerPos, _movementCheckType, _checkTriggers);
            unitComamnd.OnSuccess += OnCommandSuccess;
            parentState.Unit.SetCommand(unitComamnd);
        }

        protected override void ValidateIsCompleted()
        {
            _isCompleted = _targetPosIsSet;
        }

        public override void Reset()
        {
            base.Reset();
            _targetPosIsSet = false;
        }

        void OnCommandSuccess()
        {
            _targetPosIsSet = true;
        }
    }
}
