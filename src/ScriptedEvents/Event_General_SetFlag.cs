/*
 * Writes one bool or float global flag under _key in the active save and completes immediately.
 */
using SaveSystem;
using UnityEngine;

namespace ScriptedEvents
{
    public class Event_General_SetFlag : EventBase
    {
        [SerializeField]
        [GlobalFlag]
        private string _key;

        [SerializeField]
        private bool _useFloat;

        [SerializeField]
        private float _valueFloat;

        [SerializeField]
        private bool _useBool;

        [SerializeField]
        private bool _valueBool;
        
        public override string WindowLabel => "Set Flag: " + _key;

        public override void Run(EventTreeSO eventTree, EventTreeFacade runner)
        {
            base.Run(eventTree, runner);

            // The bool wins when both _useBool and _useFloat are set. With neither set, nothing is
            // written, yet the node still completes.
            if (_useBool)
            {
                SavesHandler.ActiveSave.GlobalFlags.SetFlag(_key, _valueBool);
            }
            else if (_useFloat)
            {
                SavesHandler.ActiveSave.GlobalFlags.SetFlag(_key, _valueFloat);
            }
            
            CompleteEvent();
        }
    }
}
