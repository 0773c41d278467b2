/*
 * Pauses the event tree for a serialized number of seconds: Run hosts a coroutine on the runner
 * that waits, then completes the event.
 */
using System.Collections;
using UnityEngine;

namespace ScriptedEvents
{
    public class Event_General_Wait : EventBase
    {
        [SerializeField]
        private float _seconds = 0.5f;

        public override string WindowLabel => "Wait: " + _seconds.ToString();

        public override void Run(EventTreeSO eventTree, EventTreeFacade runner)
        {
            base.Run(eventTree, runner);
            runner.HostCoroutine(CWait());
        }

        private IEnumerator CWait()
        {
            // A zero or negative duration yields null, which waits one frame.
            yield return (_seconds > 0f) ? new WaitForSeconds(_seconds) : null;
            CompleteEvent();
        }
    }
}
