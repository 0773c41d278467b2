/*
 * Moves the unit to a fixed serialized position, or, when _useFlags is set, to the point whose x
 * and y are read from two behaviour flags at each update. A new command is issued each time
 * TimedUpdate runs, with no movement checks and no trigger checks. Completion waits for one of
 * those commands to report success. If either flag key is missing, an error is logged and no
 * command is sent, so the action stays incomplete until the flags exist. Reset clears the success
 * flag.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
    public class StateActionRunToPosition : StateActionInterval
    {
        [SerializeField]
        private Vector2 _targetPos;
        [SerializeField]
        private bool _useFlags;
        [SerializeField]
        private string _flagX;
        [SerializeField]
        private string _flagY;

        private bool _commandSuccess = false;

        protected override void TimedUpdate(State parentState)
        {
            base.TimedUpdate(parentState);

            Vector2 targetPos = _targetPos;

            if (_useFlags)
            {
                BehaviourFlag flagX = parentState.ParentBehaviour.GetFlag(_flagX);
                BehaviourFlag flagY = parentState.ParentBehaviour.GetFlag(_flagY);
                if (flagX == null || flagY == null)
                {
                    Debug.LogError("StateActionRunToPosition::TimedUpdate() - flags not found by key");
                    return;
                }

                // Flag values replace both coordinates of the serialized position.
                targetPos.x = flagX.Value;
                targetPos.y = flagY.Value;
            }

            UnitCommandMoveTo unitComamnd = new UnitCommandMoveTo(parentState.Unit, targetPos, UnitPawn.EMovementAvailabilityCheckType.None, false);
            unitComamnd.OnSuccess += OnCommandSuccess;
            parentState.Unit.SetCommand(unitComamnd);
        }

        protected override void ValidateIsCompleted()
        {
            _isCompleted = _commandSuccess;
        }

        void OnCommandSuccess()
        {
            _commandSuccess = true;
        }

        public override void Reset()
        {
            base.Reset();
            _commandSuccess = false;
        }
    }
}
