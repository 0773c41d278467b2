/*
 * Each time TimedUpdate runs, forwards the configured message string to the unit through the
 * parent behaviour.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
    public class StateActionSendMessageEvent : StateActionInterval
    {
        [SerializeField]
        private string _message;

        protected override void TimedUpdate(State parentState)
        {
            base.TimedUpdate(parentState);

            parentState.ParentBehaviour.SendMessageToUnit(_message);
        }
    }
}
