/*
 * Runs the cutscene at _cutsceneIndex, optionally with a fade. The node keeps running until
 * CutsceneManager invokes the completion callback.
 */
using UnityEngine;

namespace ScriptedEvents
{
    public class Event_General_RunCutscene : EventBase
    {
        [SerializeField]
        private int _cutsceneIndex;

        [SerializeField]
        private bool _doFade;
        
        public override string WindowLabel => "CUTSCENE";

        public override void Run(EventTreeSO eventTree, EventTreeFacade runner)
        {
            base.Run(eventTree, runner);

            // _doFade is passed straight through, and CutsceneManager decides what it does.
            Singleton<CutsceneManager>.Instance.RunCutscene(_cutsceneIndex, _doFade, OnCutsceneCompleted);
        }

        private void OnCutsceneCompleted()
        {
            CompleteEvent();
        }

    }
}
