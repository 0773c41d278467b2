/*
 * Completes the assigned achievement and then finishes the node in the same Run call.
 */
using UnityEngine;

namespace ScriptedEvents
{
    public class Event_General_AchievementComplete : EventBase
    {
        [SerializeField]
        private AchievementBase _achievement;

        public override string WindowLabel => $"Ach: {(_achievement == null ? "<none>" : _achievement.ID_Steam)}";

        public override void Run(EventTreeSO eventTree, EventTreeFacade runner)
        {
            base.Run(eventTree, runner);

            _achievement.CompleteAchievement();
            
            CompleteEvent();
        }
    }
}
