/*
 * Completes only after OnTriggerReceived has been called with the configured state trigger. Other
 * triggers are ignored. Reset clears the received flag so the action waits again.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
    public class StateActionWaitForStateTrigger : StateActionBase
    {
        [SerializeField]
        private EventInput.EStateTrigger _trigger;

        private bool _triggerReceived = false;

        public void OnTriggerReceived(EventInput.EStateTrigger triggerInput)
        {
            if (triggerInput == _trigger)
            {
                _triggerReceived = true;
            }
        }

        protected override void ValidateIsCompleted()
        {
            _isCompleted = _triggerReceived;
        }

        public override void Reset()
        {
            base.Reset();
            _triggerReceived = false;
        }
    }
}
