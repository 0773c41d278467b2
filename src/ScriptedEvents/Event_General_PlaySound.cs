/*
 * Plays the sound with the configured ID at a fixed world position and completes immediately, not
 * when the sound ends.
 */
using UnityEngine;

namespace ScriptedEvents
{
    public class Event_General_PlaySound : EventBase
    {
        [SerializeField]
        private string _soundID;

        [SerializeField]
        private Vector3 _position;
        
        public override string WindowLabel => "Sound:" + _soundID;

        public override void Run(EventTreeSO eventTree, EventTreeFacade runner)
        {
            base.Run(eventTree, runner);
            
            // _position is used as serialized, with no offset from any object.
            AudioController.Play(_soundID, _position, null);
            
            CompleteEvent();
        }
    }
}
