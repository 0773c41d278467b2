/*
 * Destroys the clone through SceneController.Instance.DestroyClone and completes within the same
 * Run call, so the tree never waits on this event.
 */
using UnityEngine;

namespace ScriptedEvents
{
    public class Event_Player_DestroyDoppel : EventBase
    {
        public override string WindowLabel => "Destroy Doppel";

        public override void Run(EventTreeSO eventTree, EventTreeFacade runner)
        {
            base.Run(eventTree, runner);

            var data = SaveSystem.SavesHandler.ActiveSave;

            SceneController.Instance.DestroyClone();
            
            CompleteEvent();
        }
    }
}
