/*
 * Writes the configured text to the Unity console and completes in the same call. The same text
 * serves as the node's label.
 */
using UnityEngine;

namespace ScriptedEvents
{
    public class Event_General_DebugLog : EventBase
    {
        [SerializeField]
        private string _text;
        
        public override string WindowLabel => _text;

        public override void Run(EventTreeSO eventTree, EventTreeFacade runner)
        {
            base.Run(eventTree, runner);

            Debug.Log(_text);
            
            CompleteEvent();
        }
    }
}
