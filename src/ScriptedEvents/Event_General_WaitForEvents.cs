/*
 * Blocks until every linked event that has not yet completed has done so. Run collects the start
 * node of each connected link and subscribes to OnCompleted on those still pending. The handler
 * removes each event as it finishes, and when the list empties, this event completes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ScriptedEvents
{
    public class Event_General_WaitForEvents : EventBase
    {
        private List<EventBase> _trackingEvents;

        public override string WindowLabel => "Wait For Events";

        public override void Run(EventTreeSO eventTree, EventTreeFacade runner)
        {
            base.Run(eventTree, runner);

            _trackingEvents = new();
            NodeTree.NodeInfo info = eventTree.GetNodeInfo(this);
            List<NodeTree.LinkBase> links = eventTree.GetConnectedLinks(info, -1);

            for (int i = 0; i < links.Count; i++)
            {
                EventBase linkedEvent = (eventTree.GetNodeInfo(links[i].NodeStartID).Node as EventBase);
                // Events that are already completed are skipped rather than subscribed to.
                if (linkedEvent.Completed) continue;
                else
                {
                    _trackingEvents.Add(linkedEvent);
                    linkedEvent.OnCompleted += OnEventCompleted;
                }
            }

            // With nothing pending, no callback would ever arrive, so completion has to happen
            // here.
            if (_trackingEvents.Count == 0)
            {
                Debug.Log($"{nameof(Event_General_WaitForEvents)}: all events already completed.");
                CompleteEvent();
            }
        }

        private void OnEventCompleted(EventBase ev)
        {
            // Unsubscribing keeps a finished event from calling back into this waiter later.
            ev.OnCompleted -= OnEventCompleted;
            _trackingEvents.Remove(ev);

            if (_trackingEvents.Count == 0)
            {
                CompleteEvent();
            }
        }

        protected override void CompleteEvent()
        {
            base.CompleteEvent();

            Debug.Log($"EventWaiter completed.");
            _trackingEvents = null;
        }
    }
}
