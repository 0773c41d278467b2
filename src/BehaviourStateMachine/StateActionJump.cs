/*
 * Issues a jump command each time TimedUpdate runs and completes once any of those commands raises
 * OnSuccess. Reset clears the success flag.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
    public class StateActionJump : StateActionInterval
    {
        private bool _commandSuccedeed = false;

        protected override void TimedUpdate(State parentState)
        {
            base.TimedUpdate(parentState);

            UnitCommandJump unitComamnd = new UnitCommandJump(parentState.Unit);
            unitComamnd.OnSuccess += OnCommandSuccess;
            parentState.Unit.SetCommand(unitComamnd);
        }

        protected override void ValidateIsCompleted()
        {
            _isCompleted = _commandSuccedeed;
        }

        public override void Reset()
        {
            base.Reset();
            _commandSuccedeed = false;
        }

        void OnCommandSuccess()
        {
            _commandSuccedeed = true;
        }
    }
}
