/*
 * Applies the serialized camera shake settings and completes immediately, without waiting for the
 * shake to end.
 */
using UnityEngine;

namespace ScriptedEvents
{
    public class Event_General_Camerashake : EventBase
    {
        [SerializeField]
        private CameraShakeProperties _properties;

        public override string WindowLabel => "CameraShake";

        public override void Run(EventTreeSO eventTree, EventTreeFacade runner)
        {
            base.Run(eventTree, runner);

            _properties.Apply(false);
            
            CompleteEvent();
        }
    }
}
