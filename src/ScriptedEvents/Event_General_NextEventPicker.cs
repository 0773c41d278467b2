/*
 * Run does nothing but complete. GetCustomNextEvent then picks one event from a list of following
 * events that it is given.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ScriptedEvents
{
    public class Event_General_NextEventPicker : EventBase
    {
        [System.Serializable]
        public enum EMode
        {
            Random
        }

        [SerializeField]
        private EMode _mode;

        public override string WindowLabel => "Next Picker";

        public override void Run(EventTreeSO eventTree, EventTreeFacade runner)
        {
            base.Run(eventTree, runner);
            
            CompleteEvent();
        }

        /// <summary>
        /// Random mode picks uniformly. Unity's integer Random.Range excludes its upper bound, so
        /// with 3 events the index is 0, 1 or 2. A mode with no case returns null.
        /// </summary>
        public EventBase GetCustomNextEvent(List<EventBase> nextEvents)
        {
            EventBase nextEvent = null;
            switch (_mode)
            {
                case EMode.Random:
                    nextEvent = nextEvents[Random.Range(0, nextEvents.Count)];
                    break;
            }

            return nextEvent;
        }
    }
}
