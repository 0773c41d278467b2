/*
 * Fires a configured animator trigger on the unit's pawn when the action runs. _triggerOneFrame
 * chooses TriggerOnce; otherwise the trigger is set to true through SetTrigger.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
    public class StateActionAnimatorTrigger : StateActionBase
    {
        [SerializeField]
        private string _triggerName;
        [SerializeField]
        private bool _triggerOneFrame;

        protected override void DoAction(State parentState)
        {
            UnitAnimatorController animator = parentState.Unit.UnitPawn.UnitAnimatorController;
            if (_triggerOneFrame)
            {
                animator.TriggerOnce(_triggerName);
            }
            else
            {
                animator.SetTrigger(_triggerName, true);
            }
        }
    }
}
