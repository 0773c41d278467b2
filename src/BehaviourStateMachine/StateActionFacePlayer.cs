/*
 * Turns the unit toward the player target, or away from it when _otherWay is set. The action
 * completes once FaceTarget reports success, or at once when there is no target. Reset clears that
 * result for reuse.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
    public class StateActionFacePlayer : StateActionInterval
    {
        [SerializeField]
        private bool _otherWay;

        bool _successFace = false;

        protected override void TimedUpdate(State parentState)
        {
            base.TimedUpdate(parentState);

            if (parentState.ParentBehaviour.PlayerTargetUnit == null)
            {
                // A missing target counts as done, so the action does not stay pending.
                _successFace = true;
                return;
            }

            Vector2 playerPos = parentState.ParentBehaviour.PlayerTargetUnit.transform.position;

            if (parentState.Unit.FaceTarget(playerPos, _otherWay))
            {
                _successFace = true;
            }
        }

        public override void Reset()
        {
            base.Reset();
            _successFace = false;
        }

        protected override void ValidateIsCompleted()
        {
            _isCompleted = _successFace;
        }
    }
}
