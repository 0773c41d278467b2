/*
 * Shows the dark mirror announcement, records the save point GUID as unlocked in the active save's
 * world data, and then completes.
 */
using MoonscarsUI;
using SaveSystem;
using UnityEngine;

namespace ScriptedEvents
{
    public class Event_General_SavePointUnlock : EventBase
    {
        [SerializeField]
        private string _savePointGUID;
        
        public override string WindowLabel => "SavePoint Unlock";

        public override void Run(EventTreeSO eventTree, EventTreeFacade runner)
        {
            base.Run(eventTree, runner);

            // An empty GUID logs an error and returns before CompleteEvent, so the node stays
            // running and OnCompleted is not raised.
            if (string.IsNullOrEmpty(_savePointGUID))
            {
                Debug.LogError($"Event_General_SavePointUnlock::Run() - savePointGUID is null or empty");
                return;
            }
            
            Singleton<ScreenUIController>.Instance.ShowAnnouncement(AnnouncementsController.EAnnouncementType.DarkMirrorUnlocked);

            // UnlockSavePoint skips a GUID that is already in its list, so running this again adds
            // no duplicate.
            SavesHandler.ActiveSave.WorldData.UnlockSavePoint(_savePointGUID);
            
            CompleteEvent();
        }
    }
}
