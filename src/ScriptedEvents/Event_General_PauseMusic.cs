/*
 * Pauses or resumes the music with a fade and completes at once, without waiting for the fade to
 * finish.
 */
using UnityEngine;

namespace ScriptedEvents
{
    public class Event_General_PauseMusic : EventBase
    {
        [System.Serializable]
        public enum EAction
        {
            Pause,
            Resume
        }
        
        [SerializeField]
        private EAction _action;

        [SerializeField]
        private float _fadeDuration = 1f;
        
        public override string WindowLabel => _action == EAction.Pause ? "Music: Pause" : "Music: Resume";
        
        public override void Run(EventTreeSO eventTree, EventTreeFacade runner)
        {
            base.Run(eventTree, runner);

            // Each action runs only when the music is in the opposite state. Pausing paused music,
            // or resuming music that is playing, does nothing besides completing the node.
            if (_action == EAction.Pause && !AudioController.IsMusicPaused())
            {
                AudioController.PauseMusic(_fadeDuration);
            }
            else if (_action == EAction.Resume && AudioController.IsMusicPaused())
            {
                AudioController.UnpauseMusic(_fadeDuration);
            }
            
            CompleteEvent();
        }
    }
}
