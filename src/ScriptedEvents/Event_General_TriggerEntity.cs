/*
 * Looks up a trigger by string ID, fires it, and then completes. If GetTrigger returns null, the
 * firing is skipped without any log, and the node still completes.
 */
using UnityEngine;

namespace ScriptedEvents
{
    public class Event_General_TriggerEntity : EventBase
    {
        [SerializeField]
        private string _id;

        public override string WindowLabel => "Trigger: " + _id;

        public override void Run(EventTreeSO eventTree, EventTreeFacade runner)
        {
            base.Run(eventTree, runner);

            var trigger = TriggerReceiver.GetTrigger(_id);
            if (trigger != null)
            {
                trigger.TriggerSimple();
            }
            
            CompleteEvent();
        }
    }
}
